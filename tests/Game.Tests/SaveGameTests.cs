using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class SaveGameTests : EngineTest
{
	// A level as the save and load paths look it up: the mission manager with its states and mate
	// prefab, the options menu, the HUD pieces they reach, the spawn point inside the fence, the
	// time of day and the water bodies. The compass and the emote panel are only called into, so
	// their own scripts stay off.
	static void Level(GameObject matePrefab)
	{
		new GameObject("Game Variant").AddComponent<GameVariantManager>();
		new GameObject("Cattle Ranch").AddComponent<CattleRanchMission>();
		new GameObject("Train Pups").AddComponent<TrainPupsMission>();
		GameObject manager = new GameObject("MissionManager");
		manager.AddComponent<WalkaboutState>();
		manager.AddComponent<OptionMenuState>();
		manager.AddComponent<ElkHuntingState>();
		manager.AddComponent<DefendCarcassState>();
		manager.AddComponent<StrangerWolfState>();
		manager.AddComponent<NetworkClientState>();
		manager.AddComponent<MissionFSM>().matePrefab = matePrefab.GetComponent<MateFSM>();
		new GameObject("Options").AddComponent<OptionsMenu>();
		new GameObject("Scent Camera").AddComponent<Camera>();
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<AmplifyColorEffect>();
		camera.AddComponent<AmplifyColorController>();
		new GameObject("Quest Alert").AddComponent<QuestAlert>();
		new GameObject("Name Tags").AddComponent<TogglePlayerName>();
		new GameObject("wolfMateStatus").AddComponent<GUITexture>();
		WolfMeters meters = new GameObject("Wolf Displays").AddComponent<WolfMeters>();
		meters.healthMeter = meters.gameObject.AddComponent<GUITexture>();
		meters.energyMeter = meters.healthMeter;
		meters.healthTex = new[] { new Texture2D(8, 8) };
		meters.energyTex = meters.healthTex;
		new GameObject("Pups").AddComponent<PupManager>();
		new GameObject("Water Bodies").AddComponent<WaterBodyManager>();
		new GameObject("WolfPlayerSpawn").transform.position = new Vector3(10f, 0f, 10f);
		Transform fence = new GameObject("Outer fence 2k").transform;
		string[] sides = { "Back", "Front", "Left", "Right" };
		Vector3[] ends = { Vector3.forward, Vector3.back, Vector3.left, Vector3.right };
		for (int i = 0; i < sides.Length; i++)
		{
			Transform side = new GameObject(sides[i]).transform;
			side.parent = fence;
			side.position = ends[i] * 500f;
		}
		new GameObject("Time Of Day").AddComponent<TimeOfDayManager>().sunLite = new GameObject("Sun").AddComponent<Light>();
		EmoteManager emotes = new GameObject("Emotes").AddComponent<EmoteManager>();
		foreach (FieldInfo field in typeof(EmotePanelEntry).GetFields())
		{
			if (field.FieldType == typeof(Toggle))
			{
				field.SetValue(emotes.standalonePanel, new GameObject(field.Name).AddComponent<Toggle>());
			}
		}
		emotes.enabled = false;
		CompassController compass = new GameObject("Compass").AddComponent<CompassController>();
		compass.mateLocatorCam = compass.gameObject.AddComponent<Camera>();
		compass.enabled = false;
	}

	// A wolf as its prefab makes it, with two pelt packages for its skinned model; its scripts stay
	// off, so it keeps still.
	static GameObject Wolf(string name, params Type[] scripts)
	{
		GameObject wolf = new GameObject(name);
		wolf.AddComponent<CreatureAnimator>();
		wolf.AddComponent<CreatureMover>();
		wolf.AddComponent<Physiology>();
		foreach (Type script in scripts)
		{
			wolf.AddComponent(script);
		}
		foreach (MonoBehaviour script in wolf.GetComponents<MonoBehaviour>())
		{
			script.enabled = false;
		}
		GameObject model = new GameObject("Model");
		model.transform.parent = wolf.transform;
		model.AddComponent<SkinnedMeshRenderer>();
		WolfPelts pelts = model.AddComponent<WolfPelts>();
		pelts.packages = new WolfPeltPackage[2];
		for (int p = 0; p < 2; p++)
		{
			pelts.packages[p] = new WolfPeltPackage { purchased = true, useScarCamera = new bool[2] };
			pelts.packages[p].pelts = new[] { new Texture2D(8, 8), new Texture2D(8, 8) };
			pelts.packages[p].thumbs = new[] { new Texture2D(8, 8), new Texture2D(8, 8) };
			pelts.packages[p].thumbs[0].name = "Coat " + p + "-0";
			pelts.packages[p].thumbs[1].name = "Coat " + p + "-1";
		}
		return wolf;
	}

	// Loads a level as the game does, but puts the player's wolf at the spawn point itself: the
	// network controller's spawn and the wolf's own Start (which makes it the player) reach the
	// whole HUD and the controls.
	static WolfWalker LoadLevelAndSpawn(Action load, GameObject playerPrefab)
	{
		NetworkController.main.IgnoreNextLoadedLevel();
		load();
		Engine.Frame();
		Transform spawn = GameObject.Find("WolfPlayerSpawn").transform;
		GameObject wolf = (GameObject)Object.Instantiate(playerPrefab, spawn.position, spawn.rotation);
		WolfWalker walker = wolf.GetComponent<WolfWalker>();
		WolfWalker.singleton = walker;
		NetworkController.AddPlayer(walker.GetComponent<CreatureFSM>());
		walker.GetComponent<Physiology>().ProperName = NetworkController.localWolfName;
		Engine.Frames(2);
		return walker;
	}

	// A game saved in a level and picked from the load list comes back in its level with the same
	// wolf, mate, place and time of day.
	[Fact]
	public void ASavedGameLoadsWithTheSameWolfMatePlaceAndTimeOfDay()
	{
		GameObject playerPrefab;
		GameObject matePrefab;
		using (Engine.Prefabs())
		{
			playerPrefab = Wolf("Wolf Player", typeof(WolfFSM), typeof(WolfWalker));
			playerPrefab.tag = "Player";
			playerPrefab.GetComponent<WolfWalker>().howlSounds = new[] { new AudioClip() };
			matePrefab = Wolf("Mate", typeof(MateFSM), typeof(HowlState), typeof(FollowPlayerState), typeof(FakeHuntState), typeof(PlayerNameDisplay));
			matePrefab.tag = "Mate";
			matePrefab.GetComponent<PlayerNameDisplay>().nameTextPrefab = new GameObject("Name").AddComponent<GUIText>();
		}
		string extension = SaveExtension();
		Engine.RegisterLevel(Loader.amethyst, "Amethyst Mountain", () => Level(matePrefab));
		new GameObject("Quest Alert").AddComponent<QuestAlert>();
		new GameObject("NetworkController").AddComponent<NetworkController>();
		Engine.Frame();
		// The title's single-player choice loads the word list that names are checked against.
		Lexicon.SetBank("single player");
		Lexicon.PopulateBadWords("grr");
		LoadSaveGame.Init(false);
		NetworkController.localWolfName = "Luna";
		LoadSaveGame.wolfDataFacade = WolfDataFacade.NewWolf(SaveUtil.GetSavePath(SaveGameCategory.WolfData) + "Luna.wolf");
		LoadSaveGame.wolfDataFacade.peltPackageIndex = 1;

		WolfWalker walker = LoadLevelAndSpawn(() => Loader.LoadLevel(Loader.amethyst), playerPrefab);
		walker.transform.position = new Vector3(40f, 0f, -25f);
		walker.GetComponent<Physiology>().health = 55f;
		walker.mate = MissionFSM.main.InstantiateMate(walker.transform, true);
		Vector3 matePosition = walker.mate.transform.position;
		walker.mate.GetComponent<Physiology>().SetupMate(walker.GetComponent<Physiology>(), "Sky", 80f, 90f);
		walker.mate.GetComponentInChildren<WolfPelts>().SetPeltTexture(1, 0, walker.mate.transform);
		PlayerRest.AdvanceTimeOfDay((int)TimeOfDayManager.DayTime.dusk, false);
		LoadSaveGame.Save("Evening" + extension);

		PlayerRest.AdvanceTimeOfDay((int)TimeOfDayManager.DayTime.dawn, false);
		SaveDescriptor save = Assert.Single(SaveUtil.SinglePlayerSaves);
		Assert.Equal("Evening", save.PrettyName);
		LoadSaveGame.InitEp2(save);
		walker = LoadLevelAndSpawn(() => Loader.LoadLevel(LoadSaveGame.saveGameFacade), playerPrefab);

		Assert.True(LoadSaveGame.wasLoaded);
		Assert.Equal("Luna", LoadSaveGame.saveGameFacade.pcData.wolf.name);
		Assert.Equal(1, LoadSaveGame.saveGameFacade.pcData.wolf.peltPackageIndex);
		Assert.Equal(new Vector3(40f, 0f, -25f), walker.transform.position);
		Assert.Equal(55f, walker.GetComponent<Physiology>().health);
		Assert.Equal(TimeOfDayManager.DayTime.dusk, TimeOfDayManager.currentDayTime);
		Physiology matePhysiology = walker.mate.GetComponent<Physiology>();
		Assert.Equal("Sky", matePhysiology.ProperName);
		Assert.Equal(80f, matePhysiology.health);
		Assert.Equal(matePosition, walker.mate.transform.position);
		WolfPelts matePelts = walker.mate.GetComponentInChildren<WolfPelts>();
		Assert.Same(matePelts.packages[1].pelts[0], walker.mate.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture);
		Assert.Empty(Engine.Exceptions);
	}

	// The extension the game gives its saves, as the cattle ranch mission names its autosave.
	static string SaveExtension()
	{
		string name = null;
		SaveUtil.saveCallback = (n, toSloughCreek, isCattleRanchAutosave) => name = n;
		new GameObject("Missions").AddComponent<CattleRanchMission>().SetupMission();
		return Path.GetExtension(name);
	}

	// A save file that cannot be read, here one cut off while it was written, is left out of the
	// load list and stays on disk.
	[Fact]
	public void ASaveThatCannotBeReadIsLeftOutOfTheLoadList()
	{
		new GameObject("Game Variant").AddComponent<GameVariantManager>();
		string folder = SaveUtil.GetSavePath(SaveGameCategory.SinglePlayer);
		SaveGameFacade good = SaveGameFacade.NewSave(folder + "Good" + SaveExtension());
		good.pcData = new SaveGameFacade.PCData { wolf = new SaveGameFacade.Wolf { name = "Luna" } };
		good.Persist();
		string text = File.ReadAllText(good.path);
		string cut = folder + "Cut" + SaveExtension();
		File.WriteAllText(cut, text.Substring(0, text.Length / 2));

		SaveDescriptor listed = Assert.Single(SaveUtil.SinglePlayerSaves);
		Assert.Equal("Good", listed.PrettyName);
		Assert.True(File.Exists(cut));
		Assert.Empty(Engine.Exceptions);
	}

	// A pelt picked in the customisation window goes on the wolf shown there and into the record of
	// the wolf being made.
	[Fact]
	public void APeltChosenInTheCustomisationWindowGoesOnTheWolf()
	{
		GameObject wolfPrefab;
		using (Engine.Prefabs())
		{
			wolfPrefab = Wolf("Wolf Player", typeof(WolfFSM), typeof(WolfWalker));
			wolfPrefab.GetComponent<WolfWalker>().lqWolves = new[] { wolfPrefab.transform.Find("Model").gameObject };
		}
		CustomizeWolfWindow window = null;
		GameObject model = null;
		Engine.Build(() =>
		{
			new GameObject("Logo");
			new GameObject("rules");
			new GameObject("Game Variant").AddComponent<GameVariantManager>();
			GameObject preview = new GameObject("Wolf Preview");
			model = new GameObject("Model");
			model.transform.parent = preview.transform;
			model.AddComponent<Animation>();
			model.AddComponent<SkinnedMeshRenderer>();
			model.AddComponent<WolfPelts>();
			WolfPreview turntable = preview.AddComponent<WolfPreview>();
			turntable.wolfPeltsOnPrefab = wolfPrefab.GetComponentInChildren<WolfPelts>();
			turntable.wolfWalkerOnPrefab = wolfPrefab.GetComponent<WolfWalker>();
			window = new GameObject("Wolf Customization Window").AddComponent<CustomizeWolfWindow>();
			window.wolfCamera = new GameObject("Wolf Camera").AddComponent<Camera>();
			window.scarCamera = new GameObject("Scar Camera").AddComponent<Camera>();
			window.wolfPreviewPlane = new GameObject("Preview Plane");
		});
		Engine.Frame();
		window.ToggleGUI();
		Engine.Frame();

		Assert.True(Engine.Click("Coat 1-1"));
		Engine.Frames(2);
		WolfPelts pelts = wolfPrefab.GetComponentInChildren<WolfPelts>();
		Assert.Same(pelts.packages[1].pelts[1], model.GetComponent<SkinnedMeshRenderer>().material.mainTexture);
		Assert.Equal(1, LoadSaveGame.wolfDataFacade.peltPackageIndex);
		Assert.Equal(1, LoadSaveGame.wolfDataFacade.peltIndexInPackage);
		Assert.Empty(Engine.Exceptions);
	}

	// Wolves made from one prefab, as the mate and the pups are, each wear the pelt put on them.
	[Fact]
	public void EachWolfFromAPrefabWearsItsOwnPelt()
	{
		GameObject prefab;
		using (Engine.Prefabs())
		{
			prefab = Wolf("Mate", typeof(MateFSM));
		}

		GameObject first = (GameObject)Object.Instantiate(prefab);
		GameObject second = (GameObject)Object.Instantiate(prefab);
		WolfPelts firstPelts = first.GetComponentInChildren<WolfPelts>();
		firstPelts.SetPeltTexture(1, 1, first.transform);
		firstPelts.SetPeltColor(Color.black, first.transform);
		second.GetComponentInChildren<WolfPelts>().SetPeltTexture(0, 1, second.transform);

		Material firstCoat = first.GetComponentInChildren<SkinnedMeshRenderer>().material;
		Assert.Same(firstPelts.packages[1].pelts[1], firstCoat.mainTexture);
		Assert.Equal(Color.black, firstCoat.color);
		Assert.Same(firstPelts.packages[0].pelts[1], second.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture);
		Assert.Equal(1, firstPelts.packageIndex);
		Assert.Equal(Color.black, firstPelts.peltColor);
		Assert.Empty(Engine.Exceptions);
	}
}
