using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests : EngineTest
{
	// The scene objects that creatures look up: the mission manager (steering keeps tree colliders
	// under it), the network controller with the player list, the ground, the landscape and the
	// steering presets.
	static void BuildWorld()
	{
		GlobalStated.CurrentEpisode = WQEpisode.Ep1;
		new GameObject("MissionManager");
		new GameObject("Quest Alert").AddComponent<QuestAlert>();
		new GameObject("NetworkController").AddComponent<NetworkController>();
		new GameObject("Ground").AddComponent<GroundHeightManager>();
		new GameObject("Thunder").AddComponent<ThunderController>();
		new GameObject("Landscape").AddComponent<LandscapeQualityManager>();
		BoidDefaults steering = new GameObject("Boid Defaults").AddComponent<BoidDefaults>();
		steering.moveTowards.seekWeight = 1f;
		steering.rotateTowards.seekWeight = 1f;
		Engine.Frame();
	}

	// The achievements screen: each simple achievement's check mark sits in a row beside its
	// description.
	static void AchievementRows(AchievementManager achievements)
	{
		foreach (FieldInfo field in typeof(AchievementManager).GetFields())
		{
			SimpleAchievement achievement = field.GetValue(achievements) as SimpleAchievement;
			if (achievement == null)
			{
				continue;
			}
			achievement.achievementId = field.Name;
			GameObject row = new GameObject(field.Name);
			new GameObject("Achievement description").AddComponent<Text>().transform.parent = row.transform;
			GameObject box = new GameObject("Box");
			box.transform.parent = row.transform;
			achievement.checkMark = new GameObject("Check").AddComponent<Image>();
			achievement.checkMark.transform.parent = box.transform;
		}
	}

	// A creature as its prefab makes it: body, animation, sounds, mover, senses and brain, with
	// the given states.
	static GameObject Creature(string name, Vector3 position, Type brain, params Type[] states)
	{
		GameObject body = new GameObject(name);
		body.transform.position = position;
		body.AddComponent<Rigidbody>();
		CreatureAnimator animator = body.AddComponent<CreatureAnimator>();
		animator.animationComponent = body.AddComponent<Animation>();
		animator.generalAudio = body.AddComponent<AudioSource>();
		animator.mouthAudio = body.AddComponent<AudioSource>();
		animator.gaitsFromSlowToFast = new[] { new Gait { animationName = "Walk", maxSpeed = 10f } };
		CreatureMover mover = body.AddComponent<CreatureMover>();
		mover.defaultMaxSpeed = 3f;
		mover.defaultRotationSpeed = 360f;
		mover.defaultRequiredFacingAngle = 10f;
		mover.maxAngleForMovingTurn = 180f;
		body.AddComponent<Physiology>();
		CreatureSenses senses = body.AddComponent<CreatureSenses>();
		senses.baseCarcassDetectionDistance = 50f;
		senses.alertCarcassDetectionDistance = 50f;
		body.AddComponent<Boid>();
		body.AddComponent(brain);
		foreach (Type state in states)
		{
			body.AddComponent(state);
		}
		return body;
	}

	// A herd spawns its members around itself; a member that strays is steered back to the others,
	// and the herd goes when its last member dies.
	[Fact]
	public void AFlockKeepsItsMembersTogether()
	{
		GameObject elkPrefab;
		using (Engine.Prefabs())
		{
			elkPrefab = new GameObject("Elk");
			Boid prefabBoid = elkPrefab.AddComponent<Boid>();
			prefabBoid.flockMateDistanceLimit = 100f;
			prefabBoid.cohesionMaximizedDistance = 10f;
		}
		BuildWorld();
		Flock herd = new GameObject("Herd").AddComponent<Flock>();
		herd.memberPrefab = elkPrefab;
		herd.numberOfMembers = 4;
		herd.spawnPattern = FlockSpawnPattern.Grid;
		bool spawned = false;
		herd.flockSpawned += () => spawned = true;

		Engine.Frames(5);
		Assert.True(spawned);
		Assert.Equal(4, herd.Members.Count);

		Boid stray = herd.Members[3];
		Vector3 others = (herd.Members[0].transform.position + herd.Members[1].transform.position + herd.Members[2].transform.position) / 3f;
		stray.transform.position = others + new Vector3(40f, 0f, 0f);
		Vector3 direction;
		Vector3 avoiding;
		stray.CalculateDirection(null, Vector3.zero, new SteeringParameters { cohesionWeight = 1f }, out direction, out avoiding);
		Assert.True(Vector3.Dot(direction, Vector3.left) > 0.99f);

		foreach (Boid member in herd.Members.ToArray())
		{
			member.Death();
		}
		Engine.Frames(2);
		Assert.True(herd == null);
		Assert.Empty(Engine.Exceptions);
	}

	// An elk walking lays a trail of scent pieces; in scent view the camera's ray finds one and
	// the scent box names it.
	[Fact]
	public void AnElksScentTrailIsFoundInScentView()
	{
		BuildWorld();
		Camera scentCamera = null;
		RaycastForScents scentDisplay = null;
		GameObject elk = null;
		Engine.Build(() =>
		{
			scentCamera = new GameObject("Scent Camera").AddComponent<Camera>();
			scentCamera.enabled = false;
			scentCamera.transform.position = new Vector3(5f, 0f, 5f);
			scentCamera.transform.rotation = Quaternion.LookRotation(Vector3.left);
			new GameObject(" Scent Controller").AddComponent<ScentController>();
			scentDisplay = new GameObject("Scent Display").AddComponent<RaycastForScents>();

			elk = Creature("Elk", Vector3.zero, typeof(ElkFSM));
			elk.GetComponent<Physiology>().sex = Sex.Male;
			// The elk's brain stays off: the test walks it.
			elk.GetComponent<ElkFSM>().enabled = false;
			GameObject trail = new GameObject("Scent Trail");
			trail.transform.parent = elk.transform;
			trail.AddComponent<ParticleEmitter>();
			trail.AddComponent<ParticleRenderer>();
			trail.AddComponent<LayDownScentTrail>();
		});

		Engine.Frames(60);
		elk.transform.position = new Vector3(0f, 0f, 10f);
		Engine.Frames(150);

		scentCamera.enabled = true;
		scentDisplay.enabled = true;
		Engine.Frames(2);
		Assert.Single(Object.FindObjectsOfType<ScentInfo>());
		Assert.Contains("Box: Male Elk / 0 min old", Engine.ScreenLines());
		Assert.Empty(Engine.Exceptions);
	}

	// A hungry mate finds a carcass by its senses, walks there and eats until the food is gone;
	// the carcass then leaves the registry, sinks and is removed.
	[Fact]
	public void AWolfEatsACarcassUntilItsFoodIsGone()
	{
		BuildWorld();
		new GameObject("Train Pups").AddComponent<TrainPupsMission>();
		GameObject player = null;
		GameObject mate = null;
		Carcass carcass = null;
		Engine.Build(() =>
		{
			player = Creature("Player", Vector3.zero, typeof(WolfFSM));
			mate = Creature("Mate", new Vector3(2f, 0f, 0f), typeof(MateFSM),
				typeof(HowlState), typeof(WagState), typeof(GrinState), typeof(MatePlayBowState), typeof(HuntElkState),
				typeof(GuardCarcassState), typeof(MatePeeState), typeof(CarryPupState), typeof(GuardPupState),
				typeof(EatCarcassState), typeof(FeedPupState), typeof(FakeHuntState), typeof(WagWithPupsState),
				typeof(PlayBowWithPupsState), typeof(MateRestState), typeof(IdleState), typeof(FollowPlayerState),
				typeof(MateRestWithPlayerState), typeof(MoveAwayState));
			GameObject remains = new GameObject("Elk Carcass");
			remains.transform.position = new Vector3(12f, 0f, 0f);
			carcass = remains.AddComponent<Carcass>();
			carcass.foodPoints = 30f;
		});
		player.GetComponent<WolfFSM>().enabled = false;
		MateFSM brain = mate.GetComponent<MateFSM>();
		brain.maxDistanceInFirstMission = 40f;
		brain.findCarcassInFirstMissionIfHealthLowerThan = 50f;
		brain.SetPlayer(player.GetComponent<WolfFSM>());
		Physiology health = mate.GetComponent<Physiology>();
		health.health = 20f;
		EatCarcassState eating = mate.GetComponent<EatCarcassState>();
		eating.arrivalDistance = 1.5f;
		eating.foodPerSecond = 10f;

		Engine.Frames(60 * 10);
		Assert.True(carcass.vanishing);
		Assert.Equal(0f, carcass.foodPoints);
		Assert.Empty(DetectionRegistry.GetCarcassTransforms());
		Assert.True(health.health > 20f);
		Engine.Frames(60 * 6);
		Assert.True(carcass == null);
		Assert.Empty(Engine.Exceptions);
	}

	// A player who comes near a coyote pickup gets the mission manager's leave and the coyote
	// appears; running far away calls the pickup off and the coyote goes.
	[Fact]
	public void APickupTriggerSpawnsItsCreatureWhenThePlayerComesNear()
	{
		BuildWorld();
		GameObject coyote;
		using (Engine.Prefabs())
		{
			coyote = new GameObject("Coyote");
		}
		MissionFSM mission = null;
		WalkaboutState walkabout = null;
		GameObject player = null;
		Engine.Build(() =>
		{
			new GameObject("Final Journey").AddComponent<FinalJourneyMission>();
			new GameObject("Cattle Ranch").AddComponent<CattleRanchMission>();
			new GameObject("Game Variant").AddComponent<GameVariantManager>();
			AchievementRows(new GameObject("Achievements").AddComponent<AchievementManager>());
			GameObject manager = GameObject.Find("MissionManager");
			walkabout = manager.AddComponent<WalkaboutState>();
			manager.AddComponent<OptionMenuState>();
			manager.AddComponent<ElkHuntingState>();
			manager.AddComponent<DefendCarcassState>();
			manager.AddComponent<StrangerWolfState>();
			manager.AddComponent<NetworkClientState>();
			mission = manager.AddComponent<MissionFSM>();

			player = Creature("Player", Vector3.zero, typeof(WolfFSM));
			player.tag = "Player";
			player.AddComponent<CapsuleCollider>();

			GameObject pickup = new GameObject("Coyote Pickup");
			pickup.transform.position = new Vector3(0f, 0f, 30f);
			SphereCollider area = pickup.AddComponent<SphereCollider>();
			area.isTrigger = true;
			area.radius = 10f;
			CreatureTrigger trigger = pickup.AddComponent<CreatureTrigger>();
			trigger.creatureType = CreatureType.Coyote;
			trigger.creaturePrefab = coyote;
		});
		// The player's wolf is moved by the test, as the player would.
		player.GetComponent<WolfFSM>().enabled = false;
		Engine.Frame();
		mission.StartWalkabout();
		Engine.Frames(5);
		Assert.Null(GameObject.Find("Coyote(Clone)"));

		player.transform.position = new Vector3(0f, 0f, 22f);
		Engine.Frames(2);
		GameObject spawned = GameObject.Find("Coyote(Clone)");
		Assert.NotNull(spawned);
		Assert.Equal(new Vector3(0f, 0f, 30f), spawned.transform.position);
		Assert.True(walkabout.IsInPickupMission());

		player.transform.position = new Vector3(0f, 0f, 200f);
		Engine.Frames(120);
		Assert.True(spawned == null);
		Assert.False(walkabout.IsInPickupMission());
		Assert.Empty(Engine.Exceptions);
	}
}
