/*
 * Caches the active terrain's alphamaps and samples them at world positions. Update keeps retrying
 * until a terrain exists, so splatMaps and terrainData stay null before then and every query fails
 * until it has run. GetSplatValue maps a world position to an alphamap cell, and
 * GetCombinedSnowSplatValue sums the layers listed as snow. The alphamap copy is taken once, so
 * later terrain painting is not seen.
 */
using UnityEngine;

public class SplatMapManager : MonoBehaviour
{	
	public int[] snowSplatIndicesStandalone;
    public int[] snowSplatIndicesMobile;
    Terrain   terrainInspected;
	TerrainData terrainData;
    float[,,] splatMaps;
    private static SplatMapManager main;
	
	/// <summary>
	/// Lazily finds the scene instance; OnDisable clears it so the next access searches again.
	/// </summary>
	public static SplatMapManager Main{ get{
			if(main == null)
				main = FindObjectOfType<SplatMapManager>();
			return main;
		}
	}

    public void OnDisable()
    {
        main = null;
    }
	
    public void Update()
    {
        // check for terrain switch
        if(terrainInspected == null)
        {
            terrainInspected = Terrain.activeTerrain;
            if(terrainInspected != null)
            {
                terrainData = terrainInspected.terrainData;
                // Copies the whole alphamap into memory once, indexed [z, x, layer].
                splatMaps = terrainData.GetAlphamaps(0,0,terrainData.alphamapWidth, terrainData.alphamapHeight);
            }
        }
    }
	

    public int GetNumberOfSplats()
    {
        return (splatMaps.GetUpperBound(2));
    }

    public float GetSplatValue(Vector3 worldPosition, int splatIndex)
    {
		// calculation of which splat map entry to check
		int mapX = Mathf.FloorToInt(((worldPosition.x-terrainInspected.GetPosition().x)/terrainData.size.x*terrainData.alphamapWidth));
		int mapZ = Mathf.FloorToInt(((worldPosition.z-terrainInspected.GetPosition().z)/terrainData.size.z*terrainData.alphamapWidth));

		// Array order is [z, x, layer]; a position off the terrain gives an index outside the
		// array.
		return splatMaps[mapZ, mapX, splatIndex];

    }

    public float GetCombinedSnowSplatValue(Vector3 worldPosition)
	{
		// Returns 0 without sampling when the landscape is not snowy.
		if(!LandscapeQualityManager.Main.IsTerrainSnowy())
			return 0;
		
		int[] snowSplatIndices = snowSplatIndicesMobile;
		
		float combinedValue = 0;
		
		// Snow layers can overlap, so the sum may exceed 1.
		foreach(int i in snowSplatIndices)
		{	
			combinedValue += GetSplatValue(worldPosition, i);
		}
		
		return combinedValue;
	}
}
