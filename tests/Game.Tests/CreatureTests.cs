using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CreatureTests : EngineTest
{
	// The middle of the terrain that the stand-in makes, which obstacle avoidance maps from its corner.
	static readonly Vector3 centre = new Vector3(1000f, 0f, 1000f);
	WolfFSM wolf;

	// The scene objects that creatures look up (the mission manager, the network controller with
	// the player list, steering presets, ground, landscape, final journey, wind) and one wolf,
	// tagged as the player, standing in the middle.
	public CreatureTests()
	{
		new GameObject("MissionManager");
		new GameObject("Quest Alert").AddComponent<QuestAlert>();
		new GameObject("NetworkController").AddComponent<NetworkController>();
		GameObject world = new GameObject("World");
		BoidDefaults defaults = world.AddComponent<BoidDefaults>();
		defaults.moveInDirection.walkInDirectionWeight = 1f;
		defaults.moveAwayFrom.fleeWeight = 1f;
		world.AddComponent<GroundHeightManager>();
		new GameObject("Thunder").AddComponent<ThunderController>();
		world.AddComponent<LandscapeQualityManager>();
		world.AddComponent<FinalJourneyMission>();
		world.AddComponent<WindManager>();
		Engine.Frame();

		wolf = Creature<WolfFSM>("Wolf", centre, typeof(IdleState));
		wolf.tag = "Player";
		NetworkController.AddPlayer(wolf);
	}

	static T Creature<T>(string name, Vector3 position, params Type[] states) where T : CreatureFSM
	{
		T fsm = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject(name);
			go.transform.position = position;
			go.AddComponent<Rigidbody>();
			CreatureAnimator animator = go.AddComponent<CreatureAnimator>();
			animator.animationComponent = go.AddComponent<Animation>();
			animator.generalAudio = go.AddComponent<AudioSource>();
			animator.mouthAudio = go.AddComponent<AudioSource>();
			animator.gaitsFromSlowToFast = new[] { new Gait { animationName = "Run", maxSpeed = 100f, animationSpeedMultiplier = 1f } };
			CreatureMover mover = go.AddComponent<CreatureMover>();
			mover.defaultMaxSpeed = 4f;
			mover.defaultRotationSpeed = 720f;
			mover.speedMultiplierAt90DegreeSlope = 1f;
			mover.snowSpeedMultiplier = 1f;
			go.AddComponent<Physiology>();
			CreatureSenses senses = go.AddComponent<CreatureSenses>();
			senses.enemyTypes = new[] { CreatureType.Wolf };
			senses.baseEnemyDetectionDistance = 20f;
			senses.alertEnemyDetectionDistance = 30f;
			go.AddComponent<Boid>();
			fsm = go.AddComponent<T>();
			foreach (Type state in states)
			{
				go.AddComponent(state);
			}
		});
		return fsm;
	}

	// A stranger wolf's machine enters its idle state on its first frame and stands in it.
	[Fact]
	public void StrangerStandsIdleUntilItsIdleTimeRunsOut()
	{
		StrangerFSM stranger = Creature<StrangerFSM>("Stranger", centre + new Vector3(50f, 0f, 0f), typeof(IdleState));
		IdleState idle = stranger.GetComponent<IdleState>();
		idle.animationName = "Idle";
		idle.minDuration = idle.maxDuration = 2f;

		Engine.Frames(60);
		Assert.True(stranger.IsInState(idle));
		Assert.False(idle.IsFinished());
		Assert.True(stranger.GetComponent<Animation>().IsPlaying("Idle"));
		Engine.Frames(61);
		Assert.True(idle.IsFinished());
		Assert.Equal(centre + new Vector3(50f, 0f, 0f), stranger.transform.position);
		Assert.Empty(Engine.Exceptions);
	}

	// A hare as its prefab makes it, with a carcass left under its body for when it dies.
	HareFSM Hare(Vector3 position)
	{
		HareFSM hare = Creature<HareFSM>("Hare", position, typeof(WanderState), typeof(EatGrassState), typeof(EscapeState), typeof(LeaveWaterBodyState), typeof(DeadState));
		WanderState wander = hare.GetComponent<WanderState>();
		wander.steeringParameters = new SteeringParameters { walkInDirectionWeight = 1f };
		wander.minTimeInOneDirection = 1f;
		wander.maxTimeInOneDirection = 2f;
		wander.minNumberOfDirections = 2;
		wander.maxNumberOfDirections = 3;
		EatGrassState graze = hare.GetComponent<EatGrassState>();
		graze.animationName = "Graze";
		graze.minDuration = 1f;
		graze.maxDuration = 2f;
		hare.GetComponent<EscapeState>().speed = 8f;
		GameObject carcass = new GameObject("Hare Carcass");
		carcass.transform.parent = hare.transform;
		carcass.SetActive(false);
		hare.GetPhysiology().carcassObject = carcass;
		return hare;
	}

	// A hare wanders and grazes in turn; a wolf that comes near sends it running until the wolf is
	// gone.
	[Fact]
	public void HareEscapesFromAWolfThatComesNearAndGoesBackToWandering()
	{
		HareFSM hare = Hare(centre + new Vector3(0f, 0f, 100f));
		EscapeState escape = hare.GetComponent<EscapeState>();

		Engine.Frames(300);
		Assert.False(hare.IsInState(escape));
		Assert.True(hare.IsInState(hare.GetComponent<WanderState>()) || hare.IsInState(hare.GetComponent<EatGrassState>()));

		wolf.transform.position = hare.transform.position + new Vector3(5f, 0f, 0f);
		Engine.Frame();
		Assert.True(hare.IsInState(escape));
		Engine.Frames(120);
		Assert.True(hare.IsInState(escape));
		Assert.True(Vector3.Distance(hare.transform.position, wolf.transform.position) > 15f);

		wolf.transform.position = centre - new Vector3(0f, 0f, 500f);
		Engine.Frame();
		Assert.True(hare.IsInState(hare.GetComponent<WanderState>()));
		Assert.Empty(Engine.Exceptions);
	}

	// The bite that kills a hare makes it leave the registry and lie dead with its carcass out; the
	// mission counts the kill and rewards the player.
	[Fact]
	public void HareBittenToDeathReportsItsKillToTheMissionAndTheBiterGainsExperience()
	{
		// An episode 1 game: the mission and its states on the mission manager, the achievements
		// screen, the experience display and its GUI, and the player wolf's walker.
		GlobalStated.CurrentEpisode = WQEpisode.Ep1;
		GameObject manager = GameObject.Find("MissionManager");
		Engine.Build(() =>
		{
			manager.AddComponent<OptionMenuState>();
			manager.AddComponent<WalkaboutState>();
			manager.AddComponent<MissionFSM>();
			manager.AddComponent<GameVariantManager>();
			manager.AddComponent<CattleRanchMission>();
			AchievementManager achievements = new GameObject("Achievements").AddComponent<AchievementManager>();
			foreach (FieldInfo field in typeof(AchievementManager).GetFields())
			{
				SimpleAchievement achievement = field.GetValue(achievements) as SimpleAchievement;
				if (achievement != null)
				{
					// Each check mark sits in a row beside its description.
					GameObject row = new GameObject(field.Name);
					new GameObject("Achievement description").AddComponent<Text>().transform.parent = row.transform;
					GameObject box = new GameObject("Box");
					box.transform.parent = row.transform;
					achievement.achievementId = field.Name;
					achievement.checkMark = new GameObject("Check").AddComponent<Image>();
					achievement.checkMark.transform.parent = box.transform;
				}
			}
			new GameObject("XP").AddComponent<Ep2XPBase>();
			new GameObject("GUI").AddComponent<InGameGuiHub>();
			new GameObject("Missions").AddComponent<Ep2MissionManager>().experienceLevels.whitePup = 1000;
		});
		GameObject walker = new GameObject("Walker");
		walker.SetActive(false);
		WolfWalker.singleton = walker.AddComponent<WolfWalker>();
		HareFSM hare = Hare(centre + new Vector3(0f, 0f, 100f));
		Engine.Frame();
		int haresKilled = GlobalStated.PlayerStats.haresKilled;

		hare.SendMessage("OnBitten", wolf.transform);
		wolf.GetPhysiology().DoAttack(60f, 0f, hare.GetPhysiology(), true);
		Engine.Frame();
		Assert.False(hare.IsDead());
		hare.SendMessage("OnBitten", wolf.transform);
		wolf.GetPhysiology().DoAttack(60f, 0f, hare.GetPhysiology(), true);
		Engine.Frame();

		Assert.True(hare.IsDead());
		Assert.True(hare.IsInState(hare.GetComponent<DeadState>()));
		Assert.True(hare.GetPhysiology().carcassObject.activeSelf);
		Assert.DoesNotContain(hare.transform, DetectionRegistry.GetCreatureTransforms(CreatureType.Hare));
		Assert.Equal(haresKilled + 1, GlobalStated.PlayerStats.haresKilled);
		Assert.Equal(10, wolf.GetPhysiology().Experience);
		Vector3 body = hare.transform.position;
		Engine.Frames(60);
		Assert.Equal(body, hare.transform.position);
		Assert.Empty(Engine.Exceptions);
	}
}
