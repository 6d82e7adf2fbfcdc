/*
 * Exercises the Episode 2 missions and the cattle ranch in scenes built by hand inside
 * Engine.Build rather than loaded from disk. BuildEp2Level lays out the mission objects and swaps
 * the compass and map callbacks for no-ops, MakeDen and MakePlayerWolf add a den and the wolf, and
 * MissionDriver advances the missions each frame. Each mission test disables the wolf's Physiology
 * and CreatureAnimator, runs a frame, then registers the wolf with NetworkController before
 * starting or probing the missions. The ranch tests go through GoToTheRanch, which sets static
 * save and food state before loading the ranch level that BuildRanch fills. Much of that state is
 * static, so it outlives the scene that set it.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionTests : EngineTest
{
	// Plays MissionFSM's part: the missions advance once a frame.
	class MissionDriver : MonoBehaviour
	{
		/// <summary>
		/// BuildEp2Level builds MissionFSM's object inactive, so this Update is the only thing that
		/// advances the missions each frame.
		/// </summary>
		public void Update()
		{
			Ep2MissionManager.UpdateEp2Missions();
		}
	}

	// A player wolf, as far as the missions look at it.
	class PlayerWolf : CreatureFSM
	{
		/// <summary>
		/// Awake runs as soon as the component is added, so Init has run before the first frame.
		/// </summary>
		public void Awake()
		{
			Init(CreatureType.Wolf);
		}

		protected override void UpdateAlive(bool socialEncounterOn)
		{
		}
	}

	/// <summary>
	/// The child is made at the origin and then parented, so it follows the parent wherever the
	/// parent is moved afterwards.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	// The player's wolf, tagged and on the ground; its body and senses are switched off once it is built.
	static Physiology MakePlayerWolf()
	{
		// PlayerWolf is added last, so when its Awake runs Init, the controller, animator and
		// Physiology are already on the object.
		GameObject wolf = new GameObject("Wolf");
		wolf.tag = "Player";
		wolf.AddComponent<CharacterController>();
		wolf.AddComponent<CreatureAnimator>();
		Physiology physiology = wolf.AddComponent<Physiology>();
		wolf.AddComponent<PlayerWolf>();
		return physiology;
	}

	static void MakeDen(string name, Vector3 position)
	{
		// The first den creates the shared Dens parent; any later den is filed under the same
		// object.
		GameObject dens = GameObject.Find("Dens") ?? new GameObject("Dens");
		GameObject den = Child(dens, name);
		den.AddComponent<DenDescriptor>();
		// A kinematic body lets the den's trigger report the wolf entering it without physics ever
		// moving the den.
		den.AddComponent<Rigidbody>().isKinematic = true;
		SphereCollider trigger = Child(den, "Collider").AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		// With radius 5, a wolf placed at (101,0,0) is 1 unit from a den at (100,0,0) and so sits
		// well inside the trigger.
		trigger.radius = 5f;
		Child(den, "MapMarker").AddComponent<MeshRenderer>();
		Child(den, "Perimeter 1");
		Child(den, "Perimeter 2");
		// The position is set last, so every child built at the origin moves with the den to its
		// place.
		den.transform.position = position;
	}

	// The account screen's achievement list, which the manager reads on waking: each achievement's
	// check mark sits in a row beside its description.
	static void AddAchievementManager(GameObject go)
	{
		// The row is a standalone object, and every achievement below is pointed at this one check
		// mark.
		GameObject row = new GameObject("Achievement row");
		Child(row, "Achievement description").AddComponent<Text>();
		Image mark = Child(Child(row, "Check box"), "Check mark").AddComponent<Image>();
		AchievementManager manager = go.AddComponent<AchievementManager>();
		// Reflection walks the manager's public fields; each one of type SimpleAchievement gets
		// the field's name as its id and the shared check mark.
		foreach (FieldInfo field in typeof(AchievementManager).GetFields())
		{
			if (field.FieldType == typeof(SimpleAchievement))
			{
				SimpleAchievement achievement = (SimpleAchievement)field.GetValue(manager);
				achievement.achievementId = field.Name;
				achievement.checkMark = mark;
			}
		}
	}

	// The Episode 2 level's mission objects, and the callbacks that its compass and territory map
	// hand the missions.
	static void BuildEp2Level()
	{
		new GameObject("Dialogs").AddComponent<QuestAlert>();
		new GameObject("NetworkController").AddComponent<NetworkController>();
		GameObject missionManager = new GameObject("MissionManager");
		// The object is deactivated before MissionFSM is added, so the component only receives the
		// direct SetMain and SetSinglePlayer calls.
		missionManager.SetActive(false);
		MissionFSM missionFSM = missionManager.AddComponent<MissionFSM>();
		missionFSM.SetMain();
		missionFSM.SetSinglePlayer();

		GameObject missions = new GameObject("Ep2 Missions");
		missions.AddComponent<Ep2MissionManager>();
		missions.AddComponent<FindDenMission>();
		missions.AddComponent<MarkTerritoryMission>();
		missions.AddComponent<TrainPupsMission>();
		missions.AddComponent<DefendDenMission>();
		missions.AddComponent<GrowPupsMission>();
		missions.AddComponent<FinalJourneyMission>();
		missions.AddComponent<CattleRanchMission>();
		missions.AddComponent<PupManager>();
		missions.AddComponent<WaterBodyManager>();
		AddAchievementManager(missions);
		missions.AddComponent<MissionDriver>();
		new GameObject("Mission Dialogs").AddComponent<Ep2MissionDialog>();
		new GameObject("GUI Hub").AddComponent<InGameGuiHub>();

		GameObject rendezvous = new GameObject("Rendezvous");
		rendezvous.AddComponent<RendezvousDescriptor>();
		Child(rendezvous, "MapMarker");
		Child(rendezvous, "Collider").AddComponent<SphereCollider>().isTrigger = true;

		// These are static delegates, so the no-ops stay in place after this scene is gone;
		// LandmarkForMission simply returns the mission it is given.
		FinalJourneyMission.HideLandmark = landmark => { };
		FinalJourneyMission.ShowLandmark = landmark => { };
		FinalJourneyMission.LandmarkForMission = mission => mission;
		FinalJourneyMission.HideActiveMissionIcon = mission => { };
		MarkTerritoryMission.Display = permanent => { };
	}

	static void FramesUntilShown(string text)
	{
		// Waits at most 600 frames, stopping early once any screen line contains the text.
		for (int i = 0; i < 600 && !Engine.ScreenLines().Exists(l => l.Contains(text)); i++)
		{
			Engine.Frame();
		}
		Assert.Empty(Engine.Exceptions);
		// A text that never appears fails here after the 600 frames, once any exceptions have been
		// reported above.
		Assert.Contains(Engine.ScreenLines(), l => l.Contains(text));
	}

	[Fact]
	public void ChoosingADenMovesTheMissionsFromFindDenToMarkTerritory()
	{
		// Captured from the build lambda so the test can reach the wolf after the scene is built.
		GameObject wolf = null;
		Engine.Build(() =>
		{
			BuildEp2Level();
			MakeDen("DenMarker-Meadow", new Vector3(100f, 0f, 0f));
			wolf = MakePlayerWolf().gameObject;
		});
		// Body and animator are switched off before the first frame runs.
		wolf.GetComponent<Physiology>().enabled = false;
		wolf.GetComponent<CreatureAnimator>().enabled = false;
		Engine.Frame();
		// As the player's wolf does, it joins the players and the river's banks.
		NetworkController.AddPlayer(wolf.GetComponent<CreatureFSM>());
		WaterBodyManager.AddPlayer(wolf.GetComponent<CreatureFSM>());
		// Starts the missions; the first one shows the Find a Den dialog.
		Ep2MissionManager.JumpStart();

		FramesUntilShown("Find a Den");
		// The mission stays inactive until its dialog is dismissed with OK.
		Assert.False(FindDenMission.Main.MissionIsActive);
		Assert.True(Engine.Click("OK"));
		Engine.Frame();
		Assert.True(FindDenMission.Main.MissionIsActive);

		// This puts the wolf 1 unit from the den, inside its trigger, which brings up the den
		// choice.
		wolf.transform.position = new Vector3(101f, 0f, 0f);
		FramesUntilShown("Make this my den");
		Assert.True(Engine.Click("Make this my den"));
		Engine.Frame();
		Assert.Equal("DenMarker-Meadow", Ep2MissionManager.RegisteredDen);
		Assert.True(FindDenMission.DenSelected);

		FramesUntilShown("Mark Your Territory");
		Assert.True(FindDenMission.Main.MissionHasExitedOnce);
		Assert.Same(MarkTerritoryMission.Main, Ep2MissionManager.CurrentMission);
		Assert.False(MarkTerritoryMission.Main.MissionIsActive);
		Assert.True(Engine.Click("OK"));
		Engine.Frames(2);
		Assert.True(MarkTerritoryMission.Main.MissionIsActive);
		Assert.Equal("FFmmmmm", Ep2MissionManager.EncodedMissionStatus);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TerritoryMarksCountForMoreOnceThePackReachesTheNextMarkingLevel()
	{
		// Unlike MakePlayerWolf, this wolf gets neither the Player tag nor a CharacterController.
		Physiology player = null;
		Engine.Build(() =>
		{
			BuildEp2Level();
			MakeDen("DenMarker-Meadow", Vector3.zero);
			GameObject wolf = new GameObject("Wolf");
			wolf.AddComponent<CreatureAnimator>();
			player = wolf.AddComponent<Physiology>();
			wolf.AddComponent<PlayerWolf>();
		});
		// The wolf only carries the pack's experience here: its body and senses stay still.
		player.enabled = false;
		player.GetComponent<CreatureAnimator>().enabled = false;
		Engine.Frame();
		NetworkController.AddPlayer(player.GetComponent<CreatureFSM>());
		// Two marking levels: from 0 experience the center multiplier is 1, and from 1000 it is 2.
		MarkTerritoryMission.Main.MarkingLevels = new TerritoryMarkingLevels_[]
		{
			new TerritoryMarkingLevels { minExperience = 1000, peeCenterMultiplier = 2f, peeEdgeMultiplier = 1f },
			new TerritoryMarkingLevels { minExperience = 0, peeCenterMultiplier = 1f, peeEdgeMultiplier = 0.5f },
		};
		// As a loaded game does, the den is registered by name.
		Ep2MissionManager.RegisteredDen = "DenMarker-Meadow";

		// Marks a point about 2.24 units from the den, which stands at the origin.
		MarkTerritoryMission.Main.RegisterPee(new Vector3(1f, 0f, 2f), 0, false);
		DenTerritory territory = MarkTerritoryMission.Territory;
		float novice = territory.TotalTerritoryQuality;
		Assert.True(novice > 0f);

		player.Experience = 999;
		// Called after every experience change, before the total is read again.
		territory.ResetCalculationOptimisation();
		// At 999 experience only the level starting at 0 applies, so the total is unchanged.
		Assert.Equal(novice, territory.TotalTerritoryQuality);

		player.Experience = 1000;
		territory.ResetCalculationOptimisation();
		// At 1000 the center multiplier rises from 1 to 2, so the total doubles; it is compared to
		// 5 decimal places.
		Assert.Equal(2f * novice, territory.TotalTerritoryQuality, 5);
		Assert.Empty(Engine.Exceptions);
	}

	// Experience past the secret den's level opens that den as soon as the pack gains it.
	[Fact]
	public void ExperiencePastTheSecretDensLevelOpensThatDen()
	{
		Physiology player = null;
		GameObject secretDen = null;
		Engine.Build(() =>
		{
			BuildEp2Level();
			MakeDen("DenMarker-Secret", new Vector3(100f, 0f, 0f));
			secretDen = GameObject.Find("DenMarker-Secret");
			// The flag is set during the build, before the missions ever look at the den.
			secretDen.GetComponent<Den>().unlockableDenSite = true;
			player = MakePlayerWolf();
		});
		player.enabled = false;
		player.GetComponent<CreatureAnimator>().enabled = false;
		Engine.Frames(2);
		NetworkController.AddPlayer(player.GetComponent<CreatureFSM>());
		Ep2MissionManager.JumpStart();
		Assert.False(secretDen.activeSelf);

		// One point past unlockFourthDen; the den opens on the assignment itself, with no frame
		// run in between.
		player.Experience = Ep2MissionManager.Main.experienceLevels.unlockFourthDen + 1;
		Assert.True(secretDen.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	// Scene 4: the ranch's wolf, a calf in front of it, the ranch and its info dialog.
	static SimpleWolfController BuildRanch()
	{
		new GameObject("Terrain").AddComponent<Terrain>();
		new GameObject("Ground").AddComponent<GroundHeightManager>();
		// A single axis button, Stalk, with no inversion.
		AxisButtons axisButtons = new GameObject("Axis Buttons").AddComponent<AxisButtons>();
		axisButtons.axisButtonNames = new[] { "Stalk" };
		axisButtons.axisButtonInversions = new[] { false };
		AddAchievementManager(new GameObject("Achievements"));
		new GameObject("Game Variant").AddComponent<GameVariantManager>();

		GameObject player = new GameObject("Wolf");
		player.tag = "Player";
		player.AddComponent<CharacterController>();
		GameObject body = Child(player, "Wolf body");
		body.AddComponent<Animation>();
		WolfPelts pelts = player.AddComponent<WolfPelts>();
		// One pelt package holding one 8 by 8 texture.
		pelts.packages = new[] { new WolfPeltPackage() };
		pelts.packages[0].pelts = new[] { new Texture2D(8, 8) };
		SimpleWolfController wolf = player.AddComponent<SimpleWolfController>();
		wolf.lqWolves = new[] { body };
		wolf.joystick = new GameObject("Joystick").AddComponent<VCAnalogJoystickGuiTexture>();
		wolf.actionButton = new GameObject("Action").AddComponent<VCButtonGuiTexture>();
		wolf.actionButtonTextSwapper = wolf.actionButton.gameObject.AddComponent<TextSwapper>();
		wolf.extraFoodBG = new Texture2D(200, 40);
		wolf.shakeMagnitude = 1f;

		GameObject calf = new GameObject("Calf");
		calf.AddComponent<Animation>();
		Child(calf, "Outer Area").AddComponent<MeshRenderer>();
		calf.AddComponent<CalfController>();
		// The calf sits 1 unit ahead of the wolf along z, at a height of 1.
		calf.transform.position = new Vector3(0f, 1f, 1f);

		new GameObject("Cattle Ranch").AddComponent<CattleRanch>();
		new GameObject("Info Dialog").AddComponent<InfoDialog>();
		return wolf;
	}

	// The title screen readies loading for a single player game; CattleRanchMission has autosaved
	// in Slough Creek. Then the ranch is loaded, with what CattleRanchMission keeps of the wolf.
	static SimpleWolfController GoToTheRanch(float wolfFood, float extraFood)
	{
		// Loading is readied for a single player game before the save callback is replaced.
		LoadSaveGame.Init(false);
		GlobalStated.CurrentSaveCategory = SaveGameCategory.SinglePlayer;
		// The mission names its autosave; the file is written here as LoadSaveGame.Save would write it in the level.
		SaveUtil.saveCallback = (name, toSloughCreek, isCattleRanchAutosave) =>
		{
			SaveGameFacade autosave = SaveGameFacade.NewSave(SaveUtil.SavePath + name);
			autosave.pcData = new SaveGameFacade.PCData();
			autosave.pcData.wolf = new SaveGameFacade.Wolf();
			autosave.pcData.wolf.name = "Luna";
			autosave.locationIndex = 1;
			autosave.isCattleRanchAutosave = isCattleRanchAutosave;
			autosave.Persist();
		};
		// SetupMission runs with the replacement callback already in place.
		new GameObject("Missions").AddComponent<CattleRanchMission>().SetupMission();
		LoadSaveGame.wolfDataFacade = WolfDataFacade.NewWolf(SaveUtil.GetSavePath(SaveGameCategory.WolfData) + "Luna.wolf");

		SimpleWolfController wolf = null;
		// Slough Creek has no build action, so going back to it loads an empty scene.
		Engine.RegisterLevel(Loader.slough, "Slough Creek", null);
		// The ranch's build action stores the new wolf in the local variable that this method
		// returns.
		Engine.RegisterLevel(Loader.ranch, "Cattle Ranch", () => wolf = BuildRanch());
		// Set before the ranch loads; the test then expects the ranch wolf to start with these
		// values.
		CattleRanch.savedWolfFood = wolfFood;
		CattleRanch.savedExtraFood = extraFood;
		Loader.LoadLevel(Loader.ranch);
		Engine.Frames(2);
		Assert.Equal(Loader.ranch, Application.loadedLevel);
		// Dismisses the ranch's info dialog before play begins.
		Assert.True(Engine.Click("OK"));
		Engine.Frame();
		return wolf;
	}

	[Fact]
	public void TheWolfTakesItsFoodToTheCattleRanchAndBack()
	{
		SimpleWolfController wolf = GoToTheRanch(0.6f, 1f);
		Assert.Equal(0.6f, wolf.WolfFood);
		Assert.Equal(1f, wolf.ExtraFood);

		// A cow kicks the wolf; then it kills the calf and eats it in three bites.
		CattleRanch.PlayerKicked();
		// One kick takes 0.25, so 0.6 becomes 0.35.
		Assert.Equal(0.35f, wolf.WolfFood, 5);
		// Four presses, each followed by 70 frames: the kill and then the three bites.
		for (int bite = 0; bite < 4; bite++)
		{
			Engine.HoldKey("Bite", 1);
			Engine.Frames(70);
		}
		Assert.True(CattleRanch.IsCalfKilled());
		Assert.Equal(1f, wolf.WolfFood);
		Assert.True(wolf.ExtraFood > 1f);
		FramesUntilShown("You have eaten the calf");
		float extraFood = wolf.ExtraFood;

		Assert.True(Engine.Click("OK"));
		Engine.Frames(2);
		// OK on the eating dialog returns the game to Slough Creek and stores the wolf's food.
		Assert.Equal(Loader.slough, Application.loadedLevel);
		Assert.Equal(1f, CattleRanch.savedWolfFood);
		Assert.Equal(extraFood, CattleRanch.savedExtraFood);
		Assert.False(CattleRanch.diedOnLastVisit);
		// Slough Creek's options menu loads this save once the wolf is back, with the kept food.
		Assert.True(LoadSaveGame.saveDescriptor.isCattleRanchAutosave);
		Assert.True(LoadSaveGame.saveGameFacade.isCattleRanchAutosave);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AWolfKickedToDeathAtTheRanchGoesHomeWithoutTheRanchsHealth()
	{
		// Starting from 0.3, the first kick leaves 0.05 and the second brings food to 0, the value
		// asserted below.
		SimpleWolfController wolf = GoToTheRanch(0.3f, 0f);
		CattleRanch.PlayerKicked();
		CattleRanch.PlayerKicked();
		Assert.Equal(0f, wolf.WolfFood);
		Assert.True(CattleRanch.diedOnLastVisit);
		// A cow's kick after the wolf went down changes nothing.
		CattleRanch.PlayerKicked();
		FramesUntilShown("The cows have kicked you too hard");

		Assert.True(Engine.Click("OK"));
		Engine.Frames(2);
		Assert.Equal(Loader.slough, Application.loadedLevel);
		// The death flag stays set after the return to Slough Creek.
		Assert.True(CattleRanch.diedOnLastVisit);
		Assert.Empty(Engine.Exceptions);
	}
}
