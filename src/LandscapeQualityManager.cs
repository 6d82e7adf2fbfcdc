/*
 * Keeps per-tier landscape settings and applies the chosen tier to the scene: it rebuilds the
 * terrain from a Resources prefab and sets terrain, camera, shadow, water, fog and physics-step
 * values. LandscapeQuality holds one tier's values and copies them to and from
 * LandscapeQualityBase, and the manager looks tiers up by LandscapeQualityLevel. SetQualityLevel
 * stores the level and calls UpdateCurrentQualityLevel, which runs SetQuality and then reapplies
 * water, so every tier change rebuilds the terrain. The manager also drives the one-way
 * winter-to-spring switch. Its spring flag selects the terrain prefab, materials and parent in
 * SetQuality, so the flag is set before the quality is reapplied.
 */
using UnityEngine;
using System;


/// <summary>
/// One quality tier. SetQuality picks among the density fields by detailDistanceLevel and by
/// whether the machine counts as low memory.
/// </summary>
[System.Serializable]
public class LandscapeQuality
{
	// serializer
	public string terrainPrefabName;
	public string springTerrainPrefabName;
	public bool useOptimisedTrees;
	public float drawDistance;
	public float treeDrawDistance;
	public float treeFadeLength;
	public float treeBillboardDistance;
	public float detailDrawDistance;
	public float detailDrawDistanceLowMemory;
	public float detailDensity;	// 0-> 1
	public float detailDensityLow;	// 0-> 1
	public float detailDensityMedium;	// 0-> 1
	public float detailDensityHigh;	// 0-> 1
	public float detailDensityLowMemory;	// 0-> 1
	public float detailDensityLowMemoryLow;	// 0-> 1
	public float detailDensityLowMemoryMedium;	// 0-> 1
	public float detailDensityLowMemoryHigh;	// 0-> 1
	public float splatDrawDistance;
	public int maxTreeCount;
	public float optimisedTreeLODSwitchDistance;
	public float pixelError;
	public float fogLevel;
	public bool waterAnimation;
	public bool waterAlwaysRender;
	public LightShadows shadowType;
	public float shadowDistance;
	public RenderingPath renderingPath;
	public bool useHalfResOnLowMemory;
	public int waterMode;
	public bool waterAnimates;	// should the water animate?
	public bool waterAlwaysRenders;	// render over terrain continually even if nothing moving
	public float fixedTimestep;		// default 0.02
	/// <summary>
	/// Defaults to the PM shader level. SetQuality maps CLASSIC to the classic materials and any
	/// other value to the PM materials.
	/// </summary>
	public TerrainShaderLod rtpLod = TerrainShaderLod.PM;

	/// <summary>
	/// Copies every field one for one into a new LandscapeQualityBase for serialization.
	/// </summary>
	public LandscapeQualityBase PrepareForSerializer()
	{
		return new LandscapeQualityBase()
		{
			terrainPrefabName						= this.terrainPrefabName,
			springTerrainPrefabName					= this.springTerrainPrefabName,
			useOptimisedTrees						= this.useOptimisedTrees,
			drawDistance							= this.drawDistance,
			treeDrawDistance						= this.treeDrawDistance,
			treeFadeLength							= this.treeFadeLength,
			treeBillboardDistance					= this.treeBillboardDistance,
			detailDrawDistance						= this.detailDrawDistance,
			detailDrawDistanceLowMemory				= this.detailDrawDistanceLowMemory,
			detailDensity							= this.detailDensity,
			detailDensityLow						= this.detailDensityLow,
			detailDensityMedium						= this.detailDensityMedium,
			detailDensityHigh						= this.detailDensityHigh,
			detailDensityLowMemory					= this.detailDensityLowMemory,
			detailDensityLowMemoryLow				= this.detailDensityLowMemoryLow,
			detailDensityLowMemoryMedium			= this.detailDensityLowMemoryMedium,
			detailDensityLowMemoryHigh				= this.detailDensityLowMemoryHigh,
			splatDrawDistance						= this.splatDrawDistance,
			maxTreeCount							= this.maxTreeCount,
			optimisedTreeLODSwitchDistance			= this.optimisedTreeLODSwitchDistance,
			pixelError								= this.pixelError,
			fogLevel								= this.fogLevel,
			waterAnimation							= this.waterAnimation,
			waterAlwaysRender						= this.waterAlwaysRender,
			shadowType								= this.shadowType,
			shadowDistance							= this.shadowDistance,
			renderingPath							= this.renderingPath,
			useHalfResOnLowMemory					= this.useHalfResOnLowMemory,
			waterMode								= this.waterMode,
			waterAnimates							= this.waterAnimates,
			waterAlwaysRenders						= this.waterAlwaysRenders,
			fixedTimestep							= this.fixedTimestep,
			rtpLod									= this.rtpLod
		};
	}
	
