// The creatures of the game levels: a prefab for each creature, herd, pack, carcass and encounter that the scripts'
// fields, spawners and Resources calls name, and in each level the herds, hares, territories and spawners that put them
// in play. One table serves the three levels (and the ranch's predators); what differs is data.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Program
{
	// What each creature's body carries besides its brain and states: the body parts its brain reads.
	static readonly string[] CreatureBody = { "AudioSource", "Rigidbody", "CapsuleCollider", "PhotonView", "CreatureMover", "CreatureAnimator", "CreatureSenses",
		"Boid", "Physiology" };

	// Each creature: its name, its brain, its states. Each has a model with its animations and mouth ("Body", "Wolf" for a
	// wolf), the zone that takes the player's wolf to it ("Autopilot Zone"), the zones it is bitten at, its scent and
	// its carcass, shown when it dies.
	static readonly string[][] CreatureKinds =
	{
		new[] { "Elk", "ElkFSM", "WanderState", "EatGrassState", "RegroupState", "EscapeState", "GrizzlyDefenceState", "LeaveWaterBodyState",
			"IdleState", "DeadState" },
		new[] { "Hare", "HareFSM", "WanderState", "EatGrassState", "EscapeState", "LeaveWaterBodyState", "DeadState" },
		new[] { "Coyote", "CoyoteFSM", "WanderState", "EatCarcassState", "EatPupState", "ApproachDenState", "EscapeState", "LeaveWaterBodyState",
			"MoveAwayState", "IdleState", "DeadState" },
		new[] { "Grizzly", "GrizzlyFSM", "WanderState", "EatCarcassState", "EatPupState", "ApproachDenState", "NoticeState", "GrizzlyDefenceState",
			"EscapeState", "LeaveWaterBodyState", "MoveAwayState", "IdleState", "DeadState" },
		new[] { "Cougar", "CougarFSM", "WanderState", "EatCarcassState", "EatPupState", "ApproachDenState", "GrizzlyDefenceState", "EscapeState",
			"LeaveWaterBodyState", "MoveAwayState", "IdleState", "DeadState" },
		new[] { "Perched Cougar", "CougarPerchedFSM", "CougarPerchedState", "DeadState" },
		new[] { "Fox", "FoxFSM", "WanderState", "MousingState", "EatCarcassState", "EscapeState", "LeaveWaterBodyState", "IdleState", "DeadState" },
		new[] { "Stranger Wolf", "StrangerFSM", "WolfPelts", "IdleState", "SocialEncounterState", "LeaveSocialEncounterState", "DeadState" },
		new[] { "Patrolling Stranger", "PatrollingStrangerFSM", "WolfPelts", "PatrolTerritoryState", "DeadState" },
		new[] { "Pup Killer Stranger", "PupKillerStrangerFSM", "WolfPelts", "WanderState", "EatPupState", "ApproachDenState", "EscapeState", "MoveAwayState",
			"IdleState", "DeadState" },
	};

	// The prefabs that are not creatures: herds and packs (a Flock of a creature; the elk herd's trigger about it shows the
	// elk tutorial), carcasses, the eagle and ravens, the stranger packs, and the encounters that the walkabout and the
	// missions spawn (a trigger that spawns its creature).
	static readonly string[][] CreatureExtras =
	{
		new[] { "Elk Herd", "SphereCollider", "Flock", "InitialElkDialogTrigger" },
		new[] { "Coyote Pack", "Flock" },
		new[] { "Grizzly Flock", "Flock" },
		new[] { "Cougar Flock", "Flock" },
		new[] { "Fox Flock", "Flock" },
		new[] { "Stranger Flock", "Flock" },
		new[] { "Elk Carcass", "BoxCollider", "PhotonView", "Carcass", "ActionZone" },
		new[] { "Hare Carcass", "BoxCollider", "PhotonView", "Carcass", "ActionZone" },
		new[] { "Bull Carcass", "BoxCollider", "PhotonView", "Carcass", "ActionZone" },
		new[] { "Eagle", "PhotonView", "EagleBehavour" },
		new[] { "Eagle/eagle_final", "Animation" },
		new[] { "Ravens", "CreatureSenses", "RavenController" },
		new[] { "Ravens/Landing Spots" },
		new[] { "Ravens/Crows" },
		new[] { "Stranger Pack", "NPCPackDefinition" },
		new[] { "Stranger Pack/Shadow", "NPCWolfDefinition" },
		new[] { "Stranger Pack/Ash", "NPCWolfDefinition" },
		new[] { "Dispersal", "NPCPackDefinition" },
		new[] { "Dispersal/River", "NPCWolfDefinition" },
		new[] { "Dispersal/Willow", "NPCWolfDefinition" },
		new[] { "Hare Pickup", "BoxCollider", "CreatureTrigger" },
		new[] { "Coyote Pickup", "BoxCollider", "CreatureTrigger" },
		new[] { "Grizzly Pickup", "BoxCollider", "CreatureTrigger" },
		new[] { "Cougar Pickup", "BoxCollider", "CreatureTrigger" },
		new[] { "Fox Pickup", "BoxCollider", "CreatureTrigger" },
		new[] { "Stray Wolf", "SphereCollider", "StrangerWolfTrigger" },
		new[] { "Stray Wolf/SocialArena", "AudioSource", "SocialController" },
		new[] { "Stray Wolf/SocialArena/NPCPos" },
		new[] { "Stray Wolf/SocialArena/PlayerPos" },
		new[] { "Stray Wolf/SocialArena/CamTarget" },
		new[] { "Stray Wolf/Den Site", "BoxCollider", "MissionZone" },
		new[] { "Stray Wolf/NPC Exit" },
		new[] { "Stray Wolf/Player Exit" },
	};

	// A level's places for creatures (positions from the middle of the terrain): elk hunting grounds and hare meadows
	// (each a trigger that spawns its herd or hare when the wolf comes in), a stranger pack's territory with the arena
	// of its social encounters, a cougar's perch, a spot where foxes come out and a meadow where hares appear ahead.
	static readonly string[][] CreatureScene =
	{
		new[] { "Elk Hunting Ground", "BoxCollider", "CreatureTrigger" },
		new[] { "Hare Meadow", "BoxCollider", "CreatureTrigger" },
		new[] { "Stranger Territory", "SphereCollider", "StrangerWolfTrigger" },
		new[] { "Stranger Territory/SocialArena", "AudioSource", "SocialController" },
		new[] { "Stranger Territory/SocialArena/NPCPos" },
		new[] { "Stranger Territory/SocialArena/PlayerPos" },
		new[] { "Stranger Territory/SocialArena/CamTarget" },
		new[] { "Stranger Territory/Den Site", "BoxCollider", "MissionZone" },
		new[] { "Stranger Territory/NPC Exit" },
		new[] { "Stranger Territory/Player Exit" },
		new[] { "Cougar Perch", "CougarPerch" },
		new[] { "Fox Den", "BoxCollider", "TriggerInstantiator" },
		new[] { "Hare Fields", "BoxCollider", "AreaSpawner" },
		new[] { "Prey Data", "GUIObject", "PreyData" },
	};

	static readonly Dictionary<string, Vector3> CreaturePlaces = new Dictionary<string, Vector3>
	{
		{ "Elk Hunting Ground", new Vector3(0f, 0f, 100f) },
		{ "Hare Meadow", new Vector3(0f, 0f, -80f) },
		{ "Stranger Territory", new Vector3(0f, 0f, 260f) },
		{ "Stranger Territory/SocialArena/NPCPos", new Vector3(0f, 0f, 4f) },
		{ "Stranger Territory/SocialArena/CamTarget", new Vector3(0f, 1f, 2f) },
		{ "Stranger Territory/NPC Exit", new Vector3(0f, 0f, 80f) },
		{ "Stranger Territory/Player Exit", new Vector3(0f, 0f, -80f) },
		{ "Cougar Perch", new Vector3(-300f, 0f, 300f) },
		{ "Fox Den", new Vector3(200f, 0f, 100f) },
		{ "Hare Fields", new Vector3(-300f, 0f, -250f) },
	};

	// The colliders' shapes: box size (or sphere radius in x), whether it is a trigger, and its layer.
	static readonly object[][] CreatureShapes =
	{
		new object[] { "Autopilot Zone", new Vector3(3f, 2f, 4f), true, "AutopilotZones" },
		new object[] { "Carcass", new Vector3(3f, 1f, 3f), true, "ActionZones" },
		new object[] { "Elk Carcass", new Vector3(3f, 1f, 3f), true, "ActionZones" },
		new object[] { "Hare Carcass", new Vector3(1.5f, 1f, 1.5f), true, "ActionZones" },
		new object[] { "Bull Carcass", new Vector3(3f, 1f, 3f), true, "ActionZones" },
		new object[] { "Pickup", new Vector3(20f, 10f, 20f), true, "Ignore Raycast" },
		new object[] { "Elk Hunting Ground", new Vector3(120f, 20f, 120f), true, "Ignore Raycast" },
		new object[] { "Elk Herd", new Vector3(50f, 0f, 0f), true, "Ignore Raycast" },
		new object[] { "Hare Meadow", new Vector3(60f, 20f, 60f), true, "Ignore Raycast" },
		new object[] { "Stranger Territory", new Vector3(30f, 0f, 0f), true, "Ignore Raycast" },
		new object[] { "Stray Wolf", new Vector3(30f, 0f, 0f), true, "Ignore Raycast" },
		new object[] { "Den Site", new Vector3(20f, 10f, 20f), true, "Ignore Raycast" },
		new object[] { "Fox Den", new Vector3(30f, 10f, 30f), true, "Ignore Raycast" },
		new object[] { "Hare Fields", new Vector3(120f, 20f, 120f), true, "Ignore Raycast" },
	};

	// The size of each creature: the model's length, the zones' spread about its middle.
	static readonly Dictionary<string, float> CreatureSizes = new Dictionary<string, float>
	{
		{ "Elk", 2.4f }, { "Hare", 0.5f }, { "Coyote", 1.2f }, { "Grizzly", 2.2f }, { "Cougar", 1.8f }, { "Perched Cougar", 1.8f }, { "Fox", 0.9f },
		{ "Stranger Wolf", 1.5f }, { "Patrolling Stranger", 1.5f }, { "Pup Killer Stranger", 1.5f },
	};

	static readonly CreatureType[] WolfEnemies = { CreatureType.Wolf, CreatureType.Coyote, CreatureType.Grizzly, CreatureType.Cougar };

	// The inspector values of the creatures: prefab (or "*" for all), script, field, value.
	static readonly object[][] CreatureFields =
	{
		new object[] { "*", typeof(CreatureMover), "defaultRotationSpeed", 240f },
		new object[] { "*", typeof(CreatureMover), "speedMultiplierAt90DegreeSlope", 1f },
		new object[] { "*", typeof(CreatureMover), "swimmingSpeed", 2f },
		new object[] { "*", typeof(CreatureMover), "constrainToGround", true },
		new object[] { "*", typeof(CreatureMover), "distanceBetweenFootprintPairs", 1f },
		new object[] { "*", typeof(CreatureMover), "defaultMaxSpeed", 2.5f },
		new object[] { "*", typeof(CreatureSenses), "sensesUpdateMinInterval", 0.2f },
		new object[] { "*", typeof(CreatureSenses), "sensesUpdateMaxInterval", 0.5f },
		new object[] { "*", typeof(CreatureSenses), "baseEnemyDetectionDistance", 20f },
		new object[] { "*", typeof(CreatureSenses), "alertEnemyDetectionDistance", 35f },
		new object[] { "*", typeof(CreatureSenses), "basePreyDetectionDistance", 30f },
		new object[] { "*", typeof(CreatureSenses), "alertPreyDetectionDistance", 45f },
		new object[] { "*", typeof(CreatureSenses), "baseCarcassDetectionDistance", 40f },
		new object[] { "*", typeof(CreatureSenses), "alertCarcassDetectionDistance", 60f },
		new object[] { "Hare", typeof(CreatureSenses), "baseEnemyDetectionDistance", 12f },
		new object[] { "Elk", typeof(CreatureSenses), "enemyTypes", new[] { CreatureType.Wolf, CreatureType.Grizzly, CreatureType.Cougar } },
		new object[] { "Hare", typeof(CreatureSenses), "enemyTypes", new[] { CreatureType.Wolf, CreatureType.Coyote, CreatureType.Fox } },
		new object[] { "Coyote", typeof(CreatureSenses), "enemyTypes", new[] { CreatureType.Wolf, CreatureType.Grizzly, CreatureType.Cougar } },
		new object[] { "Grizzly", typeof(CreatureSenses), "enemyTypes", new[] { CreatureType.Wolf } },
		new object[] { "Cougar", typeof(CreatureSenses), "enemyTypes", new[] { CreatureType.Wolf } },
		new object[] { "Perched Cougar", typeof(CreatureSenses), "enemyTypes", new[] { CreatureType.Wolf } },
		new object[] { "Fox", typeof(CreatureSenses), "enemyTypes", WolfEnemies },
		new object[] { "Pup Killer Stranger", typeof(CreatureSenses), "enemyTypes", new[] { CreatureType.Wolf } },
		new object[] { "Ravens", typeof(CreatureSenses), "enemyTypes", WolfEnemies },
		new object[] { "Fox", typeof(CreatureSenses), "preyTypes", new[] { CreatureType.Hare } },
		new object[] { "*", typeof(Physiology), "deathMessageBroadcaster", (Func<Component, object>)(s => s.gameObject) },
		new object[] { "*", typeof(Physiology), "carcassObject", (Func<Component, object>)(s => s.transform.Find("Carcass").gameObject) },
		new object[] { "Elk", typeof(Physiology), "maxHealth", 30f },
		new object[] { "Elk", typeof(Physiology), "maxEnergy", 50f },
		new object[] { "Hare", typeof(Physiology), "maxHealth", 10f },
		new object[] { "Coyote", typeof(Physiology), "maxHealth", 40f },
		new object[] { "Grizzly", typeof(Physiology), "maxHealth", 100f },
		new object[] { "Grizzly", typeof(Physiology), "strength", 15f },
		new object[] { "Cougar", typeof(Physiology), "maxHealth", 80f },
		new object[] { "Cougar", typeof(Physiology), "strength", 10f },
		new object[] { "Fox", typeof(Physiology), "maxHealth", 25f },
		new object[] { "*", typeof(Physiology), "energyRecoveryRate", 0.5f },
		new object[] { "*", typeof(CreatureAnimator), "animationComponent", (Func<Component, object>)(s => s.GetComponentInChildren<Animation>()) },
		new object[] { "*", typeof(CreatureAnimator), "generalAudio", (Func<Component, object>)(s => s.GetComponent<AudioSource>()) },
		new object[] { "*", typeof(CreatureAnimator), "mouthAudio", (Func<Component, object>)(s => s.GetComponentInChildren<Animation>().GetComponent<AudioSource>()) },
		new object[] { "*", typeof(CreatureAnimator), "gaitsFromSlowToFast", (Func<Component, object>)(s => new[] { Gait("Walk", 2f),
			Gait("Trot", 6f), new Gait { animationName = "Gallop", maxSpeed = 14f, animationSpeedMultiplier = 1f, soundVolume = 1f, energyLossPerSecond = 8f } }) },
		new object[] { "*", typeof(Boid), "flockMateDistanceLimit", 15f },
		new object[] { "*", typeof(Boid), "cohesionMaximizedDistance", 10f },
		new object[] { "*", typeof(Boid), "separationZeroedDistance", 3f },
		new object[] { "*", typeof(WanderState), "steeringParameters", (Func<Component, object>)(s => new SteeringParameters { walkInDirectionWeight = 1f,
			cohesionWeight = 0.3f, separationWeight = 0.5f, alignmentWeight = 0.3f, avoidObstaclesWeight = 1f }) },
		new object[] { "*", typeof(WanderState), "minTimeInOneDirection", 2f },
		new object[] { "*", typeof(WanderState), "maxTimeInOneDirection", 5f },
		new object[] { "*", typeof(WanderState), "maxAngleDelta", 60f },
		new object[] { "*", typeof(WanderState), "minNumberOfDirections", 1 },
		new object[] { "*", typeof(WanderState), "maxNumberOfDirections", 3 },
		new object[] { "*", typeof(WanderState), "lookAroundAnimationName", "Look_around" },
		new object[] { "*", typeof(EatGrassState), "animationName", "Graze" },
		new object[] { "*", typeof(EatGrassState), "minDuration", 3f },
		new object[] { "*", typeof(EatGrassState), "maxDuration", 8f },
		new object[] { "*", typeof(IdleState), "animationName", "Idle" },
		new object[] { "*", typeof(IdleState), "minDuration", 2f },
		new object[] { "*", typeof(IdleState), "maxDuration", 5f },
		new object[] { "*", typeof(EscapeState), "speed", 12f },
		// A hare flees slower than a galloping wolf (8 m/s) and faster than a trotting one (4 m/s).
		new object[] { "Hare", typeof(EscapeState), "speed", 5f },
		new object[] { "Elk", typeof(EscapeState), "speed", 8f },
		new object[] { "*", typeof(EscapeState), "disappearDistance", 150f },
		new object[] { "*", typeof(RegroupState), "arrivedDistance", 10f },
		new object[] { "*", typeof(LeaveWaterBodyState), "duration", 3f },
		new object[] { "*", typeof(LeaveWaterBodyState), "speed", 4f },
		new object[] { "*", typeof(MoveAwayState), "duration", 4f },
		new object[] { "*", typeof(MoveAwayState), "speed", 8f },
		new object[] { "*", typeof(MoveAwayState), "maxRandomAngle", 30f },
		new object[] { "*", typeof(ApproachDenState), "arrivalDistance", 10f },
		new object[] { "*", typeof(NoticeState), "numberOfTargetsInMemory", 3 },
		new object[] { "*", typeof(NoticeState), "animationName", "Stand_up" },
		new object[] { "*", typeof(DeadState), "animationName", "Death" },
		new object[] { "*", typeof(GrizzlyDefenceState), "chargeSpeed", 10f },
		new object[] { "*", typeof(GrizzlyDefenceState), "attackDistance", 2.5f },
		new object[] { "*", typeof(GrizzlyDefenceState), "attackAnimationName", "Attack" },
		new object[] { "*", typeof(GrizzlyDefenceState), "attackDamage", 4f },
		new object[] { "Grizzly", typeof(GrizzlyDefenceState), "attackDamage", 5f },
		new object[] { "Elk", typeof(GrizzlyDefenceState), "attackDamage", 2f },
		new object[] { "*", typeof(GrizzlyDefenceState), "attackEnergyDrain", 2f },
		new object[] { "*", typeof(GrizzlyDefenceState), "attackDamageDelay", 0.3f },
		new object[] { "*", typeof(GrizzlyDefenceState), "minTimeBetweenAttacks", 2f },
		new object[] { "*", typeof(EatCarcassState), "arrivalDistance", 2f },
		new object[] { "*", typeof(EatCarcassState), "eatAnimationName", "Eat" },
		new object[] { "*", typeof(EatCarcassState), "foodPerSecond", 2f },
		new object[] { "*", typeof(EatCarcassState), "extraFoodPerSecond", 0.5f },
		new object[] { "*", typeof(EatPupState), "speed", 10f },
		new object[] { "*", typeof(EatPupState), "killDistance", 1.5f },
		new object[] { "*", typeof(EatPupState), "killAnimationName", "Attack" },
		new object[] { "*", typeof(MousingState), "maxSlopeAngle", 30f },
		new object[] { "*", typeof(MousingState), "minPrePounceAnimations", 1 },
		new object[] { "*", typeof(MousingState), "maxPrePounceAnimations", 2 },
		new object[] { "*", typeof(MousingState), "lastPrePounceAnimationName", "Listen" },
		new object[] { "*", typeof(MousingState), "grassPounceAnimationName", "Pounce" },
		new object[] { "*", typeof(MousingState), "snowPounceAnimationName", "Pounce_snow" },
		new object[] { "*", typeof(MousingState), "grassPounceDistance", 2f },
		new object[] { "*", typeof(MousingState), "snowPounceDistance", 2f },
		new object[] { "*", typeof(MousingState), "achievementMaxDistance", 20f },
		new object[] { "*", typeof(MousingState), "achievementMaxAngle", 45f },
		new object[] { "*", typeof(MousingState), "animationRoot", (Func<Component, object>)(s => s.GetComponentInChildren<Animation>().transform) },
		new object[] { "*", typeof(CougarPerchedState), "lieIdleAnimationName", "Lie_idle" },
		new object[] { "*", typeof(CougarPerchedState), "lieHissAnimationName", "Lie_hiss" },
		new object[] { "*", typeof(CougarPerchedState), "standUpAnimationName", "Stand_up" },
		new object[] { "*", typeof(CougarPerchedState), "standHissAnimationName", "Stand_hiss" },
		new object[] { "*", typeof(CougarPerchedState), "turnToFaceDistance", 30f },
		new object[] { "*", typeof(CougarPerchedState), "standUpDistance", 15f },
		new object[] { "*", typeof(CougarPerchedState), "maxFacingAngle", 30f },
		new object[] { "*", typeof(CougarPerchedState), "minTimeBetweenTurning", 2f },
		new object[] { "*", typeof(CougarPerchedState), "hissDistance", 10f },
		new object[] { "*", typeof(CougarPerchedState), "minIntervalBetweenHisses", 2f },
		new object[] { "*", typeof(CougarPerchedState), "maxIntervalBetweenHisses", 5f },
		new object[] { "*", typeof(CougarPerchedState), "headTransform", (Func<Component, object>)(s => s.GetComponentInChildren<Animation>().transform) },
		new object[] { "*", typeof(LeaveSocialEncounterState), "speed", 6f },
		new object[] { "*", typeof(LeaveSocialEncounterState), "arrivalDistance", 3f },
		new object[] { "*", typeof(LeaveSocialEncounterState), "maxDuration", 15f },
		new object[] { "*", typeof(PatrolTerritoryState), "passiveDistanceFromBorder", 20f },
		new object[] { "*", typeof(PatrolTerritoryState), "alertDistanceFromBorder", 10f },
		new object[] { "*", typeof(PatrolTerritoryState), "noticePlayerAtDistanceFromBorder", 30f },
		new object[] { "*", typeof(PatrolTerritoryState), "loseInterestAtDistanceFromBorder", 50f },
		new object[] { "*", typeof(PatrolTerritoryState), "normalSpeed", 5f },
		new object[] { "*", typeof(PatrolTerritoryState), "arrivalDistance", 3f },
		new object[] { "*", typeof(PatrolTerritoryState), "arrivalDistanceWhenCrowded", 6f },
		new object[] { "*", typeof(PatrolTerritoryState), "minSeekTargetMoveDistance", 2f },
		new object[] { "*", typeof(PatrolTerritoryState), "growlAnimationName", "Snarl_only" },
		new object[] { "*", typeof(PatrolTerritoryState), "minTimeBetweenGrowls", 3f },
		new object[] { "*", typeof(PatrolTerritoryState), "maxTimeBetweenGrowls", 6f },
		new object[] { "*", typeof(PatrolTerritoryState), "steeringParameters", (Func<Component, object>)(s => new SteeringParameters { seekWeight = 1f,
			separationWeight = 0.5f, avoidObstaclesWeight = 1f }) },
		// The brains: when each creature runs, stands at bay or comes back. An elk tired by its flight turns at bay
		// when the wolf comes near again.
		new object[] { "*", typeof(ElkFSM), "startEscapingDistance", 18f },
		new object[] { "*", typeof(ElkFSM), "stopEscapingDistance", 60f },
		new object[] { "*", typeof(ElkFSM), "startDefenceDistance", 20f },
		new object[] { "*", typeof(ElkFSM), "stopDefenceDistance", 30f },
		new object[] { "*", typeof(ElkFSM), "defendEnergyLimit", 40f },
		new object[] { "*", typeof(ElkFSM), "maxDistanceFromHerd", 80f },
		new object[] { "*", typeof(ElkFSM), "killBonusPoints", 100 },
		new object[] { "*", typeof(CoyoteFSM), "startEscapingDistanceWithFood", 10f },
		new object[] { "*", typeof(CoyoteFSM), "startEscapingDistanceWithoutFood", 5f },
		new object[] { "*", typeof(CoyoteFSM), "stopEscapingDistance", 30f },
		new object[] { "*", typeof(CoyoteFSM), "minPeacefulDistanceFromDen", 60f },
		new object[] { "*", typeof(CoyoteFSM), "bitesNeededToScareAway", 3 },
		new object[] { "*", typeof(GrizzlyFSM), "startEscapingDistance", 5f },
		new object[] { "*", typeof(GrizzlyFSM), "stopEscapingDistance", 40f },
		new object[] { "*", typeof(GrizzlyFSM), "startDefenceDistance", 15f },
		new object[] { "*", typeof(GrizzlyFSM), "stopDefenceDistance", 25f },
		new object[] { "*", typeof(GrizzlyFSM), "escapeFromCarcassHealthLimit", 80f },
		new object[] { "*", typeof(GrizzlyFSM), "escapeFromCarcassProbabilityOnBite", 0.2f },
		new object[] { "*", typeof(GrizzlyFSM), "carcassDefenceDistance", 15f },
		new object[] { "*", typeof(GrizzlyFSM), "minDistanceForNotice", 30f },
		new object[] { "*", typeof(GrizzlyFSM), "minPeacefulDistanceFromDen", 60f },
		new object[] { "*", typeof(CougarFSM), "startEscapingDistance", 5f },
		new object[] { "*", typeof(CougarFSM), "stopEscapingDistance", 40f },
		new object[] { "*", typeof(CougarFSM), "startDefenceDistance", 15f },
		new object[] { "*", typeof(CougarFSM), "stopDefenceDistance", 25f },
		new object[] { "*", typeof(CougarFSM), "escapeFromCarcassHealthLimit", 60f },
		new object[] { "*", typeof(CougarFSM), "escapeFromCarcassProbabilityOnBite", 0.3f },
		new object[] { "*", typeof(CougarFSM), "carcassDefenceDistance", 15f },
		new object[] { "*", typeof(CougarFSM), "minPeacefulDistanceFromDen", 60f },
		new object[] { "*", typeof(FoxFSM), "minWanderDuration", 5f },
		new object[] { "*", typeof(FoxFSM), "startEscapingDistanceWithFood", 10f },
		new object[] { "*", typeof(FoxFSM), "startEscapingDistanceWithoutFood", 8f },
		new object[] { "*", typeof(FoxFSM), "stopEscapingDistance", 30f },
		new object[] { "*", typeof(PupKillerStrangerFSM), "startEscapingDistanceWithFood", 10f },
		new object[] { "*", typeof(PupKillerStrangerFSM), "startEscapingDistanceWithoutFood", 5f },
		new object[] { "*", typeof(PupKillerStrangerFSM), "stopEscapingDistance", 30f },
		new object[] { "*", typeof(PupKillerStrangerFSM), "minPeacefulDistanceFromDen", 60f },
		new object[] { "*", typeof(PupKillerStrangerFSM), "bitesNeededToScareAway", 3 },
		// The zones the player's wolf bites and eats at.
		new object[] { "Elk", typeof(ActionZone), "zoneName", "Elk" },
		new object[] { "Hare", typeof(ActionZone), "zoneName", "Hare" },
		new object[] { "Coyote", typeof(ActionZone), "zoneName", "Coyote" },
		new object[] { "Grizzly", typeof(ActionZone), "zoneName", "Grizzly" },
		new object[] { "Cougar", typeof(ActionZone), "zoneName", "Cougar" },
		new object[] { "Perched Cougar", typeof(ActionZone), "zoneName", "Cougar" },
		new object[] { "Fox", typeof(ActionZone), "zoneName", "Fox" },
		new object[] { "*", typeof(ActionZone), "zoneName", (Func<Component, object>)(s => s.GetComponent<Carcass>() != null ? "Carcass" : "Wolf") },
		new object[] { "*", typeof(ActionZone), "actions", (Func<Component, object>)(s => new[] { s.GetComponent<Carcass>() != null ? "Eat" : "Bite" }) },
		new object[] { "*", typeof(ActionZone), "uiHotpointOffset", new Vector3(0f, 1.5f, 0f) },
		new object[] { "Elk Carcass", typeof(Carcass), "minRandomFoodPoints", 60f },
		new object[] { "Hare", typeof(Carcass), "foodPoints", 20f },
		new object[] { "Hare", typeof(Carcass), "maxFoodPoints", 20f },
		new object[] { "Hare Carcass", typeof(Carcass), "foodPoints", 20f },
		new object[] { "Hare Carcass", typeof(Carcass), "maxFoodPoints", 20f },
		new object[] { "*", typeof(Carcass), "isHareCarcass", (Func<Component, object>)(s => s.transform.root.name.StartsWith("Hare")) },
		new object[] { "*", typeof(Carcass), "isBullCarcass", (Func<Component, object>)(s => s.transform.root.name.StartsWith("Bull")) },
		new object[] { "*", typeof(LayDownScentTrail), "colliderLength", 3f },
		new object[] { "*", typeof(WolfPelts), "packages", 1 },
		// The herds and packs, the eagle, the ravens and the stranger packs.
		new object[] { "*", typeof(Flock), "memberPrefab", (Func<Component, object>)(s => made[s.name.Split(' ')[0]]) },
		new object[] { "Stranger Flock", typeof(Flock), "memberPrefab", (Func<Component, object>)(s => made["Stranger Wolf"]) },
		new object[] { "Elk Herd", typeof(Flock), "numberOfMembers", 5 },
		new object[] { "Coyote Pack", typeof(Flock), "numberOfMembers", 3 },
		new object[] { "*", typeof(Flock), "numberOfMembers", 1 },
		new object[] { "*", typeof(Flock), "spawnPattern", FlockSpawnPattern.Random },
		new object[] { "*", typeof(Flock), "spacing", 4f },
		new object[] { "*", typeof(EagleBehavour), "animationObject", (Func<Component, object>)(s => s.GetComponentInChildren<Animation>()) },
		new object[] { "*", typeof(RavenController), "landingSpotController", (Func<Component, object>)(s => s.transform.Find("Landing Spots").gameObject) },
		new object[] { "*", typeof(RavenController), "crowFlockRoot", (Func<Component, object>)(s => s.transform.Find("Crows").gameObject) },
		new object[] { "*", typeof(RavenController), "foodEatenPerSecond", 0.5f },
		new object[] { "*", typeof(RavenController), "estimatedLandingDuration", 3f },
		new object[] { "*", typeof(NPCPackDefinition), "packMembers", (Func<Component, object>)(s => s.GetComponentsInChildren<NPCWolfDefinition>()) },
		new object[] { "*", typeof(NPCPackDefinition), "randomWolfBase", Unset },
		new object[] { "*", typeof(NPCWolfDefinition), "socialPrefab", (Func<Component, object>)(s => made["Stranger Wolf"]) },
		new object[] { "*", typeof(NPCWolfDefinition), "pupKillerPrefab", (Func<Component, object>)(s => made["Pup Killer Stranger"]) },
		new object[] { "*", typeof(NPCWolfDefinition), "patrollingPrefab", (Func<Component, object>)(s => made["Patrolling Stranger"]) },
		new object[] { "*", typeof(NPCWolfDefinition), "sex", (Func<Component, object>)(s => new[] { "Ash", "River" }.Contains(s.name) ? Sex.Male : Sex.Female) },
		// A stranger pack's territory and its arena; a stray wolf comes with one of its own.
		new object[] { "*", typeof(StrangerWolfTrigger), "npcPackPrefab", "Stranger Pack" },
		new object[] { "*", typeof(StrangerWolfTrigger), "dispersalPackPrefab", "Dispersal" },
		new object[] { "*", typeof(StrangerWolfTrigger), "npcExitTarget", (Func<Component, object>)(s => s.transform.Find("NPC Exit")) },
		new object[] { "*", typeof(StrangerWolfTrigger), "pcExitTarget", (Func<Component, object>)(s => s.transform.Find("Player Exit")) },
		new object[] { "*", typeof(MissionZone), "myMissionType", FixedMissionType.TerritoryChallenge },
		new object[] { "*", typeof(SocialController), "behaviorStates", (Func<Component, object>)(s => SocialBehaviours.Select(b => new SocialWolfBehavior {
			aggressiveOnIncline = b[0], aggressiveOnDecline = b[0], neutralOnIncline = b[1], neutralOnDecline = b[1], submissiveOnIncline = b[2],
			submissiveOnDecline = b[2], affiliativeOnIncline = b[3], affiliativeOnDecline = b[3], runOnIncline = "Run away", runOnDecline = "Run away",
			aggressiveLabel = b[4], neutralLabel = b[5], submissiveLabel = b[6], affiliativeLabel = b[7], runLabel = "Runs away" }).ToArray()) },
		// The encounters: each trigger spawns its creature.
		new object[] { "Hare Pickup", typeof(CreatureTrigger), "creatureType", CreatureType.Hare },
		new object[] { "Coyote Pickup", typeof(CreatureTrigger), "creatureType", CreatureType.Coyote },
		new object[] { "Grizzly Pickup", typeof(CreatureTrigger), "creatureType", CreatureType.Grizzly },
		new object[] { "Cougar Pickup", typeof(CreatureTrigger), "creatureType", CreatureType.Cougar },
		new object[] { "Fox Pickup", typeof(CreatureTrigger), "creatureType", CreatureType.Fox },
		new object[] { "Hare Pickup", typeof(CreatureTrigger), "creaturePrefab", (Func<Component, object>)(s => made["Hare"]) },
		new object[] { "Coyote Pickup", typeof(CreatureTrigger), "creaturePrefab", (Func<Component, object>)(s => made["Coyote Pack"]) },
		new object[] { "Grizzly Pickup", typeof(CreatureTrigger), "creaturePrefab", (Func<Component, object>)(s => made["Grizzly"]) },
		new object[] { "Cougar Pickup", typeof(CreatureTrigger), "creaturePrefab", (Func<Component, object>)(s => made["Cougar"]) },
		new object[] { "Fox Pickup", typeof(CreatureTrigger), "creaturePrefab", (Func<Component, object>)(s => made["Fox"]) },
	};

	// The mate's values (the title's "Wolf Mate" prefab): how it follows the player's wolf, when it hunts, rests and
	// comes back, where it carries a pup from and how it plays with the pups; the chances of what a pup (the "Wolf Pup"
	// prefab) plays at next, how it wanders, begs and answers a parent's play.
	static readonly object[][] MateFields =
	{
		new object[] { "Wolf Mate", typeof(MateFSM), "maxDistanceInFirstMission", 60f },
		new object[] { "Wolf Mate", typeof(MateFSM), "huntingDistance", 40f },
		new object[] { "Wolf Mate", typeof(MateFSM), "distractGrizzlyIfItsThisCloseToPlayer", 15f },
		new object[] { "Wolf Mate", typeof(MateFSM), "huntInFirstMissionIfHealthLowerThan", 50f },
		new object[] { "Wolf Mate", typeof(MateFSM), "findCarcassInFirstMissionIfHealthLowerThan", 40f },
		new object[] { "Wolf Mate", typeof(MateFSM), "elkFightHealthLimit", 30f },
		new object[] { "Wolf Mate", typeof(MateFSM), "ownHealthEmergencyLimitDen", 30f },
		new object[] { "Wolf Mate", typeof(MateFSM), "pupHealthEmergencyLimitDen", 30f },
		new object[] { "Wolf Mate", typeof(MateFSM), "ownHealthEmergencyLimitJourney", 30f },
		new object[] { "Wolf Mate", typeof(MateFSM), "pupHealthEmergencyLimitJourney", 30f },
		new object[] { "Wolf Mate", typeof(MateFSM), "wagAndPlayBowMaxDistance", 10f },
		new object[] { "Wolf Mate", typeof(MateFSM), "minTimeBetweenDistractions", 30f },
		new object[] { "Wolf Mate", typeof(MateFSM), "maxTimeBetweenDistractions", 60f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "targetPointOffset", new Vector3(2f, 0f, -2f) },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "targetPointOffsetStalking", new Vector3(1.5f, 0f, -3f) },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "stalkingSpeedLimit", 2.5f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "distanceToStopWhenApproachingPlayer", 2f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "distanceToMatchSpeed", 3f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "distanceToUseExtraSpeed", 10f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "speedWhenApproachingPlayer", 2f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "extraSpeed", 3f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "fullSpeed", 10f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "rotationSpeed", 180f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "offsetToleranceX", 1f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "offsetToleranceForward", 1f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "offsetToleranceBack", 2f },
		new object[] { "Wolf Mate", typeof(FollowPlayerState), "minDistanceFromGrizzlies", 15f },
		new object[] { "Wolf Mate", typeof(IdleState), "animationName", "Idle" },
		new object[] { "Wolf Mate", typeof(IdleState), "minDuration", 2f },
		new object[] { "Wolf Mate", typeof(IdleState), "maxDuration", 4f },
		new object[] { "Wolf Mate", typeof(MoveAwayState), "duration", 3f },
		new object[] { "Wolf Mate", typeof(MoveAwayState), "speed", 6f },
		// The mate fetches a pup that strays from the den, or runs to one in danger, and puts it down by the den.
		new object[] { "Wolf Mate", typeof(CarryPupState), "attachPoint", (Func<Component, object>)(s => s.transform.Find("Wolf Body/head")) },
		new object[] { "Wolf Mate", typeof(CarryPupState), "animationName", "PickUp_Pup_0-60" },
		new object[] { "Wolf Mate", typeof(CarryPupState), "delayBeforePickup", 0.5f },
		new object[] { "Wolf Mate", typeof(CarryPupState), "maxPickupDistance", 1.5f },
		new object[] { "Wolf Mate", typeof(CarryPupState), "maxDropDistanceFromDenCenter", 3f },
		new object[] { "Wolf Mate", typeof(CarryPupState), "urgentSpeed", 10f },
		new object[] { "Wolf Mate", typeof(CarryPupState), "waypointUpdateInterval", 1f },
		new object[] { "Wolf Mate", typeof(CarryPupState), "cancelIfPupThisCloseToDestination", 3f },
		// With no carcass near, the mate hunts out of sight for half a minute and comes back with food, which it
		// brings up for a hungry pup.
		new object[] { "Wolf Mate", typeof(FakeHuntState), "duration", 30f },
		new object[] { "Wolf Mate", typeof(FakeHuntState), "arrivalDistance", 5f },
		new object[] { "Wolf Mate", typeof(FakeHuntState), "extraFoodGained", 1f },
		new object[] { "Wolf Mate", typeof(FeedPupState), "animationName", "Eating_posture" },
		new object[] { "Wolf Mate", typeof(FeedPupState), "maxFeedDistance", 1.5f },
		// The mate that turns to a pup faces it within a few degrees, as a pup does.
		new object[] { "Wolf Mate", typeof(CreatureMover), "defaultRequiredFacingAngle", 10f },
		new object[] { "Wolf Mate", typeof(FeedPupState), "particleEffectHook", (Func<Component, object>)(s => s.transform.Find("Wolf Body/head")) },
		// By the den the mate walks up to a pup and wags or bows to play with the pups.
		new object[] { "Wolf Mate", typeof(WagWithPupsState), "animationName", "Tail_motion" },
		new object[] { "Wolf Mate", typeof(WagWithPupsState), "maxDistanceFromPup", 2f },
		new object[] { "Wolf Mate", typeof(PlayBowWithPupsState), "animationName", "Crouch_only" },
		new object[] { "Wolf Mate", typeof(PlayBowWithPupsState), "maxDistanceFromPup", 2f },
		// Asked to help with an elk, the mate gallops after it, trotting once winded, and bites it as the wolf does.
		new object[] { "Wolf Mate", typeof(HuntElkState), "chasingSpeed", 12f },
		new object[] { "Wolf Mate", typeof(HuntElkState), "windedChasingSpeed", 5f },
		new object[] { "Wolf Mate", typeof(HuntElkState), "windedEnergyLimit", 20f },
		new object[] { "Wolf Mate", typeof(HuntElkState), "seekOffsetWhenElkDefending", new Vector3(1.5f, 0f, 0f) },
		new object[] { "Wolf Mate", typeof(HuntElkState), "attackDistance", 2f },
		new object[] { "Wolf Mate", typeof(HuntElkState), "chasingAttackDelay", 1.5f },
		new object[] { "Wolf Mate", typeof(HuntElkState), "attackInPlaceAnimationName", "Lunge_forward_bite" },
		new object[] { "Wolf Mate", typeof(HuntElkState), "chasingAttackAnimationName", "Lunge_forward_leap_on_gallop" },
		new object[] { "Wolf Mate", typeof(HuntElkState), "attackDamage", 5f },
		new object[] { "Wolf Mate", typeof(HuntElkState), "attackEnergyDrain", 3f },
		new object[] { "Wolf Mate", typeof(HuntElkState), "attackDamageDelayInPlace", 0.3f },
		new object[] { "Wolf Mate", typeof(HuntElkState), "attackDamageDelayChasing", 0.3f },
		// The hunt at the den ends early when the wolf comes to the mate at the hunting grounds.
		new object[] { "Wolf Mate", typeof(FakeHuntState), "cancelIfPlayerAtDistance", 10f },
		// A rest at the den: the mate lies down a few metres from it, facing away, for half a minute or so.
		new object[] { "Wolf Mate", typeof(MateFSM), "minRestDuration", 20f },
		new object[] { "Wolf Mate", typeof(MateFSM), "maxRestDuration", 40f },
		new object[] { "Wolf Mate", typeof(MateRestState), "animationName", "SleepLoop" },
		new object[] { "Wolf Mate", typeof(MateRestState), "distanceFromDen", 4f },
		new object[] { "Wolf Mate", typeof(MateRestState), "minWalkDistance", 2f },
		new object[] { "Wolf Mate", typeof(MateRestState), "angleVariance", 45f },
		new object[] { "Wolf Mate", typeof(MateRestState), "angleTolerance", 10f },
		new object[] { "Wolf Mate", typeof(MateRestState), "rotationSpeed", 90f },
		// When the wolf sits or lies down, the mate does as the wolf does a moment later, with the wolf's own animations.
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "sitAnimationName", "Idle_extended" },
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "sitAnimationSpeed", 1f },
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "sitRepeatMinNormTime", 0.1f },
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "sitRepeatMaxNormTime", 0.3f },
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "layDownAnimationName", "SitToSleep" },
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "layDownAnimationSpeed", 2f },
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "layAnimationName", "SleepLoop" },
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "wakeAnimationName", "WakeStand" },
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "wakeAnimationSpeed", 1.25f },
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "minDelay", 0.5f },
		new object[] { "Wolf Mate", typeof(MateRestWithPlayerState), "maxDelay", 1.5f },
		// On the journey the mate stands by a pup in danger near the wolf, running to it from afar.
		new object[] { "Wolf Mate", typeof(GuardPupState), "maxPupDistanceFromWaypoint", 20f },
		new object[] { "Wolf Mate", typeof(GuardPupState), "maxGuardDistance", 2f },
		new object[] { "Wolf Mate", typeof(GuardPupState), "walkToPupFromDistance", 10f },
		new object[] { "Wolf Mate", typeof(GuardPupState), "runToPupSpeed", 10f },
		new object[] { "Wolf Mate", typeof(GuardPupState), "walkToPupSpeed", 2f },
		// The mate answers the wolf's howl a moment after it.
		new object[] { "Wolf Mate", typeof(HowlState), "animationName", "Howl" },
		new object[] { "Wolf Mate", typeof(HowlState), "minDelay", 0.5f },
		new object[] { "Wolf Mate", typeof(HowlState), "maxDelay", 1.5f },
		// The mate answers the wolf's wag or roll over with three wags, its grin with a grin and its bow with a bow.
		new object[] { "Wolf Mate", typeof(WagState), "animationName", "Tail_motion" },
		new object[] { "Wolf Mate", typeof(WagState), "minDelay", 0.2f },
		new object[] { "Wolf Mate", typeof(WagState), "maxDelay", 0.8f },
		new object[] { "Wolf Mate", typeof(WagState), "repeats", 3 },
		new object[] { "Wolf Mate", typeof(GrinState), "animationName", "Grin" },
		new object[] { "Wolf Mate", typeof(GrinState), "minDelay", 0.2f },
		new object[] { "Wolf Mate", typeof(GrinState), "maxDelay", 0.8f },
		new object[] { "Wolf Mate", typeof(MatePlayBowState), "animationName", "Crouch_only" },
		new object[] { "Wolf Mate", typeof(MatePlayBowState), "minDelay", 0.2f },
		new object[] { "Wolf Mate", typeof(MatePlayBowState), "maxDelay", 0.8f },
		// The mate sees a carcass as far as the level's creatures do, eats from it as the wolf does, and guards its kill.
		new object[] { "Wolf Mate", typeof(CreatureSenses), "baseCarcassDetectionDistance", 40f },
		new object[] { "Wolf Mate", typeof(CreatureSenses), "alertCarcassDetectionDistance", 60f },
		new object[] { "Wolf Mate", typeof(EatCarcassState), "arrivalDistance", 2f },
		new object[] { "Wolf Mate", typeof(EatCarcassState), "eatAnimationName", "Eating_posture" },
		new object[] { "Wolf Mate", typeof(EatCarcassState), "foodPerSecond", 10f },
		new object[] { "Wolf Mate", typeof(EatCarcassState), "extraFoodPerSecond", 1f },
		new object[] { "Wolf Mate", typeof(GuardCarcassState), "maxDistance", 2f },
		new object[] { "Wolf Pup", typeof(PupFSM), "pounceProbability", 0.2f },
		new object[] { "Wolf Pup", typeof(PupFSM), "bowAndTailProbability", 0.1f },
		new object[] { "Wolf Pup", typeof(PupFSM), "wrestleProbability", 0.1f },
		new object[] { "Wolf Pup", typeof(PupFSM), "wanderProbability", 0.2f },
		new object[] { "Wolf Pup", typeof(PupFSM), "restProbability", 0.2f },
		new object[] { "Wolf Pup", typeof(PupFSM), "idleProbability", 0.2f },
		// A hungry pup (below full health) begs from a parent with food a few metres away, and again a little after eating.
		new object[] { "Wolf Pup", typeof(PupFSM), "healthLimitForBeg", 99.8f },
		new object[] { "Wolf Pup", typeof(PupFSM), "maxBegDistance", 5f },
		new object[] { "Wolf Pup", typeof(PupFSM), "delayBeforeBegAgain", 5f },
		// A pup near a parent that wags or bows answers it, no more than once in a few seconds.
		new object[] { "Wolf Pup", typeof(PupFSM), "playWithParentMaxDistance", 10f },
		new object[] { "Wolf Pup", typeof(PupFSM), "minDelayBetweenPlayingWithParent", 5f },
		new object[] { "Wolf Pup", typeof(WagWithParentState), "animationName", "Tail_motion" },
		new object[] { "Wolf Pup", typeof(WagWithParentState), "minDelay", 0.2f },
		new object[] { "Wolf Pup", typeof(WagWithParentState), "maxDelay", 0.8f },
		new object[] { "Wolf Pup", typeof(PlayBowWithParentState), "animationName", "Crouch_only" },
		new object[] { "Wolf Pup", typeof(PlayBowWithParentState), "minDelay", 0.2f },
		new object[] { "Wolf Pup", typeof(PlayBowWithParentState), "maxDelay", 0.8f },
		// A wandering pup trots about the den in short turns.
		new object[] { "Wolf Pup", typeof(WanderState), "steeringParameters", (Func<Component, object>)(s => new SteeringParameters { walkInDirectionWeight = 1f,
			avoidObstaclesWeight = 1f }) },
		new object[] { "Wolf Pup", typeof(WanderState), "overrideSpeed", true },
		new object[] { "Wolf Pup", typeof(WanderState), "overridingSpeed", 1.5f },
		new object[] { "Wolf Pup", typeof(WanderState), "minTimeInOneDirection", 1f },
		new object[] { "Wolf Pup", typeof(WanderState), "maxTimeInOneDirection", 3f },
		new object[] { "Wolf Pup", typeof(WanderState), "maxAngleDelta", 90f },
		new object[] { "Wolf Pup", typeof(WanderState), "minNumberOfDirections", 2 },
		new object[] { "Wolf Pup", typeof(WanderState), "maxNumberOfDirections", 4 },
		// A pup that turns to a parent or a playmate faces it within a few degrees, whichever way its neighbours steer it.
		new object[] { "Wolf Pup", typeof(CreatureMover), "defaultRequiredFacingAngle", 10f },
		// A pup pounces, now and then after a crouch; rests lying down; idles a few seconds.
		new object[] { "Wolf Pup", typeof(PounceState), "prePounceProbability", 0.5f },
		new object[] { "Wolf Pup", typeof(PounceState), "prePounceAnimationName", "Crouch_only" },
		new object[] { "Wolf Pup", typeof(PounceState), "jumpPounceAnimationName", "Lunge_forward_leap_on_place" },
		new object[] { "Wolf Pup", typeof(PupRestState), "animationName", "SleepLoop" },
		new object[] { "Wolf Pup", typeof(IdleState), "animationName", "Idle" },
		new object[] { "Wolf Pup", typeof(IdleState), "minDuration", 2f },
		new object[] { "Wolf Pup", typeof(IdleState), "maxDuration", 5f },
		// Two pups a few metres apart play together: one bows and wags and the other answers, or they wrestle, the leader
		// coming in front of the other and ending beside it.
		new object[] { "Wolf Pup", typeof(PupFSM), "playmateMaxDistance", 10f },
		new object[] { "Wolf Pup", typeof(BowAndTailState), "bowAnimationName", "Crouch_only" },
		new object[] { "Wolf Pup", typeof(BowAndTailState), "tailAnimationName", "Tail_motion" },
		new object[] { "Wolf Pup", typeof(BowAndTailState), "waitAnimationName", "Idle" },
		new object[] { "Wolf Pup", typeof(BowAndTailState), "bowAndTailMaxDistance", 1.5f },
		new object[] { "Wolf Pup", typeof(BowAndTailState), "angleTolerance", 20f },
		new object[] { "Wolf Pup", typeof(BowAndTailState), "secondPupAnimationDelay", 0.5f },
		new object[] { "Wolf Pup", typeof(WrestleState), "alignmentPoints", (Func<Component, object>)(s => new[] {
			new AlignmentPoint { offsetInAnimation = new Vector3(0f, 0f, 1f) }, new AlignmentPoint { offsetInAnimation = new Vector3(1f, 0f, 0f) } }) },
		new object[] { "Wolf Pup", typeof(WrestleState), "timelineNodes", new[] { new TimelineNode { startTime = 0f, startPointIndex = 0, endTime = 0.9f, endPointIndex = 1 } } },
		new object[] { "Wolf Pup", typeof(WrestleState), "approachPrecision", 0.5f },
		new object[] { "Wolf Pup", typeof(WrestleState), "timeOutDuringApproach", 10f },
		new object[] { "Wolf Pup", typeof(WrestleState), "alignFollowerWithGroundTime", 0.5f },
		new object[] { "Wolf Pup", typeof(WrestleState), "exitEuler", new Vector3(0f, -90f, 0f) },
		new object[] { "Wolf Pup", typeof(WrestleState), "leaderAnimationName", "Wrestle_leader" },
		new object[] { "Wolf Pup", typeof(WrestleState), "followerAnimationName", "Wrestle_follower" },
		new object[] { "Wolf Pup", typeof(WrestleState), "idleAnimationName", "Idle" },
		// A begging pup whines at the parent, eats what it brings up, and howls when the family howls.
		new object[] { "Wolf Pup", typeof(BegState), "begAnimationName", "Beg" },
		new object[] { "Wolf Pup", typeof(EatFromParentState), "animationName", "Eating_posture" },
		new object[] { "Wolf Pup", typeof(HowlState), "animationName", "Howl" },
		new object[] { "Wolf Pup", typeof(HowlState), "minDelay", 0.2f },
		new object[] { "Wolf Pup", typeof(HowlState), "maxDelay", 1f },
		// A pup that strayed far walks back to the den's drop point; one that bumps into a creature backs off a moment.
		new object[] { "Wolf Pup", typeof(ReturnToDenState), "arrivalDistance", 1f },
		new object[] { "Wolf Pup", typeof(BackOffState), "speed", 1.5f },
		new object[] { "Wolf Pup", typeof(BackOffState), "duration", 0.5f },
		// A pup holds still while a parent's jaws close on it, and the mate leaves a pup the wolf stands over; it hangs
		// once carried.
		new object[] { "Wolf Pup", typeof(PupFSM), "pickupLockDuration", 1f },
		new object[] { "Wolf Pup", typeof(PupFSM), "beingPickedUpByPlayerDistance", 3f },
		new object[] { "Wolf Pup", typeof(HangState), "animationName", "Hang" },
	};

	// A stranger's five levels of behaviour in an encounter, from fearful to bold: what the player's wolf can do (aggressive,
	// neutral, submissive, affiliative) and what the stranger is seen doing.
	static readonly string[][] SocialBehaviours =
	{
		new[] { "Snarl", "Stand still", "Crouch", "Wag tail", "Snarls", "Stands still", "Crouches", "Wags its tail" },
		new[] { "Growl", "Look away", "Lower head", "Play bow", "Growls", "Looks away", "Lowers its head", "Bows to play" },
		new[] { "Bare teeth", "Stand tall", "Lick muzzle", "Sniff noses", "Bares its teeth", "Stands tall", "Licks your muzzle", "Sniffs noses" },
		new[] { "Lunge", "Hold ground", "Roll over", "Groom", "Lunges", "Holds its ground", "Rolls over", "Grooms you" },
		new[] { "Attack", "Circle", "Whine", "Nuzzle", "Attacks", "Circles", "Whines", "Nuzzles you" },
	};

	// The level's own creature values: its herds, meadows, territory and spawners, and the mission's prefabs.
	static readonly object[][] CreatureSceneFields =
	{
		// A dispersing wolf looking for a mate roams the territory: a wolf with experience meets it there.
		new object[] { "Stranger Territory", typeof(StrangerWolfTrigger), "dispersalProbability", 1f },
		new object[] { "Elk Hunting Ground", typeof(CreatureTrigger), "creatureType", CreatureType.Elk },
		new object[] { "Elk Hunting Ground", typeof(CreatureTrigger), "creaturePrefab", "Elk Herd" },
		new object[] { "Hare Meadow", typeof(CreatureTrigger), "creatureType", CreatureType.Hare },
		new object[] { "Hare Meadow", typeof(CreatureTrigger), "creaturePrefab", "Hare" },
		new object[] { "*", typeof(CougarPerch), "cougarPrefab", "Perched Cougar" },
		new object[] { "*", typeof(CougarPerch), "spawnDistance", 60f },
		new object[] { "*", typeof(CougarPerch), "despawnDistance", 120f },
		new object[] { "*", typeof(CougarPerch), "spawnProbabilityDawn", 0.5f },
		new object[] { "*", typeof(CougarPerch), "spawnProbabilityAfternoon", 0.3f },
		new object[] { "*", typeof(CougarPerch), "spawnProbabilityDusk", 0.5f },
		new object[] { "*", typeof(CougarPerch), "spawnProbabilityNight", 0.7f },
		new object[] { "*", typeof(CougarPerch), "blockerCollider", (Func<Component, object>)(s => s.gameObject.AddComponent<BoxCollider>()) },
		new object[] { "*", typeof(TriggerInstantiator), "prefab", "Fox" },
		new object[] { "*", typeof(TriggerInstantiator), "delayBetweenSpawns", 300f },
		new object[] { "*", typeof(TriggerInstantiator), "spawnAtWinter", true },
		new object[] { "*", typeof(TriggerInstantiator), "spawnOutsideWinter", true },
		new object[] { "*", typeof(AreaSpawner), "prefab", "Hare" },
		new object[] { "*", typeof(AreaSpawner), "spawnAtWinter", true },
		new object[] { "*", typeof(AreaSpawner), "spawnOutsideWinter", true },
		new object[] { "*", typeof(AreaSpawner), "probability", 1f },
		new object[] { "*", typeof(AreaSpawner), "probabilitySunny", 0.3f },
		new object[] { "*", typeof(AreaSpawner), "probabilityRain", 0.1f },
		new object[] { "*", typeof(AreaSpawner), "checkInterval", 60f },
		new object[] { "*", typeof(AreaSpawner), "spawnDistance", 30f },
		new object[] { "*", typeof(AreaSpawner), "maxSpawnAngle", 45f },
		new object[] { "*", typeof(DefendDenMission), "coyoteFlockPrefab", "Coyote Pack" },
		new object[] { "*", typeof(DefendDenMission), "grizzlyFlockPrefab", "Grizzly Flock" },
		new object[] { "*", typeof(DefendDenMission), "cougarFlockPrefab", "Cougar Flock" },
		new object[] { "*", typeof(DefendDenMission), "eaglePrefab", "Eagle" },
		new object[] { "*", typeof(MissionFSM), "coyoteFlockPrefab", "Coyote Pack" },
		new object[] { "*", typeof(MissionFSM), "grizzlyFlockPrefab", "Grizzly Flock" },
		new object[] { "*", typeof(MissionFSM), "cougarFlockPrefab", "Cougar Flock" },
		new object[] { "*", typeof(MissionFSM), "foxFlockPrefab", "Fox Flock" },
		new object[] { "*", typeof(MissionFSM), "carcassPrefab", "Elk Carcass" },
		new object[] { "*", typeof(MissionFSM), "hireCarcassPrefab", "Hare Carcass" },
		new object[] { "*", typeof(MissionFSM), "bullCarcassPrefab", "Bull Carcass" },
		new object[] { "*", typeof(MissionFSM), "terrainMask", (Func<Component, object>)(s => (LayerMask)LayerMask.GetMask("Default")) },
		new object[] { "*", typeof(StrangerWolfState), "strangerWolfPrefab", "Stray Wolf" },
		new object[] { "*", typeof(FinalJourneyMission), "strangerWolfBoidPrefab", (Func<Component, object>)(s => made["Patrolling Stranger"].GetComponent<CreatureFSM>()) },
		// The walkabout's random encounters, one every two minutes at most, and the carcasses a predator leaves.
		new object[] { "*", typeof(WalkaboutState), "carcassMissionPrefab", "Elk Carcass" },
		new object[] { "*", typeof(WalkaboutState), "carcassRavenPrefab", "Ravens" },
		new object[] { "*", typeof(WalkaboutState), "hareMissionPrefab", "Hare Pickup" },
		new object[] { "*", typeof(WalkaboutState), "coyoteMissionPrefab", "Coyote Pickup" },
		new object[] { "*", typeof(WalkaboutState), "strayWolfMissionPrefab", "Stray Wolf" },
		new object[] { "*", typeof(WalkaboutState), "grizzlyMissionPrefab", "Grizzly Pickup" },
		new object[] { "*", typeof(WalkaboutState), "cougarMissionPrefab", "Cougar Pickup" },
		new object[] { "*", typeof(WalkaboutState), "foxMissionPrefab", "Fox Pickup" },
		new object[] { "*", typeof(WalkaboutState), "eagleMissionPrefab", "Eagle" },
		new object[] { "*", typeof(WalkaboutState), "pupKillerStrangerMissionPrefabs", (Func<Component, object>)(s => new[] { made["Pup Killer Stranger"] }) },
		new object[] { "*", typeof(WalkaboutState), "grizzlyCarcassRandomFoodMin", 30f },
		new object[] { "*", typeof(WalkaboutState), "grizzlyCarcassRandomFoodMax", 80f },
		new object[] { "*", typeof(WalkaboutState), "grizzlyCarcassMaxFood", 100f },
		new object[] { "*", typeof(WalkaboutState), "cougarCarcassRandomFoodMin", 30f },
		new object[] { "*", typeof(WalkaboutState), "cougarCarcassRandomFoodMax", 80f },
		new object[] { "*", typeof(WalkaboutState), "cougarCarcassMaxFood", 100f },
	};

	// The creatures' prefabs (registered under Resources "Prefabs/<name>" for the network and the other levels), made and
	// filled with the values above; `values` must hold the level's values first. Also serves the cattle ranch.
	public static void MakeCreaturePrefabs()
	{
		List<Component> scripts;
		using (Engine.Prefabs())
		{
			scripts = MakeObjects(CreatureKinds.SelectMany(CreatureParts).Concat(CreatureExtras).ToArray());
			foreach (string[] kind in CreatureKinds)
			{
				PlaceParts(kind[0]);
			}
			ShapeCreatureColliders(made.Where(m => CreatureExtras.Any(e => e[0] == m.Key)).Select(m => m.Value));
		}
		foreach (string prefab in CreatureKinds.Select(k => k[0]).Concat(CreatureExtras.Select(e => e[0])).Where(p => !p.Contains("/")))
		{
			Engine.RegisterResource("Prefabs/" + prefab, made[prefab]);
		}
		foreach (KeyValuePair<string, Vector3> place in CreaturePlaces.Where(p => p.Key.StartsWith("Stranger Territory/")))
		{
			made["Stray Wolf" + place.Key.Substring("Stranger Territory".Length)].transform.localPosition = place.Value;
		}
		// The stranger stands facing the player's wolf across the arena.
		made["Stray Wolf/SocialArena/NPCPos"].transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		foreach (string stranger in new[] { "Stranger Wolf", "Patrolling Stranger", "Pup Killer Stranger" })
		{
			made[stranger].tag = "SocialWolf";
		}
		values.AddRange(CreatureRows(CreatureFields));
		FillPrefabs(scripts);
	}

	// The level's creatures: the prefabs, then the places that put them in play. Returns the scene's scripts to fill.
	static List<Component> MakeCreatures(int level)
	{
		MakeCreaturePrefabs();
		List<Component> scripts = MakeObjects(CreatureScene);
		foreach (KeyValuePair<string, Vector3> place in CreaturePlaces)
		{
			made[place.Key].transform.localPosition = place.Key.Contains("/") ? place.Value : Spawns[level] + place.Value;
		}
		ShapeCreatureColliders(CreatureScene.Select(o => made[o[0]]));
		made["Stranger Territory/SocialArena/NPCPos"].transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		values.InsertRange(0, CreatureRows(CreatureSceneFields));
		return scripts;
	}

	// A creature's objects: the body with its brain and states, its model, the zones and the carcass under it.
	static IEnumerable<string[]> CreatureParts(string[] kind)
	{
		string name = kind[0];
		string model = name.Contains("Stranger") ? "Wolf" : "Body";
		return new[]
		{
			CreatureBody.Concat(kind.Skip(1)).Prepend(name).ToArray(),
			new[] { name + "/" + model, "Animation", "AudioSource" },
			new[] { name + "/Autopilot Zone", "BoxCollider" },
			new[] { name + "/Neck", "ActionZone" },
			new[] { name + "/Flank", "ActionZone" },
			new[] { name + "/Rump", "ActionZone" },
			new[] { name + "/Scent", "LayDownScentTrail", "ParticleEmitter", "ParticleRenderer" },
			new[] { name + "/Carcass", "BoxCollider", "Carcass", "ActionZone" },
		};
	}

	// The zones stand about the creature's middle; the carcass lies under it, out until the creature dies.
	static void PlaceParts(string name)
	{
		float length = CreatureSizes[name];
		Transform body = made[name].transform;
		body.Find("Autopilot Zone").localPosition = new Vector3(0f, length * 0.4f, 0f);
		body.Find("Autopilot Zone").localScale = Vector3.one * length * 0.8f;
		body.Find("Neck").localPosition = new Vector3(0f, length * 0.4f, length * 0.4f);
		body.Find("Flank").localPosition = new Vector3(0f, length * 0.3f, 0f);
		body.Find("Rump").localPosition = new Vector3(0f, length * 0.3f, -length * 0.4f);
		body.Find("Scent").localPosition = new Vector3(0f, length * 0.3f, 0f);
		// Below the zones, so that the wolf's bite finds them first while the creature lives.
		body.Find("Carcass").localPosition = new Vector3(0f, -length * 0.4f, 0f);
		body.Find("Carcass").localScale = Vector3.one * length / 2.4f;
		body.Find("Carcass").gameObject.SetActive(false);
		CapsuleCollider capsule = made[name].GetComponent<CapsuleCollider>();
		capsule.radius = length * 0.25f;
		capsule.height = length;
		capsule.direction = 2;
		capsule.center = new Vector3(0f, length * 0.3f, 0f);
		made[name].GetComponent<Rigidbody>().isKinematic = true;
		made[name].layer = LayerMask.NameToLayer("NPCCreatures");
		ShapeCreatureColliders(new[] { body.Find("Autopilot Zone").gameObject, body.Find("Carcass").gameObject });
	}

	// Each collider of the objects named in CreatureShapes (by name, or "Pickup" for an encounter) takes its shape.
	static void ShapeCreatureColliders(IEnumerable<GameObject> objects)
	{
		foreach (GameObject go in objects)
		{
			object[] shape = CreatureShapes.FirstOrDefault(s => (string)s[0] == go.name) ?? CreatureShapes.FirstOrDefault(s => go.name.EndsWith((string)s[0]));
			Collider collider = go.GetComponent<Collider>();
			if (shape == null || collider == null)
			{
				continue;
			}
			Vector3 size = (Vector3)shape[1];
			if (collider is BoxCollider)
			{
				((BoxCollider)collider).size = size;
			}
			else if (collider is SphereCollider)
			{
				((SphereCollider)collider).radius = size.x;
			}
			collider.isTrigger = (bool)shape[2];
			go.layer = LayerMask.NameToLayer((string)shape[3]);
		}
	}

	// The table's rows as the fields' values: a row per script and field, whose value is the row of the object's own
	// prefab or place (its root's name) or of all ("*"); a prefab's name stands for the prefab.
	static IEnumerable<object[]> CreatureRows(object[][] table)
	{
		return table.GroupBy(r => Tuple.Create((Type)r[1], (string)r[2])).Select(g => new object[] { g.Key.Item1, g.Key.Item2, (Func<Component, object>)(s =>
		{
			object[] row = g.FirstOrDefault(r => (string)r[0] == s.transform.root.name) ?? g.FirstOrDefault(r => (string)r[0] == "*");
			object value = row == null ? null : row[3] is Func<Component, object> ? ((Func<Component, object>)row[3])(s) : row[3];
			string prefab = value as string;
			if (prefab != null && made.ContainsKey(prefab) && s.GetType().GetField(g.Key.Item2).FieldType != typeof(string))
			{
				GameObject go = made[prefab];
				Type type = s.GetType().GetField(g.Key.Item2).FieldType;
				return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
			}
			return value;
		}) });
	}
}
