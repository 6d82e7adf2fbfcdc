using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class Episode2Tests : EngineTest, IDisposable
{
	readonly string services = Environment.GetEnvironmentVariable("GAME_SERVICES");

	// The game's web services stay out of these games: nothing answers at their address.
	public Episode2Tests()
	{
		Environment.SetEnvironmentVariable("GAME_SERVICES", "http://127.0.0.1:1");
	}

	void IDisposable.Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_SERVICES", services);
		Dispose();
	}

	static void Title()
	{
		Program.RegisterLevels();
		Engine.LoadLevelNow(0);
		Engine.Frames(200);
	}

	static void Click(string text, int frames)
	{
		Assert.True(Engine.Click(text), "No control " + text);
		Engine.Frames(frames);
	}

	static void SaveFromOptions(string name)
	{
		Engine.HoldKey("Options", 1);
		Engine.Frames(2);
		Click("Save Game", 2);
		Engine.Type(name);
		Engine.Frames(2);
		Click("Save", 2);
	}

	static void LoadFromTitle(string save)
	{
		Click("Single Player", 2);
		Click("Load Saved Game", 2);
		Click(save, 2);
		Click("Load", 120);
	}

	// A game saved at Amethyst Mountain, given a mate and a place, loaded from the title.
	static void LoadAmethystWithMate(Vector3 place)
	{
		LevelTests.NewGameAtAmethyst();
		SaveFromOptions("Paired");
		EditSave("Paired", save =>
		{
			save.pcData.wolf.location = place;
			GiveMate(save);
		});
		Click("Main Menu", 200);
		LoadFromTitle("Paired");
	}

	static void GiveMate(SaveGameFacade save)
	{
		save.pcData.mate = new SaveGameFacade.MateData { wolf = new SaveGameFacade.Wolf { name = "Willow", sex = Sex.Female, health = 100f, energy = 100f } };
		save.pcData.haveMate = true;
	}

	static void EditSave(string name, Action<SaveGameFacade> edit)
	{
		string file = Directory.GetFiles(SaveUtil.GetSavePath(SaveGameCategory.SinglePlayer), name + ".*").Single();
		SaveGameFacade save = SaveGameFacade.ReadSave(file);
		edit(save);
		save.Persist();
	}

	// A game saved at Amethyst and moved to Slough Creek with the given mission status, loaded from the title.
	static void LoadSloughCreek(string missionStatus)
	{
		LevelTests.NewGameAtAmethyst();
		SaveFromOptions("Creek");
		EditSave("Creek", save =>
		{
			save.locationIndex = 1;
			save.missionStatus = missionStatus;
			save.pcData.wolf.location = new Vector3(900f, 0f, 1100f);
			GiveMate(save);
		});
		Click("Main Menu", 200);
		LoadFromTitle("Creek");
	}

	// The opening dialog, the fly-in skipped with a bite, then Episode 2's first mission dialog.
	static void PassTheOpening()
	{
		Click("OK", 2);
		Engine.HoldKey("Bite", 1);
		Engine.Frames(300);
	}

	static void Walk(int frames)
	{
		Engine.HoldAxis("Vertical", 1f, frames);
		Engine.Frames(frames + 60);
	}

	static string[] Screen()
	{
		return Engine.ScreenLines().ToArray();
	}

	// At Amethyst Mountain the wolf with its mate walks into the way to Slough Creek and is asked; on yes the game
	// is saved for the journey and loaded at Slough Creek, where the wolf and its mate start Episode 2 at the spawn.
	[Fact]
	public void TheWolfWithItsMateTravelsToSloughCreek()
	{
		LoadAmethystWithMate(new Vector3(1000f, 0f, 1030f));
		Click("OK", 30);
		Click("Close", 2);
		Engine.HoldKey("Bite", 1);
		Engine.Frames(300);
		Walk(300);
		Assert.Contains("Label: Slough Creek []", Screen());
		Click("Yes", 200);
		Assert.Equal(Loader.slough, Application.loadedLevel);
		Assert.Equal(WQEpisode.Ep2, GlobalStated.CurrentEpisode);
		Assert.Equal(GameObject.Find("WolfPlayerSpawn").transform.position, WolfWalker.singleton.transform.position);
		Assert.Equal("Willow", WolfWalker.singleton.mate.GetComponent<Physiology>().ProperName);
		Assert.True(SaveGameFacade.ReadSave(Directory.GetFiles(SaveUtil.GetSavePath(SaveGameCategory.SinglePlayer), "Autosave-slough-*").Single())
			.transitionToSloughCreek);
		PassTheOpening();
		Assert.Contains("Label: Find a Den []", Screen());
		Assert.Empty(Engine.Exceptions);
	}

	// A game saved in spring at Slough Creek, with the den chosen and the pups born, loaded from the title.
	static void LoadSpring(Vector3 place, float health, string missionStatus = "FtMMMMM")
	{
		LevelTests.NewGameAtAmethyst();
		SaveFromOptions("Creek");
		EditSave("Creek", save =>
		{
			save.locationIndex = 2;
			save.missionStatus = missionStatus;
			save.den = "DenMarker-SaddleMeadows";
			save.pcData.wolf.location = place;
			save.pcData.wolf.health = health;
			GiveMate(save);
		});
		Click("Main Menu", 200);
		LoadFromTitle("Creek");
		PassTheOpening();
		Click("OK", 60);
	}

	// In spring the wolf walks into the Cattle Entry Sphere; the game autosaves and loads the ranch, where the
	// wolf sneaks up on the calf, bites it and eats, and leaving brings it back to Slough Creek with the food gained.
	[Fact]
	public void TheCattleRanchFeedsTheWolfThatComesBackToSloughCreek()
	{
		LoadSpring(new Vector3(1300f, 0f, 1200f), 50f);
		Walk(600);
		Assert.Contains("Label: Cattle Ranch []", Screen());
		Click("OK", 400);
		Assert.Equal(Loader.ranch, Application.loadedLevel);
		Assert.Contains(SaveUtil.CachedDescriptors, d => d.isCattleRanchAutosave);
		SimpleWolfController wolf = UnityEngine.Object.FindObjectOfType<SimpleWolfController>();
		Assert.Equal(0.5f, wolf.WolfFood);
		Click("OK", 2);
		Walk(392);
		for (int i = 0; i < 4; i++)
		{
			Engine.HoldKey("Bite", 1);
			Engine.Frames(150);
		}
		Assert.True(CattleRanch.IsCalfKilled());
		Assert.Equal(1f, wolf.WolfFood);
		Assert.True(wolf.ExtraFood > 1f);
		float extraFood = wolf.ExtraFood;
		Engine.Frames(300);
		Assert.Contains("Label: You have eaten the calf. Time to head back home.", Screen());
		Click("OK", 300);
		Assert.Equal(Loader.slough, Application.loadedLevel);
		Physiology physiology = WolfWalker.singleton.GetComponent<Physiology>();
		Assert.Equal(100f, physiology.health);
		Assert.Equal(extraFood, physiology.ExtraFood, 3);
		Assert.Empty(Engine.Exceptions);
	}

	// In Grow Pups, feeding the last light pup to its full weight ends the mission and Final Journey waits
	// for the map's Start Journey; once the family stands together at the rendezvous site the journey is complete,
	// and its closing dialog ends the game.
	[Fact]
	public void GrownPupsSetOutOnTheFinalJourneyToTheRendezvous()
	{
		LevelTests.NewGameAtAmethyst();
		SaveFromOptions("Creek");
		EditSave("Creek", save =>
		{
			save.locationIndex = 2;
			save.missionStatus = "FTMDggg";
			save.den = "DenMarker-SaddleMeadows";
			save.pcData.wolf.location = new Vector3(900f, 0f, 1178f);
			save.pcData.wolf.ExtraFood = 3f;
			save.pups = new System.Collections.ArrayList(new[] { 15f, 15f, 15f, 14f }.Select((w, i) =>
				new SaveGameFacade.Wolf { name = "Pup " + i, sex = Sex.Male, health = w < 15f ? 60f : 100f, weight = w }).ToArray());
			GiveMate(save);
		});
		Click("Main Menu", 200);
		LoadFromTitle("Creek");
		PassTheOpening();
		Assert.Contains("Label: Grow Your Pups []", Screen());
		Click("OK", 300);
		PupFSM pup = PupManager.Pups.Single(p => p.Weight < 15f);
		WolfWalker.singleton.transform.position = pup.transform.position + Vector3.back * 1.5f;
		WolfWalker.singleton.transform.rotation = Quaternion.identity;
		Engine.Frames(2);
		Engine.HoldKey("Feed", 1);
		Engine.Frames(900);
		Assert.True(pup.Weight >= 15f);
		Assert.Same(FinalJourneyMission.Main, Ep2MissionManager.CurrentMission);
		Assert.Contains("Label: The Final Journey []", Screen());
		Click("OK", 60);
		Engine.HoldKey("Map Toggle", 1);
		Engine.Frames(5);
		Click("Start Journey", 300);
		Assert.Contains("Label: The Journey Begins []", Screen());
		Click("OK", 60);
		Assert.True(FinalJourneyMission.Main.MissionIsActive);
		Assert.Equal("FTMDGj*", Ep2MissionManager.EncodedMissionStatus);

		// The walk itself is long: the family is put at the site, as if it had followed the wolf there.
		Vector3 site = GameObject.Find("Rendezvous").transform.position;
		foreach (CreatureFSM member in PupManager.Pups.Cast<CreatureFSM>().Concat(new[] { PupManager.Mate, NetworkController.GetLocalPlayer() }))
		{
			member.transform.position = site + new Vector3(UnityEngine.Random.Range(-3f, 3f), 0f, UnityEngine.Random.Range(-3f, 3f));
		}
		Engine.Frames(120);
		Assert.Contains("Label: At Rendezvous []", Screen());
		Assert.True(FinalJourneyMission.Main.JourneyComplete);
		// The camera spirals up over the family, and the last dialog ends the game at the title.
		Engine.Frames(1200);
		Assert.Contains("Label: Journey's End []", Screen());
		Click("OK", 200);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Empty(Engine.Exceptions);
	}

	// The saved progress picks the mission to go on with, in the missions' order; a save past Find Den has its den and
	// territory, and one past Mark Territory is in spring.
	[Theory]
	[InlineData("FFmmmmm", typeof(MarkTerritoryMission), false)]
	[InlineData("Ft", typeof(MarkTerritoryMission), true)]
	[InlineData("FtMMMMM", typeof(TrainPupsMission), true)]
	[InlineData("FTMdddd", typeof(DefendDenMission), true)]
	[InlineData("FTMDggg", typeof(GrowPupsMission), true)]
	public void ASavedGameGoesOnWithTheNextMission(string missionStatus, Type mission, bool spring)
	{
		LoadSpring(new Vector3(900f, 0f, 1170f), 100f, missionStatus);
		Engine.Frames(300);
		Assert.IsType(mission, Ep2MissionManager.CurrentMission);
		Assert.Equal(spring, LandscapeQualityManager.Main.IsSpring());
		Assert.Equal(4, MarkTerritoryMission.Territory.Wedges.Count);
		Assert.Empty(Engine.Exceptions);
	}

	// In a networked Raise Pups game at Slough Creek: the den the wolf chooses is put to the pack's vote on the
	// master; the master's own yes, with no one else left to vote, registers it and Mark Territory follows.
	[Fact]
	public void TheDenChosenInAPackGameIsVotedIn()
	{
		Title();
		UnityEngine.Object.FindObjectOfType<GameVariantManager>().multiplayerRequiresLogin = false;
		Lexicon.SetBank("online");
		Lexicon.PopulateBadWords("grr");
		Lexicon.Populate("wolf,pack");
		RulesGUI.TextToShow = "Be kind.\nPlay fair.";
		Splash.lexiconInit = true;
		Engine.Frame();
		foreach (string click in new[] { "Multiplayer", "I agree", "Start New Game", "Continue", "Raise Pups" })
		{
			Click(click, 2);
		}
		Click("Create Game", 1);
		Engine.Type("Howlers");
		Engine.Frames(2);
		Click("Start Game", 300);
		Assert.Equal(Loader.slough, Application.loadedLevel);
		Click("OK", 30);
		Click("Close", 300);
		Assert.Contains("Label: Find a Den []", Screen());
		Click("OK", 60);
		Walk(600);
		Click("Make this my den", 600);
		Assert.Equal("DenMarker-SaddleMeadows", Ep2MissionManager.RegisteredDen);
		Assert.Same(MarkTerritoryMission.Main, Ep2MissionManager.CurrentMission);
		Assert.Empty(Engine.Exceptions);
	}

	// Howls with the pups raise the pack's affinity; when it is full Train Pups ends and Defend Den begins,
	// its first raid waiting on the mission timer. When the breather runs out, coyotes come from beyond the den and
	// make for the pups there.
	[Fact]
	public void HowlingWithThePupsEndsTrainPupsAndDefendDenBegins()
	{
		LoadSpring(new Vector3(900f, 0f, 1170f), 100f);
		// No hint holds the breather up.
		UnityEngine.Object.FindObjectOfType<QuestAlert>().ShowTutorials(false);
		Assert.Same(TrainPupsMission.Main, Ep2MissionManager.CurrentMission);
		Engine.HoldKey("Howl", 1);
		Engine.Frames(150);
		Assert.True(PupManager.PackAffinity > 0.1f);
		for (int i = 0; i < 7; i++)
		{
			Engine.HoldKey("Howl", 1);
			Engine.Frames(150);
		}
		Engine.Frames(600);
		Assert.Same(DefendDenMission.Main, Ep2MissionManager.CurrentMission);
		Assert.Equal("FTMdddd", Ep2MissionManager.EncodedMissionStatus);
		Assert.Contains("Label: Defend Your Den []", Screen());
		Click("OK", 600);
		Assert.True(DefendDenMission.Main.MissionIsActive);
		Assert.Contains("Breather", DefendDenMission.Main.ToString());
		Engine.Frames(4830);
		Assert.Contains("CoyoteRaid", DefendDenMission.Main.ToString());
		Vector3 den = GameObject.Find("DenMarker-SaddleMeadows").transform.position;
		Flock raid = UnityEngine.Object.FindObjectsOfType<Flock>().Single(f => f.name.StartsWith("Coyote"));
		Assert.InRange(Vector3.Distance(raid.transform.position, den), 59f, 61f);
		Engine.Frames(1800);
		Assert.All(raid.Members, coyote => Assert.InRange(Vector3.Distance(coyote.transform.position, den), 0f, PupManager.MaxDenDistance));
		Assert.Empty(Engine.Exceptions);
	}

	// By a hungry pup at the den the wolf's Feed brings up food that the pup eats and grows on; Bite picks the pup
	// up, the pup hangs from the wolf's head as it walks, and Bite again puts it down there. The pup's button shows its
	// name.
	[Fact]
	public void TheWolfFeedsCarriesAndPutsDownAPup()
	{
		LoadSpring(new Vector3(900f, 0f, 1178f), 100f);
		Physiology wolf = WolfWalker.singleton.GetComponent<Physiology>();
		wolf.ExtraFood = 3f;
		PupFSM pup = PupManager.Pups[0];
		pup.GetPhysiology().Health = 50f;
		Engine.Frames(200);
		Assert.Contains("Label: Your Pups Are Hungry []", Screen());
		Click("OK", 10);
		Assert.Equal(pup.GetPhysiology().ProperName, PupManager.PuppyButtons[0].nameLine.text);
		Assert.InRange(Vector3.Distance(pup.transform.position, GameObject.Find("DenMarker-SaddleMeadows").transform.position), 0f, PupManager.MaxDenDistance);
		WolfWalker.singleton.transform.position = pup.transform.position + Vector3.back * 1.5f;
		WolfWalker.singleton.transform.rotation = Quaternion.identity;
		Engine.Frames(2);
		Engine.HoldKey("Feed", 1);
		Engine.Frames(480);
		Assert.Equal(7f, pup.Weight, 1);
		Assert.Equal(100f, pup.GetPhysiology().Health);
		Assert.Equal(2f, wolf.ExtraFood, 1);
		WolfWalker.singleton.transform.position = pup.transform.position + Vector3.back * 1.5f;
		Engine.Frames(2);
		Engine.HoldKey("Bite", 1);
		Engine.Frames(120);
		Assert.True(pup.IsBeingCarried());
		Vector3 start = WolfWalker.singleton.transform.position;
		Engine.HoldAxis("Vertical", 1f, 300);
		Engine.Frames(300);
		Transform head = WolfWalker.singleton.transform.Find("Wolf Body/head");
		Assert.InRange(Vector3.Distance(WolfWalker.singleton.transform.position, start), 10f, 30f);
		Assert.InRange(Vector3.Distance(pup.transform.position, head.position), 0f, 0.5f);
		Engine.HoldKey("Bite", 1);
		Engine.Frames(120);
		Assert.False(pup.IsBeingCarried());
		Assert.InRange(Vector3.Distance(pup.transform.position, WolfWalker.singleton.transform.position), 0f, 2f);
		Assert.Empty(Engine.Exceptions);
	}

	// A hungry pup a few metres from the wolf with food stops its play and begs facing the wolf, rather than wandering off.
	[Fact]
	public void AHungryPupBegsFromTheWolfWithFood()
	{
		LoadSpring(new Vector3(900f, 0f, 1178f), 100f);
		WolfWalker.singleton.GetComponent<Physiology>().ExtraFood = 3f;
		PupFSM pup = PupManager.Pups[0];
		pup.GetPhysiology().Health = 50f;
		Engine.Frames(200);
		Click("OK", 2);
		WolfWalker.singleton.transform.position = pup.transform.position + Vector3.back * 3f;
		BegState beg = pup.GetComponent<BegState>();
		// The wolf keeps up with the pup until its current play ends.
		for (int i = 0; i < 900 && !pup.IsInState(beg); i++)
		{
			Vector3 away = WolfWalker.singleton.transform.position - pup.transform.position;
			WolfWalker.singleton.transform.position = pup.transform.position + new Vector3(away.x, 0f, away.z).normalized * 3f;
			Engine.Frames(1);
		}
		Engine.Frames(120);
		Assert.True(pup.IsInState(beg));
		Vector3 toWolf = WolfWalker.singleton.transform.position - pup.transform.position;
		Assert.InRange(Vector3.Angle(pup.transform.forward, new Vector3(toWolf.x, 0f, toWolf.z)), 0f, 20f);
		Assert.InRange(toWolf.magnitude, 0f, 5f);
		Assert.Empty(Engine.Exceptions);
	}

	// The wolf's Wag Tail by the pups: a pup near it turns to the wolf and wags, then goes back to its play.
	[Fact]
	public void APupWagsWithTheWolfThatWagsBesideIt()
	{
		LoadSpring(new Vector3(900f, 0f, 1178f), 100f);
		PupFSM pup = PupManager.Pups[0];
		WolfWalker.singleton.transform.position = pup.transform.position + Vector3.back * 3f;
		Engine.Frames(2);
		Engine.HoldAxis("Wag Tail", 1f, 1);
		Engine.Frames(2);
		WagWithParentState wag = pup.GetComponent<WagWithParentState>();
		Assert.True(pup.IsInState(wag));
		Animation body = pup.GetComponentInChildren<Animation>();
		for (int i = 0; i < 120 && !body.IsPlaying("Tail_motion"); i++)
		{
			Engine.Frames(1);
		}
		Assert.True(body.IsPlaying("Tail_motion"));
		Vector3 toWolf = WolfWalker.singleton.transform.position - pup.transform.position;
		Assert.InRange(Vector3.Angle(pup.transform.forward, new Vector3(toWolf.x, 0f, toWolf.z)), 0f, 20f);
		Engine.Frames(120);
		Assert.False(pup.IsInState(wag));
		Assert.Empty(Engine.Exceptions);
	}

	// The wolf that locks on an elk asks its mate for help: the mate runs to the elk and bites it, and the elk loses
	// health while the wolf only watches.
	[Fact]
	public void TheMateBitesTheElkThatTheWolfLocksOn()
	{
		LoadAmethystWithMate(new Vector3(1030f, 0f, 1000f));
		Click("OK", 30);
		Click("Close", 2);
		Engine.HoldKey("Bite", 1);
		Engine.Frames(300);
		MateFSM mate = WolfWalker.singleton.mate.GetComponent<MateFSM>();
		mate.transform.position = WolfWalker.singleton.transform.position + new Vector3(2f, 0f, -2f);
		HuntElkState hunt = mate.GetComponent<HuntElkState>();
		for (int i = 0; i < 80 && !mate.IsInState(hunt); i++)
		{
			Engine.HoldAxis("Vertical", 1f, 30);
			Engine.Frames(30);
			Engine.HoldKey("Bite", 1);
			Engine.Frames(30);
			if (Engine.Click("OK"))
			{
				Engine.Frames(2);
			}
		}
		Assert.True(mate.IsInState(hunt));
		Physiology elk = Cursor3D.hoverCreature;
		Engine.Frames(120);
		float health = elk.health;
		Engine.Frames(1800);
		Assert.True(elk.health < health);
		Assert.Empty(Engine.Exceptions);
	}

	// The wolf's Wag Tail beside its mate: the mate stops following and wags.
	[Fact]
	public void TheMateWagsWithTheWolfThatWagsBesideIt()
	{
		LoadAmethystWithMate(new Vector3(1030f, 0f, 1000f));
		Click("OK", 30);
		Click("Close", 2);
		MateFSM mate = WolfWalker.singleton.mate.GetComponent<MateFSM>();
		mate.transform.position = WolfWalker.singleton.transform.position + new Vector3(2f, 0f, -2f);
		Engine.Frames(2);
		Engine.HoldAxis("Wag Tail", 1f, 1);
		Engine.Frames(2);
		Assert.True(mate.IsInState(mate.GetComponent<WagState>()));
		Animation body = mate.GetComponentInChildren<Animation>();
		for (int i = 0; i < 120 && !body.IsPlaying("Tail_motion"); i++)
		{
			Engine.Frames(1);
		}
		Assert.True(body.IsPlaying("Tail_motion"));
		Assert.Empty(Engine.Exceptions);
	}

	// At the den the mate sent after an elk bites it to death, then leaves its kill for its chores by the den.
	[Fact]
	public void TheMateThatKillsAnElkGoesBackToItsChoresAtTheDen()
	{
		LoadSpring(new Vector3(900f, 0f, 1175f), 100f);
		UnityEngine.Object.FindObjectOfType<QuestAlert>().ShowTutorials(false);
		MateFSM mate = WolfWalker.singleton.mate.GetComponent<MateFSM>();
		ElkFSM elk = null;
		for (int i = 0; i < 600 && elk == null; i++)
		{
			Engine.Frames(1);
			elk = UnityEngine.Object.FindObjectOfType<ElkFSM>();
		}
		Physiology prey = elk.GetPhysiology();
		prey.Health = 10f;
		mate.transform.position = elk.transform.position + new Vector3(2f, 0f, 0f);
		mate.HelpWith(elk);
		HuntElkState hunt = mate.GetComponent<HuntElkState>();
		Assert.True(mate.IsInState(hunt));
		for (int i = 0; i < 1800 && !prey.Dead; i++)
		{
			Engine.Frames(1);
		}
		Assert.True(prey.Dead);
		Engine.Frames(300);
		Assert.False(mate.IsInState(hunt));
		Assert.Empty(Engine.Exceptions);
	}

	// A pup that strays beyond the den's reach walks back to the den and plays there again.
	[Fact]
	public void APupFarFromTheDenWalksBackAndPlaysAgain()
	{
		LoadSpring(new Vector3(900f, 0f, 1175f), 100f);
		UnityEngine.Object.FindObjectOfType<QuestAlert>().ShowTutorials(false);
		PupFSM pup = PupManager.Pups[0];
		ReturnToDenState back = pup.GetComponent<ReturnToDenState>();
		pup.transform.position = PupManager.PupDropTarget.position + new Vector3(-PupManager.MaxDenDistance - 5f, 0f, 0f);
		Engine.Frames(30);
		Assert.True(pup.IsInState(back));
		for (int i = 0; i < 1800 && pup.IsInState(back); i++)
		{
			Engine.Frames(1);
		}
		Assert.False(pup.IsInState(back));
		Assert.InRange(Vector3.Distance(pup.transform.position, PupManager.PupDropTarget.position), 0f, PupManager.MaxDenDistance);
		Assert.Empty(Engine.Exceptions);
	}

	// At the den a mate with no food goes off to the den's hunting grounds, and comes back with food to a hungry pup.
	[Fact]
	public void TheMateHuntsAwayFromTheDenAndComesBackToFeedAPup()
	{
		LoadSpring(new Vector3(900f, 0f, 1175f), 100f);
		UnityEngine.Object.FindObjectOfType<QuestAlert>().ShowTutorials(false);
		MateFSM mate = WolfWalker.singleton.mate.GetComponent<MateFSM>();
		Vector3 den = GameObject.Find("DenMarker-SaddleMeadows").transform.position;
		mate.transform.position = den + new Vector3(3f, 0f, 0f);
		float farthest = 0f;
		for (int i = 0; i < 2400 && mate.GetPhysiology().ExtraFood < 1f; i++)
		{
			Engine.Frames(1);
			farthest = Mathf.Max(farthest, Vector3.Distance(mate.transform.position, den));
		}
		Assert.InRange(farthest, 30f, 100f);
		PupFSM pup = PupManager.Pups[0];
		pup.GetPhysiology().Health = 50f;
		Engine.Frames(200);
		Click("OK", 2);
		for (int i = 0; i < 1800 && mate.GetPhysiology().ExtraFood > 0f; i++)
		{
			Engine.Frames(1);
		}
		Assert.Equal(100f, pup.GetPhysiology().Health);
		Assert.Equal(0f, mate.GetPhysiology().ExtraFood);
		Assert.Empty(Engine.Exceptions);
	}

	// Two pups play together: the one that picks a wrestle takes a pup near it that is looking for a playmate, both
	// wrestle and both go back to their play.
	[Fact]
	public void TwoPupsWrestleTogether()
	{
		LoadSpring(new Vector3(900f, 0f, 1175f), 100f);
		UnityEngine.Object.FindObjectOfType<QuestAlert>().ShowTutorials(false);
		PupFSM leader = PupManager.Pups[0];
		// Only the leader picks a wrestle; the others play on, each a possible playmate.
		foreach (PupFSM pup in PupManager.Pups)
		{
			pup.wrestleProbability = 0f;
		}
		leader.pounceProbability = leader.bowAndTailProbability = leader.restProbability = leader.idleProbability = 0f;
		leader.wrestleProbability = 0.9f;
		WrestleState wrestle = leader.GetComponent<WrestleState>();
		for (int i = 0; i < 1800 && !leader.IsInState(wrestle); i++)
		{
			Engine.Frames(1);
		}
		Assert.True(leader.IsInState(wrestle));
		PupFSM follower = PupManager.Pups.Single(p => p != leader && p.IsInState(p.GetComponent<WrestleState>()));
		leader.wanderProbability = 1f;
		leader.wrestleProbability = 0f;
		Animation body = follower.GetComponentInChildren<Animation>();
		for (int i = 0; i < 600 && !body.IsPlaying("Wrestle_follower"); i++)
		{
			Engine.Frames(1);
		}
		Assert.True(body.IsPlaying("Wrestle_follower"));
		Engine.Frames(300);
		Assert.False(leader.IsInState(wrestle));
		Assert.False(follower.IsInState(follower.GetComponent<WrestleState>()));
		Assert.Empty(Engine.Exceptions);
	}

	// A pup that rests lies down and stays in its rest while its animation plays.
	[Fact]
	public void APupRestsWhileItsRestAnimationPlays()
	{
		LoadSpring(new Vector3(900f, 0f, 1175f), 100f);
		PupFSM pup = PupManager.Pups[0];
		pup.pounceProbability = pup.bowAndTailProbability = pup.wrestleProbability = pup.idleProbability = 0f;
		pup.restProbability = 0.9f;
		PupRestState rest = pup.GetComponent<PupRestState>();
		for (int i = 0; i < 1800 && !pup.IsInState(rest); i++)
		{
			Engine.Frames(1);
		}
		Engine.Frames(30);
		Assert.True(pup.IsInState(rest));
		Assert.True(pup.GetComponentInChildren<Animation>().IsPlaying("SleepLoop"));
		Assert.Empty(Engine.Exceptions);
	}

	// At the ranch a cow kicks the wolf that comes within its reach: the wolf loses a quarter of its food.
	[Fact]
	public void ACowKicksTheWolfThatComesTooClose()
	{
		LoadSpring(new Vector3(1300f, 0f, 1200f), 100f);
		Walk(600);
		Click("OK", 400);
		Click("OK", 2);
		SimpleWolfController wolf = UnityEngine.Object.FindObjectOfType<SimpleWolfController>();
		Engine.HoldAxis("Horizontal", -1f, 11);
		Engine.Frames(11);
		Walk(500);
		Assert.Equal(0.75f, wolf.WolfFood, 3);
		Assert.False(CattleRanch.IsCalfKilled());
		Assert.Empty(Engine.Exceptions);
	}

	// Find Den starts when the wolf appears; the den it walks into asks, and "Make this my den" registers that den,
	// which ends Find Den and starts Mark Territory.
	[Fact]
	public void FindDenStartsAndTheDenTheWolfReachesBecomesItsDen()
	{
		LoadSloughCreek("");
		PassTheOpening();
		Assert.Contains("Label: Find a Den []", Screen());
		Click("OK", 60);
		Walk(600);
		Assert.Contains("Label: Choose Den", Screen());
		Click("Make this my den", 600);
		Assert.Equal("DenMarker-SaddleMeadows", Ep2MissionManager.RegisteredDen);
		Assert.Equal(new[] { "DenMarker-SaddleMeadows" }, Den.DenRegistry.Select(d => d.name));
		Assert.Same(MarkTerritoryMission.Main, Ep2MissionManager.CurrentMission);
		Assert.Contains("Label: Mark Your Territory []", Screen());
		Assert.Empty(Engine.Exceptions);
	}

	// During Mark Territory, once a breather runs out, a stranger comes up to the wolf outside its territory; the
	// wolf runs from it, leaves its ground, and the mission takes a breather again.
	[Fact]
	public void AStrangerMeetsTheWolfOutsideItsTerritoryWhileItMarks()
	{
		LoadSloughCreek("");
		// The breathers between strangers last a second here.
		MarkTerritoryMission.Main.minTimeBetweenStrangerEval = 1f;
		MarkTerritoryMission.Main.maxTimeBetweenStrangerEval = 1f;
		PassTheOpening();
		Click("OK", 60);
		Walk(600);
		Click("Make this my den", 600);
		Click("OK", 60);
		WolfWalker wolf = WolfWalker.singleton;
		wolf.transform.position += Vector3.back * 40f;
		Engine.Frames(900);
		Assert.NotNull(StrangerWolfController.ActiveSW);
		StrangerFSM stranger = UnityEngine.Object.FindObjectOfType<StrangerFSM>();
		wolf.transform.position = stranger.transform.position - stranger.transform.forward * 1.2f;
		Engine.Frame();
		Engine.HoldKey("Bite", 1);
		Engine.Frames(120);
		Assert.True(SocialController.IsSocialEncounterOn());
		Click("Run away", 900);
		Assert.Contains("Label: The Stranger Has Gone []", Screen());
		wolf.transform.position += Vector3.back * 60f;
		Engine.Frames(120);
		Assert.Null(StrangerWolfController.ActiveSW);
		Assert.StartsWith("Mark Territory: Breather", MarkTerritoryMission.Main.ToString());
		Assert.Empty(Engine.Exceptions);
	}

	// Howls in the territory mark every wedge and a scent mark its own; the meter follows, and past 90%
	// the mission ends: spring comes, the pups are born and Train Pups begins. A game saved then loads back into
	// spring with its pups.
	[Fact]
	public void MarkingTheTerritoryBringsSpringAndThePupsWhichASaveKeeps()
	{
		LoadSloughCreek("");
		PassTheOpening();
		Click("OK", 60);
		Walk(600);
		Click("Make this my den", 600);
		Click("OK", 60);
		Walk(120);
		Engine.HoldKey("Howl", 1);
		Engine.Frames(150);
		Assert.Equal(4, MarkTerritoryMission.Territory.WedgeQualities.Count(q => q > 0f));
		Assert.True(UnityEngine.Object.FindObjectOfType<TerritoryQuality>().isVisible);
		float howled = MarkTerritoryMission.Territory.TotalTerritoryQualityPercentage;
		Engine.HoldKey("Pee", 1);
		Engine.Frames(300);
		Assert.True(MarkTerritoryMission.Territory.TotalTerritoryQualityPercentage > howled);
		// A stranger that wins its challenge where the wolf stands halves that wedge.
		TerritoryWedge wedge = MarkTerritoryMission.Territory.GetWedge(WolfWalker.singleton.transform.position);
		float marked = wedge.WedgeQuality;
		Ep2MissionManager.StrangerWolfFailure();
		wedge.ResetCalculationOptimisation();
		Assert.Equal(marked / 2f, wedge.WedgeQuality, 3);
		for (int i = 0; i < 11; i++)
		{
			Engine.HoldKey("Howl", 1);
			Engine.Frames(150);
		}
		Assert.True(MarkTerritoryMission.Territory.TotalTerritoryQuality > 0.9f);
		Engine.Frames(900);
		Assert.True(LandscapeQualityManager.Main.IsSpring());
		Assert.Equal(4, PupManager.Pups.Count);
		Assert.Same(TrainPupsMission.Main, Ep2MissionManager.CurrentMission);
		Assert.Contains("Label: Your Pups Are Born []", Screen());
		Click("OK", 60);
		// The elk herd that came out by the den shows its tutorial next.
		Assert.Contains("Label: Elk Herd []", Screen());
		Click("OK", 60);

		SaveFromOptions("Spring");
		Click("Main Menu", 200);
		LoadFromTitle("Spring");
		Assert.Equal("DenMarker-SaddleMeadows", Ep2MissionManager.RegisteredDen);
		Assert.True(LandscapeQualityManager.Main.IsSpring());
		Assert.Equal(4, PupManager.Pups.Count);
		Engine.Frames(600);
		Assert.Empty(Engine.Exceptions);
	}
}