	/// <summary>
	/// Reads back from a serialized copy. terrainPrefabName and the six per-level density fields
	/// (detailDensityLow/Medium/High and the three low-memory ones) are not read, so they keep
	/// their current values.
	/// </summary>
	public void UpdateFromSerializer(LandscapeQualityBase s)
	{
		springTerrainPrefabName						= s.springTerrainPrefabName;
		useOptimisedTrees							= s.useOptimisedTrees;
		drawDistance								= s.drawDistance;
		treeDrawDistance							= s.treeDrawDistance;
		treeFadeLength								= s.treeFadeLength;
		treeBillboardDistance						= s.treeBillboardDistance;
		detailDrawDistance							= s.detailDrawDistance;
		detailDrawDistanceLowMemory					= s.detailDrawDistanceLowMemory;
		detailDensity								= s.detailDensity;
		detailDensityLowMemory						= s.detailDensityLowMemory;
		splatDrawDistance							= s.splatDrawDistance;
		maxTreeCount								= s.maxTreeCount;
		optimisedTreeLODSwitchDistance				= s.optimisedTreeLODSwitchDistance;
		pixelError									= s.pixelError;
		fogLevel									= s.fogLevel;
		waterAnimation								= s.waterAnimation;
		waterAlwaysRender							= s.waterAlwaysRender;
		shadowType									= s.shadowType;
		shadowDistance								= s.shadowDistance;
		renderingPath								= s.renderingPath;
		useHalfResOnLowMemory						= s.useHalfResOnLowMemory;
		waterMode									= s.waterMode;
		waterAnimates								= s.waterAnimates;
		waterAlwaysRenders							= s.waterAlwaysRenders;
		fixedTimestep								= s.fixedTimestep;
		rtpLod										= s.rtpLod;
	}
	
}

public class LandscapeQualityManager : MonoBehaviour {
	/// <summary>
	/// Cached instance behind Main. OnDisable clears it.
	/// </summary>
	private static LandscapeQualityManager main;
	public float lowMemoryLimitInMBs = 1500f;

	#region static properties
	/// <summary>
	/// Searches the scene when nothing is cached and caches the result. If no manager exists in the
	/// scene, it returns null.
	/// </summary>
	public static LandscapeQualityManager Main
	{
		get
		{
			if (main == null)
			{
				// rather than have to enforce that this main is only in the main game level
				// I'm going to be lazy and do this, so it stays in main game but only gets used
				// in the main map
				main = UnityEngine.Object.FindObjectOfType<LandscapeQualityManager>();
			}
			return main;
		}
	}
	#endregion

	public void OnDisable()
	{
		// Clearing the cache on disable makes the next access to Main search the scene again
		// instead of returning this disabled manager.
		main = null;
	}

	private bool HasLowMemory()
	{
		// SystemInfo.systemMemorySize is in megabytes. With the default limit of 1500, a 1024 MB
		// machine counts as low memory and a 2048 MB machine does not.
		return SystemInfo.systemMemorySize < lowMemoryLimitInMBs;
	}

	/// <summary>
	/// Only 0, 1 and 2 select a density in SetQuality. Any other value leaves the density the
	/// terrain prefab came with. The value takes effect on the next SetQuality.
	/// </summary>
	public void SetDetailDistanceLevel(int detailDistanceLevel) { this.detailDistanceLevel = detailDistanceLevel; }

	public LandscapeQualitySettings landscapeQualities;
	/// <summary>
	/// GetQualitySettingsFromQualityLevel reads tiers only from this set.
	/// </summary>
	public LandscapeQualitySettings landscapeQualitiesMobile;	
	public LandscapeQualityLevel currentQualityLevel;
	
	public GameObject treeRoot;
	
	// separate cameras for optimised trees
	public Camera farCamera;	// both have same transform, obviously
	public Camera nearCamera;

