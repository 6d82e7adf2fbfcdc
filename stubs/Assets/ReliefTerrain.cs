// Stand-in for Relief Terrain Pack: the terrain component, its shared settings, the shader LOD manager and the
// LOD levels. They hold what the game sets; nothing is drawn.
using UnityEngine;

public enum TerrainShaderLod
{
	PM,
	CLASSIC,
}

public class ReliefTerrainGlobalSettingsHolder
{
	public void RefreshAll()
	{
	}
}

public class ReliefTerrain : MonoBehaviour
{
	public ReliefTerrainGlobalSettingsHolder globalSettingsHolder = new ReliefTerrainGlobalSettingsHolder();
}

public class RTP_LODmanager : MonoBehaviour
{
	public TerrainShaderLod RTP_LODlevel;

	public void RefreshLODlevel()
	{
	}
}
