// Stand-in for UnityEngine.Terrain, TerrainData and TreeInstance: a flat terrain at height 0 that keeps the
// settings the scripts give it and draws nothing.
namespace UnityEngine
{
	public class Terrain : Behaviour
	{
		TerrainData m_terrainData = new TerrainData();

		public float basemapDistance { get; set; } = 1000f;
		public bool castShadows { get; set; } = true;
		public float detailObjectDensity { get; set; } = 1f;
		public float detailObjectDistance { get; set; } = 80f;
		public int heightmapMaximumLOD { get; set; }
		public float heightmapPixelError { get; set; } = 5f;
		public Material materialTemplate { get; set; }
		public float treeBillboardDistance { get; set; } = 50f;
		public float treeCrossFadeLength { get; set; } = 5f;
		public float treeDistance { get; set; } = 5000f;
		public int treeMaximumFullLODCount { get; set; } = 50;

		public TerrainData terrainData
		{
			get { return m_terrainData; }
		}

		// The first active terrain of the scene; when there is none, a terrain object is made for it.
		public static Terrain activeTerrain
		{
			get
			{
				foreach (Object o in Engine.FindObjects(typeof(Terrain)))
				{
					Terrain t = (Terrain)o;
					if (t.enabled)
					{
						return t;
					}
				}
				return new GameObject("Terrain").AddComponent<Terrain>();
			}
		}

		public Vector3 GetPosition()
		{
			return transform.position;
		}

		public void Flush()
		{
		}
	}

	public sealed class TerrainData : Object
	{
		TreeInstance[] m_treeInstances = new TreeInstance[0];

		public Vector3 size { get; set; } = new Vector3(2000f, 600f, 2000f);
		public float wavingGrassAmount { get; set; } = 0.5f;
		public float wavingGrassSpeed { get; set; } = 0.5f;
		public float wavingGrassStrength { get; set; } = 0.5f;

		public int alphamapWidth
		{
			get { return 512; }
		}

		public int alphamapHeight
		{
			get { return 512; }
		}

		public TreeInstance[] treeInstances
		{
			get { return m_treeInstances; }
			set { m_treeInstances = value ?? new TreeInstance[0]; }
		}

		// One splat layer that covers the whole terrain: [y, x, layer].
		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			float[,,] maps = new float[height, width, 1];
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					maps[i, j, 0] = 1f;
				}
			}
			return maps;
		}
	}

	// A tree of the terrain: its position as a fraction of the terrain's size, and its prototype.
	public struct TreeInstance
	{
		public Vector3 position;
		public int prototypeIndex;
	}
}