	// state
	public Light sunLite;			// main lighting for game
	public bool shadowsEnabled;
	public bool waterEnabled;
	
	// flags to check
	public bool canHaveShadows;
	public bool canHaveFancyWater;

	public string terrainPrefabPathInResources;

	// this is only here for switching shaders when we switch the terrain
	public Material rtpClassicMaterial;
	public Material rtpPmMaterial;
	public Material rtpClassicMaterialSpring;
	public Material rtpPmMaterialSpring;

	// used as placeholder for game start weather thingy
	public TimeOfDayManager winterTimeOfDayManager;
	public TimeOfDayManager springTimeOfDayManager;
	public TimeOfDayManager.DayTime springInitialTimeOfDay;

	public WeatherHelper winterWeatherHelper;
	public WeatherHelper springWeatherHelper;
	public lb_BirdController winterBirdController;
	public lb_BirdController springBirdController;
	public Transform defaultTerrainParent;
	public Transform springTerrainParent;

	
	private TreeLODManager treeLODManager;
	private TriggerCattleRanch cattleRanchEntrance;
	private ThunderController thunderController;

	private GameObject suimonoModule;
	/// <summary>
	/// Becomes true in SwitchToSpringTerrain, and nothing in this class sets it back to false.
	/// </summary>
	private bool useSpringTerrain = false;
	private RTP_LODmanager rtpLodManager;
	
	private bool flipSuimonoUvReversal = false;

	private lb_BirdController currentBirdController;
	/// <summary>
	/// Starts at 0, which selects the low density fields.
	/// </summary>
	private int detailDistanceLevel = 0;

	// grass modifiers
	private float originalWavingGrassSpeed;
	private float originalWavingGrassAmount;
	private float originalWavingGrassStrength;
	/// <summary>
	/// Toggled by the S+K key combination in Update.
	/// </summary>
	private bool wavingGrassDisabled = false;

	/// <summary>
	/// −1 means the value has not been captured yet. SetQuality records the far camera's near plane
	/// on its first run so that later tier changes can restore it.
	/// </summary>
	private float farCameraOriginalNearClipPlane = -1;// assume no one sets this to this

	// Use this for initialization
	public void Awake() {
		// Scene objects are looked up once here. SetQuality looks up the tree LOD manager again if
		// this lookup found nothing.
		treeLODManager = GameObject.FindObjectOfType<TreeLODManager>();
		cattleRanchEntrance = GameObject.FindObjectOfType<TriggerCattleRanch>();
		thunderController = GameObject.FindObjectOfType<ThunderController>();
		suimonoModule = GameObject.Find("SUIMONO_Module");
		
		// Starts every pair in the winter state, but only when both the winter and the spring
		// object of the pair are assigned.
		if (winterTimeOfDayManager != null && springTimeOfDayManager != null)
		{
			winterTimeOfDayManager.gameObject.SetActive(true);
			springTimeOfDayManager.gameObject.SetActive(false);
		}
		
		if (winterWeatherHelper != null && springWeatherHelper != null)
		{
			winterWeatherHelper.gameObject.SetActive(true);
			springWeatherHelper.gameObject.SetActive(false);
		}
		
		if (winterBirdController != null && springBirdController != null)
		{
			winterBirdController.gameObject.SetActive(true);
			springBirdController.gameObject.SetActive(false);
			
			currentBirdController = winterBirdController;
		}
		else
		{
			// Without a winter/spring pair, any bird controller found in the scene is used.
			currentBirdController = GameObject.FindObjectOfType<lb_BirdController>();
		}
		
		if (cattleRanchEntrance != null)
		{
			// The ranch entrance is kept untriggerable until SwitchToSpringTerrain turns it on.
			cattleRanchEntrance.SetTriggerable(false);
		}

		// Thunder is active at start only when the loaded level index is 1. SwitchToSpringTerrain
		// turns it on in any level.
		thunderController.gameObject.SetActive(Application.loadedLevel == 1);
	}
	
