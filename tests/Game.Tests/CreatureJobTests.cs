using System.Linq;
using UnityEngine;
using Xunit;

// The creatures' jobs in a level as the start program builds it, reached from the title as a player reaches it.
public class CreatureJobTests : EngineTest
{
	// Single Player, Amethyst Mountain, Continue, then the opening dialog, the controls legend, the difficulty, the
	// camera's fly-in and the compass tutorial: the wolf takes input.
	static WolfWalker NewGame(int framesBeforeTutorialOK = 5400)
	{
		// The creatures' chances run as in a new run of the program, whichever test came before.
		Random.seed = 12345;
		LevelTests.NewGameAtAmethyst();
		// The compass tutorial comes a minute and a half in.
		Engine.Frames(framesBeforeTutorialOK);
		Assert.True(Engine.Click("OK"));
		Engine.Frames(2);
		return WolfWalker.singleton;
	}

	// The wolf walks on into the hunting ground, biting whenever it can: the first elk it bites (the target's name as it
	// bites), bitten until it dies.
	static Physiology HuntAnElk(out string target)
	{
		Physiology elk = null;
		target = null;
		for (int i = 0; i < 80 && (elk == null || !elk.Dead); i++)
		{
			Engine.HoldAxis("Vertical", 1f, 60);
			Engine.Frames(60);
			Engine.HoldKey("Bite", 60);
			Engine.Frames(60);
			// The elk herd tutorial comes up once, as the wolf first nears the herd.
			if (Engine.Click("OK"))
			{
				Engine.Frames(2);
			}
			if (elk == null)
			{
				elk = Object.FindObjectsOfType<ElkFSM>().Select(e => e.GetPhysiology()).FirstOrDefault(e => e.health < e.maxHealth);
				target = PreyData.singleton.nameText.text;
			}
		}
		return elk;
	}

	// The wolf walks into the hunting ground ahead and its herd comes out; an elk tired by its flight turns at bay,
	// and the wolf bites it as it comes on (the target's bar shows it) until it dies, giving the kill's experience; its
	// carcass lies where it fell, and biting it eats, restoring the health that the herd's kicks took, until the wolf is
	// told it is full. Then it backs off the carcass until its lock lets go, turns round and walks away from it.
	[Fact]
	public void AnElkBittenToDeathLeavesACarcassThatTheWolfEats()
	{
		// The README's hunt: two seconds later, no elk at bay stands beside the one that falls.
		WolfWalker wolf = NewGame(5520);
		Physiology phys = wolf.GetComponent<Physiology>();
		string target;
		Physiology elk = HuntAnElk(out target);
		Assert.Equal("Elk", target);
		Assert.True(MissionZone.elkTutorialShown);
		Assert.True(elk.Dead);
		Assert.Equal(100, phys.Experience);
		Carcass carcass = elk.GetComponentInChildren<Carcass>();
		Assert.True(carcass.gameObject.activeInHierarchy);
		Assert.Equal(carcass.GetComponent<ActionZone>(), Cursor3D.singleton.activeActionZone);

		Engine.Frames(180);
		float health = phys.health;
		float food = carcass.foodPoints;
		Engine.HoldKey("Bite", 1);
		Engine.Frames(120);
		Assert.True(phys.health > health);
		Assert.True(carcass.foodPoints < food);
		for (int i = 0; i < 6; i++)
		{
			Engine.HoldKey("Bite", 1);
			Engine.Frames(120);
		}
		Engine.Frames(180);
		Engine.HoldKey("Bite", 1);
		Engine.Frames(30);
		Assert.True(phys.isFullHealth());
		Assert.Contains("Box: You are full!", Engine.ScreenLines());

		Engine.HoldAxis("Vertical", -1f, 300);
		Engine.Frames(300);
		Engine.HoldAxis("Horizontal", 1f, 60);
		Engine.Frames(60);
		Engine.HoldAxis("Vertical", 1f, 360);
		Engine.Frames(360);
		Assert.True(Vector3.Distance(wolf.transform.position, carcass.transform.position) > 20f);
		Assert.DoesNotContain(Engine.Exceptions, e => !e.StackTrace.Contains("MoreGamesScreen"));
	}

