/*
 * Drives the player's wolf. Each frame it reads keyboard and mouse input, or the mobile joystick
 * and buttons. From that input it picks a gait and a WolfAction, and it runs the longer actions as
 * coroutines: jumps, hang-bites, eating, picking up and feeding pups, howling, and death with
 * respawn. ChangeAction is the one place that stops the previous action's overriding animation and
 * audio and starts the next one. Update, the trigger callbacks and the coroutines all go through
 * it and share flags such as currentAction, isInBiteProcess, isJumping and pupCarried. Start must
 * run first: it caches components, picks the body models, applies stat bonuses and claims the
 * static singleton. In networked play only the owning copy handles input, while remote copies are
 * set up by buffered RPCs and mirror hang-bites through the Remote*HangBite RPCs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WolfWalker : Photon.MonoBehaviour {
	/// <summary>
	/// Found in Start by the "joystick" tag, so it stays null when the scene has none. Code that
	/// reads its axes on the mobile path assumes it exists.
	/// </summary>
	public VCAnalogJoystickGuiTexture joystick = null;

	public bool mobileControlsOverride = false;
	/// <summary>
	/// Dead spots for the joystick. AxisX beyond ±joystickDeadSpotX counts as turning in
	/// isTurningWithInput. AxisY above joystickDeadSpotY moves forward and below -joystickDeadSpotY
	/// walks backwards in Update. Start also writes both values to PlayerPrefs.
	/// </summary>
	public float joystickDeadSpotX = 0.15f;
	public float joystickDeadSpotY = 0.3f;
	/// <summary>
	/// AxisY bands for forward gait on the mobile path: below joyStickTrotSpot stalks, below
	/// joyStickGallopSpot trots, otherwise gallops. With the defaults, AxisY 0.5 trots and 0.8
	/// gallops.
	/// </summary>
	public float joyStickTrotSpot = 0.25f;
	public float joyStickGallopSpot = 0.75f;
	/// <summary>
	/// Set once in Start from UsingIOSControls. It selects the joystick path or the keyboard/mouse
	/// path in Update, Bite and the button helpers.
	/// </summary>
	bool iOSControls;
	GameObject mobileButtons; // ref to container of buttons

	// Button behaviours
	GameObject buttonsHiddenInSocial; // container of buttons to be turned off in social state
	/// <summary>
	/// Read each Update on mobile to show or hide the social-hidden button group and the joystick
	/// together. Toggled from outside through MobileControlsShow.
	/// </summary>
	bool mobileControlsShow = true;   // visibility control of buttons in social state
	GameObject feedButton; // feed pup button
	GameObject actionButton;   // bite/drop button - text swaps
	TextSwapper actionButtonTextSwapper;
	GameObject markTerritoryButton;

	/// <summary>
	/// Kept alongside the button references. No shown method reads or writes these three flags.
	/// </summary>
	bool peeButtonEnabled = false;
	bool feedButtonEnabled = false;
	bool actionButtonEnabled = false;

	// Pack mechanic separation
	bool spButtonsEnabled = false;
	bool mpButtonsEnabled = false;
	GameObject namePlateButton;
	bool shouldHaveNamePlateButton = false;
	
	/// <summary>
	/// Running state of the accelerometer low-pass filter. FixedUpdate compares each raw sample
	/// against it to detect a shake.
	/// </summary>
	private Vector3 lowPassValue = Vector3.zero;
	private Vector3 accDelta     = Vector3.zero;
	
	bool trotting;

	public float minSpeed = 0;

	/// <summary>
	/// Passed unchanged to PlayerControlState.SetMaxSpeed on every gait change, together with the
	/// current and gallop speeds.
	/// </summary>
	public float minSpeedAtHealth;
	public float maxSpeedAtHealth;

	/// <summary>
	/// Threshold on the squared length of the accelerometer deviation. A shake beyond it triggers a
	/// leap in Update, just as the Leap button does.
	/// </summary>
	public float shakeMagnitude = 1.5f;
	bool isShaking;

	public float pupFeedRange = 3f;
	
	public UnityEngine.AudioClip[] howlSounds;
	private UnityEngine.AudioClip howlSound;
	public UnityEngine.AudioClip grinSound;
	public UnityEngine.AudioClip growlSound;
	public UnityEngine.AudioClip whineSound;
	public UnityEngine.AudioClip rollOverSound;
	public UnityEngine.AudioClip eatSound;
	public UnityEngine.AudioClip bowWhineSound;
	public UnityEngine.AudioClip biteSound;
	public UnityEngine.AudioClip whimperSound;
	public UnityEngine.AudioClip fallSound;
	/// <summary>
	/// Stamped with Time.time whenever a non-social bite press is accepted in Update.
	/// </summary>
	private float biteTimer = 0;

	/// <summary>
	/// True during the cooldown wait at the end of Bite. Early exits from Bite reset it to false.
	/// </summary>
	bool afterActionDelayIsActive = false;

	bool grounded;

	/// <summary>
	/// Counts down every Update. Playing a whine sets it to the clip length, which stops a repeat
	/// whine until it expires and makes IsEmoting report true meanwhile.
	/// </summary>
	float whineTimer = 0;

	CreatureAnimator creatureAnimator;
	public WolfAction currentAction;


	/// <summary>
	/// Toggled by the "Always Run" button on the owning copy. While set, keyboard forward input
	/// gallops instead of trotting, unless energy is low.
	/// </summary>
	bool alwaysRun = false;
	
	/// <summary>
	/// Forward input for this frame: positive forward, negative backwards, zero when still or
	/// airborne. Update uses it for health decay and gait choice, and Bite and Feed use it to
	/// cancel eating and feeding when the wolf walks off.
	/// </summary>
	float localMovement = 0;

	/// <summary>
	/// Not read or written by any shown method.
	/// </summary>
	float lastFinalJourneyMissionRemind = 0.0f;
	
	TerritoryQuality oTerritoryQuality;
	
	QualityMenu qualityMenu;
	private Physiology phys;
	
	public Transform nose;	

	public FeedParticleEffect feedParticleEffectPrefab;
	
	private Vector3 prevMousePosition = Vector3.zero;
	
	private float autoRotateTimer = 0;
	
	MissionFSM missionManager;
	
	public GameObject mate = null; // use this to preinitialize a mate

	/// <summary>
	/// Child transforms found by name in Start. Range checks in Bite and GetClosestActionZone
	/// measure from wolfBiteZone, while CalculateBiteOffset aligns wolfBitePoint with the target.
	/// </summary>
	Transform wolfBiteZone = null;
	Transform wolfBitePoint = null;

	PlayerControlState pc = null;
	WolfFSM fsm;
	CreatureMover creatureMover = null;
	public GameObject[] hqWolves;
	public GameObject[] lqWolves;
	public GameObject limpyLQWolf;
	/// <summary>
	/// The active body pair chosen by SetupBodyModels from hqWolves and lqWolves. The quality
	/// switches toggle between these two and rebind the animator and pup attach point.
	/// </summary>
	GameObject hqWolf = null;
	GameObject lqWolf = null;
	
	WolfMeters meters;
	
	/// <summary>
	/// Non-null while a pup is carried. It drains energy in Update, blocks emotes and bites, and
	/// makes the trigger callbacks ignore zones.
	/// </summary>
	PupFSM pupCarried = null;
	
	WorldMap map;
	
	OptionsMenu options;
	KeyboardLegendWindow legend;
		
	Rally rallyManager;
	
	/// <summary>
	/// These hold layer indices from LayerMask.NameToLayer, not bit masks. They are compared
	/// directly against gameObject.layer in OnTriggerStay.
	/// </summary>
	LayerMask autopilotLayer;
	LayerMask azLayer;
	LayerMask layer;
	
	bool isInDeathDialog = false;
	
	BirdScareTrigger[] birdScareTriggers;

	#region Makeup of wolf
	[HideInInspector]
	public int peltPackageIndex;
	[HideInInspector]
	public int peltIndexInPackage;
	[HideInInspector]
	public Color myColor;
	/// <summary>
	/// Set by the ghost RPCs so that SetupWolf, if it runs later, keeps the network-supplied pelt,
	/// scale and body instead of the local save data.
	/// </summary>
	bool peltsSetByNetwork = false;

	bool scaleSetByNetwork = false;
	bool bodySetByNetwork = false;
	/// <summary>
	/// Set by Death on the replacement wolf, so that its SetupWolf keeps the experience copied
	/// across instead of the saved value.
	/// </summary>
	bool isRespawnedWolf = false;
	#endregion
	
	bool isHighQualityModel = false;
	
	/// <summary>
	/// Static, so it is shared by every WolfWalker. InterruptBite sets it to end the hang-bite loop
	/// in Bite, and Bite clears it on entry and exit.
	/// </summary>
	public static bool biteInterrupt = false;
	/// <summary>
	/// Set by InterruptJump. DoJump checks it every frame and clears it when a new jump starts.
	/// </summary>
	bool jumpInterrupt = false;
	bool forceHowl = false;
	
	/// <summary>
	/// Eating moves eating_Consumption over eating_Duration seconds. With the defaults that is 20 /
	/// 2 = 10 food points per second taken from a carcass.
	/// </summary>
	public float eating_Duration = 2.0f;
	public float eating_Consumption = 20.0f;

	/// <summary>
	/// Scaling factors for SetStatBonuses. The Max percents apply when a stat is above 0.5 and the
	/// Min percents when it is below.
	/// </summary>
	public float strengthBonusMaxPercent = 0.4f;
	public float strengthBonusMinPercent = 0.3f;
	public float staminaBonusMaxPercent = 0.3f;
	public float staminaBonusMinPercent = 0.2f;
	public float speedBonusMaxPercent = 0.5f;
	public float speedBonusMinPercent = 0.1f;

	/// <summary>
	/// stoppedWagging ends WagTail's loop and tells CheckEmoteEnding that the WagTail emote is
	/// over. numOfWags caps the number of tail swings per wag.
	/// </summary>
	bool stoppedWagging = true;
	int numOfWags = 3;
	
	/// <summary>
	/// Records the speed of the current gait. The speed limits themselves are sent to
	/// PlayerControlState through SetMaxSpeed.
	/// </summary>
	float moveSpeed = 8f;
	public float trotSpeed = 4f;
	public float stalkSpeed = 2f;
	public float gallopSpeed = 8f;
	public float backwardsSpeed = -1f;
	
	public float howlVolume = 1.0f;
	public float howlAnimationScale = 0.6f;
	
	public float eatVolume = 0.6f;
	public float bowWhineVolume = 0.5f;
	public float biteVolume = 0.5f;
	public float whimperVolume = 1.0f;
	public float minWhimperDamage = 5.0f;
	
	public float fallVolume = 1.0f;
	
	float idleTime = 0.0f;

	/// <summary>
	/// These two fields are not read by any shown method, and Bite waits afterActionDelayDuration
	/// seconds before clearing isInBiteProcess.
	/// </summary>
	public float afterActionSpeedFactor = 0.75f;
	public float afterActionDelayDuration = 2.5f;

	bool galloping = false;

	public float scentRotateSpeed = 1.5f; //was 2.0

	
	
	Vector3 moveDirection = Vector3.zero;
	Vector3 rotateDirection = Vector3.zero;

	/// <summary>
	/// Standing jumps cover standingJumpDistance and running jumps cover runningJumpDistance, with
	/// the matching height factors shaping the arc in DoJump.
	/// </summary>
	public float standingJumpHeight = 1.2f;
	public float standingJumpDistance = 4f;
	public float runningJumpHeight = 1f;
	public float runningJumpDistance = 10f;
	/// <summary>
	/// Obstacle rays for jumps are this long. A clear path makes RaycastObstaclesForJump return
	/// Infinity, which leaves the jump step unclamped.
	/// </summary>
	public float jumpRaycastDistance = 2.0f;
	public int numberOfJumpRaycasts = 5;
	/// <summary>
	/// The distance to the nearest obstacle ahead, refreshed every jump frame. Each step is capped
	/// so the wolf stops half a collider depth short of it.
	/// </summary>
	float jumpDistanceToNextObstacle;
	/// <summary>
	/// Unlike the layer-index fields above, Start fills this with a real bit mask from
	/// LayerMask.GetMask, covering only the "Obstacles" layer.
	/// </summary>
	LayerMask jumpRaycastLayerMask;
	bool isJumping;

	/// <summary>
	/// The normalized time of the lunge animation at which Bite switches to the looping hang-on
	/// animation. At 0.5 the switch comes halfway through the lunge.
	/// </summary>
	public float bitingAnimationPausePoint = 0.5f;
	/// <summary>
	/// A bite is refused when the active zone lies farther than this from wolfBiteZone.
	/// </summary>
	public float maxBiteRange = 2f;
	public float initialBiteDamage = 5.0f;
	public float initialBiteDrain = 3.0f;
	public float intialGrizzlyChase = 10f;
	public float sustainedDamagePerSecond = 3.0f; // was 1.2f
	public float bitingEnergyDrain = 5;
	bool isInBiteProcess = false;
	/// <summary>
	/// The tuning fields from here to castZoneForwardOffset are not read by any shown method.
	/// </summary>
	public float biteHangSlerpWeight = 0.1f;
	public float biteZoneVerticalOffset = 1.5f;
	public float castZoneVerticalOffset = 1.5f;
	public float castZoneForwardOffset = 1.0f;
	public float biteRotationSpeed           = 5f;
	/// <summary>
	/// Not read by any shown method. The hang-bite placement uses biteOffset instead.
	/// </summary>
	Vector3 offsetFromAAZ;
	
	/// <summary>
	/// Seconds between starting the pickup animation and actually attaching or releasing the pup.
	/// </summary>
	public float pickupDelay = 1f;
	public string pickupAttachPointName = "head";
	/// <summary>
	/// Carrying costs 6.5 energy per second. When energy reaches 15 or less, or the pup dies,
	/// Update drops it.
	/// </summary>
	public float carryPupDrain = 6.5f;
	public float carryPupMinEnergy = 15f;
	
	bool startHowlingAfterDrop = false;
	
	ActionZone aaz = null;
	
	Physiology targetPhys;
	CreatureFSM targetCreature;
	
	/// <summary>
	/// The "head" transforms of each body, found by name in SetupWolf. pickupAttachPoint follows
	/// whichever model is active, and a carried pup is re-parented to it on every switch.
	/// </summary>
	Transform pickupAttachPointHq;
	Transform pickupAttachPointLq;
	Transform pickupAttachPoint;

	/// <summary>
	/// Stored in the target's local space, so LateUpdate can keep the wolf at the same spot on a
	/// moving, turning elk. Remote copies receive these values through RemoteStartHangBite.
	/// </summary>
	Vector3 biteOffset;
	Vector3 biteLookDirection;
	float biteSinkingDepth;
	bool pickingUpPup = false;

	/// <summary>
	/// While health and energy are full, eating adds this much ExtraFood over one full eating
	/// duration: 2 / 2 = 1 unit per second.
	/// </summary>
	public float extraFoodPerEating = 2.0f;
	/// <summary>
	/// A pup that is not hungry is only fed if at least minFeedDelay seconds have passed since the
	/// last feeding ended.
	/// </summary>
	float minFeedDelay = 1.0f;
	float lastFeedTime = 0.0f;
		
	public float destroyFeedParticleTime = 5f;
	public float feedParticleForwardOffset = 0.2f;
	public float feedParticleVerticalOffset = -0.2f;
	FeedParticleEffect feedParticleEffect;
	
	/// <summary>
	/// While the wolf moves outside social mode, it loses healthLossPoints every healthLossInterval
	/// seconds, with healthTimeleft as the countdown.
	/// </summary>
	public float healthLossPoints = 1.0f;
	public float healthLossInterval = 60f;
	float healthTimeleft;

	/// <summary>
	/// In single player a respawn lands this far behind the nearest creature when one is within
	/// this distance.
	/// </summary>
	float respawnBehindDistance1 = 10f;
	/// <summary>
	/// reclaimCarcassLockTime is the mouse-idle grace period before OnTriggerStay re-locks onto a
	/// carcass. carcassLockMaxDistance is not read by any shown method.
	/// </summary>
	float reclaimCarcassLockTime = 0.75f;
	float carcassLockMaxDistance = 1f;

/// <summary>
/// The locally controlled wolf. Start claims it only for an offline wolf or the owned network copy,
/// and Death hands it to the respawned wolf. Static helpers such as isBiting read through it.
/// </summary>
public static WolfWalker singleton = null;

/// <summary>
/// Returns true for every action except None, so Idle and emotes also count as moving.
/// </summary>
public bool isMoving()
{
    if (currentAction == WolfAction.None)
        return false;
    else
        return true;
}

	/// <summary>
	/// Pauses the editor when the nose transform is not assigned.
	/// </summary>
	public void PrintErrors() {
		if (!nose) {
			print("ERROR: No nose transform specified on "+gameObject.name);
			Debug.Break();
		}	
	}
	
	QuestAlert qa;

	bool inputDisabled = false;

	/// <summary>
	/// Set by TestForDoubleTap after two touch starts within its window.
	/// </summary>
	public bool hasTappedForBiteAction = false;
	int tapCount = 0;
	float tapTimeWindow = 0;

	/// <summary>
	/// The camera target used by Death's social-camera move.
	/// </summary>
	public Transform deathCameraDestination;
	bool isDead = false;

	/// <summary>
	/// The autopilot zone most recently locked in OnTriggerEnter. OnTriggerStay uses it to re-lock
	/// after the lock has lapsed.
	/// </summary>
	Transform lastLock = null;
	
	/// <summary>
	/// Component lookups and SetupWolf must run before anything that uses phys, creatureAnimator or
	/// the body models. Local-only setup is gated on offline play or view ownership.
	/// </summary>
	public void Start () {
		qualityMenu = FindObjectOfType(typeof(QualityMenu)) as QualityMenu;
		// Registers this wolf's CreatureFSM with the network controller. This happens for remote
		// copies too.
		NetworkController.AddPlayer(gameObject.GetComponent<CreatureFSM>());
		PlayerRest.finished = true;
		
		// Layer indices for the trigger comparisons in OnTriggerStay.
		autopilotLayer = LayerMask.NameToLayer("AutopilotZones");
		azLayer = LayerMask.NameToLayer("ActionZones");
		layer = LayerMask.NameToLayer("Player");
		
		meters = FindObjectOfType(typeof(WolfMeters)) as WolfMeters;

		qa = FindObjectOfType(typeof(QuestAlert)) as QuestAlert;
		// Subscribes this object to the scene's QuestAlert. Alert ID 32 is handled in
		// AlertCancelled and AlertDone below.
		qa.RegisterListener(this.gameObject);
		
		fsm = GetComponent<WolfFSM>();
		creatureMover = GetComponent<CreatureMover>();
		creatureAnimator = GetComponent<CreatureAnimator>();
		pc = GetComponent<PlayerControlState>();
		phys = GetComponent<Physiology>();
		PrintErrors();

		healthTimeleft = healthLossInterval;
		
		missionManager = GameObject.Find("MissionManager").GetComponent<MissionFSM>() as MissionFSM;

		// The first wolf that is offline or owned locally becomes the singleton. Remote copies, or
		// a second local wolf, only log the reason.
		if (singleton == null && (!GlobalState.DoNetworking || photonView.isMine)) {
			singleton = this;
		} else {
			Debug.LogWarning("Didn't set singleton on "+gameObject.name+": null? "+(singleton == null)+", DoNetworking? "+GlobalState.DoNetworking+", view is mine? "+photonView.isMine, gameObject);
		}
		
		if (rigidbody) {
			// Physics must not tip the wolf over, since rotation is set directly by input and bite
			// code.
			rigidbody.freezeRotation = true;
		}
		
		// SetupWolf must come before UseLowQualityModel, because it chooses hqWolf and lqWolf and
		// finds the attach points that the model switch uses.
		SetupWolf();

		// SetStatBonuses rewrites gallopSpeed, and it must run before the SetMaxSpeed call below
		// so the adjusted top speed is the one sent.
		SetStatBonuses();
		 
		// The coroutine does all its work before its only yield, so the low-quality model is
		// active as soon as this returns.
		StartCoroutine(UseLowQualityModel());

		// Found by child name. A missing child leaves these null, and the bite range checks then
		// fail.
		wolfBiteZone = transform.Find("WolfBite");
		wolfBitePoint = transform.Find("WolfBitePoint");

		if (!GlobalState.DoNetworking || photonView.isMine) {
			Cursor3D.singleton.SetPlayerWolf(gameObject);
			fsm.SetPlayerControlled();
			
			// Starts the wolf standing still (current speed 0) with the adjusted gallop speed as
			// its top speed.
			pc.SetMaxSpeed(0, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth);
			
			if (GameObject.Find("Options")) {
				GameObject.Find("Options").GetComponent<OptionsMenu>().SetWolfWalker(this);
			}
			
			missionManager.SetPlayerTransform(transform);

			if (!GlobalState.DoNetworking) {
				GetComponent<PlayerNameDisplay>().SetDisplayName(GetName());
			}

			// Hides the pack marker on the player's own map marker. Remote copies instead hide
			// their player marker in OnPhotonInstantiate.
			transform.Find("MapMarker/pack").gameObject.active = false;
			
			RaycastForScents raycastForScents = FindObjectOfType(typeof(RaycastForScents)) as RaycastForScents;
			raycastForScents.SetWolfCamera(gameObject);
		}
		
		oTerritoryQuality = FindObjectOfType(typeof(TerritoryQuality)) as TerritoryQuality;
		map = FindObjectOfType(typeof(WorldMap)) as WorldMap;
		
		options = FindObjectOfType(typeof(OptionsMenu)) as OptionsMenu;		
		legend = FindObjectOfType(typeof(KeyboardLegendWindow)) as KeyboardLegendWindow;
		
		rallyManager = FindObjectOfType<Rally>() as Rally;
		
		GameObject joystickGameObject = GameObject.FindGameObjectWithTag("joystick");
		// The joystick is optional, so a missing tag leaves it null.
		joystick = joystickGameObject == null ? null : joystickGameObject.GetComponent<VCAnalogJoystickGuiTexture>();

		// following code activates the actionButton on mobile and disables the keyboard input prompts
		if (!GlobalState.DoNetworking || photonView.isMine) {
			// Only the local wolf looks up the mobile buttons. Each transform.Find(...).gameObject
			// below expects the named child to exist under the buttons object.
			mobileButtons = GameObject.FindGameObjectWithTag("mobileButtons");
			if (mobileButtons != null) {
				buttonsHiddenInSocial = mobileButtons.transform.Find("Buttons Hidden in Social").gameObject;
				markTerritoryButton = mobileButtons.transform.Find("Buttons Hidden in Social/AlwaysOnButtons/peeButton").gameObject;
			}
		}
		
		bool actionZoneNear = false;
		
		// Mobile builds, or the editor with mobileControlsOverride, use the joystick and on-screen
		// buttons. Otherwise the local copy hides both.
		if (UsingIOSControls()) {
			iOSControls = true;
			if (mobileButtons != null) {
				actionButton = mobileButtons.transform.Find("Buttons Hidden in Social/AlwaysOnButtons/actionButton").gameObject;
				actionButtonTextSwapper = actionButton.GetComponentInChildren<TextSwapper>();
				namePlateButton = mobileButtons.transform.Find("Buttons Hidden in Social/AlwaysOnButtons/nameButton").gameObject;
				// The action button starts hidden. OnTriggerEnter shows it when a bite or eat zone
				// is locked.
				HideActionButton();
			}
		} else {
			iOSControls = false;
			if (!GlobalState.DoNetworking || photonView.isMine) {
				if (joystick != null) {
					joystick.gameObject.SetActive(false);
				}
				if (mobileButtons != null) {
					mobileButtons.SetActive(false);
				}
			}
		}	
		
		if (!GlobalState.DoNetworking || photonView.isMine) {
			// Used to visually split SP and MP stuff up
			if (GlobalState.DoNetworking) {
				// The MultiPlayer button group and the name-plate button are shown only in
				// networked play.
				mpButtonsEnabled = true;
			} else {
				mpButtonsEnabled = false;
			}
			if (mobileButtons != null) {
				// Used to visually split SP and MP stuff up
				var MP = mobileButtons.transform.Find ("Buttons Hidden in Social/AlwaysOnButtons/MultiPlayer").gameObject;
				MP.SetActive(mpButtonsEnabled);
				if (namePlateButton != null) {
					namePlateButton.SetActive (mpButtonsEnabled);
				}
			}
		}	
		
		// A non-master owner asks the master for its saved state. The master answers through
		// LoadSaveGame, which reaches SetRemoteStateFromSave and finally SetStateFromSave on this
		// owner.
		if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient && photonView.isMine) {
			photonView.RPC("RemoteRequestSavedState", PhotonTargets.MasterClient, GetName(), LoadSaveGame.wolfDataFacade.id);
		}
		
		// Beyond here it is all for copies, not for the player's wolf.
		if (GlobalState.DoNetworking && !photonView.isMine) {
			// Remote copies move from the Player layer to NPCCreatures. Child objects on any other
			// layer keep it.
			SetLayerRecursively(gameObject.transform, LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("NPCCreatures"));
		}

		// storing an int for the condition
		jumpRaycastLayerMask = LayerMask.GetMask(new string[]{"Obstacles"});
		
		// PlayerPref for CorgiCamera
		PlayerPrefs.SetInt("iOS Controls", ((iOSControls)?1:0));
		
		PlayerPrefs.SetFloat("Joystick Dead Spot X", joystickDeadSpotX);
		PlayerPrefs.SetFloat("Joystick Dead Spot Y", joystickDeadSpotY);
	
		// Cached once, so bird triggers created after Start are not told about howls or growls.
		birdScareTriggers = FindObjectsOfType<BirdScareTrigger>();
	}

	/// <summary>
	/// Walks the hierarchy depth-first and changes only objects that are exactly on oldLayer.
	/// </summary>
	void SetLayerRecursively(Transform parent, int oldLayer, int newLayer) {
		if (parent.gameObject.layer == oldLayer) parent.gameObject.layer = newLayer;
		foreach (Transform child in parent) {
			SetLayerRecursively(child, oldLayer, newLayer);
		}
	}
	
	/// <summary>
	/// True when SetupBodyModels picked the low-quality model that is also assigned as limpyLQWolf.
	/// </summary>
	public bool IsLimpy() {
		return lqWolf == limpyLQWolf;
	}
	
    /// <summary>
    /// On mobile platforms this is always true. In the editor it follows mobileControlsOverride,
    /// and desktop builds always get false.
    /// </summary>
    public bool UsingIOSControls() {
		return Application.isMobilePlatform || (Application.isEditor && mobileControlsOverride);
	}

	public GameObject GetHQModel() {
		return hqWolf;
	}
	
	#region network syncing
	/// <summary>
	/// Runs on the master client, which looks up and returns the saved state for this wolf's name
	/// and id.
	/// </summary>
	[RPC]
	public void RemoteRequestSavedState(string wolfName, int id) {
		LoadSaveGame.RemoteSavedStateRequested(wolfName, id, this);
	}
	
	/// <summary>
	/// Sends the saved values only to the owner of this view, because only the owner's copy should
	/// be repositioned.
	/// </summary>
	public void SetRemoteStateFromSave(Vector3 savedPosition, Quaternion savedRotation, float savedHealth, float savedEnergy, float savedExtraFood) {
		photonView.RPC("SetStateFromSave", photonView.owner, savedPosition, savedRotation, savedHealth, savedEnergy, savedExtraFood);
	}
	
	/// <summary>
	/// Applies the saved pose and vitals directly. Networked transform sync then carries them to
	/// the other copies.
	/// </summary>
	[RPC]
	public void SetStateFromSave(Vector3 savedPosition, Quaternion savedRotation, float savedHealth, float savedEnergy, float savedExtraFood) {
		transform.position = savedPosition;
		transform.rotation = savedRotation;
		phys.Health = savedHealth;
		phys.energy = savedEnergy;
		phys.ExtraFood = savedExtraFood;
	}
	#endregion
	
	/// <summary>
	/// Every WolfWalker returns the same local name, including remote copies.
	/// </summary>
	public string GetName() {
		return NetworkController.localWolfName;
	}
	
	/// <summary>
	/// Applies the saved character: body model, pelt colour and texture, scale, sex, experience,
	/// stats and howl. Each part is skipped when a ghost RPC has already set it.
	/// </summary>
	public void SetupWolf() {
		// Load up data from board
		WolfDataFacade dataFacade = LoadSaveGame.wolfDataFacade;
		// The physiology ID comes from the save data.
		phys.ID = dataFacade.id;
		

		if (!bodySetByNetwork) {	
			SetupBodyModels(dataFacade.bodyExtraIndex);
		}

		// If several children are named pickupAttachPointName, the last one in traversal order
		// wins.
		foreach (Transform xform in hqWolf.GetComponentsInChildren<Transform>()) {
			if (xform.name == pickupAttachPointName) {
				pickupAttachPointHq = xform;
			}
		}

		foreach (Transform xform in lqWolf.GetComponentsInChildren<Transform>()) {
			if (xform.name == pickupAttachPointName) {
				pickupAttachPointLq = xform;
			}
		}

		creatureAnimator = GetComponent<CreatureAnimator>();
		creatureAnimator.StopOverridingAnimation();

		// The limpy body needs its own animation setup.
		if (IsLimpy()) {
			creatureAnimator.SetUpLimpy();
		}
		
		// Peltage and Color
		if (!peltsSetByNetwork) {		
			// Color
			// default Color
			Color defaultColor = Color.grey;
			// Column = the slider selection and row = 1 of each ramp texture in the GUI skin. The
			// pelt colour is the product of the two pixels, so tint (1, 0.8, 0.6) times gray (0.5,
			// 0.5, 0.5) gives (0.5, 0.4, 0.3).
			var tintInSkin = GUIScaleManager.GetSkin().GetStyle("slider_ramp_tint").normal.background.GetPixel((int)dataFacade.tintSelection, 1);
			var tintGrayInSkin = GUIScaleManager.GetSkin().GetStyle("slider_ramp_gray").normal.background.GetPixel((int)dataFacade.graySelection, 1);		
			// The wolf color is the combined color of tint and gray from skin assets
			dataFacade.color = tintInSkin * tintGrayInSkin;
			
			// Color is at wolf object. Get wolf pelt reference from the wolf object's children
			WolfPelts wp = transform.GetComponentInChildren<WolfPelts>();
			
			// Set the wolf hqwolf's material color to Color.
			wp.SetPeltColor(dataFacade.color, lqWolf.transform);
			wp.SetPeltColor(dataFacade.color, hqWolf.transform);

			// The public fields mirror the chosen pelt, and the same texture is applied to both
			// models so a quality switch does not change its look.
			peltPackageIndex = dataFacade.peltPackageIndex;
			peltIndexInPackage = dataFacade.peltIndexInPackage;
			
			// Set texture on the hq and lq wolves.
			wp.SetPeltTexture(peltPackageIndex, peltIndexInPackage, lqWolf.transform);
			wp.SetPeltTexture(peltPackageIndex, peltIndexInPackage, hqWolf.transform);
		}
		

		// Check size and reset it if it's dumb
		// Not overriding since I wasn't sure if it's intended to change sizes
		// under normal circumstances.
		if(dataFacade.size > 1.101f || dataFacade.size < 0.798f) {
			dataFacade.size = 1f;
		}
		
		// Scaling is uniform on both active models, unless SetGhostScale has already scaled them.
		if (!scaleSetByNetwork) {	
			lqWolf.transform.localScale = new Vector3(dataFacade.size, 
			                                                  dataFacade.size, 
			                                                  dataFacade.size);
			hqWolf.transform.localScale = new Vector3(dataFacade.size, 
			                                                  dataFacade.size, 
			                                                  dataFacade.size);
		}
		
		phys.sex = dataFacade.sex;
		
		// A respawned wolf keeps the experience that Death copied across instead of reloading it
		// from the save.
		if (!isRespawnedWolf) {
			phys.Experience = dataFacade.experience;
		}
		
		GlobalStated.PlayerStats.SetStats(dataFacade.stats);

		if (!GlobalState.DoNetworking) {
			GetComponent<PlayerNameDisplay>().SetDisplayName(GetName());
		}
		
		// The saved index picks this wolf's howl clip, and it must fall within howlSounds. Every
		// howl clip is still registered below.
		howlSound = howlSounds[dataFacade.howlIndex];
		
		foreach (AudioClip clip in howlSounds) {
			creatureAnimator.RegisterSoundFromState(clip);
		}
		
		creatureAnimator.RegisterSoundFromState(growlSound);
		creatureAnimator.RegisterSoundFromState(whineSound);
		creatureAnimator.RegisterSoundFromState(rollOverSound);
		creatureAnimator.RegisterSoundFromState(bowWhineSound);
	}

	/// <summary>
	/// Uses the saved body-extra index only if the game variant has it, and index 0 otherwise. The
	/// same index selects both the high- and low-quality arrays, so they must be ordered alike.
	/// </summary>
	private void SetupBodyModels(int bodyExtraIndex) {
			// Deal with Body alterings
		int indexToSetActive;
		if (GameVariantManager.HasBodyExtra(bodyExtraIndex)) {
			indexToSetActive = bodyExtraIndex;
		} else {
			indexToSetActive = 0;
		}
			
		// Set active the body we already set active
		AnimalQualityController animalQualityController = GetComponent<AnimalQualityController>();
		
		// Only the chosen body stays active. Its skinned mesh renderer is handed to the
		// AnimalQualityController before UpdateQuality refreshes it.
		for (int i = 0; i < hqWolves.Length; ++i) {
			if (i == indexToSetActive) {
				hqWolf = hqWolves[i];
				hqWolf.SetActive(true);
				animalQualityController.highBoneMeshRenderer = hqWolf.GetComponentInChildren<SkinnedMeshRenderer>();
			} else {
				hqWolves[i].SetActive(false);
			}
		}
		
		for (int i = 0; i < lqWolves.Length; ++i) {
			if (i == indexToSetActive) {
				lqWolf = lqWolves[i];
				lqWolf.SetActive(true);
				animalQualityController.lowBoneMeshRenderer = lqWolf.GetComponentInChildren<SkinnedMeshRenderer>();
			} else {
				lqWolves[i].SetActive(false);
			}
		}
		
		animalQualityController.UpdateQuality();
	}
	
	/// <summary>
	/// Only the local player's wolf drives the shared HUD meters, and nothing happens when the
	/// meters are missing.
	/// </summary>
	public void SetHealthPercentage(float percent) {
		if (!meters || (GlobalState.DoNetworking && !photonView.isMine)) {
			return;
		}
		meters.SetHealth(percent);
	}
	
	public void SetEnergyPercentage(float percent) {
		if (!meters || (GlobalState.DoNetworking && !photonView.isMine)) {
			return;
		}
		
		meters.SetEnergy(percent);
	}
	
	/// <summary>
	/// Turns the saved stat sliders into gameplay values. Each stat is clamped to 0..1 and mapped
	/// to a signed factor (stat − 0.5) × 2, which runs from −1 to +1. The code adds base × factor ×
	/// bonus percent to each base value, so a value rises above 0.5 and falls below it. The results
	/// are written back into the same fields, so a second call would compound on the already
	/// adjusted values.
	/// </summary>
	public void SetStatBonuses() {
		if (!GlobalState.DoNetworking || photonView.isMine) {
			phys.ProperName = GetName();
			meters.SetName(GetName());
		}
		
		// Set up equivalences to maintain live data while allowing read-only structures to be durable
		WolfDataFacade dataFacade = LoadSaveGame.wolfDataFacade;
		// Base stat plus modifier, clamped. For example, 0.8 + 0.3 gives 1, and 0.2 − 0.4 gives 0.
		float modifiedSpeedStat = Mathf.Clamp(dataFacade.speed + dataFacade.speedModifier, 0f, 1f);
		float modifiedStrengthStat = Mathf.Clamp(dataFacade.strength + dataFacade.strengthModifier, 0f, 1f);
		float modifiedStaminaStat = Mathf.Clamp(dataFacade.stamina + dataFacade.staminaModifier, 0f, 1f);
		
		// If they've cheated... make everything 50%.. but we've set those names to go away
		// so... um... might as well just behave as though they'd picked that way
		if ((modifiedSpeedStat + modifiedStrengthStat + modifiedStaminaStat) > 1.5f) {
			modifiedStaminaStat = 0.5f;
			modifiedStrengthStat = 0.5f;
			modifiedSpeedStat = 0.5f;
		}
		
		// MOVEMENT SPEEDS
		float ret = gallopSpeed;
		// 0-.5 is the "normal" range where we don't fiddle with anything.  IF they're good, at a certain fraction of 1 they've used all the points and can then get more.  Conversely for the last bit.
		float scaleSpeed = ret * (modifiedSpeedStat - 0.5f) * 2; // use times -1 for negative effects
		// With gallopSpeed 8 and speed 0.75, the scale is 8 × 0.25 × 2 = 4, so the new value is 8
		// + 0.5 × 4 = 10. Speed 0.25 gives a scale of −4 and 8 + 0.1 × (−4) = 7.6.
		if (scaleSpeed > 0) {
		    ret = ret + (speedBonusMaxPercent * scaleSpeed);
		} else {
		    ret = ret + (speedBonusMinPercent * scaleSpeed);
		}
		// The new top speed goes to PlayerControlState and also replaces gallopSpeed, so later
		// SetMaxSpeed calls use it.
		GetComponent<PlayerControlState>().maxRunSpeed = ret;
		gallopSpeed = ret;

		//  STRENGTH/DAMAGE
		ret = initialBiteDamage;
		// Initial bite damage with the default 5 and strength 1: scale 5 × 0.5 × 2 = 5, giving 5 +
		// 0.4 × 5 = 7.
		float scaleStrength = ret * (modifiedStrengthStat - 0.5f) * 2; 
		if (scaleStrength > 0) {
		    ret = ret + (strengthBonusMaxPercent * scaleStrength);
		} else {
		    ret = ret + (strengthBonusMinPercent * scaleStrength);
		}
		initialBiteDamage = ret;
		
		// Sustained bite damage per second scales the same way as the initial bite.
		ret = sustainedDamagePerSecond;
		scaleStrength = ret * (modifiedStrengthStat - 0.5f) * 2; 
		if (scaleStrength > 0) {
		    ret = ret + (strengthBonusMaxPercent * scaleStrength);
		} else {
		    ret = ret + (strengthBonusMinPercent * scaleStrength);
		}
		sustainedDamagePerSecond = ret;

		// Strength bonus for defence in elk
		ret = phys.strength;
		// Scales the physiology's own strength value with the same rule.
		scaleStrength = ret * (modifiedStrengthStat - 0.5f) * 2; 
		if (scaleStrength > 0) {
		    ret = ret + (strengthBonusMaxPercent * scaleStrength);
		} else {
		    ret = ret + (strengthBonusMinPercent * scaleStrength);
		}
		phys.strength = ret;

		// This one adds directly instead of scaling by the base. Strength 1 adds the full
		// maxStrengthBonusPerDamOutsideSocial, and strength 0 subtracts it.
		ret = phys.StrengthBonusPerDamOutsideSocial;
		float retAddon = (modifiedStrengthStat - 0.5f) * 2 * phys.maxStrengthBonusPerDamOutsideSocial; 
		ret += retAddon;
		phys.StrengthBonusPerDamOutsideSocial = ret;
		
		// STAMINA, 
		ret = phys.staminaEnergyModifier;
		// Here the bonus is subtracted, so high stamina lowers the modifier. DoJump multiplies its
		// energy cost by this modifier. Modifier 1 with stamina 0.75 gives 1 − 0.3 × 0.5 = 0.85.
		float scaleStamina = ret * (modifiedStaminaStat - 0.5f) * 2; 
		if (scaleStamina > 0) {
		    ret = ret - (staminaBonusMaxPercent * scaleStamina);
		} else {
		    ret = ret - (staminaBonusMinPercent * scaleStamina);
		}
		phys.staminaEnergyModifier = ret;
		
		// STAMINA, ENERGY RECOVERY On Eating
		ret = phys.energyRecoveryRate;
		// Energy recovery while eating rises with stamina under the usual additive rule.
		scaleStamina = ret * (modifiedStaminaStat - 0.5f) * 2; 
		if (scaleStamina > 0) {
		    ret = ret + (staminaBonusMaxPercent * scaleStamina);
		} else {
		    ret = ret + (staminaBonusMinPercent * scaleStamina);
		}
		phys.energyRecoveryRate = ret;	// this is a fractional value			
	}
	
	public bool IsHighQualityModel() {
		return isHighQualityModel;
	}
	
	/// <summary>
	/// Shows the high-quality model next to the low one and scrubs both through Idle for about one
	/// second, while counter adds up deltaTime to 1. Only then does it hide the low model and
	/// rebind the animator, attach point and carried pup. It returns at once if the high model is
	/// already in use.
	/// </summary>
	public IEnumerator FadeModelToHigh() {
		if (isHighQualityModel) {
			yield break;
		}
		// Colour and texture are reapplied from the save data, because the model may have been
		// inactive when they were last set.
		hqWolf.SetActiveRecursively(true);

		Color defaultColor = Color.grey;
		Color myColor = LoadSaveGame.wolfDataFacade.color;
		
		WolfPelts pelts = transform.GetComponentInChildren<WolfPelts>();
		pelts.SetPeltColor(myColor, hqWolf.transform);
		pelts.SetPeltTexture(LoadSaveGame.wolfDataFacade.peltPackageIndex, LoadSaveGame.wolfDataFacade.peltIndexInPackage, hqWolf.transform);

		float counter = 0;
		while (counter < 1) {
			hqWolf.animation.CrossFade("Idle");
			creatureAnimator.PlayOverridingAnimation("Idle", WrapMode.Loop);
			hqWolf.animation["Idle"].normalizedTime = counter;
			counter += Time.deltaTime;
			yield return null;
		}

		// Keeps both models active during the crossfade and hides the old one only afterwards, so
		// the wolf never disappears.
		lqWolf.SetActiveRecursively(false);

		creatureAnimator.SetAnimationComponent(hqWolf.GetComponent<Animation>());
		pickupAttachPoint = pickupAttachPointHq;
		if (pupCarried != null) {
			pupCarried.transform.parent = pickupAttachPoint;
		}
		isHighQualityModel = true;
		yield return null;
	}

	/// <summary>
	/// The reverse of FadeModelToHigh: the low model is shown, scrubbed for about a second, then
	/// made the animated model. It does nothing if already on low quality.
	/// </summary>
	public IEnumerator FadeModelToLow() {
		if (!isHighQualityModel) {
			yield break;
		}
		lqWolf.SetActiveRecursively(true);
		
		float counter = 0;
		while (counter < 1) {
			lqWolf.animation.CrossFade("Idle");
			creatureAnimator.PlayOverridingAnimation("Idle", WrapMode.Loop);
			lqWolf.animation["Idle"].normalizedTime = counter;
			counter += Time.deltaTime;
			yield return null;
		}
		
		hqWolf.SetActiveRecursively(false);
		
		creatureAnimator.SetAnimationComponent(lqWolf.GetComponent<Animation>());
		pickupAttachPoint = pickupAttachPointLq;
		if (pupCarried != null) {
			pupCarried.transform.parent = pickupAttachPoint;
		}

		isHighQualityModel = false;
	}
	
	/// <summary>
	/// Swaps to the high-quality model immediately without a fade, rebinds the animator and attach
	/// point, and reapplies the pelt from the save data.
	/// </summary>
	public void UseHighQualityModel() {
		hqWolf.SetActiveRecursively(true);
		lqWolf.SetActiveRecursively(false);
		if (creatureAnimator == null) {
			creatureAnimator = GetComponent<CreatureAnimator>();
		}
		creatureAnimator.SetAnimationComponent(hqWolf.animation);
		pickupAttachPoint = pickupAttachPointHq;
		if (pupCarried != null) {
			pupCarried.transform.parent = pickupAttachPoint;
		}
		isHighQualityModel = true;
		
		Color defaultColor = Color.grey;
		Color myColor = LoadSaveGame.wolfDataFacade.color;
		
		WolfPelts pelts = transform.GetComponentInChildren<WolfPelts>();
		pelts.SetPeltColor(myColor, hqWolf.transform);
		pelts.SetPeltTexture(LoadSaveGame.wolfDataFacade.peltPackageIndex, LoadSaveGame.wolfDataFacade.peltIndexInPackage, hqWolf.transform);
	}
	
	/// <summary>
	/// Swaps to the low-quality model. Because all the work comes before the single yield,
	/// StartCoroutine finishes it within the calling frame.
	/// </summary>
	public IEnumerator UseLowQualityModel() {
		hqWolf.SetActiveRecursively(false);
		lqWolf.SetActiveRecursively(true);
		if (creatureAnimator == null) {
			creatureAnimator = GetComponent<CreatureAnimator>();
		}
		creatureAnimator.SetAnimationComponent(lqWolf.GetComponent<Animation>());
		pickupAttachPoint = pickupAttachPointLq;
		if (pupCarried != null) {
			pupCarried.transform.parent = pickupAttachPoint;
		}
		isHighQualityModel = false;
		yield return null;
	}
	
	// These network RPCs are sent to clients only, not to server or host... remote clients get updated by the server/host
	// only other thing to do is have the ghost put out an RPC to get its mate info when it's instantiated.
	[RPC]
	public void SetGhostBody(int vid, int bodyExtraIndex) {
		// Acts only on a remote copy whose view ID matches. It marks the body as network-set, so a
		// later SetupWolf leaves it alone.
		if (vid == photonView.viewID && !photonView.isMine) {
			bodySetByNetwork = true;
			SetupBodyModels(bodyExtraIndex);
			StartCoroutine(UseLowQualityModel());
		}
	}
	
	// ghost copies only
	[RPC]
	public void SetGhostPelt(int vid, int peltPackageIndex, int peltIndexInPackage, Vector3 col) {
		// Applies the owner's pelt to whichever model the animator currently drives. The colour
		// travels as a Vector3, and alpha is restored to 1.
		if (vid == photonView.viewID && !photonView.isMine) {
			peltsSetByNetwork = true;
			if (!creatureAnimator) {
				creatureAnimator = GetComponent<CreatureAnimator>();
			}
			
			WolfPelts wp = transform.GetComponentInChildren<WolfPelts>();
			// Texture goes on before colour, as in SetupWolf.
			wp.SetPeltTexture(peltPackageIndex, peltIndexInPackage, creatureAnimator.animationComponent.transform);
			
			Color changedColor = new Color(col.x, col.y, col.z, 1);
			wp.SetPeltColor(changedColor, creatureAnimator.animationComponent.transform);

			wp.DestroyPelts();
		}
	}

// ghost copies only
[RPC]
public void SetGhostScale(int vid, float scale) {
    // Scales every body in both arrays, not just the active pair, so a later body or quality
    // switch keeps the owner's size.
    if (vid == photonView.viewID && !photonView.isMine) {
		scaleSetByNetwork = true;
        foreach (GameObject lq in lqWolves) {
			lq.transform.localScale = new Vector3(scale, scale, scale);
		}
        foreach (GameObject hq in hqWolves) {
			hq.transform.localScale = new Vector3(scale, scale, scale);
		}
	}
}

// ghost copies only
	[RPC]
	public void SetGhostName(int vid, string nm) {
		// Only remote copies take the name sent by the owner. The owner set its own name from
		// GetName in OnPhotonInstantiate.
		if (vid == photonView.viewID && !photonView.isMine) {
			gameObject.GetComponent<PlayerNameDisplay>().SetDisplayName(nm);
		}
	}

	/// <summary>
	/// Called by Photon when this networked wolf is created. The owner sets up camera, compass,
	/// cursor and mission tracking, then broadcasts its looks. Remote copies hide the player map
	/// marker, gain a "-- ghost" name suffix and lose the camera script.
	/// </summary>
	public void OnPhotonInstantiate(PhotonMessageInfo msg) {
		if (photonView.isMine) {
			GetComponent<PlayerNameDisplay>().SetDisplayName(GetName());

			// player's wolf needs some stuff
			WolfCamera wolfCamera = GetComponent<WolfCamera>();			
			wolfCamera.cameraTarget = transform.Find("CameraTarget");
			// Detaching CameraTarget from the wolf lets the camera follow it in LateUpdate instead
			// of it being carried with the wolf.
			wolfCamera.cameraTarget.parent = null; // set CameraTarget aside for LateUpdate
			CompassController.main.SetTrackByObject(gameObject);
			CompassRotate.main.SetTrackByObject(transform.Find("CompassDirection"));

			Cursor3D.singleton.SetPlayerWolf(gameObject);

			if (!missionManager) {
				missionManager = GameObject.Find("MissionManager").GetComponent<MissionFSM>() as MissionFSM;
			}
			missionManager.SetPlayerTransform(transform);

			WolfDataFacade dataFacade = LoadSaveGame.wolfDataFacade;
			// Recomputes colour and clamps size the same way SetupWolf does, so the values
			// broadcast below match what the owner shows.
			var tintInSkin = GUIScaleManager.GetSkin().GetStyle("slider_ramp_tint").normal.background.GetPixel((int)dataFacade.tintSelection, 1);
			var tintGrayInSkin = GUIScaleManager.GetSkin().GetStyle("slider_ramp_gray").normal.background.GetPixel((int)dataFacade.graySelection, 1);		
			dataFacade.color = tintInSkin * tintGrayInSkin;
			if(dataFacade.size > 1.101f || dataFacade.size < 0.798f) {
				dataFacade.size = 1f;
			}
			
			Color wc = dataFacade.color;

			// OthersBuffered keeps these calls on the server, so players who join later also
			// receive this wolf's body, pelt, scale and name.
			photonView.RPC("SetGhostBody", PhotonTargets.OthersBuffered, photonView.viewID, dataFacade.bodyExtraIndex);
			
			photonView.RPC("SetGhostPelt", PhotonTargets.OthersBuffered, photonView.viewID, dataFacade.peltPackageIndex, dataFacade.peltIndexInPackage, new Vector3(wc.r, wc.g, wc.b));
			photonView.RPC("SetGhostScale", PhotonTargets.OthersBuffered, photonView.viewID, dataFacade.size);
			
			photonView.RPC("SetGhostName", PhotonTargets.OthersBuffered, photonView.viewID, GetName());
		} else {
			// The ghost hides its player marker, and the owner hides the pack marker in Start.
			transform.Find("MapMarker/player").gameObject.active = false;
			gameObject.name += " -- ghost";
			Destroy(GetComponent<WolfCamera>());
		}
	}

	/// <summary>
	/// Seconds spent standing without turning. Update adds to it and resets it on movement, turning
	/// or swimming.
	/// </summary>
	public float GetIdleTime() {
		return idleTime;
	}
	
	/// <summary>
	/// ExtraFood as a fraction of its maximum: 5 of 10 gives 0.5. It returns 0 until phys has been
	/// cached in Start.
	/// </summary>
	public float GetExtraFoodFraction() {
		if (phys != null) {	
			return phys.ExtraFood / phys.MaxExtraFood;
		}
		return 0f; // Solves deploy error! :(
	}

	/// <summary>
	/// A forced howl makes the rigidbody kinematic first. The howl runs through ChangeAction and
	/// also makes the mate howl and notifies the pup-training and final-journey missions.
	/// </summary>
	public void DoHowl(bool force) {
		if (force) {
			rigidbody.isKinematic = true;
		}
		singleton.GetComponent<WolfFSM>().isHowling = true;
		StartCoroutine(ChangeAction(WolfAction.Howl));

		if (mate) {
			mate.GetComponent<MateFSM>().Howl();
		}

		TrainPupsMission.RegisterHowl();
		FinalJourneyMission.Main.RegisterHowl(transform.position);
	}
	
	/// <summary>
	/// Once set, Update returns right after the network check. The flag is also passed on to
	/// PlayerControlState.
	/// </summary>
	public void DisableInputs() {
		inputDisabled = true;
		PlayerControlState.DisableInputs();
	}

	/// <summary>
	/// Watches touch 1 when two or more touches exist, otherwise touch 0. Each touch start reopens
	/// a one-second window and adds to the count, and a second start inside the window sets
	/// hasTappedForBiteAction. Taps at 0.0 s and 0.6 s trigger it, while taps at 0.0 s and 1.2 s do
	/// not, because the count resets once the window runs out.
	/// </summary>
	void TestForDoubleTap() { // for iPhone bite
		int ind = 0;
		if (Input.touchCount > 1) {
			ind = 1;
		}
		if (Input.touchCount > ind) {
			if (Input.GetTouch(ind).phase == TouchPhase.Began) {
				tapTimeWindow = 1.0f;
				tapCount++;
				if (tapCount >= 2) {
					hasTappedForBiteAction = true;
				}
			}
		}
		if (tapTimeWindow > 0) {
			tapTimeWindow -= Time.deltaTime;
		} else {
			tapCount = 0;
		}
	}

	/// <summary>
	/// Does nothing without a mobile action button. The TextSwapper changes the label to suit the
	/// action, such as Eat or Bite.
	/// </summary>
	public void ShowActionButton(WolfAction action) {
		if (actionButton == null) {
			return;
		}
		actionButton.SetActive(true);
		actionButtonTextSwapper.Swap(action);
	}
	
	public void HideActionButton() {
		if (actionButton != null) {
			actionButton.SetActive(false);
		}
	}
	
	/// <summary>
	/// On mobile, turning means AxisX beyond the dead spot. On desktop, any horizontal axis input
	/// counts, as does mouse X movement while mouse steering is allowed.
	/// </summary>
	public bool isTurningWithInput() {
		if (iOSControls) {
			if (joystick.AxisX > joystickDeadSpotX || joystick.AxisX < -joystickDeadSpotX) {
				return true;
			}
		} else {
			if (Mathf.Abs(Input.GetAxis("Horizontal")) > 0) {
				return true;
			}
			if (pc.CanMouseSteer() && Mathf.Abs(Input.GetAxis("Mouse X")) > 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Updates one on-screen button handler per pup slot each frame and acts on any feed, pickup or
	/// drop button presses. It also tracks the nearest pup showing a feed button and the nearest
	/// showing a pickup button, so the desktop keys can act on them. Feed has priority over the
	/// Bite key or mouse click.
	/// </summary>
	public void CheckForPupButtons() 
	{
		PupFSM feedablePup = null;
		float feedablePupDist = float.PositiveInfinity;
		PupFSM pickupWatchPup = null;
		float pickupWatchDist = float.PositiveInfinity;
		for (int i = 0; i < PupManager.PuppyButtons.Length; ++i) {
			PuppyButtonHandler puppyButtonHandler = PupManager.PuppyButtons[i];
			// A slot with no pup, or a dead pup, or any slot once the final journey is complete,
			// is blanked and marked not close enough.
			if (i >= PupManager.GetPups().Count || PupManager.GetPups()[i].IsDead() || FinalJourneyMission.Main.JourneyComplete) {
				puppyButtonHandler.SetName(string.Empty);
				puppyButtonHandler.SetCloseEnough(false);
				continue;
			}
			PupFSM pup = PupManager.GetPups()[i];
			if (pup == null) {
				continue;
			}
			
			// The pup is in the camera's view direction when the dot product of camera forward and
			// the camera-to-pup vector is positive.
			puppyButtonHandler.SetInLookDirection(Vector3.Dot(Camera.main.transform.forward, pup.transform.position - Camera.main.transform.position) > 0);
			puppyButtonHandler.SetCloseEnough(Vector3.Distance(transform.position, pup.transform.position) < pupFeedRange);
			// Buttons stay hidden during pickup or feeding, while peeing cannot yet be
			// interrupted, while carrying a different pup, and while a quest GUI or locked window
			// is open.
			puppyButtonHandler.SetButtonsVisible(
				currentAction != WolfAction.Pickup &&
				currentAction != WolfAction.Regurgitate &&
				!(fsm.IsPeeingAndCantInterruptYet()) &&
				(pupCarried == null || pupCarried == pup) 
				&& !qa.doGUIStuff
				&& !WindowManager.isLocked
				);
			
			puppyButtonHandler.PositionAbove(pup.transform);
			puppyButtonHandler.SetName(pup.GetPhysiology().ProperName);
			puppyButtonHandler.SetHealthFraction(pup.GetPhysiology().getHealthFraction());
			puppyButtonHandler.SetCarried(pup.IsBeingCarried() && pupCarried == pup);
			// Feeding needs a hungry pup, empty jaws and some stored ExtraFood.
			puppyButtonHandler.SetFeedable(pup.IsHungry && pupCarried == null && phys.ExtraFood > 0);
			
			if (puppyButtonHandler.FeedButtonPressed()) {
				FeedPup(pup);
			}
			
			if (puppyButtonHandler.PickupButtonPressed()) {
				PickUpPup(pup);
			}

			if (puppyButtonHandler.DropButtonPressed()) {
				StartCoroutine(DropPup());
			}

			// The nearest pup wins, and only while the camera is on the wolf.
			float dist = Vector3.Distance(transform.position, pup.transform.position);
							
			bool isFeedButtonDisplayed = puppyButtonHandler.IsFeedButtonDisplayed();
			if (isFeedButtonDisplayed && WolfCamera.cameraTargetOnWolf && dist < feedablePupDist) {
				feedablePup = pup;
				feedablePupDist = dist;
			}
			
			bool isPickupButtonDisplayed = puppyButtonHandler.IsPickupButtonDisplayed();
			if (isPickupButtonDisplayed && WolfCamera.cameraTargetOnWolf && dist < pickupWatchDist) {
				pickupWatchPup = pup;
				pickupWatchDist = dist;
			}
		}
		
		// Conflicting button placement among handlers is resolved after all of them have been
		// updated.
		PupManager.ResolvePuppyButtonConflicts();
		
		// Desktop shortcuts apply only without a lock on a creature or carcass, so the bite key
		// still bites when a zone is locked.
		if (!iOSControls && pc.HasLock() == false && WolfCamera.cameraTargetOnWolf) {
			if (Input.GetButtonDown("Feed") && feedablePup != null) {
				FeedPup(feedablePup);
			} else if (Input.GetButtonDown("Bite") || (Input.GetButtonDown("Mouse Left Button") && !EmoteManager.IsMenuOpen() && !PupManager.HasVisiblePuppyButton())) {
				// A keyboard pickup also needs no pickup, bite or jump in progress, no locked
				// window, ownership of the wolf and the FSM in player control.
				if (pickupWatchPup != null && ! pickingUpPup && !isInBiteProcess && !isJumping && !WindowManager.isLocked) {
					if (!GlobalState.DoNetworking || photonView.isMine) {
						if (fsm.IsInPlayerControlState()) {
							PickUpPup(pickupWatchPup);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Exposes the mobile-controls visibility flag that Update applies each frame.
	/// </summary>
	public bool MobileControlsShow {
		get { return mobileControlsShow; }
		set { mobileControlsShow = value; }
	}

	/// <summary>
	/// Per-frame input and state handling. The first few steps run on every copy, and after the
	/// network and inputDisabled checks everything else runs only on the owner. Gait is chosen
	/// before leap, emote, bite and drop input, and localMovement is read from the axes near the
	/// end, so the gait check sees last frame's value.
	/// </summary>
	public void Update() {

		// The whine cooldown counts down even on remote copies, since it comes before the early
		// returns.
		whineTimer -= Time.deltaTime;
		
		// Hides the action button once the zone is lost or the hovered creature has died.
		if (Cursor3D.singleton.activeActionZone == null ||
				(Cursor3D.hoverCreature != null && Cursor3D.hoverCreature.Dead)) {
			HideActionButton();
		}
		
		// Re-evaluated every frame, because the mission state can change after Start.
		if (iOSControls && markTerritoryButton != null) {
			// Make sure it's updated in case we come directly into this wolf from the MP browser
			markTerritoryButton.SetActive(MarkTerritoryMission.Main.MissionIsUnlocked && !FinalJourneyMission.Main.MissionIsActive);
		}

		if ((GlobalState.DoNetworking && !photonView.isMine)) { // yah, do we really need both? If we just use the isMine, the clients won't update AT ALL.
			return;    
		}
		
		// DisableInputs stops all later processing, including pup carrying upkeep.
		if (inputDisabled) {
			return;
		}

		// These conditionals need one-time execution
		if (iOSControls) {
			// Shows or hides the social-hidden buttons and the joystick together to match
			// MobileControlsShow.
			if (mobileControlsShow) {
				if (buttonsHiddenInSocial != null)
				    buttonsHiddenInSocial.SetActive(true);
				if (joystick != null) {
					joystick.gameObject.SetActive(true);	
				}
			} else if (!mobileControlsShow) {
				if (buttonsHiddenInSocial != null)
				    buttonsHiddenInSocial.SetActive(false);
				if (joystick != null) {
					joystick.gameObject.SetActive(false);
				}
			}
		}
		
		// Carrying costs carryPupDrain per second, so 6.5 × 0.02 s = 0.13 energy in a 20 ms frame.
		if (pupCarried != null) {
			phys.UseEnergy(carryPupDrain * Time.deltaTime); 
			
			// Drop the pup if it's dead or energy level is too low
			if (pupCarried.IsDead() || phys.energy <= carryPupMinEnergy) {
				// Runs only while not already in Pickup. DropDeadPup switches to Pickup at once,
				// so the drop is not started again on later frames.
				if (currentAction != WolfAction.Pickup) {
					StartCoroutine(DropDeadPup());
				}
			}
		}
		
		// Death or an open text chat stops all movement and action input below.
		if (isDead || TextChatController.chatActive || (GlobalState.DoNetworking && !photonView.isMine)) {
			return;
		}
		
		// Debug shortcut: in the editor, Shift+P+M spawns and registers a test mate. On mobile,
		// holding bow and howl together does the same when there is no mate.
		if (Application.isEditor) {
			if (mate == null) {
            	if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
	                if (Input.GetKey(KeyCode.P) && Input.GetKeyDown(KeyCode.M)) {
						mate = missionManager.InstantiateMate(transform, true); 
						Physiology matePhys = mate.GetComponent<Physiology>();
						matePhys.SetupMate(singleton.GetComponent<Physiology>(), "Test mate", 100f, 100f);
						
						SetMate(matePhys);
						
						((FindObjectOfType(typeof(WolfMeters)) as WolfMeters)).SetMateStatus(true);	
						
						((FindObjectOfType(typeof(CompassController)) as CompassController)).RegisterMate(mate.transform);
					}
				}
			}			
		} else if (iOSControls && !mate) {
			if (VCButtonBase.GetInstance("bow") && VCButtonBase.GetInstance("bow").Pressed
			    && VCButtonBase.GetInstance("howl") && VCButtonBase.GetInstance("howl").Pressed) {
				// cannot use instantiate since the game is single player. 
				// in multiplayer only Server will have DoDialogs calling SummonMate... 
				// we need to RPC to all clients from there.
				mate = missionManager.InstantiateMate(transform, true); 
				Physiology matePhys = mate.GetComponent<Physiology>();
				matePhys.SetupMate(singleton.GetComponent<Physiology>(), "Test mate", 100f, 100f);
				
				SetMate(matePhys);
				
				((FindObjectOfType(typeof(WolfMeters)) as WolfMeters)).SetMateStatus(true);	
				((FindObjectOfType(typeof(CompassController)) as CompassController)).RegisterMate(mate.transform);
			}
		}
		
		// Only the owner toggles always-run.
		if (Input.GetButtonDown("Always Run")) {
			if (!GlobalState.DoNetworking || photonView.isMine) {
				alwaysRun = !alwaysRun;
			}
		}

		// Health decay only while moving outside social mode. Taking damage restarts the
		// countdown, and otherwise the wolf loses healthLossPoints each time the countdown reaches
		// zero: with the defaults, 1 health per 60 s of movement.
		if (localMovement != 0 && !missionManager.GetSocialActive()) {
			if (phys.wasDamaged()) {
				healthTimeleft = healthLossInterval;
			}
			healthTimeleft -= Time.deltaTime;
			if (healthTimeleft <= 0) {
				phys.Damage(healthLossPoints);
				healthTimeleft = healthLossInterval;
			}
		}

		// Forward movement is joystick AxisY past the dead spot on mobile, or last frame's
		// positive localMovement on desktop. It does not start a gait during a jump or a pup
		// pickup.
		if ((iOSControls && joystick.AxisY > joystickDeadSpotY || (!iOSControls && localMovement > 0)) && !isJumping && currentAction != WolfAction.Pickup) {
			idleTime = 0;
			Cursor2D.singleton.pauseKeyInput = false;
			if (iOSControls) {
				// With the defaults, AxisY 0.5 falls in the trot band (0.25 to 0.75) and AxisY 0.9
				// gallops.
				if (joystick.AxisY < joyStickTrotSpot) {
					trotting = false;
					galloping = false;
					// Stalk passes stalkSpeed as the current speed, with gallopSpeed still given
					// as the top speed.
					moveSpeed = stalkSpeed;

					// stalk is single track speed. Min and max aren't used.
					pc.SetMaxSpeed(stalkSpeed, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth);
										
					if (currentAction != WolfAction.Stalk) {
						StartCoroutine(ChangeAction(WolfAction.Stalk));
					}
				} else if (joystick.AxisY < joyStickGallopSpot) {
					trotting = true;
					galloping = false;
					moveSpeed = trotSpeed;
					
					// Min Max speed reset to trot
					pc.SetMaxSpeed(trotSpeed, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth);

					if (currentAction != WolfAction.Trot) {
						StartCoroutine(ChangeAction(WolfAction.Trot));
					}
				} else {
					trotting = false;
					galloping = true;
					moveSpeed = gallopSpeed;
					pc.SetMaxSpeed(gallopSpeed, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth);
					if (currentAction != WolfAction.Gallop) {
						StartCoroutine(ChangeAction(WolfAction.Gallop));
					}
				}
			} else {
				// The desktop gait order is: held Stalk wins, then always-run gallops if energy is
				// not low, otherwise trot.
				if (AxisButtons.GetButton("Stalk")) {
					trotting = false;
					galloping = false;
					moveSpeed = stalkSpeed;
					pc.SetMaxSpeed(stalkSpeed, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth);
					if (currentAction != WolfAction.Stalk) {
						StartCoroutine(ChangeAction(WolfAction.Stalk));
					}
				} else if (alwaysRun && !phys.isLowEnergy()) {
					trotting = false;
					galloping = true;
					moveSpeed = gallopSpeed;
					pc.SetMaxSpeed(gallopSpeed, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth);
					if (currentAction != WolfAction.Gallop) {
						StartCoroutine(ChangeAction(WolfAction.Gallop));
					}
				} else {
					trotting = true;
					galloping = false;
					moveSpeed = trotSpeed;
					pc.SetMaxSpeed(trotSpeed, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth);
					if (currentAction != WolfAction.Trot) {
						StartCoroutine(ChangeAction(WolfAction.Trot));
					}	
				}
			}	
		} else {
			// not moving forward
			trotting = false;
			// Without forward input the current speed cap is 0. The wolf turns in place if the
			// mover is turning, and otherwise falls back to Idle.
			galloping = false;
			pc.SetMaxSpeed(0, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth);
			
			// Turning counts as activity, so idle time resets and 2D cursor key input is paused.
			if (creatureMover.IsTurning()) {
				idleTime = 0;
				Cursor2D.singleton.pauseKeyInput = true;
		    	if (currentAction != WolfAction.TurnInPlace) {
					StartCoroutine(ChangeAction(WolfAction.TurnInPlace));	
				}
			} else {
				// Howl, Eat, Regurgitate, Pickup, None and running emotes end on their own, so
				// they are not forced to Idle here.
				if (currentAction != WolfAction.Howl && (currentAction != WolfAction.None)
					&& currentAction != WolfAction.Eat && currentAction != WolfAction.Regurgitate
					&& currentAction != WolfAction.Pickup && !IsEmoting()) {
					StartCoroutine(ChangeAction(WolfAction.Idle));	
		  		}
				idleTime += Time.deltaTime;
				Cursor2D.singleton.pauseKeyInput = false;
	    	}
		}

		// The Leap button or a phone shake jumps. Being in a moving gait gives a running leap,
		// otherwise a standing one. The wolf cannot jump while resting, swimming, or outside
		// player control.
		if (Input.GetButtonDown("Leap") || isShaking) {
			if (!GlobalState.DoNetworking || photonView.isMine) {
				if (!PlayerRest.Resting && !creatureMover.IsSwimming()) {
					if (fsm.IsInPlayerControlState()) {
				 if ((currentAction == WolfAction.Gallop)
				  || (currentAction == WolfAction.Trot)
				  || (currentAction == WolfAction.Stalk)) {
				  			StartCoroutine(ChangeAction(WolfAction.GallopLeap));
				  		} else {
				  			StartCoroutine(ChangeAction(WolfAction.Leap));
				  		}
					}
				}
			}
		}

		
		// Bow is a full emote action and is subject to CanPlayEmote.
		if (AxisButtons.GetButtonDown("Bow") && CanPlayEmote(true)) {
			PlayEmote(WolfAction.Bow);
		}
		
		// A new howl starts when allowed. When the Howl animation ends, the wolf goes Idle and the
		// howl counts toward the territory mission while it is unlocked and the final journey is
		// not active. For any other action the FSM howling flag is cleared.
		if ((Input.GetButtonDown("Howl") || (VCButtonBase.GetInstance("howl") && VCButtonBase.GetInstance("howl").Pressed)) && CanPlayEmote(true)) {
			DoHowl(false);	
		} else if (currentAction == WolfAction.Howl && !creatureAnimator.IsPlayingAnimation("Howl")) {
			if (!GlobalState.DoNetworking || photonView.isMine) {
				StartCoroutine(ChangeAction(WolfAction.Idle));
				if (MarkTerritoryMission.Main.MissionIsUnlocked && !FinalJourneyMission.Main.MissionIsActive) {
					MarkTerritoryMission.Main.RegisterHowl(transform.position, photonView.viewID);
				}
			}
		} else {
			if (currentAction != WolfAction.Howl) {
				singleton.GetComponent<WolfFSM>().isHowling = false;
			}
		}
		
		if (AxisButtons.GetButtonDown("Growl") || (VCButtonBase.GetInstance("growl") && VCButtonBase.GetInstance("growl").Pressed)) {
			if (CanPlayEmote(true)) {
				PlayEmote(WolfAction.Snarl);
			}
		}
		
		// Whine plays audio only and does not change currentAction. It is blocked during the
		// louder emotes and while the previous whine clip is still running.
		if (AxisButtons.GetButtonDown("Whine") || (VCButtonBase.GetInstance("whine") && VCButtonBase.GetInstance("whine").Pressed)) {
			if (currentAction != WolfAction.Howl
				&& currentAction != WolfAction.Snarl
				&& currentAction != WolfAction.Bow
				&& currentAction != WolfAction.RollOver
				&& whineTimer <= 0) {
				
				if (!GlobalState.DoNetworking || photonView.isMine) {
					if (!WindowManager.isLocked) {
						whineTimer = whineSound.length;
						creatureAnimator.PlayMouthAudio(whineSound);
					}
				}	
			}
		}

		if (AxisButtons.GetButtonDown("Wag Tail") && CanPlayEmote(true)) {
			PlayEmote(WolfAction.WagTail);
		}

		// Returns finished emotes to Idle each frame.
		CheckEmoteEnding();

			// Bite input needs a locked target, no bite already running, no flying camera, no
			// locked window, empty jaws and player control. A Social Wolf zone with the 2D cursor
			// shown starts a social encounter instead of a bite.
			if (Input.GetButtonDown("Bite")
				|| (Input.GetButtonDown("Mouse Left Button") && !EmoteManager.IsMenuOpen() && !PupManager.HasVisiblePuppyButton())
				|| (VCButtonBase.GetInstance("action") && VCButtonBase.GetInstance("action").PressBeganThisFrame)) {
				
				// Only the owner may start bites.
				if (!WolfCamera.flyingCamera && pc.HasLock() && !isInBiteProcess && !WindowManager.isLocked ) {
					if (!GlobalState.DoNetworking || photonView.isMine) {
						if (pupCarried == null && fsm.IsInPlayerControlState()) {
							
							Transform rootOfAAZ;

							if (Cursor3D.singleton.activeActionZone) {
								rootOfAAZ = Cursor3D.singleton.activeActionZone.transform.parent;
							} else {
								rootOfAAZ = null;
							}

							// test wether we're in SW aaz interaction or hunt/feed aaz interaction
							if (Cursor3D.singleton.activeActionZone && rootOfAAZ && rootOfAAZ.tag == "SocialWolf" &&
                                Cursor2D.singleton.cursor.enabled) {
								// Sends the message to the social-encounter trigger found through
								// the target's physiology.
								Cursor3D.singleton.activeActionZone.transform.root.GetComponent<Physiology>()
									.GetSWTrigger().BroadcastMessage("StartSocialEncounter"); // look at SocialEncounterTriggerCollider
							} else {
								// isInBiteProcess is set before StartCoroutine, because Bite may
								// clear it synchronously on an early exit.
								if (!isInBiteProcess) {
									isInBiteProcess = true;
									StartCoroutine(Bite());
								}
							    biteTimer = Time.time;
							}
						}
			    	}
				}
			}
		
		// The same press drops a carried pup. The bite branch above needs empty jaws, so a single
		// press never both bites and drops.
		if (!iOSControls && (Input.GetButtonDown("Bite") || (Input.GetButtonDown("Mouse Left Button") && !EmoteManager.IsMenuOpen() && !PupManager.HasVisiblePuppyButton())) ||
			(VCButtonBase.GetInstance("action") && VCButtonBase.GetInstance("action").PressBeganThisFrame)) {
			
			if (pupCarried != null && !isInBiteProcess && !WindowManager.isLocked && fsm.IsInPlayerControlState()) {
				StartCoroutine(DropPup());
			}
		}

		// The wolf counts as grounded whenever it is not jumping, and airborne frames ignore
		// movement input.
		grounded = !isJumping;
		
		if (grounded) {
			if (!GlobalState.DoNetworking || photonView.isMine) {
				if (WolfCamera.cameraTargetOnWolf) {
					// On mobile, forward input is AxisY scaled by the current gait's speed. For
					// example, AxisY 0.5 while trotting gives 0.5 × 4 = 2.
					if (iOSControls) {
						if (currentAction == WolfAction.Trot) {
							localMovement = joystick.AxisY * trotSpeed;
						} else if (currentAction == WolfAction.Gallop) {
							localMovement = joystick.AxisY * gallopSpeed;
						} else {
							localMovement = joystick.AxisY * stalkSpeed;
						}
						
						// Pulling the stick back past the dead spot, or pressing back on the
						// keyboard, walks backwards, except during a pickup or while swimming.
						if (joystick.AxisY < -joystickDeadSpotY && currentAction != WolfAction.Pickup && !creatureMover.IsSwimming()) {
							StartCoroutine(ChangeAction(WolfAction.Backwards));
							trotting = true;
							galloping = false;
							pc.SetMaxSpeed(backwardsSpeed, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth);
						}
					} else {
						// Keyboard forward input is the raw Vertical axis, from −1 to 1.
						localMovement = Input.GetAxis("Vertical");
						if (localMovement < 0 && currentAction != WolfAction.Pickup && !creatureMover.IsSwimming()) {
							StartCoroutine(ChangeAction(WolfAction.Backwards));
							trotting = true;
							galloping = false;
							pc.SetMaxSpeed(backwardsSpeed, gallopSpeed, minSpeed, maxSpeedAtHealth, minSpeedAtHealth);
						}
					}

					
					if (creatureMover.IsSwimming()) {
						localMovement = localMovement;
					} else if (isBiting()) {
						// During a hang-bite, localMovement is forced to 1.
						localMovement = 1f;
					}
				} else {
					// When the camera is not on the wolf, for example during a camera move,
					// movement input is ignored.
					localMovement = 0;
				}
			}			
		} else {
			localMovement = 0;//ignore user input
		}
		
		// Swimming always counts as activity for idle time.
		if (creatureMover.IsSwimming()) {
			idleTime = 0;
		}
		
		
		// The name-plate button is shown once the player has pups or a mate.
		if (PupManager.HasPups() || mate != null) {
			shouldHaveNamePlateButton = true;
		}
		bool namePlateButtonOn = false;
		if (shouldHaveNamePlateButton && !namePlateButtonOn) {
			SetNamePlateButtonOnOff (true);
			namePlateButtonOn = true;
		} else if (!shouldHaveNamePlateButton && namePlateButtonOn) {
			SetNamePlateButtonOnOff (false);
			namePlateButtonOn = false;
		}
	}
	
	/// <summary>
	/// Lets other code cancel this frame's forward input, for example when control is handed back.
	/// </summary>
	public void ResetLocalMovement() {
		localMovement = 0;
	}
	
	/// <summary>
	/// Covers the full emote actions plus an audible whine still running from whineTimer.
	/// </summary>
	bool IsEmoting () {
		return (currentAction == WolfAction.TailConfident
				|| currentAction == WolfAction.Snarl
				|| currentAction == WolfAction.EarsForward
				|| currentAction == WolfAction.Grin
				|| currentAction == WolfAction.WagTail
				|| currentAction == WolfAction.Bow
				|| currentAction == WolfAction.RollOver
				|| currentAction == WolfAction.TailSubmissive
				|| currentAction == WolfAction.AvertGaze
				|| whineTimer > 0);
	}
	
	/// <summary>
	/// Emotes need the wolf standing still (no gait, stalk key, turn or backwards), not howling,
	/// emoting, carrying, peeing, wagging, swimming or jumping, owned by this player and in player
	/// control. The window-lock check is optional.
	/// </summary>
	public bool CanPlayEmote(bool checkWindowLock) {
		return (!AxisButtons.GetButton("Stalk")
		    	&& currentAction != WolfAction.Gallop
				&& currentAction != WolfAction.Trot
				&& currentAction != WolfAction.Stalk
				&& currentAction != WolfAction.Backwards
				&& currentAction != WolfAction.TurnInPlace
				&& currentAction != WolfAction.Howl
				&& !IsEmoting()
				&& pupCarried == null		
				&& (!GlobalState.DoNetworking || photonView.isMine)
				&& !singleton.GetComponent<WolfFSM>().isPeeing
				&& !singleton.GetComponent<WolfFSM>().isWagging 
				&& !creatureMover.IsSwimming()
				&& !isJumping
				&& fsm.IsInPlayerControlState()
				&& (!checkWindowLock || !WindowManager.isLocked)
				);
	}
	
	/// <summary>
	/// Whine only plays its clip and starts the cooldown. Every other emote goes through
	/// ChangeAction.
	/// </summary>
	public void PlayEmote(WolfAction emoteAction) {
		if (emoteAction == WolfAction.Whine) {
			if (whineTimer <= 0) {
				whineTimer = whineSound.length;
				creatureAnimator.PlayMouthAudio(whineSound);
			}
		} else {		
			StartCoroutine(ChangeAction(emoteAction));	
		}
	}
	
	/// <summary>
	/// Polls each frame for the current emote's animation to stop, then returns to Idle. WagTail
	/// ends when the WagTail coroutine sets stoppedWagging, not when an animation stops. Only the
	/// owner runs it.
	/// </summary>
	void CheckEmoteEnding () {
		if (GlobalState.DoNetworking && !photonView.isMine) {
			return;
		}
		
		bool emoteFinished = false;
		switch (currentAction) {
			case WolfAction.TailConfident:
				emoteFinished = !creatureAnimator.IsPlayingAnimation("T1");
				break;
			case WolfAction.Snarl:
				emoteFinished = !creatureAnimator.IsPlayingAnimation("Snarl_Only");
				break;
			case WolfAction.EarsForward:
				emoteFinished = !creatureAnimator.IsPlayingAnimation("Ears_Pricked");
				break;
			case WolfAction.Grin:
				emoteFinished = !creatureAnimator.IsPlayingAnimation("Grin");
				break;
			case WolfAction.WagTail:
				emoteFinished = stoppedWagging;
				break;
			case WolfAction.Bow:
				emoteFinished = !creatureAnimator.IsPlayingAnimation("Crouch_only");
				break;
			case WolfAction.RollOver:
				emoteFinished = !creatureAnimator.IsPlayingAnimation("Roll");
				break;
			case WolfAction.TailSubmissive:
				emoteFinished = !creatureAnimator.IsPlayingAnimation("T4");
				break;
			case WolfAction.AvertGaze:
				emoteFinished = !creatureAnimator.IsPlayingAnimation("Avert_Gaze");
				break;
		}
		// ChangeAction's teardown then stops the emote's overriding animation and audio.
		if (emoteFinished) {
			StartCoroutine(ChangeAction(WolfAction.Idle));	
		}
	}
	
	/// <summary>
	/// An exponential low-pass that moves 1/60 of the way toward each sample. Starting from 0, a
	/// steady sample of 1 reads about 0.017 after one call.
	/// </summary>
	public Vector3  LowPassAccFilter(Vector3 newSample) {
	    lowPassValue = Vector3.Lerp(lowPassValue, newSample, 1.0f / 60.0f);
	    return lowPassValue;
	}
	
	public void FixedUpdate() {
		// The shake measure is the raw reading minus its smoothed value. For example, a deviation
		// of length 1.3 has a squared magnitude of 1.69, which is at least 1.5, so it counts as
		// shaking.
		accDelta = Input.acceleration - LowPassAccFilter(Input.acceleration);
		if (accDelta.sqrMagnitude >= shakeMagnitude)  {
			isShaking = true;
		} else  {			
			isShaking = false;
		}
	}
	
	public void Teleport(Transform location) {
		if (transform) {
		}
	}
	
	/// <summary>
	/// SetMate copies position, name and pelt from mt, so it must run before mt is destroyed.
	/// </summary>
	public void ResurrectMate(Transform mt) {
		SetMate(mt.GetComponent<Physiology>());
		Destroy(mt.gameObject);
		
	}

	/// <summary>
	/// Replaces any existing mate with a freshly instantiated one at mt's position, registers it
	/// with the meters and compass, and copies mt's name and pelt onto it. The mate also gets a
	/// random howl, the name-plate button is enabled and the emote manager is told about the new
	/// mate.
	/// </summary>
	public void SetMate(Physiology mt) {
		if (mate) {
			Destroy(mate.gameObject);
		}

		// The false argument differs from the debug spawn in Update, which passes true.
		mate = missionManager.InstantiateMate(transform, false, mt.transform.position); // PlayerWolf GameObject
		
		((FindObjectOfType(typeof(WolfMeters)) as WolfMeters)).SetMateStatus(true);	
		((FindObjectOfType(typeof(CompassController)) as CompassController)).RegisterMate(mate.transform);
		
		print("mate: "+mate.name);

		Physiology matePhys = mate.GetComponent<Physiology>();
		matePhys.SetupMate(singleton.GetComponent<Physiology>(), mt.ProperName, 100f, 100f);

		mate.GetComponent<PlayerNameDisplay>().SetDisplayName(mt.ProperName);

		// The pelt is copied from the source wolf's WolfPelts component onto the new mate's.
		WolfPelts s_wolfPelts = mt.GetComponentInChildren<WolfPelts>();
		WolfPelts m_wolfPelts = mate.GetComponentInChildren<WolfPelts>();

		m_wolfPelts.SetPeltTexture(s_wolfPelts.packageIndex, s_wolfPelts.peltIndexInPackage, mate.transform);
		m_wolfPelts.SetPeltColor(s_wolfPelts.peltColor, mate.transform);
		
		// The integer Random.Range excludes its upper bound, so the index is always a valid howl
		// slot.
		mate.GetComponent<MateFSM>().HowlIndex = UnityEngine.Random.Range(0, howlSounds.Length);
		shouldHaveNamePlateButton = true;
		
		EmoteManager em = FindObjectOfType<EmoteManager>();
		em.OnMateGained (false);
	}

	void SetNamePlateButtonOnOff (bool trueForOn) {
		if (namePlateButton != null) {
			namePlateButton.SetActive (trueForOn);
		}
	}
	
	
	
	public bool IsJumping() {
		return isJumping;
	}
	
	/// <summary>
	/// Draws the same ray spread as RaycastObstaclesForJump, but 30 units long so the rays are easy
	/// to see in the scene view.
	/// </summary>
	public void OnDrawGizmos() {
			BoxCollider bc = collider as BoxCollider;
			for (int i = 0; i < numberOfJumpRaycasts; ++i) {
				Gizmos.DrawRay(transform.position + transform.right * (-bc.size.x / 2 + (i * bc.size.x / (numberOfJumpRaycasts - 1))), (transform.forward * 30));
			}
	}
	
	/// <summary>
	/// Casts numberOfJumpRaycasts parallel forward rays spread evenly across the box collider's
	/// width. For width 1 and 5 rays the side offsets are −0.5, −0.25, 0, 0.25 and 0.5. Hits on
	/// trigger colliders are skipped. The result is the nearest solid hit on the obstacle mask, or
	/// Infinity when the path is clear.
	/// </summary>
	float RaycastObstaclesForJump() {
		float minDist = Mathf.Infinity;
		BoxCollider bc = collider as BoxCollider;
		for (int i = 0; i < numberOfJumpRaycasts; ++i) {
			RaycastHit rch;
			if (Physics.Raycast(transform.position
						+ transform.right * (-bc.size.x / 2 + i * bc.size.x / (numberOfJumpRaycasts - 1)), 
					transform.forward, out rch, jumpRaycastDistance, jumpRaycastLayerMask)) {
				if (rch.collider.isTrigger) {
					continue;
				}
				minDist = Mathf.Min(minDist, rch.distance);
			}
		}
		return minDist;
	}
	
	/// <summary>
	/// Moves the wolf along a jump while the jump animation plays, following the animation's
	/// normalized time instead of physics. It refuses while already jumping, or when energy or
	/// health is very low. Ground constraint is off during the jump and restored at the end.
	/// </summary>
	public IEnumerator DoJump(string jumpName, bool forwardJump) {
		if (isJumping || phys.isLowEnergy() || phys.isVeryLowHealth()) {
			yield break;
		}
		isJumping = true;
		jumpInterrupt = false;
		creatureMover.constrainToGround = false;
		
		// The jump animation overrides the others, plays once, and fades in over 0.1 s.
		creatureAnimator.PlayOverridingAnimation(jumpName, 1.0f, WrapMode.Once, 0.1f);
		
		// The landing target is 10 units ahead for a running jump or 4 for a standing one, snapped
		// to the ground height there.
		Vector3 forwardTargetPosition = transform.position + ( transform.TransformDirection( Vector3.forward )  * (forwardJump ? runningJumpDistance : standingJumpDistance) );
		forwardTargetPosition.y = GroundHeightManager.GetGroundHeight(forwardTargetPosition);
		
		Vector3 startPos = transform.position;
		float groundHeight = GroundHeightManager.GetGroundHeight(transform.position);
		
		float maxHeight = (forwardJump ? runningJumpHeight : standingJumpHeight);
		Vector3 gnormal = GroundHeightManager.GetGroundNormal(transform.position);
		Vector3 maxDest = transform.position + (gnormal * maxHeight);
		maxHeight = maxDest.y - transform.position.y + groundHeight;
	

		// The obstacle distance is measured once before the first step and then again after every
		// step.
		jumpDistanceToNextObstacle = RaycastObstaclesForJump();
		// The loop ends at 99% of the animation, when the animation stops, on InterruptJump, or
		// when the FSM leaves player control.
		while (!jumpInterrupt && creatureAnimator.GetNormalizedTime(jumpName) <= 0.99f
				&& creatureAnimator.IsPlayingAnimation(jumpName) && fsm.IsInPlayerControlState()) {
			
			float nt = creatureAnimator.GetNormalizedTime(jumpName);
			
			Vector3 positionWithoutObstacles = transform.position;
			
			// A running jump lerps across the whole animation. A standing jump only moves between
			// normalized time 0.25 and 0.75, mapped to 0 to 1: nt 0.5 gives a factor of 0.5.
			if (forwardJump) {
				positionWithoutObstacles = Vector3.Lerp(startPos, forwardTargetPosition, nt);
			} else {
				if (nt >= 0.25f && nt <= 0.75f) {
					positionWithoutObstacles = Vector3.Lerp(startPos,
							forwardTargetPosition,
							(nt - 0.25f) * 2);
				}
			}
			
			groundHeight = GroundHeightManager.GetGroundHeight(transform.position);
			// Both branches add a sine lift along the wolf's up axis. For a running jump at nt 0.5
			// that is 0.3 × 1 × sin(1.5) ≈ 0.3 units.
			if (!forwardJump) {
				// This approach creates modified CL parabola (width determined by .1f). This is okay for AI wolf, but is noticeable for player wolf as the apex of jump is a plateau.
				if (nt >= 0.25f && nt <= 0.75f) {
					positionWithoutObstacles = Vector3.Lerp(positionWithoutObstacles + transform.TransformDirection( Vector3.up ) * 0.1f * (standingJumpHeight * Mathf.Sin(3 * nt)), forwardTargetPosition, (nt - 0.25f) * 2);
				}
			} else {
				// Running jumps don't appear correct when using FH for player.
				positionWithoutObstacles += transform.TransformDirection( Vector3.up ) * 0.3f * (runningJumpHeight * Mathf.Sin(3 * nt));
			}
			
			// Each frame moves toward the ideal point but no farther than the obstacle distance
			// minus half the collider depth. Afterwards the height is raised to at least the
			// ground height, so the wolf never ends a step below the ground.
			Vector3 toPositionWithoutObstacles = positionWithoutObstacles - transform.position;
			transform.position += toPositionWithoutObstacles.normalized
						* Mathf.Min(jumpDistanceToNextObstacle - (collider as BoxCollider).size.z / 2,
							toPositionWithoutObstacles.magnitude);
			
			// Don't let the wolf fall through the ground! Ever! Ever! Ever! - - - but this means that FH is not respected.
			transform.position = new Vector3(transform.position.x, 
					Mathf.Max(transform.position.y, groundHeight), 
					transform.position.z); 
			
			jumpDistanceToNextObstacle = RaycastObstaclesForJump();
			
			// Jumping costs 16 energy per second, scaled by the stamina modifier from
			// SetStatBonuses.
			phys.UseEnergy(16 * phys.staminaEnergyModifier * Time.deltaTime);
			
			yield return null;
		}

		// Only an interrupted jump cuts its animation short. A normal jump lets it finish.
		if (jumpInterrupt) {		
			creatureAnimator.StopOverridingAnimation(jumpName);
		}
		
		// Re-enables ground snapping and forces the mover to snap this frame, so the wolf lands
		// cleanly.
		creatureMover.constrainToGround = true;
		creatureMover.ForceLateUpdate();
		
		isJumping = false;
	}
	
	/// <summary>
	/// Returns to Idle and cancels any bite and jump in one call. The jump flag is read on the
	/// jump's next frame, so the interrupt takes effect then.
	/// </summary>
	public void ResetAction(bool nullActionZone) {
		StartCoroutine(ChangeAction(WolfAction.Idle));
		InterruptBite(nullActionZone);
		// this should work because the jump is triggered in an Update, not a coroutine, so in the same frame the jump can be interrupted.
		InterruptJump();
	}
	
	/// <summary>
	/// The single switch point for actions. It first tears down what the previous action started,
	/// then starts the new one, and only at the end records it in currentAction. Leap and
	/// GallopLeap wait for the whole jump before currentAction changes. Eat with everything already
	/// full exits without changing it at all.
	/// </summary>
	public IEnumerator ChangeAction(WolfAction act) {
		
		// The player-rest system learns whether the new action is eating.
		if (act == WolfAction.Eat) {
			PlayerRest.IsPlayerEating = true;
		}
		else {
			PlayerRest.IsPlayerEating = false;
		}
		
		// end action stuff
		if (currentAction == WolfAction.Eat && act != WolfAction.Eat
				|| currentAction == WolfAction.Regurgitate && act != WolfAction.Regurgitate) {
			// Eat, Regurgitate and Pickup are torn down only when switching to a different action.
			// Howl and the emotes are stopped even when the same action is requested again.
			creatureAnimator.StopOverridingAnimation("Eating_posture");
		} else if (currentAction == WolfAction.Pickup && act != WolfAction.Pickup) {
			creatureAnimator.StopOverridingAnimation("PickUp_Pup_0-60");
		} else if (currentAction == WolfAction.Howl) {
			creatureAnimator.StopOverridingAnimation("Howl");
			creatureAnimator.StopMouthAudio(howlSound);
		} else if (currentAction == WolfAction.TailConfident) {
			creatureAnimator.StopOverridingAnimation("T1");
		} else if (currentAction == WolfAction.Snarl) {
			creatureAnimator.StopOverridingAnimation("Snarl_Only");
		} else if (currentAction == WolfAction.EarsForward) {
			creatureAnimator.StopOverridingAnimation("Ears_Pricked");
		} else if (currentAction == WolfAction.Grin) {
			creatureAnimator.StopOverridingAnimation("Grin");
		} else if (currentAction == WolfAction.WagTail) {
			creatureAnimator.StopOverridingAnimation("Tail_motion");
			stoppedWagging = true;
		} else if (currentAction == WolfAction.Bow) {
			creatureAnimator.StopOverridingAnimation("Crouch_only");
			creatureAnimator.StopMouthAudio(bowWhineSound);
		} else if (currentAction == WolfAction.RollOver) {
			creatureAnimator.StopOverridingAnimation("Roll");
			creatureAnimator.StopMouthAudio(rollOverSound);
		} else if (currentAction == WolfAction.TailSubmissive) {
			creatureAnimator.StopOverridingAnimation("T4");
		} else if (currentAction == WolfAction.AvertGaze) {
			creatureAnimator.StopOverridingAnimation("Avert_Gaze");
		}

		//start animations

		if (act == WolfAction.Trot) {
		} else if (act == WolfAction.Stalk) {
		} else if (act == WolfAction.Gallop) {
			
		} else if (act == WolfAction.Leap) {
			// The jump runs inside this coroutine, so currentAction keeps its old value until the
			// jump ends.
			yield return StartCoroutine(DoJump("Lunge_forward_leap_on_place", false));
		} else if (act == WolfAction.GallopLeap) {
			yield return StartCoroutine(DoJump("Lunge_forward_leap_on_gallop", true));
		} else if (act == WolfAction.Howl) {
			// The howl animation plays at howlAnimationScale speed with the wolf's chosen howl
			// clip.
			creatureAnimator.PlayOverridingAnimation("Howl", howlAnimationScale, WrapMode.Once);
			creatureAnimator.PlayMouthAudio(howlSound, false, 1f);
			
			// In networked play a howl also starts a rally and counts as affiliative behaviour.
			if (GlobalState.DoNetworking) {
				rallyManager.StartRally(gameObject);
				rallyManager.RegisterAffiliativeBehavior(gameObject);
			}
			// Every cached bird trigger is told where the howl happened.
			foreach (BirdScareTrigger birdScareTrigger in birdScareTriggers) {
				birdScareTrigger.Howled(transform.position);
			}
		} else if (act == WolfAction.Urinate) {
			// This is used by corgi dialogs without registering as an actual action
			creatureAnimator.PlayOverridingAnimation("Raised_leg_urinate", 1.0f, WrapMode.Once);
		} else if ((act == WolfAction.GallopBite) || (act == WolfAction.Bite)) {
			// The high-quality model has a dedicated bite lunge. The low-quality model reuses the
			// galloping leap, which Bite also checks for the hang switch.
			if(isHighQualityModel) {
				creatureAnimator.PlayOverridingAnimation("Lunge_forward_bite", creatureAnimator.GetAnimationSpeed("Lunge_forward_bite"), WrapMode.Once);
			} else {
				creatureAnimator.PlayOverridingAnimation("Lunge_forward_leap_on_gallop", creatureAnimator.GetAnimationSpeed("Lunge_forward_leap_on_gallop"), WrapMode.Once);
			}
			
			// The bite sound plays once at biteVolume.
			creatureAnimator.PlayMouthAudio(biteSound, true, biteVolume);
		} else if (act == WolfAction.Eat) {
			// Nothing to eat for when health, energy and extra food are all full
			if (phys.isFullHealth() && phys.isFullEnergy() && fsm != null && phys.ExtraFood >= phys.MaxExtraFood) {
				// With health, energy and ExtraFood all full there is nothing to eat, so the
				// previous action stays current.
				yield break;				
			}
			
			// Eating loops its posture with no crossfade. Regurgitate reuses the same posture.
			creatureAnimator.PlayMouthAudio( eatSound, true, eatVolume );
			creatureAnimator.PlayOverridingAnimation("Eating_posture", 1.0f, WrapMode.Loop, 0f);

		}  else if (act == WolfAction.Regurgitate) {
			creatureAnimator.PlayOverridingAnimation("Eating_posture", 1.0f, WrapMode.Loop, 0f);
			// audio aspect handled by feeding function
		} else if (act == WolfAction.Pickup) {
			creatureAnimator.PlayOverridingAnimation("PickUp_Pup_0-60", 1.0f, WrapMode.Once, 0);

		} else if (act == WolfAction.TailConfident) {
			creatureAnimator.PlayOverridingAnimation("T1", WrapMode.Once);
		} else if (act == WolfAction.Snarl) {
			creatureAnimator.PlayOverridingAnimation("Snarl_Only", WrapMode.Once);
			creatureAnimator.PlayMouthAudio(growlSound);
			
			foreach (BirdScareTrigger birdScareTrigger in birdScareTriggers) {
				birdScareTrigger.Growled(transform.position);
			}
		} else if (act == WolfAction.EarsForward) {
			creatureAnimator.PlayOverridingAnimation("Ears_Pricked", WrapMode.Once);
		} else if (act == WolfAction.Grin) {
			creatureAnimator.PlayOverridingAnimation("Grin", WrapMode.Once);
			creatureAnimator.PlayMouthAudio(grinSound);
			
			// Make mate and puppy wag if they exist
			if (mate) {
				mate.GetComponent<MateFSM>().Grin();
			}
			if (PupManager.Pups != null) {
				foreach (PupFSM pup in PupManager.Pups) {
					// not conditional
					pup.WagWithParent(fsm);
				}
			}
		} else if (act == WolfAction.WagTail) {
			// Marks the FSM as wagging and clears stoppedWagging before starting WagTail, which
			// needs stoppedWagging false to run.
			singleton.GetComponent<WolfFSM>().isWagging = true;
			stoppedWagging = false;
			if (GlobalState.DoNetworking) {
				GameObject.Find("RallyManager").GetComponent<Rally>().RegisterAffiliativeBehavior(gameObject);
			}
			
			if (mate) {
				mate.GetComponent<MateFSM>().Wag();
			}
			if (PupManager.Pups != null) {
				foreach (PupFSM pup in PupManager.Pups) {
					// not conditional
					pup.WagWithParent(fsm);
				}
			}
			// The wag runs on as its own coroutine, while currentAction becomes WagTail right
			// away.
			StartCoroutine(WagTail());
		} else if (act == WolfAction.Bow) {
			// Bow also makes the mate and every pup bow, and counts as affiliative behaviour in
			// networked play.
			creatureAnimator.PlayMouthAudio(bowWhineSound);
			creatureAnimator.PlayOverridingAnimation("Crouch_only", 1.0f, WrapMode.Once, 0);
			
			if (GlobalState.DoNetworking) {
				GameObject.Find("RallyManager").GetComponent<Rally>().RegisterAffiliativeBehavior(gameObject);
			}

			if (mate) {
				mate.GetComponent<MateFSM>().PlayBow();
			}
			if (PupManager.Pups != null) {
				foreach (PupFSM pup in PupManager.Pups) {
					// not conditional
					pup.PlayBowWithParent(fsm);
				}
			}
		} else if (act == WolfAction.RollOver) {
			creatureAnimator.PlayOverridingAnimation("Roll", WrapMode.Once);
			creatureAnimator.PlayMouthAudio(rollOverSound);

			if (mate) {
				mate.GetComponent<MateFSM>().Wag();
			}
			if (PupManager.Pups != null) {
				foreach (PupFSM pup in PupManager.Pups) {
					// not conditional
					pup.WagWithParent(fsm);
				}
			}
		} else if (act == WolfAction.TailSubmissive) {
			creatureAnimator.PlayOverridingAnimation("T4", WrapMode.Once);
		} else if (act == WolfAction.AvertGaze) {
			creatureAnimator.PlayOverridingAnimation("Avert_Gaze", WrapMode.Once);
		} else if (act == WolfAction.Backwards) {
		}
		// Set last, so the teardown above always sees the action that is being left.
		currentAction = act;
	}
	
	/// <summary>
	/// Plays Tail_motion up to numOfWags times, waiting for each play to finish. Setting
	/// stoppedWagging, as ChangeAction does when leaving WagTail, cuts it short. It always finishes
	/// by clearing the FSM wagging flag and stopping the animation.
	/// </summary>
	public IEnumerator WagTail () {
		int i = 0;
		while (i < numOfWags && !stoppedWagging) {
			creatureAnimator.PlayOverridingAnimation("Tail_motion", 1.0f, WrapMode.Once, 0);
			while (creatureAnimator.IsPlayingAnimation("Tail_motion") && !stoppedWagging) {
				yield return null;
			}
			i++;
		}
		stoppedWagging = true;
		fsm.isWagging = false;
		creatureAnimator.StopOverridingAnimation("Tail_motion");
	}
	
	/// <summary>
	/// Static, and reads the singleton: true only during a bite that has a live target physiology,
	/// so eating and pup handling, which leave targetPhys null, do not count.
	/// </summary>
	public static bool isBiting() {
		return (singleton.isInBiteProcess && singleton.targetPhys != null);
	}

	/// <summary>
	/// Disables the previously active zone before making the carcass's ActionZone the active one.
	/// </summary>
	public void RefreshCarcassObject(GameObject carcass) {
		if (Cursor3D.singleton.activeActionZone) Cursor3D.singleton.activeActionZone.DisableActionZone();
		Cursor3D.singleton.activeActionZone = carcass.GetComponent<ActionZone>();
	}
	
	/// <summary>
	/// A hang-bite needs a bite in progress on a living elk with a valid action zone.
	/// </summary>
	public bool IsHangBiting() {
		return (isInBiteProcess && targetPhys && targetPhys.isElk() && !targetPhys.Dead
			    && aaz);
	}
	
	/// <summary>
	/// Runs after movement, so the hang-bite pose overrides this frame's motion.
	/// </summary>
	public void LateUpdate() {
		if (IsHangBiting()) {
			// The stored offset is turned by the elk's current orientation and added to the zone
			// position, so the wolf follows the elk as it runs and turns.
			transform.position 
				= aaz.transform.position 
					+ targetPhys.transform.TransformDirection(biteOffset);
			
			// The wolf is projected to the ground below it and then sunk by the snow depth
			// recorded when the bite began.
			transform.position = GroundHeightManager.GetGroundPoint(transform.position, -transform.up);
			transform.position = transform.position - biteSinkingDepth * transform.up;
			// The facing stored in the elk's local space is turned back into world space, so the
			// wolf keeps the same angle to the elk.
			transform.rotation = Quaternion.LookRotation(targetPhys.transform.TransformDirection(biteLookDirection));
		}
	}
	
	/// <summary>
	/// Raises the static interrupt seen by Bite's loop and disables the active zone. The zone
	/// reference is cleared only when nullActionZone is true, and isInBiteProcess is cleared at
	/// once.
	/// </summary>
	public void InterruptBite(bool nullActionZone = true) {
		biteInterrupt = true;
		if (Cursor3D.singleton.activeActionZone) Cursor3D.singleton.activeActionZone.DisableActionZone();
		
		if (nullActionZone) {
			Cursor3D.singleton.activeActionZone = null;
		}
		
		isInBiteProcess = false;
	}
	
	public void InterruptJump() {
		jumpInterrupt = true;
	}
	
	/// <summary>
	/// With a pup in the jaws the howl is deferred until DropPup finishes. Otherwise the wolf howls
	/// at once without the side effects of DoHowl.
	/// </summary>
	public void DropPupAndHowl() {
		if (pupCarried != null) {
			startHowlingAfterDrop = true;
			StartCoroutine(DropPup());	
		} else {
			singleton.GetComponent<WolfFSM>().isHowling = true;
			StartCoroutine(ChangeAction(WolfAction.Howl));
		}
	}

	/// <summary>
	/// Plays the pickup animation in reverse use: it waits pickupDelay while keeping the pup from
	/// drowning, releases it, waits for the animation to end, then clears pupCarried and re-enables
	/// alternate animations. isInBiteProcess stays true throughout, which blocks bites and repeat
	/// drops.
	/// </summary>
	public IEnumerator DropPup() {
		if (pupCarried == null) {
			Debug.LogWarning("BP is null");
		}

		if (pupCarried != null) {	
			StartCoroutine(ChangeAction(WolfAction.Pickup));
			
			isInBiteProcess = true;
			float timer = pickupDelay;
			// The timer is counted down by hand so LockDrowning can run every frame of the delay.
			while (timer > 0) {
				timer -= Time.deltaTime;
				if (pupCarried != null) {
					pupCarried.LockDrowning();
				}
				yield return null;
			}
			
			// If the pup is gone after the delay, the coroutine ends here without releasing or
			// returning to Idle.
			if (pupCarried == null) {
				yield break;
			}
			
			DropPupNow();
			
			while (creatureAnimator.IsPlayingAnimation("PickUp_Pup_0-60")) {
				isInBiteProcess = true;
				yield return null;
			}
			
			isInBiteProcess = false;
			
			// A howl requested through DropPupAndHowl keeps repeating while the camera spiral
			// runs.
			if (startHowlingAfterDrop) {
				startHowlingAfterDrop = false;
				
				singleton.GetComponent<WolfFSM>().isHowling = true;
				StartCoroutine(HowlDuringSpiral());
			}
			
			pupCarried = null;
			
			creatureAnimator.EnableAlternateAnimations(true);
		}
		StartCoroutine(ChangeAction(WolfAction.Idle));
	}
	
	/// <summary>
	/// Restarts the howl whenever its animation finishes, until WolfCamera reports the spiral is
	/// finished.
	/// </summary>
	IEnumerator HowlDuringSpiral() {
		while (!WolfCamera.spiralFinished) {
			if (!creatureAnimator.IsPlayingAnimation("Howl")) {
				StartCoroutine(ChangeAction(WolfAction.Howl));
			}
			yield return null;
		}	
	}
	
	/// <summary>
	/// Like DropPup, but waits with WaitForSeconds, does not hold off drowning, and a requested
	/// howl plays once instead of through the spiral. Update starts it when the pup dies or
	/// carrying energy runs out.
	/// </summary>
	public IEnumerator DropDeadPup() {
		if (pupCarried == null) {
			Debug.LogWarning("BP is null");
		}
		if (pupCarried != null) {
			StartCoroutine(ChangeAction(WolfAction.Pickup));
			
			isInBiteProcess = true;
			yield return new WaitForSeconds(pickupDelay);
			
			DropPupNow();
			
			while (creatureAnimator.IsPlayingAnimation("PickUp_Pup_0-60")) {
				isInBiteProcess = true;
				yield return null;
			}
			
			isInBiteProcess = false;
			
			if (startHowlingAfterDrop) {
				startHowlingAfterDrop = false;
				singleton.GetComponent<WolfFSM>().isHowling = true;
				StartCoroutine(ChangeAction(WolfAction.Howl));
			}
			
			pupCarried = null;
			
			creatureAnimator.EnableAlternateAnimations(true);
		}
		StartCoroutine(ChangeAction(WolfAction.Idle));
	}
	
	public Transform GetPickupAttachPoint() {
		return pickupAttachPoint;
	}
	
	/// <summary>
	/// Handles the bite key for the locked action zone. A living hovered creature whose zone allows
	/// "Bite" gets a hang-bite that lasts while the button is held. Otherwise a zone allowing "Eat"
	/// with a Carcass gets eaten. Either way, a cooldown of afterActionDelayDuration follows before
	/// isInBiteProcess is cleared. Early exits clear the flags at once.
	/// </summary>
	public IEnumerator Bite() {
		// The zone is captured when the bite starts, and the bite keeps using it even if the
		// cursor's active zone changes.
		aaz = Cursor3D.singleton.activeActionZone;

		if (!aaz) {
			afterActionDelayIsActive = false;
			isInBiteProcess = false;
			yield break;		
		}
		
		if (aaz) {
			// Out of range: the bite is abandoned with no cooldown.
			if ((aaz.transform.position - wolfBiteZone.position).magnitude > maxBiteRange) {
				afterActionDelayIsActive = false;
				isInBiteProcess = false;
				yield break;
			}
		}

		// The zone must belong to the hovered creature (same root transform) and that creature
		// must be alive.
		if (Cursor3D.hoverCreature != null && Cursor3D.hoverCreature.transform && aaz && aaz.transform.root == Cursor3D.hoverCreature.transform && !Cursor3D.hoverCreature.Dead) {
			if (aaz.actionIsAvailable("Bite")) {
				Transform targetElk = Cursor3D.hoverCreature.transform;
				targetPhys = targetElk.GetComponent<Physiology>();

				// The offset must be computed before the RPC, so remote copies receive the same
				// placement.
				CalculateBiteOffset();

				if (GlobalState.DoNetworking && photonView.isMine) {
					photonView.RPC("RemoteStartHangBite", PhotonTargets.Others, targetPhys.photonView.viewID, aaz.GetComponent<PhotonView>().viewID, biteOffset, biteLookDirection, biteSinkingDepth);
				}
				
				targetCreature = targetElk.GetComponent<CreatureFSM>();
				
				// Attack/Defend Election
				// Player takes damage if defence > attack
				
				float minBiteLength = 1f;
				
				// Bite length in seconds is 1 plus any margin of attack over defence. Attack 3
				// against defence 1.5 gives 2.5 s, and a weaker attack gives the minimum 1 s.
				float attackForce = phys.AttackForce();
				float defenseForce = targetPhys.DefenseForce();
				float idealBiteLength = minBiteLength;
				if (attackForce >= defenseForce) {
					idealBiteLength = minBiteLength + (attackForce - defenseForce);
				} else {
					idealBiteLength = minBiteLength;
				}
				
				// The lunge animation is chosen here. ChangeAction picks the same animation for
				// both bite actions.
				if (currentAction == WolfAction.Gallop || currentAction == WolfAction.Trot
						|| currentAction != WolfAction.Stalk) {
					StartCoroutine(ChangeAction(WolfAction.GallopBite));
				} else {
					StartCoroutine(ChangeAction(WolfAction.Bite));
				}
				
				isInBiteProcess = true;
				biteInterrupt = false;
				
				// initial attack
				if (aaz.canTakeDamage) {
					// Zones that cannot take damage still cost the initial energy drain.
					phys.DoAttack(initialBiteDamage, initialBiteDrain, targetPhys, true);
				} else {
					phys.UseEnergy(initialBiteDrain);
				}
				// The target is told it has been bitten and hang-bitten before the hold loop
				// starts.
				targetElk.SendMessage("OnBitten", transform);
				targetElk.SendMessage("OnHangBitten", transform);
				
				// Holds on while the target counts as an elk. The hold ends on low bite energy,
				// release of the bite button (or mouse, or the mobile action button),
				// InterruptBite, the bite length running out, or loss of the zone.
				while (targetPhys.isElk()) {
					if (phys.isLowBiteEnergy(1f)) {
						break;
					}
					
					if (!iOSControls && !Input.GetButton("Bite") && (!Input.GetButton("Mouse Left Button") || EmoteManager.IsMenuOpen())) {
						break;
					} else if (iOSControls && VCButtonBase.GetInstance("action") && !VCButtonBase.GetInstance("action").Pressed) {
						break;
					}
					
					if (biteInterrupt) {
						break;
					}
					if (idealBiteLength <= 0) { 
						break;
					}
					if (!aaz) {
						break;
					}
					
					// These flattened positions are not used further in the loop.
					Vector3 fhNoY = aaz.transform.position;
					fhNoY.y = 0;
					Vector3 posNoY = transform.position;
					posNoY.y = 0;
					
					// Sustained damage is per second, scaled by frame time: 3 × 0.02 = 0.06 damage
					// in a 20 ms frame.
					if (aaz.canTakeDamage) {
						phys.DoAttack(sustainedDamagePerSecond * Time.deltaTime, bitingEnergyDrain * Time.deltaTime, targetPhys, false);
					} else {
						phys.UseEnergy(bitingEnergyDrain * Time.deltaTime);
					}
					idealBiteLength -= Time.deltaTime;
					
					// Once the lunge reaches bitingAnimationPausePoint, the looping hang-on
					// animation takes over.
					if (targetPhys.isElk()) {
						// move the next line later when shaking during bite is added
						if ((isHighQualityModel && (creatureAnimator.GetNormalizedTime("Lunge_forward_bite") >= bitingAnimationPausePoint))
								|| (creatureAnimator.GetNormalizedTime("Lunge_forward_leap_on_gallop") >= bitingAnimationPausePoint)) {
							creatureAnimator.PlayOverridingAnimation("Hang_on_rear_walk_forward", WrapMode.Loop);
						}
					}
					
					yield return null;
				} // End while(targetPhys.isElk())
				
				// The target is told the bite was released, if it handles that message.
				if (targetPhys != null) {
					targetPhys.SendMessage("OnBiteReleased", transform, SendMessageOptions.DontRequireReceiver);
				}
				
				// After while loop ; following operations need to be done when player releases elk.
				biteInterrupt = false;
				// Clearing the target ends isBiting and IsHangBiting, so LateUpdate stops pinning
				// the wolf.
				targetPhys = null;
				
				creatureAnimator.StopOverridingAnimation("Hang_on_rear_walk_forward");
				
				// Remote copies are told to stop mirroring the hang-bite.
				if (GlobalState.DoNetworking && photonView.isMine) {
					photonView.RPC("RemoteStopHangBite", PhotonTargets.Others);
				}
			} // END if actionIsAvailable Bite
			creatureAnimator.StopOverridingAnimation("Hang_on_rear_walk_forward");
		} else if (aaz && aaz.actionIsAvailable("Eat")) {
			// Eating branch: the zone must carry a Carcass.
			ActionZone eatingZone = aaz;
			Transform creatureRoot = eatingZone.transform.root;
			Carcass carcass = eatingZone.GetComponent<Carcass>();
			if (!carcass) {
				isInBiteProcess = false;
				targetPhys = null;
				yield break;
			}

			// Fully fed: the full message is shown and the bite ends with no cooldown.
			if (phys.isFullHealth() && phys.isFullEnergy() && fsm != null && phys.ExtraFood >= phys.MaxExtraFood) {
				StartCoroutine(meters.ShowFullMessage());
				isInBiteProcess = false;
				targetPhys = null;
				yield break;				
			}
			
			// Moving forward, or an empty carcass, cancels eating before it starts.
			if (localMovement > 0 || carcass.foodPoints == 0) {
				isInBiteProcess = false;
				targetPhys = null;
				yield break;
			}

			StartCoroutine(ChangeAction(WolfAction.Eat));

			// Food drawn from the carcass per second: 20 / 2 = 10 with the defaults.
			float perSecond = eating_Consumption / eating_Duration;
			float t = 0;
			// Eats for at most eating_Duration seconds of frame time.
			while (t < eating_Duration) {
				// Food is taken from the carcass on frames where any listed condition holds. The
				// carcass root, and the carcass itself when it is a separate object, are told they
				// are being bitten.
				if (!phys.isFullHealth() || !phys.isFullEnergy() || fsm == null || phys.ExtraFood < phys.MaxExtraFood 
						|| phys.wasDamaged() || localMovement > 0 || carcass.foodPoints <= 0) {
					creatureRoot.SendMessage("OnBitten", transform, SendMessageOptions.DontRequireReceiver);
					if (carcass) {
						if (carcass.transform != creatureRoot) {
							carcass.SendMessage("OnBitten", transform, SendMessageOptions.DontRequireReceiver);
						}
						carcass.Eat(perSecond * Time.deltaTime);
						
						// At full health and energy, food goes into ExtraFood at
						// extraFoodPerEating / eating_Duration per second, so 1 unit per second by
						// default. Otherwise it goes to Recover.
						if (phys.isFullHealth() && phys.isFullEnergy()) {
							phys.ExtraFood += (extraFoodPerEating * Time.deltaTime) / eating_Duration;
							// ExtraFood within 0.01 of the maximum snaps to the maximum.
							if (Extensions.AlmostEquals(phys.ExtraFood, phys.MaxExtraFood, 0.01f)) {
								phys.ExtraFood = phys.MaxExtraFood;
							}
						} else {
							phys.Recover(perSecond * Time.deltaTime);
						}
					}

				} // End if (!isFullHealth...
				yield return null;
				// Checked after the yield, so fresh input ends eating once forward or backward
				// input reaches 0.8 or more.
				if (currentAction != WolfAction.Regurgitate && (localMovement >= 0.8f || localMovement <= -0.8f)) {
					break;
				}
				t += Time.deltaTime;
			} // End while (t < eating_Duration)
			// Eating always ends by returning to Idle.
			StartCoroutine(ChangeAction(WolfAction.Idle));
		} // End Bite-Eat else if actionIsAvailable
		
		// After the conditional statement
		afterActionDelayIsActive = true;
		// Cooldown: isInBiteProcess stays true for afterActionDelayDuration seconds, which blocks
		// a new bite press until it ends.
		yield return new WaitForSeconds(afterActionDelayDuration);
		afterActionDelayIsActive = false;
		isInBiteProcess = false;
	} // END Bite()

	/// <summary>
	/// Works out where the wolf should stand so its bite point meets the target zone, and stores
	/// that spot in the target's local space for LateUpdate. The snow sinking depth comes from the
	/// target's mover.
	/// </summary>
	void CalculateBiteOffset() {
		// The bite aims at the capsule centre when the zone asks for it, and at the zone's origin
		// otherwise.
		Vector3 targetPoint 
			= aaz.useColliderCenterForBite
				? aaz.transform.TransformPoint ((aaz.collider as CapsuleCollider).center)
				: aaz.transform.position;
		Vector3 posTarget = targetPoint - wolfBitePoint.position;
		// 1 when the wolf approaches along the elk's length and 0 from the side.
		float angleFromVerticalToDog =
				Mathf.Abs (Vector3.Dot (posTarget.normalized, targetPhys.transform.forward)) ;
		// The stand-off distance lerps from biteDistanceX (side) to biteDistanceY (front or back).
		// For X 1, Y 2 and factor 0.5 it is 1.5.
		float targetDist = Mathf.Lerp (aaz.biteDistanceX, aaz.biteDistanceY, angleFromVerticalToDog);
		// The ideal point stands back from the target along the approach direction.
		Vector3 idealPos = -posTarget.normalized * targetDist;
		Vector3 idealTarget = targetPoint + idealPos;

		// The bite point's offset from the wolf's centre is subtracted, so the mouth, not the body
		// centre, ends up at the ideal point.
		Vector3 zeidealPosWRTDog = idealTarget - transform.TransformDirection (wolfBitePoint.localPosition);
		Vector3 offset = targetPhys.transform.InverseTransformDirection ((zeidealPosWRTDog) - targetPoint);
		biteOffset = offset;

		// The wolf's current facing is stored relative to the elk, and LateUpdate reapplies it.
		biteLookDirection = targetPhys.transform.InverseTransformDirection (transform.forward);
		biteSinkingDepth = targetPhys.GetComponent<CreatureMover>().GetSnowSinkingDepth();
	}
	
	/// <summary>
	/// Mirrors the owner's hang-bite on a remote copy, so its LateUpdate pins the ghost to the same
	/// elk. Target and zone are found by view ID, and the call returns early if either view is not
	/// found.
	/// </summary>
	[RPC]
	public void RemoteStartHangBite(int targetPhysViewID, int aazViewID, Vector3 biteOffset, Vector3 biteLookDirection, float biteSinkingDepth) {
		isInBiteProcess = true;
		
		PhotonView pv = PhotonView.Find(targetPhysViewID);
		if (pv == null) {
			return;
		}
		
		targetPhys = pv.GetComponent<Physiology>();
		
		PhotonView aazpv = PhotonView.Find (aazViewID);
		if (aazpv == null) {
			return;
		}
		aaz = aazpv.GetComponent<ActionZone>();
		
		this.biteOffset = biteOffset;
		this.biteLookDirection = biteLookDirection;
		this.biteSinkingDepth = biteSinkingDepth;
	}
	
	/// <summary>
	/// Ends the mirrored hang-bite on remote copies, which stops LateUpdate pinning.
	/// </summary>
	[RPC]
	public void RemoteStopHangBite() {
		isInBiteProcess = false;
		targetPhys = null;
		aaz = null;
	}
	
	/// <summary>
	/// Freezes the pup before the wolf's jaws close on it.
	/// </summary>
	void PausePupForPickup(PupFSM p) {
		//pause the pup just as we put our jaws around it, before it gets lifted up
		p.PauseForPickup(true);
	}
	
	/// <summary>
	/// Started by name so the coroutine can receive the pup argument. pickingUpPup blocks a second
	/// pickup through the desktop key while one is in progress.
	/// </summary>
	void PickUpPup(PupFSM p) {
		StartCoroutine("PickUpPupCoroutine", p);
		pickingUpPup = true;
	}
	
	IEnumerator PickUpPupCoroutine(PupFSM p) {
		// Only a pup that can be picked up gets the pickup. Otherwise the coroutine ends without
		// changing the action.
		if (p.CanBePickedUpByAPlayer(true)) {
			PausePupForPickup(p);
			StartCoroutine(ChangeAction(WolfAction.Pickup));

			yield return new WaitForSeconds(pickupDelay);
			
			// Checked again after the delay, since the pup may have died or been taken meanwhile.
			if (p != null && !p.IsDead() && !p.IsBeingCarried()) {
				// Offline the pup attaches directly. Online it is told the carrier's view ID.
				if (!GlobalState.DoNetworking) {
					p.SinglePlayerPickup(this);
				} else {
					p.LocalPlayerPickup(photonView.viewID);
				}
				// pupCarried is set here, and PickupCompleted clears it again if the pup reports a
				// failed pickup.
				pupCarried = p;
			}
			
			pickingUpPup = false;
			
			// Alternate animations stay off while carrying, and the drop coroutines switch them
			// back on.
			creatureAnimator.EnableAlternateAnimations(false);
			
			// Wait until pickup animation is finished
			while (creatureAnimator.IsPlayingAnimation("PickUp_Pup_0-60")) {
				yield return null;
			}
			StartCoroutine(ChangeAction(WolfAction.Idle));
			yield return null;
		}
	}

	/// <summary>
	/// A failed pickup clears pupCarried again.
	/// </summary>
	public void PickupCompleted(bool successful) {
		if (!successful) {
			pupCarried = null;
		}
	}

	/// <summary>
	/// Releases the pup through the single-player or networked drop path. The drop coroutines clear
	/// pupCarried afterwards.
	/// </summary>
	void DropPupNow() {
		if (pupCarried == null) {
			return;
		}

		if (!GlobalState.DoNetworking) {
			pupCarried.SinglePlayerDrop();
		} else {
			pupCarried.LocalPlayerDrop(photonView.viewID);
		}
	}
	
	/// <summary>
	/// Shows floating XP points at the given position on this client.
	/// </summary>
	[RPC]
	public void GainXP(int xpGained, Vector3 floatUpPosition) {
		Ep2XPBase.DisplayPoints(floatUpPosition, xpGained);
	}
	
	/// <summary>
	/// Keeps isInBiteProcess set for destroyFeedParticleTime seconds after feeding, then clears it.
	/// </summary>
	public IEnumerator DestroyFeed() {
		yield return new WaitForSeconds(destroyFeedParticleTime);
		isInBiteProcess = false;
	}
	
	
	/// <summary>
	/// The owner spawns the effect and relays the call to the others. Remote copies that receive it
	/// spawn their own effect and do not relay again.
	/// </summary>
	[RPC]
	public void StartFeedParticleEffect() {
		// The effect follows the head, using the mouth audio transform.
		feedParticleEffect = Instantiate(feedParticleEffectPrefab) as FeedParticleEffect;
		feedParticleEffect.SetHead(creatureAnimator.mouthAudio.transform);
		if (GlobalState.DoNetworking && photonView.isMine) {
			photonView.RPC("StartFeedParticleEffect", PhotonTargets.Others);
		}
	}

	[RPC]
	public void StopFeedParticleEffect() {
		if (feedParticleEffect != null) {
			feedParticleEffect.StopEffect();
		}
		if (GlobalState.DoNetworking && photonView.isMine) {
			photonView.RPC("StopFeedParticleEffect", PhotonTargets.Others);
		}
	}
	
	/// <summary>
	/// Started by name so the pup can be passed as the argument.
	/// </summary>
	void FeedPup(PupFSM pup) {
		StartCoroutine("Feed", pup);
	}
	
	/// <summary>
	/// Regurgitates stored food for a pup over eating_Duration seconds while the wolf is held in
	/// place. Feeding is cut short when the wolf walks off or ExtraFood runs out, and walking off
	/// also withholds the XP.
	/// </summary>
	public IEnumerator Feed(PupFSM pup) {
		bool earnedXP = true;
		// Allowed with ExtraFood to give and either a hungry pup or minFeedDelay elapsed since the
		// last feeding. The final clause also allows it during the first minFeedDelay seconds of
		// play. For example, after a feeding ending at 10 s, a pup that is not hungry is refused
		// at 10.5 s and accepted at 11.2 s.
		if (phys != null && phys.ExtraFood > 0 && (pup.IsHungry || Time.time - lastFeedTime > minFeedDelay) || Time.time < minFeedDelay) {
			// The pup eats in-place, so the wolf shouldn't move...
			pc.SetMovable(false);
			// This is Foley effect - no logic
			StartFeedParticleEffect();
			
			// Regurgitate reuses the eating posture, and its audio is left to the particle effect.
			StartCoroutine(ChangeAction(WolfAction.Regurgitate));
			
			float t = 0;
			while (t < eating_Duration) {
				isInBiteProcess = true;
				// Each frame gives deltaTime / eating_Duration, so a full feeding hands over 1
				// unit of ExtraFood in total. A 20 ms frame with a 2 s duration gives 0.01.
				float amt = Time.deltaTime / eating_Duration;

				// The pup only receives food once the effect has put food on the ground.
				if (feedParticleEffect != null && feedParticleEffect.foodOnGround != null) {
					pup.Feed(fsm, amt, feedParticleEffect.GetFoodPosition());
				}
				phys.ExtraFood -= amt;
				yield return null;
				// Checked after the yield. ExtraFood reaching exactly 0 or the wolf moving away
				// ends feeding, and only moving away withholds the XP.
				if (currentAction != WolfAction.Regurgitate && localMovement != 0 || phys.ExtraFood == 0) {
					isInBiteProcess = false;
					if (currentAction != WolfAction.Regurgitate && localMovement != 0) {
						earnedXP = false;
					}
					break;
				}	
				t += Time.deltaTime;
			}		
			
			// isInBiteProcess stays set until DestroyFeed clears it.
			StartCoroutine(DestroyFeed()); // isInBiteProcess in multiplayer
			StopFeedParticleEffect(); // no logic
			
			if (earnedXP) {
				Ep2XPBase.DisplayPoints(transform.position, Ep2XPBase.FeedPupPoints);
			}
			Messenger.PostDebug("feeding finished @" + Time.time);
			StartCoroutine(ChangeAction(WolfAction.Idle));
			
			// The time feeding ends is what the minFeedDelay check measures from.
			lastFeedTime = Time.time;
			
			// The wolf is movable again once feeding is done.
			pc.SetMovable(true);
		}
	}
	
	public bool GetIsDead() {
		return isDead;
	}
	
	/// <summary>
	/// Networked wolves are destroyed through Photon and only by their owner. Offline wolves use a
	/// plain Destroy.
	/// </summary>
	public void DestroyMe() {
        if (GlobalState.DoNetworking) {
            if (photonView.isMine) {// only mine (host clients)
                PhotonNetwork.Destroy(photonView);
            }
        }
        else {
            Destroy(transform.gameObject);
        }
	}
	
	[RPC]
	public void ShowTQAlert() { // Turn off alert turn on TQ control
		// Shows dialog 17 when tutorials are on. The master client then relays the call to
		// everyone else, and the relayed calls do not relay again.
		QuestAlert questAlert = FindObjectOfType(typeof(QuestAlert)) as QuestAlert;
		if (questAlert.showTutorials)
			StartCoroutine(questAlert.ShowDialog(17));
		if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient) { // server on host gets local and remote; remote calls will do nothing.
			photonView.RPC("ShowTQAlert", PhotonTargets.Others);
		}
	}
	
	// This handles the death transition between worlds for both SP and MP
	public IEnumerator Death() {
		// Affecting player
		isInBiteProcess = false;
		// Death sequence: the wolf stops all actions, plays its fall, moves the camera, and then
		// respawns a new wolf. In single player a dialog is shown first. The new wolf takes over
		// the singleton, experience, and in single player the mate, and this wolf destroys itself
		// at the end. isDead stops Update from handling input for the rest of the sequence.
		isDead = true;
		
		// The shared cursor state is cleared so nothing stays locked onto the old target.
		if (Cursor3D.singleton.activeActionZone) Cursor3D.singleton.activeActionZone.DisableActionZone();
		Cursor3D.singleton.activeActionZone = null;
		Cursor3D.autopilotTarget = null;
		Cursor3D.hoverCreature = null;
		
		Cursor3D.singleton.gameObject.SetActiveRecursively(false);
		
		// All overriding animations are stopped before the fall animation plays.
		creatureAnimator.StopOverridingAnimation();
		creatureAnimator.PlayOverridingAnimation("Fall_down_die", WrapMode.Once);
		
		HideActionButton();

		// Moving the camera
		WolfCamera wolfCamera = GetComponent<WolfCamera>();
		// The camera move is abandoned after 7 seconds if it has not finished.
		float timer = 7f; // Cut out if it takes too long
		
		// Below == MP && isMine / SP 
		if (!GlobalState.DoNetworking || photonView.isMine) {
			wolfCamera.StartCoroutine(wolfCamera.SocialCameraCoroutine(deathCameraDestination));
			while (!wolfCamera.IsSocialCameraFinished() && timer > 0) {
				timer -= Time.deltaTime;
				yield return null;
			}			
		}
		// End camera moving
		
		yield return new WaitForSeconds(2.0f); // React Time

		if (!GlobalState.DoNetworking) { 
			// Single player shows dialog 32 and waits here while isInDeathDialog stays true.
			// AlertCancelled and AlertDone handle the same alert ID.
			StartCoroutine(qa.ShowDialog(32));
			isInDeathDialog = true;
			while (isInDeathDialog) {
				yield return null;
			}
		}
	
		// Reset camera for multiplayer mate restoration after respawning
		if (!GlobalState.DoNetworking || photonView.isMine) {
			// The social camera is stopped before respawning, so it does not fight the new wolf's
			// camera.
			wolfCamera.StopSocialCamera();
		}
		// end reset - The camera shouldn't fight lock values once position is established.

		bool didRespawn = false;

		GameObject newPlayer = null;
		
		// Networked owner: the spawn point moves 10 units toward −x of the current position,
		// clamped 2 units inside the fence posts. With fences at 0 and 2000, x = 5 gives Clamp(−5,
		// 2, 1998) = 2.
		if (GlobalState.DoNetworking && photonView.isMine) {
			//currently NetworkController.main.CreateWolf() uses WolfPlayerSpawn
			//	but IRL it should be put behind the player a few seconds *away* from
			//	anything, using a similar system that Social Wolf does.
		
			float leftLimit 
				= GameObject.Find("Outer fence 2k/Left").transform.position.x;
			float rightLimit 
				= GameObject.Find("Outer fence 2k/Right").transform.position.x;
			
			Transform spawn = GameObject.Find("WolfPlayerSpawn").transform;
			// The spawn point starts at the dead wolf's position.
			spawn.position = gameObject.transform.position; // This will place the new mp wolf on player location - which it should.
		
			spawn.position = new Vector3(
				Mathf.Clamp(spawn.position.x - 10,
					leftLimit + 2, rightLimit - 2),
				spawn.position.y, spawn.position.z);
		
			Cursor3D.singleton.gameObject.SetActiveRecursively(true);
		
			// The new wolf takes over the static singleton, and the 2D cursor is rebound to its
			// PlayerControlState.
			newPlayer = NetworkController.main.CreateNetworkWolf();
			singleton = newPlayer.GetComponent<WolfWalker>();
			Cursor2D.singleton.ResetPC(newPlayer.GetComponent<PlayerControlState>());
	
			// Refill Boards (Might not be necessary for the MP yet but needed for SP)
			meters.SetHealth(1f);
			// The HUD meters are set back to full for the new wolf.
			meters.SetEnergy(1f);
			didRespawn = true;
		} else if (!GlobalState.DoNetworking) {
			float leftLimit 
				= GameObject.Find("Outer fence 2k/Left").transform.position.x;
			float rightLimit 
				= GameObject.Find("Outer fence 2k/Right").transform.position.x;
			
			Transform spawn = GameObject.Find("WolfPlayerSpawn").transform;
			spawn.position = gameObject.transform.position;
			
			spawn.position = new Vector3(
				Mathf.Clamp(spawn.position.x - 10,
					leftLimit + 2, rightLimit - 2),
				spawn.position.y, spawn.position.z);
		
			// If any creature is within respawnBehindDistance1, the wolf instead respawns that far
			// behind the nearest creature, facing it.
			if (CreatureUtilities.CreatureWithinDistance(respawnBehindDistance1, transform)) {
				float dist = 999;
				Transform nearest = CreatureUtilities.ClosestCritterOfType(typeof(CreatureFSM), out dist, transform);
				spawn.position = nearest.position + nearest.TransformDirection(-Vector3.forward) * respawnBehindDistance1;
				spawn.LookAt(nearest.position);
			}
			
			Cursor3D.singleton.gameObject.SetActiveRecursively(true);
			
			// The main camera's local position and rotation are reset before the new wolf is
			// created.
			Camera.main.transform.localPosition = Vector3.zero;
            Camera.main.transform.localEulerAngles = Vector3.zero;
			
			newPlayer = NetworkController.main.CreateOfflineWolf();
			singleton = newPlayer.GetComponent<WolfWalker>();
			
			// The existing mate is handed to the new wolf and told to follow it.
			if (mate) {
				GameObject myMate = mate;
				singleton.mate = myMate;
				mate.GetComponent<MateFSM>().SetPlayer(newPlayer.GetComponent<CreatureFSM>());
			}
			Cursor2D.singleton.ResetPC(newPlayer.GetComponent<PlayerControlState>());

			// Refill Boards (Might not be necessary for the MP yet but needed for SP)
			meters.SetHealth(1f);
			meters.SetEnergy(1f);
			didRespawn = true;
		}
		
		//both 
		if (didRespawn) {
			// Steps for both modes: the world map is pointed at the new wolf, its experience is
			// copied, and it is flagged as respawned. After 2 seconds the mission manager is told
			// of the respawn, and then this wolf destroys itself.
			if (oTerritoryQuality != null) {
				oTerritoryQuality.ReconnectPlayerToWorldMap(((Component)singleton).gameObject.transform);
			}
			// Set right after creation, so the new wolf's SetupWolf keeps the copied experience
			// instead of the saved one.
			singleton.isRespawnedWolf = true;
			newPlayer.GetComponent<Physiology>().Experience = phys.Experience;
			GetComponent<WolfCamera>().ResetCamera();
			
			Transform spawn = GameObject.Find("WolfPlayerSpawn").transform;
			
			yield return new WaitForSeconds(2.0f);// Wait before wolf reappears.
			
			// this includes missionFSM.SetPlayerRespawnPoint( position);
			missionManager.RegisterEvent(MissionEvent.PlayerRespawned);
			
			DestroyMe();
		}
	} // END Death()
	
	/// <summary>
	/// Cancelling the death dialog, the same ID 32 that Death shows, opens the options menu if
	/// closed and requests the save-file picker.
	/// </summary>
	public void AlertCancelled(int alertID) {
		if (alertID == 32) {

			if (!options.doGUIStuff) {
				options.ToggleGUI();
			}
			LoadSaveGame.selectLoadFile = true;
		}
	}
	
	/// <summary>
	/// Confirming the death dialog loads the splash screen.
	/// </summary>
	public void AlertDone (int alertID) {
		if (alertID == 32) {
			Loader.LoadSplash(true, true);
		}
	}
	
	public bool IsInDeathDialog() {
		return isInDeathDialog;
	}
	
	/// <summary>
	/// Returns the ActionZone under tp, inactive ones included, that is nearest to the wolf's bite
	/// zone, and enables it. Zones 999 units or farther are never chosen, so the result can be
	/// null.
	/// </summary>
	public ActionZone GetClosestActionZone(Transform tp) {

		ActionZone[] az = null;
		
		if (tp != null) {
			az = tp.GetComponentsInChildren<ActionZone>(true);
		} else {
			Debug.LogWarning("Somehow the transform passed to GetClosestActionZone is null");
		}
		
		float closestDistance = 999f;
		float newDistance = 0;
		ActionZone returnActionZone = null;
		returnActionZone = null;
		closestDistance = 999f;
		newDistance = 0;
		foreach (ActionZone az1 in az) {
			newDistance = (az1.transform.position - wolfBiteZone.position).magnitude;
			if (newDistance < closestDistance) {
				returnActionZone = az1;
				closestDistance = newDistance;
			}
		}
		if (returnActionZone != null) {
			returnActionZone.EnableActionZone();
		}
		return returnActionZone;
	}
	
	/// <summary>
	/// Entering a trigger only matters for the owner with empty jaws. An autopilot zone locks onto
	/// the living creature above it. A carcass zone locks onto the carcass, but only when nothing
	/// is locked yet.
	/// </summary>
	public void OnTriggerEnter(Collider coll) {
		if ((GlobalState.DoNetworking && !photonView.isMine) || pupCarried != null) {
			return;
		}
		
		if (coll.gameObject.name == "Autopilot Zone" && pc.HasLock() == false) {
			
			Transform root = coll.gameObject.transform;
			// Walks up the hierarchy to the first object with a Physiology, which is the creature
			// owning the zone.
			while (root != null && !root.GetComponent<Physiology>()) {
				root = root.parent; 
			}
			if (root) {
				Cursor3D.hoverCreature = root.GetComponent<Physiology>();
				
				// Dead creatures get no lock here. Their carcass is picked up through the carcass
				// branch or OnTriggerStay.
				if (Cursor3D.hoverCreature.health > 0) {
					if (Cursor3D.singleton.activeActionZone) Cursor3D.singleton.activeActionZone.DisableActionZone();
					Cursor3D.singleton.activeActionZone = GetClosestActionZone(root);	
					
					// When the mate is able to help, it is asked to help with the creature's FSM.
					if (mate && mate.GetComponent<MateFSM>().CanAskForHelp()) {
						mate.GetComponent<MateFSM>().
							HelpWith(DetectionRegistry.GetCreatureFSM( Cursor3D.hoverCreature.transform));
					}
					
					// The zone is remembered, so OnTriggerStay can re-lock onto it after the lock
					// lapses.
					pc.SetLock(coll.transform);
					lastLock = coll.transform;

					// Entering an elk's zone counts as a mission event.
					if (Cursor3D.hoverCreature.isElk()) {
						missionManager.RegisterEvent(MissionEvent.ElkBiteZoneEntered);
					}
					// A carcass zone offers Eat. Zones under a pup get no button, and all others
					// offer Bite.
					if (coll.gameObject.GetComponent<Carcass>()) {
						ShowActionButton(WolfAction.Eat);	
					} else if (!coll.transform.parent.GetComponent<PupFSM>()) {
						ShowActionButton(WolfAction.Bite);
					}
				}
			}
			
		} else if (coll.gameObject.GetComponent<Carcass>() && pc.HasLock() == false) {
			// The ActionZone on the carcass becomes active, the lock is set, and the carcass-zone
			// mission event is raised.
			Cursor3D.singleton.activeActionZone = coll.gameObject.GetComponent<ActionZone>();
			pc.SetLock(coll.transform);
			missionManager.RegisterEvent(MissionEvent.CarcassBiteZoneEntered);
			ShowActionButton(WolfAction.Eat);
		}
	}
	
	/// <summary>
	/// Per-frame trigger upkeep with three cases. The locked creature's zone is swapped to its
	/// carcass once its health drops to 1 or less. The last locked zone is re-locked once the mouse
	/// has been idle long enough. An unlocked carcass zone is re-locked after
	/// reclaimCarcassLockTime of mouse idleness.
	/// </summary>
	public void OnTriggerStay(Collider coll) {
		if ((GlobalState.DoNetworking && !photonView.isMine) || pupCarried != null) {
			return;
		}
		
		if (coll.gameObject.layer == autopilotLayer
				&& pc.GetLockTarget() == coll.transform) {
			// Health at or below 1 with a Carcass child means the creature is dying, so the active
			// zone moves to the carcass.
			if (Cursor3D.hoverCreature && Cursor3D.hoverCreature.health <= 1
					&& Cursor3D.hoverCreature && Cursor3D.hoverCreature.GetComponentInChildren<Carcass>()) {
				GameObject tmpCarcass = (Cursor3D.hoverCreature.GetComponentInChildren<Carcass>() as Carcass).gameObject;
				
				if (tmpCarcass) { // Check again to override the creature?
					Cursor3D.singleton.activeActionZone = tmpCarcass.GetComponent<ActionZone>();
				}			
			} 
		} else if (coll.gameObject.layer == autopilotLayer
				&& lastLock == coll.transform) {
			// Re-locks only with no current lock and more than 0.4 s past the cursor's mouse-moved
			// time.
			if (pc.HasLock() == false
					&& Time.time > Cursor3D.singleton.mouseMovedTimer
					+ Cursor3D.singleton.mouseMovedTime + 0.4f) {
				Cursor3D.hoverCreature = coll.transform.root.gameObject.GetComponent<Physiology>();
				if (Cursor3D.singleton.activeActionZone) Cursor3D.singleton.activeActionZone.DisableActionZone();
				Cursor3D.singleton.activeActionZone = GetClosestActionZone(coll.transform.root);
				pc.SetLock(coll.transform);
			}
		} else if (coll.gameObject.layer == azLayer
				&& coll.gameObject.GetComponent<Carcass>() && pc.HasLock() == false
				&& Time.time > Cursor3D.singleton.mouseMovedTimer
				+ Cursor3D.singleton.mouseMovedTime + reclaimCarcassLockTime) {
			// The carcass is reclaimed after reclaimCarcassLockTime (0.75 s) of mouse idleness.
			Cursor3D.singleton.activeActionZone = coll.gameObject.GetComponent<ActionZone>();
			pc.SetLock(coll.transform);
		}
	}

	public void OnTriggerExit(Collider coll) {
		if ((GlobalState.DoNetworking && !photonView.isMine) || pupCarried != null) {
			return;
		}
		
		// Leaving the locked autopilot zone releases the lock and hides the button, and raises the
		// elk-exit event for an elk. Leaving an autopilot zone with no lock raises the
		// carcass-exit event and clears the cursor targets.
		if (coll.gameObject.name == "Autopilot Zone") {
			if (pc.GetLockTarget() == coll.transform) {
				pc.ReleaseLock();
				
				if (Cursor3D.hoverCreature && Cursor3D.hoverCreature.isElk()) {
					missionManager.RegisterEvent(MissionEvent.ElkBiteZoneExited);
				}
				HideActionButton();
			} else if (pc.HasLock() == false) {
				missionManager.RegisterEvent(MissionEvent.CarcassBiteZoneExited);
				Cursor3D.singleton.activeActionZone = null;
				Cursor3D.hoverCreature = null;
				HideActionButton();
			}
		} else if (coll.GetComponent<Carcass>()) {
			// Leaving a carcass trigger always releases the lock and clears the cursor targets.
			pc.ReleaseLock();
			Cursor3D.singleton.activeActionZone = null;
			Cursor3D.hoverCreature = null;
			HideActionButton();
		}
	}
	
	public bool IsCarryingPup() {
		return pupCarried != null;
	}
	
	/// <summary>
	/// Shown on the client that receives the RPC, as a three-second popup.
	/// </summary>
	[RPC]
	public void WarnedInMP() {
		PopupInfo.Notify("The pack leader will kick you if\nyou don't behave.", 3.0f, 320, 65, true);
	}
	
	
	[RPC]
	public void KickedFromMP() {
		PopupInfo.Notify("The pack leader has kicked you\nout of this game.", 3.0f, 320, 65, true);
		// The popup stays up for 3 seconds, then DisconnectDueToKick loads the splash screen.
		Invoke ("DisconnectDueToKick", 3.0f);
	}
	
	void DisconnectDueToKick() {
		Loader.LoadSplash (true, true);
	}
}// END WolfWalker
