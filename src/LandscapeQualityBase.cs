/*
 * Holds one set of landscape rendering settings as public fields, covering terrain prefabs, tree,
 * detail, splat and shadow distances, detail densities, water flags and a fixed timestep. It is
 * serializable and has no methods, so it only carries values.
 */
using System;
using UnityEngine;

[Serializable]
public class LandscapeQualityBase
{
	public string terrainPrefabName;

	public string springTerrainPrefabName;

	public bool useOptimisedTrees;

	public float drawDistance;

	public float treeDrawDistance;

	public float treeFadeLength;

	public float treeBillboardDistance;

	public float detailDrawDistance;

	public float detailDrawDistanceLowMemory;

	public float detailDensity;

	public float detailDensityLow;

	public float detailDensityMedium;

	public float detailDensityHigh;

	public float detailDensityLowMemory;

	public float detailDensityLowMemoryLow;

	public float detailDensityLowMemoryMedium;

	public float detailDensityLowMemoryHigh;

	public float splatDrawDistance;

	public int maxTreeCount;

	public float optimisedTreeLODSwitchDistance;

	public float pixelError;

	public float fogLevel;

	public bool useHalfResOnLowMemory;

	public bool waterAnimation;

	public bool waterAlwaysRender;

	public LightShadows shadowType;

	public float shadowDistance;

	public RenderingPath renderingPath;

	public int lowTerrainLOD;

	/// <summary>
	/// rtpLod is the only field with an initializer; the rest start at their type's default until
	/// serialized data sets them.
	/// </summary>
	public TerrainShaderLod rtpLod = TerrainShaderLod.PM;

	public int waterMode;

	public bool waterAnimates;

	public bool waterAlwaysRenders;

	public float fixedTimestep;
}