	// Eating: a carcass placed before a hurt wolf (as the walkabout or a loaded game places one) gives as much health as
	// the food it loses; once its food is gone it sinks away and the mission counts one carcass fewer.
	[Fact]
	public void EatingACarcassTurnsItsFoodIntoHealthUntilItIsGone()
	{
		WolfWalker wolf = NewGame();
		Physiology phys = wolf.GetComponent<Physiology>();
		phys.Damage(50f);
		Engine.Frames(120);
		int carcasses = MissionFSM.main.NumberOfCarcassesOrPreviewPlumes;
		MissionFSM.PlaceCarcass(wolf.transform.position + wolf.transform.forward, 30f, 100f, false, false, false);
		Engine.Frames(2);
		Carcass carcass = Object.FindObjectOfType<Carcass>();
		Assert.Equal(carcasses + 1, MissionFSM.main.NumberOfCarcassesOrPreviewPlumes);
		Assert.Equal(carcass.GetComponent<ActionZone>(), Cursor3D.singleton.activeActionZone);

		float health = phys.health;
		Engine.HoldKey("Bite", 1);
		Engine.Frames(60);
		Assert.Equal(30f - carcass.foodPoints, phys.health - health, 1);
		Engine.Frames(240);
		Engine.HoldKey("Bite", 1);
		Engine.Frames(60);
		Assert.Equal(0f, carcass.foodPoints);
		Engine.Frames(600);
		Assert.True(carcass == null);
		Assert.Equal(carcasses, MissionFSM.main.NumberOfCarcassesOrPreviewPlumes);
		Assert.DoesNotContain(Engine.Exceptions, e => !e.StackTrace.Contains("MoreGamesScreen"));
	}

	// Every two minutes the walkabout may bring an encounter ahead of the wolf; one comes within ten.
	[Fact]
	public void AnEncounterAppearsWithinTheWalkaboutsTimer()
	{
		WolfWalker wolf = NewGame();
		Assert.Empty(Object.FindObjectsOfType<CreatureFSM>().Where(c => !(c is WolfFSM)));
		Component encounter = null;
		for (int i = 0; i < 600 && encounter == null; i++)
		{
			Engine.Click("OK");
			Engine.Frames(60);
			encounter = Object.FindObjectsOfType<CreatureFSM>().Where(c => !(c is WolfFSM)).Cast<Component>().Concat(Object.FindObjectsOfType<Carcass>()).FirstOrDefault();
		}
		Assert.True(Vector3.Distance(encounter.transform.position, wolf.transform.position) < 60f);
		Assert.DoesNotContain(Engine.Exceptions, e => !e.StackTrace.Contains("MoreGamesScreen"));
	}

	// The walkabout's grizzly attacks a wolf that comes near and its health drops; bites chase it off, which
	// gives experience and counts a grizzly chased away. The grizzly goes on until the wolf dies: the death
	// dialog offers a saved game (Load Game) or, with OK, the title.
	[Fact]
	public void AGrizzlyAttacksIsChasedOffAndAnotherKillsTheWolf()
	{
		WolfWalker wolf = NewGame();
		Physiology phys = wolf.GetComponent<Physiology>();
		Assert.NotNull(WalkaboutState.Main.SpawnMission(WalkaboutState.PickupType.Grizzly));
		Engine.Frames(10);
		GrizzlyFSM grizzly = Object.FindObjectOfType<GrizzlyFSM>();
		wolf.transform.position = grizzly.transform.position + grizzly.transform.right * 1.2f;
		Engine.Frames(240);
		Assert.True(phys.health < 100f);

		int chased = GlobalStated.PlayerStats.grizzliesChasedAway;
		int xp = phys.Experience;
		for (int i = 0; i < 6 && GlobalStated.PlayerStats.grizzliesChasedAway == chased; i++)
		{
			Engine.HoldKey("Bite", 1);
			Engine.Frames(180);
		}
		Assert.Equal(chased + 1, GlobalStated.PlayerStats.grizzliesChasedAway);
		Assert.Equal(xp + 200, phys.Experience);

		GameObject pickup = WalkaboutState.Main.SpawnMission(WalkaboutState.PickupType.Grizzly);
		Engine.Frames(10);
		grizzly = Object.FindObjectsOfType<GrizzlyFSM>().OrderBy(g => Vector3.Distance(g.transform.position, pickup.transform.position)).First();
		wolf.transform.position = grizzly.transform.position + grizzly.transform.right * 1.2f;
		// It stands by the elk herd, whose tutorial comes up first.
		Engine.Frames(10);
		Assert.True(Engine.Click("OK"));
		Engine.Frames(3590);
		Assert.True(phys.Dead);
		Assert.True(wolf.IsInDeathDialog());
		Assert.True(Engine.Click("Load Game"));
		Engine.Frames(5);
		Assert.Contains("Window: Load Game", Engine.ScreenLines());
		Assert.True(Engine.Click("Cancel"));
		Engine.Frames(5);
		Assert.True(Engine.Click("OK"));
		Engine.Frames(200);
		Assert.Equal(0, Application.loadedLevel);
		Assert.DoesNotContain(Engine.Exceptions, e => !e.StackTrace.Contains("MoreGamesScreen"));
	}

