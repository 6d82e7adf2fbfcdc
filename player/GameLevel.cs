// The game levels (Amethyst Mountain, Slough Creek, Lost River): the objects that their scripts find by name, tag or
// type, with the inspector values that the jobs need. One table serves the three; what differs is data.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Program
{
	// A game level's objects: each object's path (a parent is named before its children), then its components.
	static readonly string[][] LevelScene =
	{
		new[] { "Main Camera", "Camera", "AudioListener", "AmplifyColorEffect", "AmplifyColorController", "ColorCorrectionCurves" },
		new[] { "Main Camera/Leaves", "LeafSpawner" },
		new[] { "UI Camera", "Camera" },
		new[] { "Scent Camera", "Camera" },
		new[] { "Scent Plume Camera", "Camera" },
		new[] { "Near Camera", "Camera" },
		new[] { "Far Camera", "Camera" },
		new[] { "Minimap Camera", "Camera" },
		new[] { "Map Camera", "Camera" },
		new[] { "Cam Start Pos" },
		new[] { "WolfPlayerSpawn" },
		new[] { "Outer fence 2k" },
		new[] { "Outer fence 2k/Back" },
		new[] { "Outer fence 2k/Front" },
		new[] { "Outer fence 2k/Left" },
		new[] { "Outer fence 2k/Right" },
		new[] { "Terrain", "Terrain" },
		new[] { "GameVariantManager", "GameVariantManager" },
		new[] { "MissionManager", "MissionFSM", "ElkHuntingState", "DefendCarcassState", "WalkaboutState", "StrangerWolfState", "OptionMenuState",
			"NetworkClientState" },
		new[] { "MissionManager/MusicManager", "MusicFSM" },
		new[] { "MissionManager/MusicManager/Exploration-Open", "AudioSource", "MusicStateBase" },
		new[] { "MissionManager/MusicManager/Final Journey", "AudioSource", "MusicStateBase" },
		new[] { "MissionManager/SocialArena", "SocialController" },
		new[] { "Options", "OptionsMenu", "QualityMenu", "QuitWindow", "CreditsWindow", "KeyboardLegendWindow", "HelpWindow", "StatsWindow", "AveragedFPS" },
		new[] { "Wolf Displays", "AudioSource", "WolfMeters", "FullFoodAlert" },
		new[] { "wolfMateStatus", "GUITexture" },
		new[] { "wolfMateStatusBG", "GUITexture" },
		new[] { "Level Data", "LevelData" },
		new[] { "Dialogs", "AudioSource", "QuestAlert", "PopupInfo", "InGameGuiHub", "DifficultyDialog", "HelpHint" },
		new[] { "World Map", "MeshRenderer", "WorldMap" },
		new[] { "CompassUnit", "CompassRotate" },
		new[] { "Compass", "CompassController", "Missions" },
		new[] { "Territory", "TerritoryQuality" },
		new[] { "Cursors", "RaycastForScents", "Cursor3D", "Cursor2D", "AxisButtons", "UIKeyListener", "Screenshot" },
		new[] { "Chat", "AudioSource", "PhotonView", "TextChatController", "TextChatGUI", "TogglePlayerName", "EmoteManager" },
		new[] { "Phrase Chat", "AudioSource", "PhotonView", "PhraseChatController", "PhraseChatGUI" },
		new[] { "RallyManager", "AudioSource", "PhotonView", "Rally" },
		new[] { "Joystick", "VCAnalogJoystickGuiTexture" },
		new[] { " Scent Controller", "ScentController" },
		new[] { "Environment", "LandscapeQualityManager", "WeatherFader", "TreeLODManager", "GroundHeightManager", "BoidDefaults",
			"WaterBodyManager", "FootPrintsControllerBase" },
		new[] { "Winter", "AudioSource", "TimeOfDayManager", "WeatherHelper", "lb_BirdController" },
		new[] { "Weather", "PhotonView", "WindManager" },
		new[] { "Thunder", "AudioSource", "ThunderController" },
		new[] { "FX_Rain", "ParticleSystem" },
		new[] { "FX_Spit", "ParticleRenderer" },
		new[] { "Pups", "PhotonView", "PupManager" },
		new[] { "Relay", "PhotonView", "CombuMultiplayerRelay" },
		new[] { "XP", "Ep2XPBase" },
		new[] { "Episode 2", "AudioSource", "PhotonView", "Ep2MissionManager", "Ep2MissionDialog", "FindDenMission", "MarkTerritoryMission", "TrainPupsMission",
			"DefendDenMission", "GrowPupsMission", "FinalJourneyMission", "CattleRanchMission", "RendezvousGUI" },
		new[] { "Dens" },
		new[] { "Cattle Entry Sphere", "SphereCollider", "TriggerCattleRanch" },
	};

	// The prefabs that a level's fields refer to.
	static readonly string[][] LevelPrefabs =
	{
		new[] { "Landmark" },
		new[] { "Landmark/Icon", "MeshRenderer" },
		new[] { "Rally Collider", "SphereCollider", "RallyTrigger" },
	};

	// Slough Creek's own objects: its spring, which the game switches to from its winter, and the sites of Episode 2.
	static readonly string[][] SloughScene =
	{
		new[] { "Spring", "AudioSource", "TimeOfDayManager", "WeatherHelper", "lb_BirdController" },
		new[] { "Rendezvous", "RendezvousDescriptor" },
		new[] { "Rendezvous/MapMarker", "MeshRenderer" },
		new[] { "Rendezvous/Collider", "SphereCollider" },
	};

	// The places of each level: the spawn point, and the fence's sides around the middle of the terrain (2 km square
	// from the origin).
	static readonly Dictionary<int, Vector3> Spawns = new Dictionary<int, Vector3>
	{
		{ Loader.amethyst, new Vector3(1000f, 0f, 1000f) },
		{ Loader.slough, new Vector3(900f, 0f, 1100f) },
		{ Loader.lostRiver, new Vector3(1200f, 0f, 800f) },
	};

	static readonly Vector3 Middle = new Vector3(1000f, 0f, 1000f);
	const float FenceHalfSize = 950f;

	// The inspector values of a game level that the generic rules cannot give.
	static List<object[]> LevelValues(int level)
	{
		return new List<object[]>
		{
			new object[] { typeof(MissionFSM), "matePrefab", (Func<Component, object>)(s => NetworkController.main.wolfMate.GetComponent<MateFSM>()) },
			new object[] { typeof(MissionFSM), "pupPrefab", (Func<Component, object>)(s => NetworkController.main.wolfPup) },
			new object[] { typeof(DifficultyDialog), "difficultyNames", new[] { "Easy", "Normal", "Hard" } },
			new object[] { typeof(DifficultyDialog), "difficultyButtonWidth", 150 },
			new object[] { typeof(DifficultyDialog), "difficultyButtonHeight", 40 },
			new object[] { typeof(DifficultyDialog), "gapBetweenDifficultyButtons", 10 },
			// The meters' frames, loaded from Resources by number.
			new object[] { typeof(WolfMeters), "healthTex", 8 },
			new object[] { typeof(WolfMeters), "energyTex", 8 },
			new object[] { typeof(WolfMeters), "packTex", 8 },
			new object[] { typeof(WolfMeters), "territoryTex", 8 },
			new object[] { typeof(CompassController), "landmarkPrefab", made["Landmark"] },
			new object[] { typeof(Rally), "colliderPrefab", made["Rally Collider"] },
			new object[] { typeof(Rally), "timerTextures", 13 },
			new object[] { typeof(Rally), "letterkeyTextures", 3 },
			new object[] { typeof(CompassController), "mateIconPrefab", made["Landmark"] },
			new object[] { typeof(MissionFSM), "playerTransform", Unset },
			new object[] { typeof(MissionFSM), "carcass", Unset },
			new object[] { typeof(SocialController), "npcModel", Unset },
			new object[] { typeof(Cursor3D), "localToTransform", Unset },
			new object[] { typeof(TerritoryQuality), "mapMarker", Unset },
			// The compass shows a landmark for each fixed mission site, with an icon for each kind of site.
			new object[] { typeof(CompassController), "iconTextures", 6 },
			new object[] { typeof(Missions), "fixedMissions", (Func<Component, object>)(s => new[] { "Cattle Entry Sphere", "Rendezvous" }.Concat(Episode2Sites)
				.Where(made.ContainsKey).Select(m => made[m]).ToArray()) },
			// The steering presets: each walks in its direction, seeks or flees, going round obstacles.
			new object[] { typeof(BoidDefaults), "playerMoveInDirection.walkInDirectionWeight", 1f },
			new object[] { typeof(BoidDefaults), "moveInDirection.walkInDirectionWeight", 1f },
			new object[] { typeof(BoidDefaults), "moveInDirection.avoidObstaclesWeight", 1f },
			new object[] { typeof(BoidDefaults), "moveTowards.seekWeight", 1f },
			new object[] { typeof(BoidDefaults), "moveTowards.avoidObstaclesWeight", 1f },
			new object[] { typeof(BoidDefaults), "moveAwayFrom.fleeWeight", 1f },
			new object[] { typeof(BoidDefaults), "moveAwayFrom.avoidObstaclesWeight", 1f },
			new object[] { typeof(BoidDefaults), "rotateInDirection.walkInDirectionWeight", 1f },
			new object[] { typeof(BoidDefaults), "rotateTowards.seekWeight", 1f },
			new object[] { typeof(BoidDefaults), "rotateAwayFrom.fleeWeight", 1f },
			new object[] { typeof(BoidDefaults), "moveTowardsMinSpeed", 1f },
			new object[] { typeof(BoidDefaults), "moveTowardsSlowDownDistance", 5f },
			// The buttons that the input manager has as axes.
			new object[] { typeof(AxisButtons), "axisButtonNames", new[] { "Stalk", "Scent Toggle", "Bow", "Growl", "Whine", "Wag Tail" } },
			new object[] { typeof(AxisButtons), "axisButtonInversions", new bool[6] },
			// Each quality loads the level's terrain (Slough Creek's has a spring one) from Resources.
			new object[] { typeof(LandscapeQualityManager), "terrainPrefabPathInResources", "Terrains/" },
			new object[] { typeof(LandscapeQualityManager), "landscapeQualitiesMobile", Qualities(level) },
			new object[] { typeof(LandscapeQualityManager), "landscapeQualities", Qualities(level) },
			new object[] { typeof(LandscapeQualityManager), "winterTimeOfDayManager", Season<TimeOfDayManager>("Winter", level) },
			new object[] { typeof(LandscapeQualityManager), "springTimeOfDayManager", Season<TimeOfDayManager>("Spring", level) },
			new object[] { typeof(LandscapeQualityManager), "winterWeatherHelper", Season<WeatherHelper>("Winter", level) },
			new object[] { typeof(LandscapeQualityManager), "springWeatherHelper", Season<WeatherHelper>("Spring", level) },
			new object[] { typeof(LandscapeQualityManager), "winterBirdController", Season<lb_BirdController>("Winter", level) },
			new object[] { typeof(LandscapeQualityManager), "springBirdController", Season<lb_BirdController>("Spring", level) },
		};
	}

	static readonly string[] TerrainNames = { "", "Amethyst Mountain", "Slough Creek", "Lost River" };

	// Only Slough Creek has a spring; elsewhere the seasons' fields stay empty.
	static object Season<T>(string season, int level) where T : Component
	{
		return level == Loader.slough ? made[season].GetComponent<T>() : Unset;
	}

	static LandscapeQualitySettings Qualities(int level)
	{
		Func<float, LandscapeQuality> quality = distance => new LandscapeQuality { terrainPrefabName = TerrainNames[level],
			springTerrainPrefabName = TerrainNames[level] + " Spring", drawDistance = distance, treeDrawDistance = distance / 2f,
			detailDrawDistance = distance / 8f, detailDensity = 1f };
		return new LandscapeQualitySettings { fastest = quality(500f), fast = quality(750f), simple = quality(1000f), good = quality(1500f),
			beautiful = quality(2000f), fantastic = quality(3000f) };
	}

	// The game levels' builders: what differs between them is their data.
	static void BuildGameLevel(int level)
	{
		made.Clear();
		sceneScripts.Clear();
		inGameLevel = true;
		using (Engine.Prefabs())
		{
			MakeObjects(LevelPrefabs);
			// A rally gathers the wolves within 20 m of the howler.
			SphereCollider rally = made["Rally Collider"].GetComponent<SphereCollider>();
			rally.isTrigger = true;
			rally.radius = 20f;
			foreach (string terrain in new[] { TerrainNames[level], TerrainNames[level] + " Spring" })
			{
				Engine.RegisterResource("Terrains/" + terrain, new GameObject(terrain).AddComponent<Terrain>());
			}
		}
		sceneScripts.AddRange(MakeObjects((level == Loader.slough ? LevelScene.Concat(SloughScene).ToArray() : LevelScene).Concat(Episode2Scene(level)).ToArray()));
		made["Main Camera"].tag = "MainCamera";
		made["Joystick"].tag = "joystick";
		BuildLevelSystems(level);
		made["WolfPlayerSpawn"].transform.position = Spawns[level];
		// The opening fly-in starts behind the spawn and above it.
		made["Cam Start Pos"].transform.position = Spawns[level] + new Vector3(0f, 20f, -60f);
		string[] sides = { "Back", "Front", "Left", "Right" };
		Vector3[] ends = { Vector3.forward, Vector3.back, Vector3.left, Vector3.right };
		for (int i = 0; i < sides.Length; i++)
		{
			made["Outer fence 2k/" + sides[i]].transform.position = Middle + ends[i] * FenceHalfSize;
		}
		// It rains when the weather turns the rain's splashes on.
		made["FX_Spit"].GetComponent<ParticleRenderer>().enabled = false;
		values = LevelValues(level);
		values.AddRange(MenuValues());
		values.AddRange(LevelSystemValues(level));
		BuildEpisode2(level);
		sceneScripts.AddRange(MakeCreatures(level));
		foreach (Component script in sceneScripts.OfType<MonoBehaviour>().ToList())
		{
			Fill(script, script.gameObject, true);
		}
		inGameLevel = false;
	}
}
