/*
 * Runs the free-roaming phase as a state. On a timer it rolls dice to spawn one pickup mission
 * (carcass, hare, coyote, stray wolf, grizzly, cougar or fox) ahead of a randomly chosen player,
 * and during the final journey it separately schedules eagles by difficulty. SpawnMission picks a
 * forward distance, validates the point, instantiates the prefab and sends mission events to that
 * player's MissionFSM, either locally or through a Photon RPC to the owning client.
 * pickupInProgress blocks further rolls until it is cleared, and other components tune parameters
 * through the static Main instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WalkaboutState : StateBase {
	public enum PickupType {
		None,
		Carcass,
		Hare,
		BanditCoyote,
		NonSocialStranger,
		StrayWolf,
		Grizzly,
		Eagle,
		Cougar,
		Fox
	}
	public float pickupGenerationIntervalInSeconds = 120.0f;
	/// <summary>
	/// Indexed by GlobalStated.DifficultyLevel; replaces pickupGenerationIntervalInSeconds while
	/// the final journey mission is active.
	/// </summary>
	public float[] pickupGenerationIntervalJourneyByDifficulty;
	/// <summary>
	/// Indexed by difficulty level; the minimum seconds between eagle spawn checks during the final
	/// journey.
	/// </summary>
	public float[] eagleGenerationIntervalByDifficulty;
	/// <summary>
	/// Time.time of the last pickup roll or mission status change; the roll interval is measured
	/// from it.
	/// </summary>
	private float timeOfLastCheck = 0.0f;
	private float carcassForwardSpawnDistance = 20.0f;
	private float hareForwardSpawnDistance = 20.0f;
	public float coyoteForwardSpawnDistance = 20.0f;
	public float strayWolfForwardSpawnDistance = 20.0f;
	public float grizzlyForwardSpawnDistance = 40.0f;
	public float cougarForwardSpawnDistance = 40.0f;
	public float eagleForwardSpawnDistance = 30.0f;
	public float foxForwardSpawnDistance = 60.0f;
	public bool shouldSpawnInView = false;
	public bool ignorePlayerSafeDenDistance = false;
	public float playerSafeDenDistance = 70.0f;
	private int percentChanceOfCarcassMission = 10;
	private int percentChanceOfHare = 30;
	public int percentChanceOfBanditCoyote = 10;
	public int percentChanceOfStrayWolf = 10;
	public int percentChanceOfGrizzly = 10;
	public int percentChanceOfCougar = 10;
	public int percentChanceOfFox = 10;
	public GameObject carcassMissionPrefab;
	public GameObject carcassRavenPrefab;
	public GameObject hareMissionPrefab;
	public GameObject coyoteMissionPrefab;
	public GameObject strayWolfMissionPrefab;
	public GameObject grizzlyMissionPrefab;
	public GameObject cougarMissionPrefab;
	public GameObject foxMissionPrefab;
	public float grizzlyCarcassRandomFoodMin;
	public float grizzlyCarcassRandomFoodMax;
	public float grizzlyCarcassMaxFood;
	public float cougarCarcassRandomFoodMin;
	public float cougarCarcassRandomFoodMax;
	public float cougarCarcassMaxFood;
	public GameObject[] pupKillerStrangerMissionPrefabs;
	public GameObject eagleMissionPrefab;
	public float eagleRespawnTimeInSeconds = 1800.0f;
	/// <summary>
	/// Time.time of the last eagle check; while it is still 0, the eagle interval is measured from
	/// the final journey's start instead.
	/// </summary>
	private float timeOfLastEagleCheck = 0.0f;
	/// <summary>
	/// While true, ExecuteUpdate makes no pickup rolls; eagle spawns are gated separately by
	/// eagleExists.
	/// </summary>
	private bool pickupInProgress = false;
	private float minimumCarcassSpacing = 20.0f;
	/// <summary>
	/// Set by GetDistanceForMissionType before each spawn, then reused for nearby carcass placement
	/// and the debug spawns.
	/// </summary>
	private float forwardSpawnDistance = 20.0f;
	/// <summary>
	/// The player the latest pickup was spawned for; they receive PickupFinished when the mission
	/// status is set to false.
	/// </summary>
	private Transform playerWithPickup;
	private GameObject pickupObject;
	/// <summary>
	/// The point of the last accepted spawn of any type, starting at the world origin; carcass
	/// spacing is measured against it.
	/// </summary>
	private Vector3 previousPosition = Vector3.zero;
	private bool eagleExists = false;
	/// <summary>
	/// Once set, difficulty level 0 schedules no further eagles until ResumeEasyDifficultyEagle
	/// clears it; higher levels ignore it.
	/// </summary>
	private bool easyDifficultyEagleSpent = false;
	
	/// <summary>
	/// Ravens hidden and shown by the time-of-day callbacks; null entries are skipped.
	/// </summary>
	private List<GameObject> ravenRegistry = new List<GameObject>();
	/// <summary>
	/// The player picked by the latest GetRandomPlayerTransform call; grizzly and cougar carcasses
	/// are placed ahead of this player.
	/// </summary>
	private Transform lastPlayerAvatar;
	private MissionFSM missionFSM;

	// 'Main' offers global access to this component in a singleton-like fashion
	static WalkaboutState main = null;
	
	private bool registeredCallbacks = false;

	public float CarcassForwardSpawnDistance {
		set {
			carcassForwardSpawnDistance = value;
		}
	}

	public float HareForwardSpawnDistance {
		set {
			hareForwardSpawnDistance = value;
		}
	}

	public int PercentChanceOfCarcassMission {
		get {
			if (WeatherManager.MoreElkCarcasses)
			{
				// With more elk carcasses the chance is scaled by 1.25 and rounded, so 10 becomes
				// 12.5, which Mathf.RoundToInt rounds to the even value 12.
				return Mathf.RoundToInt(percentChanceOfCarcassMission*1.25f);
			}
			return percentChanceOfCarcassMission;
		}
		set {
			percentChanceOfCarcassMission = value;
		}
	}
	
	public int PercentChanceOfHare {
		set {
			percentChanceOfHare = value;
		}
	}

	public float MinimumCarcassSpacing {
		set {
			minimumCarcassSpacing = value;
		}
	}

	public bool EagleExists {
		get { return eagleExists; }
		set { eagleExists = value; }
	}
	
	public bool PickupInProgress {
		get { return pickupInProgress; }
		set { pickupInProgress = value; }
	}
	
	public override string StateName() { return "Walkabout"; }
	
	// For singleton-like access
	public static WalkaboutState Main {
		get { return main; }
		private set {}
	}
	
	// Only one instance of this singleton-like behavior is allowed
	void Awake() {
		// A second instance leaves the existing Main in place.
		if (main == null)
			main = this;
		// Mission events raised here go to the MissionFSM on the same GameObject.
		missionFSM = GetComponent(typeof(MissionFSM)) as MissionFSM;
	}

	public override void Enter() {
		if (main == null)
			main = this;
		SpawnUtils.RefreshExclusions();
		// Restarting both timers makes the first pickup roll wait a full interval after entering,
		// and keeps timeOfLastEagleCheck off the zero case.
		timeOfLastCheck = Time.time;
		timeOfLastEagleCheck = Time.time;
		pickupInProgress = false;
		missionFSM.RegisterEvent(MissionEvent.WalkaboutStarted);
	}

	public override void Exit() {
		if (pickupInProgress) {
		}
	}
	
	public void SetPickupMissionStatus(bool stat) {
		pickupInProgress = stat;
		// Resetting the timer makes the next roll wait a full interval after any status change.
		timeOfLastCheck = Time.time;
		// Only the end of a mission notifies the player who had the pickup.
		if (!stat && playerWithPickup != null) {
			SendPickupMissionEvent(playerWithPickup, MissionEvent.PickupFinished);
		}
	}
	
	/* Player missions system */

	public bool IsInPickupMission() {
		return pickupInProgress;
	}

	public GameObject GetPrefabForMissionType(PickupType missionType) {
		GameObject ret = null;
		switch (missionType) {
			case PickupType.Carcass:
				ret = carcassMissionPrefab;
				break;
			case PickupType.Hare:
				ret = hareMissionPrefab;
				break;
			case PickupType.BanditCoyote:
				ret = coyoteMissionPrefab;
				break;
			case PickupType.StrayWolf:
				ret = strayWolfMissionPrefab;
				break;
			case PickupType.Grizzly:
				ret = grizzlyMissionPrefab;
				break;
			case PickupType.Cougar:
				ret = cougarMissionPrefab;
				break;
			case PickupType.Fox:
				ret = foxMissionPrefab;
				break;
			case PickupType.NonSocialStranger:
				// The integer Random.Range excludes its upper bound, so the index stays inside the
				// array.
				ret = pupKillerStrangerMissionPrefabs[UnityEngine.Random.Range(0, pupKillerStrangerMissionPrefabs.Length)];
				break;
			case PickupType.Eagle:
				ret = eagleMissionPrefab;
				break;
			default:
				ret = null;
				break;
		}
		return ret;
	}

	private void GetDistanceForMissionType(PickupType missionType) {
		switch (missionType) {
				case PickupType.Carcass:
					forwardSpawnDistance = carcassForwardSpawnDistance;
					break;
				case PickupType.Hare:
					forwardSpawnDistance = hareForwardSpawnDistance;
					break;
				case PickupType.BanditCoyote:
					forwardSpawnDistance = coyoteForwardSpawnDistance;
					break;
				case PickupType.StrayWolf:
					forwardSpawnDistance = strayWolfForwardSpawnDistance;
					break;
				case PickupType.Grizzly:
					forwardSpawnDistance = grizzlyForwardSpawnDistance;
					break;
				case PickupType.Cougar:
					forwardSpawnDistance = cougarForwardSpawnDistance;
					break;
				case PickupType.Fox:
					forwardSpawnDistance = foxForwardSpawnDistance;
					break;
				case PickupType.Eagle:
					forwardSpawnDistance = eagleForwardSpawnDistance;
					break;
				default:
					// Types without their own distance, such as NonSocialStranger, use 25.
					forwardSpawnDistance = 25.0f;
					break;
			}
	}

	IEnumerator StartProximityCheck (GameObject pickupObject) {
		yield return new WaitForSeconds(5.0f);
		// After five seconds the pickup is asked to check proximity; if it no longer exists, rolls
		// may resume, but without a PickupFinished event.
		if (pickupObject) {
			pickupObject.SendMessage("CheckProximity");
		} else {
			pickupInProgress = false;
		}
	}

	public void NightTimeCallback(PlayerRest.TOD tod) {
		Debug.LogWarning("Night time called...");
		foreach (GameObject raven in ravenRegistry) {
			if (raven != null) {
				// Hides each registered raven and its children at night; OtherTODCallback shows
				// them again.
				raven.SetActiveRecursively(false);
			}
		}
		return;
	}
	
	public void OtherTODCallback(PlayerRest.TOD tod) {
		Debug.LogWarning("Other time called...");
		foreach (GameObject raven in ravenRegistry) {
			if (raven != null) {
				raven.SetActiveRecursively(true);
			}
		}
		return;
	}

	public void SpawnRavens(Transform carcass, bool definitelySpawn) {
	}
	
	[ContextMenu ("Spawn Ravens (debug, definitely)")]
	private void DebugSpawnRavensDefinitely() {
		// Uses whatever forwardSpawnDistance the last spawn left behind.
		Vector3 position = SpawnUtils.PickupSpawnLocation(GetRandomPlayerTransform(), forwardSpawnDistance*1f);
		GameObject raven = new GameObject("Invisible Ravens locator");
		raven.transform.position = position;
		SpawnRavens(raven.transform, true);
	}
	
	[ContextMenu ("Spawn Coyote")]
	private void SpawnCoyotePickup() {
		SpawnMission(PickupType.BanditCoyote);
		return;
	}
	
	[ContextMenu ("Spawn Grizzly")]
	private void SpawnGrizzlyPickup() {
		SpawnMission(PickupType.Grizzly);
		// Spawn a nearby carcass as if the grizzly had just killed something...
		MissionFSM.PlaceCarcass(SpawnUtils.PickupSpawnLocation(GetRandomPlayerTransform(), forwardSpawnDistance*1.1f),
		                        UnityEngine.Random.Range(grizzlyCarcassRandomFoodMin, grizzlyCarcassRandomFoodMax),
		                        grizzlyCarcassMaxFood, false, false, false);
		return;
	}
	
	[ContextMenu ("Spawn Cougar")]
	private void SpawnCougarPickup() {
		SpawnMission(PickupType.Cougar);
		// Spawn a nearby carcass as if the cougar had just killed something...
		MissionFSM.PlaceCarcass(SpawnUtils.PickupSpawnLocation(GetRandomPlayerTransform(), forwardSpawnDistance*1.1f),
		                        UnityEngine.Random.Range(cougarCarcassRandomFoodMin, cougarCarcassRandomFoodMax),
		                        cougarCarcassMaxFood, false, false, false);
		return;
	}
	
	[ContextMenu ("Spawn Fox")]
	private void SpawnFoxPickup() {
		SpawnMission(PickupType.Fox);
		return;
	}
	
	[ContextMenu ("Spawn Eagle")]
	public void SpawnEagle() {
		SpawnMission(PickupType.Eagle);
	}

	private Transform GetRandomPlayerTransform() {
		// Picks a uniform random player index and stores the result, which callers that place
		// carcasses afterwards read through lastPlayerAvatar.
		lastPlayerAvatar = NetworkController.GetPlayers()[UnityEngine.Random.Range(0, NetworkController.GetPlayers().Count)].transform;
		return lastPlayerAvatar;
	}

	// Returns the spawned pickup object, or null if no suitable pickup point was discovered
	public GameObject SpawnMission(PickupType missionType) {
		// Pick a distance to the pickup from the walkabout creature
		GetDistanceForMissionType(missionType);
		// Grab a random player from our player list
		Transform playerTransform = GetRandomPlayerTransform();
		// Pick a point out in the world as the pickup target
		Vector3 pickupVector = SpawnUtils.PickupSpawnLocation(playerTransform, forwardSpawnDistance);

		// The more stringent criteria of a suitable spawn location must be met
		if (!SpawnUtils.SuitableSpawnLocation(pickupVector)) {
			// A rejected location returns null without touching previousPosition, so the caller
			// just waits for its next interval.
			return null;
		}
		// Check carcass spacing
		if (missionType == PickupType.Carcass && Vector3.Distance(previousPosition, pickupVector) < this.minimumCarcassSpacing) {
			// With a spacing of 20, a carcass point 15 m from the previous accepted spawn is
			// dropped and null is returned.
			return null;
		}
		// This is recorded for every accepted type, so a hare spawn also moves the reference point
		// for the next carcass check.
		previousPosition = pickupVector;
		// Get the prefab
		GameObject prefab = this.GetPrefabForMissionType(missionType);
		if (prefab != null) {
			if (missionType != PickupType.Eagle) {
				pickupObject = (GameObject.Instantiate(prefab, pickupVector, Quaternion.identity) as GameObject);
			}
			else {
				if (GlobalState.DoNetworking) {
					// Eagles start at a fixed offset from the player rather than at the validated
					// point; in networked play Photon instantiates them by name under Prefabs so
					// every client gets one.
					pickupObject = PhotonNetwork.Instantiate ("Prefabs/" + prefab.name, playerTransform.position + new Vector3(30.0f, 60.0f, 30.0f), Quaternion.identity, 0);
				} else {
					pickupObject = (GameObject.Instantiate(prefab, playerTransform.position + new Vector3(30.0f, 60.0f, 30.0f), Quaternion.identity) as GameObject);
				}
			}
		}
		// This player becomes the target of PickupFinished when the mission ends.
		playerWithPickup = playerTransform;
		switch (missionType) {
			case PickupType.Carcass:
				// Carcasses raise no chase event and start no proximity check.
				SpawnRavens(pickupObject.transform, false);
				break;
			case PickupType.Hare:
				// Chase pickups get the player's GameObject and Collider by SendMessage, are
				// initialised, and then get a proximity check five seconds later.
				SendPickupMissionEvent (playerTransform, MissionEvent.PickupChaseStarted);
				pickupObject.SendMessage("SetTriggerCreature", (playerTransform as Transform).gameObject);
				pickupObject.SendMessage("SetCollider", (playerTransform.GetComponent("Collider") as Collider));
				pickupObject.SendMessage("DoInstantiate", true);
				StartCoroutine ("StartProximityCheck", pickupObject);
				break;
			case PickupType.BanditCoyote:
				SendPickupMissionEvent (playerTransform, MissionEvent.PickupChaseStarted);
				pickupObject.SendMessage("SetTriggerCreature", (playerTransform as Transform).gameObject);
				pickupObject.SendMessage("SetCollider", (playerTransform.GetComponent("Collider") as Collider));
				pickupObject.SendMessage("DoInstantiate", true);
				StartCoroutine ("StartProximityCheck", pickupObject);
				break;
			case PickupType.StrayWolf:
				// Pickup mission entails chasing down a stray wolf that has already been spawned
				SendPickupMissionEvent (playerTransform, MissionEvent.PickupChaseStarted);
				break;
			case PickupType.Grizzly:
				SendPickupMissionEvent (playerTransform, MissionEvent.PickupChaseStarted);
				pickupObject.SendMessage("SetTriggerCreature", (playerTransform as Transform).gameObject);
				pickupObject.SendMessage("SetCollider", (playerTransform.GetComponent("Collider") as Collider));
				pickupObject.SendMessage("DoInstantiate", true);
				StartCoroutine ("StartProximityCheck", pickupObject);
				break;
			case PickupType.Cougar:
				SendPickupMissionEvent (playerTransform, MissionEvent.PickupChaseStarted);
				pickupObject.SendMessage("SetTriggerCreature", (playerTransform as Transform).gameObject);
				pickupObject.SendMessage("SetCollider", (playerTransform.GetComponent("Collider") as Collider));
				pickupObject.SendMessage("DoInstantiate", true);
				StartCoroutine ("StartProximityCheck", pickupObject);
				break;
			case PickupType.Fox:
				SendPickupMissionEvent (playerTransform, MissionEvent.PickupChaseStarted);
				pickupObject.SendMessage("SetTriggerCreature", (playerTransform as Transform).gameObject);
				pickupObject.SendMessage("SetCollider", (playerTransform.GetComponent("Collider") as Collider));
				pickupObject.SendMessage("DoInstantiate", true);
				StartCoroutine ("StartProximityCheck", pickupObject);
				break;
			case PickupType.Eagle:
				// Eagles don't require proximity, and are special in that it's 'just how they are' if they exist
				SendPickupMissionEvent (playerTransform, MissionEvent.PickupChaseStarted);
				// Eagles raise two events in order: the generic chase start, then EagleStarted.
				SendPickupMissionEvent (playerTransform, MissionEvent.EagleStarted);
				break;
			default:
				// ignore
				break;
		}
		return pickupObject;
	}

	private void SendPickupMissionEvent(Transform playerTransform, MissionEvent missionEvent) {
		if (playerTransform == null) {
			return;
		}
		PhotonView view = playerTransform.GetComponent<PhotonView>();

		// A player owned by another client has the event sent by RPC to that owner, so the owner's
		// own MissionFSM registers it; otherwise it is registered here.
		if (GlobalState.DoNetworking && !view.isMine) {
			photonView.RPC("RemoteSendPickupMissionEvent", view.owner, (int)missionEvent);
		}
		else {
			missionFSM.RegisterEvent(missionEvent);
		}
	}
	
	[RPC]
	public void RemoteSendPickupMissionEvent(int missionEvent) {
		// This is the receiving side of that RPC: the int is cast back to the MissionEvent that
		// was sent.
		missionFSM.RegisterEvent((MissionEvent) missionEvent);
	}

	public override void ExecuteUpdate() {
		// With a journey interval of 60 against the default 120, the carcass and hare chances are
		// halved, so 10% becomes 5%.
		float intervalToUse = FinalJourneyMission.Main.MissionIsActive ? pickupGenerationIntervalJourneyByDifficulty[GlobalStated.DifficultyLevel] : pickupGenerationIntervalInSeconds;
		// Each else-if draws a fresh number from 1 to 100, so a type is tried only after every
		// earlier roll has missed, which lowers its effective chance.
		if (!pickupInProgress && (Time.time - timeOfLastCheck) > intervalToUse) {
			// It's time to check if one of the pickups needs to spawn
			/* Pickup types are generated with a decreasing sense of urgency/planning/...:
			 * 
			 * 1. Carcass
			 * 2. Hare
			 * 3. Coyote
			 * 4. Stray Wolf
			 * 5. Grizzly
			 * 6. Cougar
			 * 7. Fox
			 * 
			 * For example, a carcass pickup will be planned before a hare can spawn
			 *
			 * The % spawn chance for carcass and hare pickups will be scaled by (intervalToUse / pickupGenerationIntervalInSeconds) to account for the shortened interval in the final journey.
			 */
			if (UnityEngine.Random.Range (1, 101) <= PercentChanceOfCarcassMission*(intervalToUse/pickupGenerationIntervalInSeconds)) {
				// Carcass mission
				SpawnMission(PickupType.Carcass);
			}
			else if (UnityEngine.Random.Range (1, 101) <= percentChanceOfHare*(intervalToUse/pickupGenerationIntervalInSeconds)) {
				// Hare mission
				var temp = SpawnMission(PickupType.Hare);
				// Unlike carcasses, a successful hare spawn sets pickupInProgress, which stops
				// further rolls until the status is cleared or the proximity coroutine finds the
				// pickup gone.
				if (temp != null) {
					pickupInProgress = true;
				}
			}
			else if (UnityEngine.Random.Range (1, 101) <= percentChanceOfBanditCoyote && !missionFSM.TooManyCoyotesInTheWorld()) {
				// Bandit Coyote
				var temp = SpawnMission(PickupType.BanditCoyote);
				if (temp != null) {
					pickupInProgress = true;
				}
			}
			else if (UnityEngine.Random.Range (1, 101) <= percentChanceOfStrayWolf) {
				// Stray Wolf mission
				var temp = SpawnMission(PickupType.StrayWolf);
				if (temp != null) {
					pickupInProgress = true;
				}
			}
			else if (UnityEngine.Random.Range (1, 101) <= percentChanceOfGrizzly) {
				// Grizzly Bear mission
				var temp = SpawnMission(PickupType.Grizzly);
				if (temp != null) {
					// Determine whether to spawn a carcass as well
					float randOne = UnityEngine.Random.Range(0.0f, 1.0f);
					// About half of successful grizzly spawns also place a carcass at 1.1 times
					// the grizzly distance ahead of the same player, so 40 becomes 44, at a
					// freshly picked point.
					if (randOne < 0.5f) {
						// Spawn a nearby carcass as if the grizzly had just killed something...
						MissionFSM.PlaceCarcass(SpawnUtils.PickupSpawnLocation(lastPlayerAvatar, forwardSpawnDistance*1.1f),
						                        UnityEngine.Random.Range(grizzlyCarcassRandomFoodMin, grizzlyCarcassRandomFoodMax),
						                        grizzlyCarcassMaxFood, false, false, false);
					}
					pickupInProgress = true;
				}
			}
			else if (UnityEngine.Random.Range (1, 101) <= percentChanceOfCougar) {
				// Cougar mission
				var temp = SpawnMission(PickupType.Cougar);
				// The cougar gets the same 50% carcass rule, with the cougar food ranges.
				if (temp != null) {
					// Determine whether to spawn a carcass as well
					float randOne = UnityEngine.Random.Range(0.0f, 1.0f);
					if (randOne < 0.5f) {
						// Spawn a nearby carcass as if the cougar had just killed something...
						MissionFSM.PlaceCarcass(SpawnUtils.PickupSpawnLocation(lastPlayerAvatar, forwardSpawnDistance*1.1f),
						                        UnityEngine.Random.Range(cougarCarcassRandomFoodMin, cougarCarcassRandomFoodMax),
						                        cougarCarcassMaxFood, false, false, false);
					}
					pickupInProgress = true;
				}
			}
			else if (UnityEngine.Random.Range (1, 101) <= percentChanceOfFox && !missionFSM.TooManyFoxesInTheWorld()) {
				var temp = SpawnMission(PickupType.Fox);
				if (temp != null) {
					pickupInProgress = true;
				}
			}
			// The timer resets after every roll, whether or not anything spawned.
			timeOfLastCheck = Time.time;
		}
		if (FinalJourneyMission.Main.MissionIsActive) {
			// Eagles are scheduled at any difficulty above 0, and at level 0 only until one has
			// been spent; the interval runs from the last check, or from the journey start while
			// no check has happened.
			if ((GlobalStated.DifficultyLevel > 0 || !easyDifficultyEagleSpent) &&
			    	(((Time.time - timeOfLastEagleCheck) > eagleGenerationIntervalByDifficulty[GlobalStated.DifficultyLevel]) ||
			         	(timeOfLastEagleCheck == 0f && (Time.time - FinalJourneyMission.Main.StartTime) > eagleGenerationIntervalByDifficulty[GlobalStated.DifficultyLevel]))) {
				// It's time to check if an Eagle can spawn
				if (!eagleExists) {
					var temp = SpawnMission(PickupType.Eagle);
					if (temp != null) {
						pickupInProgress = true;
						// eagleExists has to be set back to false through EagleExists before
						// another eagle can spawn, although the check timer keeps resetting
						// meanwhile.
						eagleExists = true;
						easyDifficultyEagleSpent = true;
					}
				}
				// If an eagle mission is currently in progress, don't spawn one, but do reset the timeOfLastEagleCheck timer
				timeOfLastEagleCheck = Time.time;
			}
		}
	}

	public bool HasSpentEasyDifficultyEagle() {
		return easyDifficultyEagleSpent;
	}

	public void SpendEasyDifficultyEagle() {
		easyDifficultyEagleSpent = true;
	}

	public void ResumeEasyDifficultyEagle() {
		easyDifficultyEagleSpent = false;
	}
	
	// Do not allow un-world-exiting spawns if player is too far from the home den
	// How intrusive!
	private bool CanSpawn(bool p_ignorePlayerSafeDenDistance, float p_playerSafeDenDistance) {
		// Spawning is allowed outright when den distance is ignored or TrainPupsMission is not
		// unlocked; otherwise it is allowed only while the Player-tagged object is within the
		// given distance of the den, such as 70 by default.
		if (p_ignorePlayerSafeDenDistance || !TrainPupsMission.Main.MissionIsUnlocked) {
			// Definitely spawn, ignoring den distance and cave-passage-states
			return true;
		}
		if ((GameObject.FindWithTag("Player").transform.position - PupManager.Den.transform.position).magnitude < p_playerSafeDenDistance) {
			return true;
		}
		return false;
	}
}