	// The wolf goes into the stranger territory and comes up to the stranger that meets it there; biting it starts
	// the encounter.
	static StrangerFSM MeetTheStranger(WolfWalker wolf)
	{
		wolf.transform.position = GameObject.Find("Stranger Territory").transform.position + Vector3.back * 20f;
		Engine.Frames(120);
		StrangerFSM stranger = Object.FindObjectOfType<StrangerFSM>();
		wolf.transform.position = stranger.transform.position - stranger.transform.forward * 1.2f;
		Engine.Frame();
		Engine.HoldKey("Bite", 1);
		Engine.Frames(120);
		Assert.True(SocialController.IsSocialEncounterOn());
		return stranger;
	}

	// A wolf with experience (an elk's kill) meets a dispersing wolf of the other sex in the territory; answering each
	// of its moods in kind wins it as a mate, named in the mate-name field (at most 11 letters).
	static GameObject WinAMate(WolfWalker wolf)
	{
		string target;
		Assert.True(HuntAnElk(out target).Dead);
		Engine.Frames(180);

		StrangerFSM stranger = MeetTheStranger(wolf);
		Assert.Equal("Dispersal", stranger.GetPhysiology().packName);
		Assert.NotEqual(wolf.GetComponent<Physiology>().sex, stranger.GetPhysiology().sex);
		SocialController social = Object.FindObjectsOfType<SocialController>().Single(c => c.isActive);
		for (int i = 0; i < 30 && !Engine.ScreenLines().Any(l => l.StartsWith("TextField")); i++)
		{
			Engine.Click(social.GetAffiliativeLevelText());
			Engine.Frames(120);
		}
		Engine.Type("Silvermoonlight");
		Engine.Frames(2);
		Engine.Type("Silvermoonlight");
		Engine.Frames(2);
		Assert.True(Engine.Click("Leave Arena"));
		Engine.Frames(300);
		Assert.True(Engine.Click("OK"));
		Engine.Frames(2);
		return wolf.mate;
	}

	// The encounter with a dispersing wolf ends with a mate, named as typed but cut to 11 letters.
	[Fact]
	public void AnsweringADispersingWolfInKindGivesANamedMate()
	{
		WolfWalker wolf = NewGame();
		GameObject mate = WinAMate(wolf);
		Assert.NotNull(mate);
		Assert.Equal("Silvermoonl", mate.GetComponent<Physiology>().ProperName);
		Assert.True(MissionFSM.main.GetMaritalStatus());
		Assert.False(SocialController.IsSocialEncounterOn());
		Assert.DoesNotContain(Engine.Exceptions, e => !e.StackTrace.Contains("MoreGamesScreen"));
	}

	// A young wolf meets a territorial stranger; running away ends the encounter.
	[Fact]
	public void RunningFromATerritorialStrangerEndsTheEncounter()
	{
		WolfWalker wolf = NewGame();
		StrangerFSM stranger = MeetTheStranger(wolf);
		Assert.Equal("Stranger Pack", stranger.GetPhysiology().packName);
		Assert.True(Engine.Click("Run away"));
		Engine.Frames(900);
		Assert.False(SocialController.IsSocialEncounterOn());
		Assert.False(MissionFSM.main.GetMaritalStatus());
		Assert.DoesNotContain(Engine.Exceptions, e => !e.StackTrace.Contains("MoreGamesScreen"));
	}

