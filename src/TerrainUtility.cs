using UnityEngine;

/// <summary>
/// The terrain that creatures and weather work on; null while a level is still loading.
/// </summary>
public static class TerrainUtility
{
	public static Terrain ActiveTerrain
	{
		get { return Terrain.activeTerrain; }
	}
}