	/// <summary>
	/// Runs its body once, because useSpringTerrain is never reset. It expects both pairs of
	/// helpers and the WorldMap, TerritoryQuality and LeafSpawner objects to be present in the
	/// scene.
	/// </summary>
	public void SwitchToSpringTerrain(bool resetTimeOfDay)
	{
		if (!useSpringTerrain)
		{
			useSpringTerrain = true;
			// The spring flag is already true here, so this rebuild loads the spring prefab,
			// materials and parent.
			SetQualityLevel(currentQualityLevel);
			
			FindObjectOfType<WorldMap>().SwitchToSpring();
			FindObjectOfType<TerritoryQuality>().SwitchToSpring();
			FindObjectOfType<LeafSpawner>().SwitchToSpring();

			winterWeatherHelper.gameObject.SetActive(false);
			springWeatherHelper.gameObject.SetActive(true);

			winterBirdController.gameObject.SetActive(false);
			springBirdController.gameObject.SetActive(true);
			
			currentBirdController = springBirdController;

			winterTimeOfDayManager.FadeOutAmbientAudio();
			winterTimeOfDayManager.gameObject.SetActive(false);

			// The spring time is queued before the spring time-of-day manager is activated. The
			// rest index is then seeded with the integer value of the same time.
			if (resetTimeOfDay)
				TimeOfDayManager.SetTimeOnNextLoad(springInitialTimeOfDay);
			springTimeOfDayManager.gameObject.SetActive(true);
			
			if (resetTimeOfDay)
				PlayerRest.TodIndexInit((int)springInitialTimeOfDay);
			
			// The ranch entrance becomes triggerable only when networking is off. The mission is
			// unlocked and its marker shown either way.
			if (cattleRanchEntrance != null && !GlobalState.DoNetworking)
			{
				cattleRanchEntrance.SetTriggerable(true);
			}
			
			CattleRanchMission.Main.UnlockMission();
			CattleRanchMission.Main.ShowCompassMarker();

			thunderController.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Both this check and IsSpring require loaded level index 2. In any other level, the terrain
	/// counts as neither snowy nor spring.
	/// </summary>
	public bool IsTerrainSnowy()
	{
		return Application.loadedLevel == 2 && !useSpringTerrain;
	}
	
	public bool IsSpring()
	{
		return Application.loadedLevel == 2 && useSpringTerrain;
	}

	
	public void SetQualityLevel(LandscapeQualityLevel theQualityLevel)
	{
		currentQualityLevel = theQualityLevel;		
		UpdateCurrentQualityLevel();
	}

	public LandscapeQuality GetCurrentLandscapeQuality()
	{
		return GetQualitySettingsFromQualityLevel(currentQualityLevel);
	}
		
	public bool EnableShadows(bool shadowFlag)
	{
		LandscapeQuality theQuality = GetQualitySettingsFromQualityLevel(currentQualityLevel);
		if(shadowFlag)
			SetShadows(theQuality.shadowType); 		
		else
			SetShadows(LightShadows.None);
		
		
		// Reads the result back from the light, so a tier whose shadowType is None reports false
		// even when shadows were asked for.
		if(sunLite.shadows > 0)
		{
			shadowsEnabled = true;
		}
		else
		{
			shadowsEnabled = false;
		}
		
		return shadowsEnabled;
	}
	
	public bool FlipSuimonoUvReversal
	{
		get { return flipSuimonoUvReversal; }
		set
		{
			flipSuimonoUvReversal = value;
			LandscapeQuality theQuality = GetQualitySettingsFromQualityLevel(currentQualityLevel);			
			if(suimonoModule != null)
			{
				// Sends true when the tier's rendering path is not Forward, and the inverse when
				// the flip flag is set. For example, a Forward tier sends false normally and true
				// when flipped. SetQuality sends the same value after each tier change.
				suimonoModule.SendMessage("SetUVReversal", flipSuimonoUvReversal ? theQuality.renderingPath != RenderingPath.Forward : theQuality.renderingPath == RenderingPath.Forward);
			}
		}
	}
	
	public void SetShadows(LightShadows theShadowType)
	{
		sunLite.shadows = theShadowType;
	}
	
	public bool EnableFancyWater(bool waterFlag)
	{
		LandscapeQuality theQuality = GetQualitySettingsFromQualityLevel(currentQualityLevel);
		if(waterFlag)
			SetWater(theQuality.waterMode);
		else
			SetWater(0);
		
		
		// The returned state depends only on the request and the tier's waterMode, not on whether
		// SetWater found the water object.
		if(waterFlag && theQuality.waterMode > 0)
		{
			waterEnabled = true;
		}
		else
		{
			waterEnabled = false;
		}
		
		return waterEnabled;
	}
	
	public bool isWater()
	{
		// Only checks whether a scene object named "Water Features" exists.
		GameObject theWater = GameObject.Find("Water Features");
		if(!theWater)
			return false;
		return true;
	}
	
	/// <summary>
	/// Finds the water object by name and its component by type name, then sends the animation,
	/// render and mode messages in that order. Returns false outside play mode or when either
	/// lookup fails.
	/// </summary>
	public bool SetWater(int mode)
	{
		// don't update reflection in non play modes
		if (!Application.isPlaying) return false;
		
		GameObject theWater = GameObject.Find("Water Features");
		if(!theWater)
			return false;
		
		Component theWaterManager = theWater.GetComponent("WaterManager");
		if(!theWaterManager)
			return false;
		
		LandscapeQuality theQuality = GetQualitySettingsFromQualityLevel(currentQualityLevel);
		
		// make sure water doesn't always animate or render for performance

		theWaterManager.SendMessage("SetAnimation", theQuality.waterAnimates);
		theWaterManager.SendMessage("SetRender", theQuality.waterAlwaysRenders);
		theWaterManager.SendMessage("UpdateWater", mode);
		 
		return true;
	}
		
	public void SetQuality(LandscapeQualityLevel theQualityLevel)
	{
		// get the quality level
		LandscapeQuality theQuality = GetQualitySettingsFromQualityLevel(theQualityLevel);
		
		// check shadow type
		if(theQuality.shadowType > 0)
		{
			// These flags only record whether the tier supports shadows and fancy water.
			// EnableShadows and EnableFancyWater change what is actually shown.
			canHaveShadows = true;
		}
		else
		{
			canHaveShadows = false;
		}
		// check water
		if(theQuality.waterMode > 0)
		{
			canHaveFancyWater = true;
		}
		else
		{
			canHaveFancyWater = false;
		}

		// The draw distance goes to Camera.main's far plane, while the far and near cameras are
		// configured further down.
		Camera.main.farClipPlane = theQuality.drawDistance;
		RenderSettings.fogDensity = theQuality.fogLevel;

		// The old terrain is destroyed and unused assets are unloaded before the replacement is
		// loaded, so every tier change reloads the terrain. Destroy takes effect at the end of the
		// frame.
		if (Terrain.activeTerrain != null)
		{
			Destroy(Terrain.activeTerrain.gameObject);
			Resources.UnloadUnusedAssets();
		}

		Debug.Log("LQ: Loading terrain from: " + terrainPrefabPathInResources + (useSpringTerrain ? theQuality.springTerrainPrefabName : theQuality.terrainPrefabName));
		// The prefix is joined directly to the prefab name, so terrainPrefabPathInResources must
		// end with its own path separator.
		Terrain theTerrain = Instantiate(Resources.Load(terrainPrefabPathInResources + (useSpringTerrain ? theQuality.springTerrainPrefabName : theQuality.terrainPrefabName), typeof(Terrain)), Vector3.zero, Quaternion.identity) as Terrain;
		theTerrain.transform.parent = useSpringTerrain ? springTerrainParent : defaultTerrainParent;
		
		ReliefTerrain rtp = theTerrain.GetComponent<ReliefTerrain>();
		if (rtp != null)
		{
			// Picks one of four materials from two choices: CLASSIC or any other shader level, and
			// spring or winter. The global settings are then refreshed.
			theTerrain.materialTemplate = theQuality.rtpLod == TerrainShaderLod.CLASSIC ? (useSpringTerrain ? rtpClassicMaterialSpring : rtpClassicMaterial) : (useSpringTerrain ? rtpPmMaterialSpring : rtpPmMaterial);
			rtp.globalSettingsHolder.RefreshAll();
		}

		theTerrain.treeDistance = theQuality.treeDrawDistance;
		theTerrain.treeBillboardDistance = theQuality.treeBillboardDistance;
		theTerrain.treeCrossFadeLength = theQuality.treeFadeLength;

		// Low-memory machines use the low-memory draw distance and densities. In both branches,
		// detailDistanceLevel 0, 1 and 2 pick low, medium and high, and the flat detailDensity and
		// detailDensityLowMemory fields are not read.
		if(!HasLowMemory())
		{
			theTerrain.detailObjectDistance = theQuality.detailDrawDistance;
			switch (detailDistanceLevel)
			{
				case 0:
					theTerrain.detailObjectDensity = theQuality.detailDensityLow;
					break;
				case 1:
					theTerrain.detailObjectDensity = theQuality.detailDensityMedium;
					break;
				case 2:
					theTerrain.detailObjectDensity = theQuality.detailDensityHigh;
					break;
			}
		}
		else
		{
			theTerrain.detailObjectDistance = theQuality.detailDrawDistanceLowMemory;
			switch (detailDistanceLevel)
			{
				case 0:
					theTerrain.detailObjectDensity = theQuality.detailDensityLowMemoryLow;
					break;
				case 1:
					theTerrain.detailObjectDensity = theQuality.detailDensityLowMemoryMedium;
					break;
				case 2:
					theTerrain.detailObjectDensity = theQuality.detailDensityLowMemoryHigh;
					break;
			}
		}
		theTerrain.basemapDistance = theQuality.splatDrawDistance;

		theTerrain.heightmapPixelError = theQuality.pixelError;
		theTerrain.treeMaximumFullLODCount = theQuality.maxTreeCount;
		// Flush applies the terrain settings assigned above.
		theTerrain.Flush();
		
		// The waving-grass values are captured from the newly loaded terrain so that Update's
		// toggle can restore them.
		originalWavingGrassSpeed = theTerrain.terrainData.wavingGrassSpeed;
		originalWavingGrassAmount = theTerrain.terrainData.wavingGrassAmount;
		originalWavingGrassStrength = theTerrain.terrainData.wavingGrassStrength;
		
		// set tree distance & crossover
		if(treeLODManager == null)
			treeLODManager = GameObject.FindObjectOfType<TreeLODManager>();
		// Both switch distances take the same tier value, and Reset applies them to the tree LOD
		// manager.
		treeLODManager.groupToTreeSwitchDistance = theQuality.optimisedTreeLODSwitchDistance;
		treeLODManager.squareToMeshSwitchDistance = theQuality.optimisedTreeLODSwitchDistance;
		treeLODManager.Reset();
		
		// optimised tree stuff
		treeRoot.SetActive(theQuality.useOptimisedTrees);
		
		// two cameras render hi-res objects differently - GM411 style
		if (farCameraOriginalNearClipPlane == -1) farCameraOriginalNearClipPlane = farCamera.nearClipPlane;
		
		// The far camera's original near plane is captured once, before it is ever changed. With
		// optimised trees, the near camera renders and the far camera starts at its original near
		// plane. Without them, the near camera is off and the far camera's near plane is pulled in
		// to the near camera's, so the far camera covers the whole range.
		nearCamera.enabled = theQuality.useOptimisedTrees;
		farCamera.nearClipPlane = theQuality.useOptimisedTrees ? farCameraOriginalNearClipPlane : nearCamera.nearClipPlane;

		QualitySettings.shadowDistance = theQuality.shadowDistance;
		farCamera.renderingPath = theQuality.renderingPath;

		// A masterTextureLimit of 1 drops one mip level, which halves texture resolution. No path
		// in this class sets it back to 0.
		if (theQuality.useHalfResOnLowMemory && HasLowMemory())
		{
			QualitySettings.masterTextureLimit = 1;
		}

		// load an extra ring of stuff in sanctuary
		SECTR_NeighborLoader nl = farCamera.GetComponent<SECTR_NeighborLoader>();
		// Applies only in loaded level index 3: the neighbour loader depth becomes 1 on low-memory
		// machines and 2 otherwise.
		if (nl != null && Application.loadedLevel == 3)
		{
			nl.MaxDepth = HasLowMemory() ? 1 : 2;	
		}
		if (suimonoModule != null)
		{
			suimonoModule.SendMessage("SetUVReversal", flipSuimonoUvReversal ? theQuality.renderingPath != RenderingPath.Forward : theQuality.renderingPath == RenderingPath.Forward);
		}

		// The physics step comes from the tier, so changing tiers changes how often fixed updates
		// run.
		Time.fixedDeltaTime = theQuality.fixedTimestep;

		// The LOD manager is looked up lazily and is skipped when absent.
		if (rtpLodManager == null) rtpLodManager = FindObjectOfType<RTP_LODmanager>();
		if (rtpLodManager != null)
		{
			rtpLodManager.RTP_LODlevel = theQuality.rtpLod;
			rtpLodManager.RefreshLODlevel();
		}
	}
	
	/// <summary>
	/// Water is reapplied after SetQuality using the previous enabled state. A tier whose waterMode
	/// is 0 therefore leaves water disabled.
	/// </summary>
	public void UpdateCurrentQualityLevel()
	{
		SetQuality(currentQualityLevel);
		EnableFancyWater(waterEnabled);

	}

	/// <summary>
	/// Indices 0 to 5 map in order from fastest to fantastic. Any other index does nothing.
	/// </summary>
	public void SetLandscapeQualityByIndex(int qualIndex)
	{
		switch (qualIndex)
		{
			case 0: SetQualityLevel(LandscapeQualityLevel.fastest); break;
			case 1: SetQualityLevel(LandscapeQualityLevel.fast); break;
			case 2: SetQualityLevel(LandscapeQualityLevel.simple); break;
			case 3: SetQualityLevel(LandscapeQualityLevel.good); break;
			case 4: SetQualityLevel(LandscapeQualityLevel.beautiful); break;
			case 5: SetQualityLevel(LandscapeQualityLevel.fantastic); break;
		}
	}

	/// <summary>
	/// Same mapping as SetLandscapeQualityByIndex, but it first sets the engine's matching named
	/// quality level.
	/// </summary>
	public void SetQualityByIndex(int qualIndex)
	{
		switch (qualIndex)
		{
			case 0: { QualitySettings.currentLevel = QualityLevel.Fastest; SetQualityLevel(LandscapeQualityLevel.fastest); } break;
			case 1: { QualitySettings.currentLevel = QualityLevel.Fast; SetQualityLevel(LandscapeQualityLevel.fast); } break;
			case 2: { QualitySettings.currentLevel = QualityLevel.Simple; SetQualityLevel(LandscapeQualityLevel.simple); } break;
			case 3: { QualitySettings.currentLevel = QualityLevel.Good; SetQualityLevel(LandscapeQualityLevel.good); } break;
			case 4: { QualitySettings.currentLevel = QualityLevel.Beautiful; SetQualityLevel(LandscapeQualityLevel.beautiful); } break;
			case 5: { QualitySettings.currentLevel = QualityLevel.Fantastic; SetQualityLevel(LandscapeQualityLevel.fantastic); } break;
		}
	}


	// helper function
	public LandscapeQuality GetQualitySettingsFromQualityLevel(LandscapeQualityLevel theQualityLevel)
	{
		LandscapeQuality theQuality;
		// Tiers are always taken from landscapeQualitiesMobile. landscapeQualities is not read
		// here.
		LandscapeQualitySettings theSource = landscapeQualitiesMobile;


		switch(theQualityLevel)
		{
			case LandscapeQualityLevel.fastest:
				theQuality = theSource.fastest;
				break;
			case LandscapeQualityLevel.fast:
				theQuality = theSource.fast;				
				break;
			case LandscapeQualityLevel.simple:
				theQuality = theSource.simple;				
				break;			
			case LandscapeQualityLevel.good:
				theQuality = theSource.good;				
				break;			
			case LandscapeQualityLevel.beautiful:
				theQuality = theSource.beautiful;				
				break;		
			case LandscapeQualityLevel.fantastic:
				theQuality = theSource.fantastic;				
				break;			
			// A level outside the six named ones yields null.
			default:
				theQuality = null;
				break;
		}
		return theQuality;
	}
	
	public lb_BirdController GetBirdController()
	{
		return currentBirdController;
	}

	/// <summary>
	/// Holding S and pressing K toggles waving grass on the active terrain's data. It either zeroes
	/// speed, amount and strength, or restores the values captured by the last SetQuality.
	/// </summary>
	public void Update()
	{
		if(Input.GetKey(KeyCode.S) && Input.GetKeyDown(KeyCode.K))
		{
			wavingGrassDisabled = !wavingGrassDisabled;
			TerrainData terrainData = Terrain.activeTerrain.terrainData;
			
			if(wavingGrassDisabled)
			{
				terrainData.wavingGrassSpeed = 0;
				terrainData.wavingGrassAmount = 0;
				terrainData.wavingGrassStrength = 0;
			}
			else
			{
				terrainData.wavingGrassSpeed = originalWavingGrassSpeed;
				terrainData.wavingGrassAmount = originalWavingGrassAmount;
				terrainData.wavingGrassStrength = originalWavingGrassStrength;			
			}
		}
	}
	
}