	// Threatening a territorial stranger each turn drives it off: it submits and runs, for experience; after the
	// encounter, the wolf with experience hears that dispersing wolves look for mates.
	[Fact]
	public void ThreateningATerritorialStrangerDrivesItOff()
	{
		WolfWalker wolf = NewGame();
		MeetTheStranger(wolf);
		for (int i = 0; i < 20 && SocialController.IsSocialEncounterOn(); i++)
		{
			// The second choice is the threat.
			string[] buttons = Engine.ScreenLines().Where(l => l.StartsWith("Button: ")).Select(l => l.Substring(8, l.LastIndexOf(" [") - 8)).ToArray();
			if (buttons.Length > 1)
			{
				Engine.Click(buttons[1]);
			}
			Engine.Frames(120);
		}
		Assert.False(SocialController.IsSocialEncounterOn());
		Assert.Equal(50, wolf.GetComponent<Physiology>().Experience);
		Engine.Frames(300);
		Assert.Contains("Button: OK []", Engine.ScreenLines());
		Assert.DoesNotContain(Engine.Exceptions, e => !e.StackTrace.Contains("MoreGamesScreen"));
	}

	// A territory whose pack is all dead, as a loaded game marks it, sends no stranger to meet the wolf.
	[Fact]
	public void ATerritoryWhosePackIsAllDeadSendsNoStranger()
	{
		WolfWalker wolf = NewGame();
		foreach (NPCPackDefinition pack in Object.FindObjectsOfType<NPCPackDefinition>())
		{
			foreach (NPCWolfDefinition member in pack.packMembers)
			{
				member.isDead = true;
			}
		}
		wolf.transform.position = GameObject.Find("Stranger Territory").transform.position + Vector3.back * 20f;
		Engine.Frames(120);
		Assert.Null(Object.FindObjectOfType<StrangerFSM>());
		Assert.False(SocialController.IsSocialEncounterOn());
		Assert.DoesNotContain(Engine.Exceptions, e => !e.StackTrace.Contains("MoreGamesScreen"));
	}

	// The mate shows on the HUD, stays by the wolf, and is saved with the game and loaded back.
	[Fact]
	public void TheMateFollowsShowsOnTheHudAndIsSavedWithTheGame()
	{
		WolfWalker wolf = NewGame();
		GameObject mate = WinAMate(wolf);
		Assert.True(GameObject.Find("wolfMateStatus").activeInHierarchy);
		Assert.True(Vector3.Distance(mate.transform.position, wolf.transform.position) < 20f);
		// Out of the territory, the game can be saved again.
		wolf.transform.position += wolf.transform.forward * 40f;
		Engine.Frames(60);
		// A tutorial may be waiting.
		Engine.Click("OK");
		Engine.Frames(2);
		Engine.HoldKey("Options", 1);
		Engine.Frames(2);
		Assert.True(Engine.Click("Save Game"));
		Engine.Frames(2);
		Engine.Type("With my mate");
		Engine.Frames(2);
		Assert.True(Engine.Click("Save"));
		Engine.Frames(2);
		Assert.True(Engine.Click("Main Menu"));
		Engine.Frames(200);
		Assert.True(Engine.Click("Single Player"));
		Engine.Frames(2);
		Assert.True(Engine.Click("Load Saved Game"));
		Engine.Frames(2);
		Assert.True(Engine.Click("With my mate"));
		Engine.Frames(2);
		Assert.True(Engine.Click("Load"));
		Engine.Frames(300);
		Assert.NotNull(WolfWalker.singleton.mate);
		Assert.Equal("Silvermoonl", WolfWalker.singleton.mate.GetComponent<Physiology>().ProperName);
		Assert.DoesNotContain(Engine.Exceptions, e => !e.StackTrace.Contains("MoreGamesScreen"));
	}
}
