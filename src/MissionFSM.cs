using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// Mission finite state machine.  This handles all mission variables as well as registration and management of events
/// </summary>
public class MissionFSM : StateMachine
{
	#region Inspector-set variables.  DO NOT CHANGE THESE FIELD NAMES
	/// <summary>
	/// The playable character - this will be wolf that this is attached to by default
	/// </summary>
	public Transform playerTransform;
	/// <summary>
	/// The player transforms. This contains actual player objects, potentially null when not playing multiplayer
	/// </summary>
	public ArrayList playerTransforms = new ArrayList();

	/// <summary>
	/// The scene name of the optional Cattle Ranch Mission
	/// </summary>
	public string cattleRanchSceneName = "Cattle Ranch Dev";
	/// <summary>
	/// The mate found music track.
	/// </summary>
	public string mateFoundMusic = "Family Theme";
	/// <summary>
	/// The prefab instantiated when spawning coyotes as part of a defend carcass mission
	/// </summary>
	public GameObject coyoteFlockPrefab;
	/// <summary>
	/// The prefab instantiated when spawning grizzlies as part of a defend carcass mission
	/// </summary>
	public GameObject grizzlyFlockPrefab;
	/// <summary>
	/// The prefab instantiated when spawning cougars as part of a defend carcass mission
	/// </summary>
	public GameObject cougarFlockPrefab;
	/// <summary>
	/// The prefab instantiated when spawning foxes as part of a defend carcass mission
	/// </summary>
	public GameObject foxFlockPrefab;
		/// <summary>
	/// The prefab which represents a carcass
	/// </summary>
	public GameObject carcassPrefab;
	/// <summary>
	/// The prefab which represents a hare carcass
	/// </summary>
	public GameObject hireCarcassPrefab;
	/// <summary>
	/// The prefab which represents a bull carcass
	/// </summary>
	public GameObject bullCarcassPrefab;

	/// <summary>
    /// Mate prefab if raising pups
    /// </summary>
    public MateFSM matePrefab;

    /// <summary>
    /// Pup prefab if raising pups
    /// </summary>
    public PupFSM pupPrefab;
	/// <summary>
	/// Terrain layer prespecified so we don't mess with collision layers
	/// </summary>
	public LayerMask terrainMask;

	/// <summary>
	/// The territory marker prefab - its location determines where the hunting ground center is
	/// </summary>
	public GameObject territoryMarker;

	/// <summary>
	/// The weather settings applied to the weather manager on startup
	/// </summary>
	public WeatherSettings weatherSettings;
    #endregion

    #region Private/public variables
    /// <summary>
    /// The Number of Carcass objects or Scent plume objects in the world,
    /// useful for developing on intridcate logic which relies on having either of these two things present
    /// </summary>
    int numberOfCarcassesOrPreviewPlumes = 0;
    /// <summary>
    /// Read-only view of the count; only OnCarcassOrScentPlumeAdded, PlaceCarcass and
    /// OnCarcassEaten change it.
    /// </summary>
    public int NumberOfCarcassesOrPreviewPlumes { get { return numberOfCarcassesOrPreviewPlumes; } }

    bool socialActive = false;

	bool respawn = false;
	
	bool hasMate = false;

	bool hasPups = false;

	//states
	ElkHuntingState elkHunting;
	DefendCarcassState defendCarcass;
	StrangerWolfState strangerWolf;
	WalkaboutState walkabout;
	OptionMenuState optionMenu;
	NetworkClientState clientState;

	//audio
	MusicFSM music;

	//weather/environemnt
	Water3 water3;

	string currentExplorationMusic = "Exploration-Open";

    float resetSafeDistance = 20.0f;
    public string creaturesActive = "";
    public string lastCreatureToAttack = "";
    public bool someonesHuntingThisElk = false;

	//death variables
	Vector3 savedDeathPosition = Vector3.zero;
	private float timerFromLastBiteHead = 60f;

	//private server vars
    bool singlePlayer = true;
    bool canLoadSave = true;

	//Max creatures in the world vars
	public int maxCoyotesInTheWorld = 10;
    public int maxBearsInTheWorld = 3;
    public int maxCougarsInTheWorld = 1;
    public int maxFoxesInTheWorld = 10;
	RuntimeWolfStats stats;
	
	public static MissionFSM main = null;
	
	//Static variables
	public static bool forceStrangerSpawn = false;
    #endregion

    #region Private methods
    int experience { get { return PupManager.LocalPlayer.GetPhysiology().Experience; } }

    /// <summary>
    /// Registers a newly added carcass or scent plume
    /// </summary>
    public void OnCarcassOrScentPlumeAdded() {
        // Paired with OnCarcassEaten; every registration here should be matched by one eaten
        // notification or the count drifts upward.
        numberOfCarcassesOrPreviewPlumes++;
    }

    /// <summary>
    /// Unregisters a carcass that has been eaten
    /// </summary>
    public static void OnCarcassEaten() {
        main.numberOfCarcassesOrPreviewPlumes--;
    }

    public void SetMain() {
        main = this;
    }

    /// <summary>
    /// Remove timescaling on level load, as some missions change the timescale
    /// </summary>
    void OnLevelWasLoaded(int lvl) {
        // Runs after each scene load so a timescale of 0 left by SuspendMission, or a value
        // changed by a mission, does not carry into the new level.
        UnityEngine.Time.timeScale = 1.0f;
	}

	public static WalkaboutState Walkabout {
		get {
			// Lazily fetched so static callers such as PlaceCarcass work even if they run before
			// Awake has cached the state.
			if (main.walkabout == null) { main.walkabout = (WalkaboutState)main.gameObject.GetComponent(typeof(WalkaboutState)); }
			return main.walkabout;
		}
	}

	bool Water3IsStill() {
		return water3.IsStill;
	}
	/// <summary>
	/// Caches the first Water3 found under the given transform; later calls reuse it and ignore a
	/// different transform.
	/// </summary>
	bool Water3Exists(Transform cw) {
		if (water3 == null) {
			water3 = cw.GetComponentInChildren<Water3>();
		}
		if(water3 != null) {
		}
		return water3 != null;
	}	

	void Awake() {
        // The first MissionFSM to wake becomes main; later instances leave it untouched unless
        // SetMain is called.
        if (!main)
        {
            main = this;
        }

        //Singletons
        //Weather


		WeatherManager.CreateInstance().ApplySettings(weatherSettings);

		// Static managers are reset here, before any state or spawn uses them, so callbacks from a
		// previous scene do not survive the load.
		ScentManager.Init();
        Physiology.ResetCallbacks();
		

		// SpawnUtils must be given the carcass prefab and terrain mask before any spawning code
		// runs.
		SpawnUtils.Setup(carcassPrefab, terrainMask);

		//Find states
		if (elkHunting == null) { elkHunting = (ElkHuntingState)gameObject.GetComponent(typeof(ElkHuntingState)); }
		if (defendCarcass == null) { defendCarcass = (DefendCarcassState)gameObject.GetComponent(typeof(DefendCarcassState)); }
		if (walkabout == null) { walkabout = (WalkaboutState)gameObject.GetComponent(typeof(WalkaboutState)); }
		if (strangerWolf == null) { strangerWolf = (StrangerWolfState)gameObject.GetComponent(typeof(StrangerWolfState)); }
		if (optionMenu == null) { optionMenu = (OptionMenuState)gameObject.GetComponent(typeof(OptionMenuState)); }
        if (clientState == null) { clientState = (NetworkClientState)gameObject.GetComponent(typeof(NetworkClientState)); }

		// Missing states are only logged; later ChangeState calls on a missing state will still be
		// attempted.
		if (!elkHunting) { print("ERROR: ElkHuntingState script is not attached to " + gameObject.name); }
		if (!defendCarcass) { print("ERROR: DefendCarcassState script is not attached to " + gameObject.name); }
		if (!walkabout) { print("ERROR: WalkaboutState script is not attached to " + gameObject.name); }
		if (!optionMenu) { print("ERROR: OptionMenuState script is not attached to " + gameObject.name); }
        if (!clientState) { print("ERROR: NetworkClientState script is not attached to " + gameObject.name); }

		//Find the music
		this.music = (MusicFSM)this.GetComponentInChildren(typeof(MusicFSM));

        // FindDenMission calls back into this instance to spawn the litter of pups.
        FindDenMission.instantiatePupsCallback = this.InstantiatePups;

        if (GameVariantManager.IsSteamVersion())
        {
            // The Steam overlay opening and closing is routed into SuspendMission and
            // ResumeMission events.
            Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
	}

	void Start() {
		//Change to menu state
		SetCurrentState(optionMenu);
		// The option menu is the first state, so play starts paused in the menu until walkabout is
		// entered.
		CurrentState().Enter();

		//Obtain the instance of the stats and initialize
		//Less prone to NullReferences when external classes call it than a static reference
		this.stats = GlobalStated.PlayerStats;

		// Waits for a Player-tagged object before jump-starting episode 2 missions, because the
		// player may be spawned after Start.
		StartCoroutine(OnPlayerSpawn());


		CattleRanchMission.SceneName = cattleRanchSceneName;
	}

	[ContextMenu("Debug Cattle")]
	void DebugCattle() {
		Ep2MissionManager.StartCattleRanch();
	}

    [ContextMenu("Spawn Stranger")]
    void SpawnStranger() {
        forceStrangerSpawn = true;
    }

	public static void ResetStats() {
		GlobalStated.PlayerStats.ResetStats();
	}

	IEnumerator OnPlayerSpawn() {

	    GameObject pl = GameObject.FindWithTag("Player");
		
		// Polls once per frame; the coroutine never ends if no object is ever tagged Player.
		while (pl == null) {
			pl = GameObject.FindWithTag("Player");
			yield return 0;
		}
		if (GlobalStated.CurrentEpisode == WQEpisode.Ep2) {
			Ep2MissionManager.JumpStart();
		}
	}

    public void StartWalkabout()
    {
        // In a networked game only the master client drives the walkabout state; other clients
        // stay in the client state.
        if (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient)
        {
            ChangeState(walkabout); 
        }

    }
	// Update is called once per frame
	public void Update() {
        if (GlobalStated.CurrentEpisode == WQEpisode.Ep2) {
            if (hasPups) { PupManager.UpdatePupManager(); }
            Ep2MissionManager.UpdateEp2Missions();
        }

        UpdateFSM();
        // Non-master clients are kept in the client state every frame; when the client leaves the
        // room or becomes master it falls back to walkabout.
        if(PhotonNetwork.isNonMasterClientInRoom && !IsInState(clientState)) {
            ChangeState(clientState);
        } else if(IsInState(clientState) && !PhotonNetwork.isNonMasterClientInRoom) {
            ChangeState(walkabout);
        }

        
        if (Application.isEditor && Input.GetKeyDown(KeyCode.F1) && music)
        {
            music.BlipTrack(mateFoundMusic);
        }


		// Play time keeps accumulating from scaled delta time, so it stops while timeScale is 0.
		GlobalStated.PlayerStats.IncrementTimer(Time.deltaTime);

        
	}

	/// <summary>
	/// Checks for too many coyotes in the world.  Used to avoid excessively spawning new objects when the world is getting crowded
	/// </summary>
	public bool TooManyCoyotesInTheWorld() {		
		// Each check scans the whole scene, so cost grows with the number of objects; the limit is
		// reached at equality, e.g. 10 coyotes with a maximum of 10 returns true.
		return FindObjectsOfType(typeof(CoyoteFSM)).Length >= maxCoyotesInTheWorld;
	}

    /// <summary>
    /// Checks for too many grizzly bears in the world.  Used to avoid excessively spawning new objects when the world is getting crowded
    /// </summary>
    public bool TooManyBearsInTheWorld()
    {
        return FindObjectsOfType(typeof(GrizzlyFSM)).Length >= maxBearsInTheWorld;
    }

    /// <summary>
    /// Checks for too many cougars in the world.  Used to avoid excessively spawning new objects when the world is getting crowded
    /// </summary>
    public bool TooManyCougarsInTheWorld()
    {
        return FindObjectsOfType(typeof(CougarFSM)).Length >= maxCougarsInTheWorld;
    }

    /// <summary>
    /// Checks for too many foxes in the world.  Used to avoid excessively spawning new objects when the world is getting crowded
    /// </summary>
    public bool TooManyFoxesInTheWorld()
    {
        return FindObjectsOfType(typeof(FoxFSM)).Length >= maxFoxesInTheWorld;
    }

	/// <summary>
	/// Return the stranger wolf
	/// </summary>
	public StrangerWolfState Stranger {
		get {return strangerWolf;}
		private set {}
	}

    /// <summary>
    /// Check the social active status
    /// </summary>
    public bool GetSocialActive() {
        return socialActive;
    }

	/// <summary>
	/// Check the respawn status
	/// </summary>
    public bool GetRespawnStatus() {
		return respawn;
	}
	
	public bool GetMaritalStatus() {
		return hasMate;
	}

	/// <summary>
	/// return whether the game should allow the player to have access to the pause menu and save/load functionality
	/// </summary>
	public bool GetLoadSaveLock() {
		// Save and load are blocked either by an explicit DisableLoadSave event or, in episode 2
		// single player or pup-raising multiplayer, while the current mission is exiting.
		bool missionLock=false;
		if(GlobalStated.CurrentEpisode == WQEpisode.Ep2) 
		{
		    if(!GlobalState.DoNetworking || (NetworkController.multiplayerGameType == MultiplayerGameType.RaisePups)) 
		    {
				missionLock = (Ep2MissionManager.CurrentMission.IsExiting());
			}
		}
		return (canLoadSave && !missionLock);
	}


	/// <summary>
	/// Checks to see if the elk hunt state is enabled.  If so, encounters with prey animals will engage the prey hunting plume
	/// </summary>
	/// <returns></returns>
	public bool GetElkHuntStatus() {
		return IsInState(elkHunting);
	}

	/// <summary>
	/// Place a static carcass model and makes it available for eating
	/// </summary>
	/// <param name='position'>
	/// Position.
	/// </param>
	public static void PlaceCarcass(Vector3 position, float foodPoints, float maxFoodPoints, bool wasKilled, bool isHare, bool isBull) {
        GameObject carcass = null;

        GameObject p;
        if (isHare)
        {
            // Hare takes precedence over bull when both flags are set.
            p = main.hireCarcassPrefab;
        }
        else if (isBull)
        {
            p = main.bullCarcassPrefab;
        }
        else
        {
            p = main.carcassPrefab;
        }

        // Networked sessions instantiate through Photon by resource path, which requires the
        // prefab to live under a Resources Prefabs folder with the same name.
        if(PhotonNetwork.isMasterClient || PhotonNetwork.isNonMasterClientInRoom) {
            carcass = PhotonNetwork.Instantiate("Prefabs/" + p.name, position, Quaternion.identity, 0);
        } else if(!PhotonNetwork.isNonMasterClientInRoom && !PhotonNetwork.isNonMasterClientInRoom) {
            carcass = (GameObject)Instantiate(p, position, Quaternion.identity);
        }
        
		RaycastHit hit;

		// Ray starts 2 units above the carcass and reaches 5 units down, so ground up to 3 units
		// below the spawn point is found and used to align the carcass to the slope.
		if (Physics.Raycast(carcass.transform.position + (Vector3.up * 2.0f), Vector3.down, out hit, 5.0f, 
			main.terrainMask.value)) {

			Vector3 up = hit.normal;
			Vector3 forward = carcass.transform.TransformDirection(Vector3.forward);
			Vector3.OrthoNormalize(ref up, ref forward);
			
			Quaternion q = Quaternion.identity;
			q.SetLookRotation(forward, up);
			
            carcass.transform.rotation = q;
		}
		
        // Roll is cleared afterwards, keeping only pitch and yaw from the slope alignment, then
        // the carcass is snapped to the ground height.
        carcass.transform.rotation = Quaternion.Euler(carcass.transform.rotation.eulerAngles.x, carcass.transform.rotation.eulerAngles.y, 0);
        carcass.transform.position = new Vector3(carcass.transform.position.x, GroundHeightManager.GetGroundHeight(carcass.transform.position), carcass.transform.position.z);

		//Look for any raven objects above the carcass, and activate them
		if (Physics.Raycast(carcass.transform.position, Vector3.up, out hit, 5.0f)) {
			// Whatever the upward ray hits first is sent the message; receivers without the method
			// ignore it.
			hit.transform.SendMessage("SetCarcassActive", SendMessageOptions.DontRequireReceiver);
		}
		
		//If you don't need to randomize carcass food points, don't send the foodPoints value
		if (foodPoints != -1 && foodPoints != 1)
        {
			Carcass c = carcass.GetComponentInChildren<Carcass>();
            c.foodPoints = foodPoints;
			c.maxFoodPoints = maxFoodPoints;
			c.WasKilled = wasKilled;
			
        }
        
        Walkabout.SpawnRavens(carcass.transform, false);
        // Every placed carcass is counted here, so callers must not also call
        // OnCarcassOrScentPlumeAdded for it.
        main.numberOfCarcassesOrPreviewPlumes++;
        
    }

    /// <summary>
    /// Sets the player transform for this engine.  Useful when send messages don't work
    /// </summary>
    /// <param name="playerTransform"></param>
    public void SetPlayerTransform(Transform playerTransform) {
		this.playerTransform = playerTransform;
		// Publishes the stranger wolf prefab to the controller whenever the player changes, so
		// Stranger must already be found in Awake.
		StrangerWolfController.strangerWolfPrefab = Stranger.strangerWolfPrefab;
    }

    /// <summary>
    /// Spawns the mates.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="placeInFrontOfSender">If set to <c>true</c> place in front of sender.</param>
    public GameObject InstantiateMate(Transform sender, bool placeInFrontOfSender) {
         return InstantiateMate(sender, placeInFrontOfSender, Vector3.zero);
    }
    /// <summary>
    /// Instantiates a mate and set its owner and location
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="placeInFrontOfSender">If set to <c>true</c> place in front of sender.</param>
    /// <param name="pos">Position.</param>
    public GameObject InstantiateMate(Transform sender, bool placeInFrontOfSender, Vector3 pos)
    {
        Vector3 newLocation;

        // A requested position more than 50 units from the sender is ignored and the mate appears
        // 3 units in front of the sender instead.
        if (placeInFrontOfSender || (sender.position - pos).magnitude > 50)
        {
            newLocation = sender.position + sender.TransformDirection(Vector3.forward) * 3;
        }
        else
        {
            newLocation = pos;
        }

       MateFSM m = (MateFSM)Instantiate(matePrefab, newLocation, Quaternion.identity);
	   
	    m.SetPlayer(DetectionRegistry.GetCreatureFSM(sender));

        PlayerControlState p = (PlayerControlState)sender.GetComponent(typeof(PlayerControlState));
		// Marks the player as mated as soon as one mate exists; nothing here clears it.
		hasMate = true;
        return m.gameObject;
    }

    /// <summary>
    /// Instantiates a pup after both the player and mate are in correct physiological states
    /// </summary>
    /// <returns>The pup.</returns>
    /// <param name="sender">Sender.</param>
    /// <param name="pos">Position.</param>
    public static GameObject InstantiatePup(Transform sender, Vector3 pos) {
        if (GlobalStated.CurrentEpisode != WQEpisode.Ep2) {
            Debug.LogWarning("Pups are being instantiated, but WQ thinks its not episode 2!", main.gameObject);
        }
		Vector3 newLocation = pos;
        PupFSM p;
        // Offline pups use a local instance; networked pups are created through Photon so every
        // client sees them.
        if(!GlobalState.DoNetworking) {
            p = (PupFSM)Instantiate(main.pupPrefab, newLocation, Quaternion.identity);
		} else {
            p = PhotonNetwork.Instantiate("Prefabs/" + main.pupPrefab.name, newLocation, Quaternion.identity, 0).GetComponent<PupFSM>();
		}

        WolfFSM f = (WolfFSM)sender.GetComponent(typeof(WolfFSM));

        Transform m = f.Mate;


        // Once set, Update starts ticking the pup manager in episode 2.
        main.hasPups = true;
        return p.gameObject;
    }

    /// <summary>
    /// Spawns the pups.
    /// </summary>
    /// <param name="loc">Location.</param>
    public void InstantiatePups(Vector3 loc)
    {
  
            // Four pups are placed along the den's forward axis 0.3 units apart, e.g. offsets 0,
            // 0.3, 0.6 and 0.9.
            for (int i = 0; i < 4; i++){
               InstantiatePup(playerTransform, loc + (i * 0.3f * PupManager.Den.transform.forward));
            }

		// Only the master client hands out naming assignments so they are decided once per
		// session.
		if(GlobalState.DoNetworking && PhotonNetwork.isMasterClient) {
			PupManager.DistributeNamingAssignments();
		}
    }



    /// <summary>
    /// Force this controller to be single-player, because the controller depends on PlayerControl missions
    /// </summary>
	public void SetSinglePlayer() {
		singlePlayer = true;
	}

    /// <summary>
    /// Force this controller to listen for hotjoin missions
    /// </summary>
    public void SetMultiPlayer() {
        singlePlayer = false;
    }

    /// <summary>
    /// Checks for mission controller single- or multi-player setting
    /// </summary>
    /// <returns></returns>
    bool IsSinglePlayer() {
    	return singlePlayer;
    }

	IEnumerator SetCoyoteParameters(GameObject coyotes) {
		yield return 1;
	}

	public bool CanExecutePickupMission() {
		return true;
	}
	
	public void OnCarcassAreaOuterTrigger(GameObject sender) {
		sender.SendMessage("OnMissionFSMApproval");
	}
	
	public void OnCarcassAreaTrigger(GameObject sender) {
		sender.SendMessage("OnMissionFSMApproval");
	}
	/// <summary>
	/// Code to run if the wolf enters the trigger for the hare
	/// Currently 100% probability for spawn selected on intrigger
	/// </summary>
	public void OnHareAreaTrigger(GameObject sender, GameObject triggeringPlayer) {

		//If the player is on the walkabout state, then the mission can be instantiated
		if (IsInState(walkabout) && !walkabout.IsInPickupMission()) {
			//If this was a valid trigger then inform the walkabout state that a pickup mission is running
			//This will prevent more pickup missions from spawning until this one is complete or has been canceled
			walkabout.SetPickupMissionStatus(true);
			//tell the trigger object to continue and instantiate the pickup animal
			sender.SendMessage("DoInstantiate", true);
			ChangePickupMusic("Freeplay", triggeringPlayer);
		} else {
			//tell the trigger object that this was not a valid trigger.  It wont spawn and go back to sleep
			sender.SendMessage("DoInstantiate", false);
		}
    }

    public void OnStrangerWolfAreaTrigger(GameObject sender)
    {
        // A stranger encounter cannot start during another stranger encounter or an elk hunt; the
        // trigger is told not to spawn.
        if (!IsInState(strangerWolf) && !IsInState(elkHunting))
        {
            strangerWolf.SetTrigger(sender);
            ChangeState(strangerWolf);
        }
        else
        {
            sender.SendMessage("DoInstantiate", false);
        }
    }

    public void CancelStrangerWolfMission(GameObject sender)
    {
        if (IsInState(strangerWolf))
        {
            ChangeState(walkabout);
        }
    }

	/// <summary>
	/// Code to run if the wolf enters the trigger for the coyote
	/// Currently 100% probability
	/// </summary>
	/// <param name='sender'>
	/// Sender.
	/// </param>
	public void OnCoyoteAreaTrigger(GameObject sender, GameObject triggeringPlayer) {
		if (IsInState(walkabout) && !walkabout.IsInPickupMission()) {
			walkabout.SetPickupMissionStatus(true);
			sender.SendMessage("DoInstantiate", true);
		} else {
			sender.SendMessage("DoInstantiate", false);
		}
    }
	
    public void OnElkHuntAreaTrigger(GameObject sender, GameObject triggeringPlayer) {

        // An elk hunt can start from any state except an existing hunt, including pickups and
        // defend missions.
        if (!IsInState(elkHunting)) {
            elkHunting.SetTrigger(sender);
            ChangeState(elkHunting);
		    
		} else {
			sender.SendMessage("DoInstantiate", false);
		}
	}
	
	public void OnGrizzlyAreaTrigger(GameObject sender) {
	   
		if (IsInState(walkabout) && !walkabout.IsInPickupMission()) {
			walkabout.SetPickupMissionStatus(true);
			sender.SendMessage("DoInstantiate", true);
		} else {
			sender.SendMessage("DoInstantiate", false);
		}
	}
	
	public void OnCougarAreaTrigger(GameObject sender) {
	   
		if (IsInState(walkabout) && !walkabout.IsInPickupMission()) {
			walkabout.SetPickupMissionStatus(true);
			sender.SendMessage("DoInstantiate", true);
		} else {
			sender.SendMessage("DoInstantiate", false);
		}
	}

    public void OnFoxAreaTrigger(GameObject sender)
    {

        if (IsInState(walkabout) && !walkabout.IsInPickupMission())
        {
            walkabout.SetPickupMissionStatus(true);
            sender.SendMessage("DoInstantiate", true);
        }
        else
        {
            sender.SendMessage("DoInstantiate", false);
        }
    }
	
	/// <summary>
	/// Cancels the elk hunt sequence and reverts to walkabout 
	/// </summary>
	public void CancelElkHunt() {
        //If the player isn't doing a hunt, then revert to the overworld
        if (IsInState(elkHunting)) {
            ChangeState(walkabout);
        }

    }

	/// <summary>
	/// Cancels the pickup mission and reverts to walkabout
	/// </summary>
	public void CancelHarePickup(GameObject triggeringPlayer) {
        // Clearing the pickup flag lets walkabout spawn the next pickup mission.
        walkabout.SetPickupMissionStatus(false);
		ChangePickupMusic(CurrentExplorationMusic, triggeringPlayer);
	}

	public void CancelCoyotePickup(GameObject triggeringPlayer) {
        walkabout.SetPickupMissionStatus(false);
	}

	public void CancelGrizzlyPickup(GameObject triggeringPlayer) {
        walkabout.SetPickupMissionStatus(false);
	}

	public void CancelCougarPickup(GameObject triggeringPlayer) {
        walkabout.SetPickupMissionStatus(false);
	}

    public void CancelFoxPickup(GameObject triggeringPlayer)
    {
        walkabout.SetPickupMissionStatus(false);
    }

    /// <summary>
    /// Registers a situation where instead of returning carrion to the den, that a fleeing predator spills their kill, and tries to defend it
    /// </summary>
    /// <param name="sender"></param>
	public void RegisterStandaloneCarcass(Transform sender, float destroyOnDistance, GameObject triggerObject, CreatureType creatureType) {
        defendCarcass.carcass = sender;
		
        // Grizzlies spawn without a world-count check, unlike coyotes, cougars and foxes; an
        // unmatched creature type spawns nothing and leaves the state unchanged.
        bool shouldSpawnMission = false;

        if (creatureType == CreatureType.Coyote && !TooManyCoyotesInTheWorld()) {
           
            // The flock appears 3 to 20 units away on x and z and 5 units up from the carcass;
            // integer Range excludes 20, so offsets are 3 to 19.
            GameObject coyotePack = (GameObject)Instantiate(coyoteFlockPrefab, defendCarcass.carcass.position + 
                new Vector3(UnityEngine.Random.Range(3, 20), 5, UnityEngine.Random.Range(3, 20)), Quaternion.identity);

            triggerObject.SendMessage("RegisterCoyotes", coyotePack);

            StartCoroutine("SetCoyoteParameters", coyotePack);

            shouldSpawnMission = true;
        } else if (creatureType == CreatureType.Grizzly) { 
            
            GameObject grizzlyPack = (GameObject)Instantiate(grizzlyFlockPrefab, defendCarcass.carcass.position + 
                new Vector3(UnityEngine.Random.Range(3, 20), 5, UnityEngine.Random.Range(3, 20)), Quaternion.identity);

            triggerObject.SendMessage("RegisterCoyotes", grizzlyPack);
            
            StartCoroutine("SetCoyoteParameters", grizzlyPack);
            
            shouldSpawnMission = true;
        } else if (creatureType == CreatureType.Cougar && !TooManyCougarsInTheWorld()) {
            
            GameObject cougarPack = (GameObject)Instantiate(cougarFlockPrefab, defendCarcass.carcass.position + 
                new Vector3(UnityEngine.Random.Range(3, 20), 5, UnityEngine.Random.Range(3, 20)), Quaternion.identity);
            
            triggerObject.SendMessage("RegisterCoyotes", cougarPack);
            
            StartCoroutine("SetCoyoteParameters", cougarPack);
            
            shouldSpawnMission = true;
        } else if (creatureType == CreatureType.Fox && !TooManyFoxesInTheWorld()) {

            GameObject foxPack = (GameObject)Instantiate(foxFlockPrefab, defendCarcass.carcass.position +
                new Vector3(UnityEngine.Random.Range(3, 20), 5, UnityEngine.Random.Range(3, 20)), Quaternion.identity);

            triggerObject.SendMessage("RegisterCoyotes", foxPack);

            StartCoroutine("SetCoyoteParameters", foxPack);

            shouldSpawnMission = true;
        }

        if (shouldSpawnMission)
        {
            // An active elk hunt is never interrupted by a defend mission, though the predators
            // are still spawned.
            if (!IsInState(elkHunting))
            {
                ChangeState(defendCarcass);
            }
        }
        
		
		
	}

    /// <summary>
    /// Cancels the defend carcass mission and reverts to walkabout
    /// </summary>
    public void CancelDefendCarcass()
    {
        if (IsInState(defendCarcass))
        {
           ChangeState(walkabout);
        }
    }

	public void RegisterElkCarcass(Transform sender) {
		
        // The coyote limit gates elk carcass missions because the spawned mission brings coyotes.
        if (!TooManyCoyotesInTheWorld())
        {
            //Instantiates a mission at a predetermined location, not random
            GameObject missionTrigger = walkabout.SpawnMission(WalkaboutState.PickupType.Carcass);

            //Check each player
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            foreach(GameObject player in players) {
                if(player == null) {
                    Debug.LogWarning("Player is null");
                }
                // Players without a collider, or a spawn that produced no trigger, are skipped
                // rather than failing the loop.
                if(player == null || missionTrigger == null || missionTrigger.collider == null) {
                    continue;
                }
                //If the playertransform is within the instantiated trigger, then call the OnTriggerEnter to start the mission
                if (missionTrigger.collider.bounds.Contains(player.transform.position))
                {
                    //and try to register the carcass as active
                    missionTrigger.SendMessage("OnTriggerEnter", player.collider);
                    defendCarcass.carcass = sender;
                    ChangeState(defendCarcass);
                    // Only the first player inside the trigger starts the defend mission.
                    break;
                }   
            }
         
        }
    }

	/// <summary>
	/// Registers the elk death.
	/// </summary>
	public void RegisterElkDeath(int bonusPoints, List<CreatureFSM> playersInvolved) {
		GiveXP(bonusPoints, playersInvolved);

        //If the player is hunting elk, revert to walkabout
        if (IsInState(elkHunting)) {
            ChangeState(walkabout);
        }

    }

    /// <summary>
    /// Registers the coyote death.
    /// </summary>
    /// <param name='sender'>
    /// Sender.
    /// </param>
    public void RegisterCoyoteDeath(GameObject sender)
    {		
            //This announces to the walkabout that the pickup mission is complete.
            //Should allow another pickup mission to spawn.
            walkabout.SetPickupMissionStatus(false);
    }

    public void RegisterEagleDeath(GameObject sender)
    {
        //This announces to the walkabout that the pickup mission is complete.
        //Should allow another pickup mission to spawn.
        walkabout.SetPickupMissionStatus(false);
    }

    /// <summary>
    /// Registers the grizzly death.
    /// </summary>
    /// <param name='sender'>
    /// Sender.
    /// </param>
    public void RegisterGrizzlyDeath(GameObject sender)
    {
        //This announces to the walkabout that the pickup mission is complete.
        //Should allow another pickup mission to spawn.
        walkabout.SetPickupMissionStatus(false);
    }

	public void RegisterCougarDeath(GameObject sender) {
		//This announces to the walkabout that the pickup mission is complete.
		//Should allow another pickup mission to spawn.
		walkabout.SetPickupMissionStatus(false);
	}

    public void RegisterFoxDeath(GameObject sender)
    {
        //This announces to the walkabout that the pickup mission is complete.
        //Should allow another pickup mission to spawn.
        walkabout.SetPickupMissionStatus(false);
    }

    /// <summary>
    /// Registers a successful grizzly bear defense.
    /// </summary>
    /// <param name='sender'>
    /// Sender.
    /// </param>
    public void RegisterGrizzlyDefense(GameObject sender, GameObject triggeringPlayer)
    {

        ChangePickupMusic("Major Danger", triggeringPlayer, true);
    }

	public void RegisterCougarDefense(GameObject sender, GameObject triggeringPlayer) {
		
		ChangePickupMusic("Major Danger", triggeringPlayer, true);
		
	}

	void ChangePickupMusic(string musicTrack, GameObject triggeringPlayer) {
		ChangePickupMusic(musicTrack, triggeringPlayer, false);
	}

	void ChangePickupMusic(string musicTrack, GameObject triggeringPlayer, bool forceChange) {
		// A null player means no music change for anyone.
		if(triggeringPlayer == null) {
			return;
		}

		PhotonView playerView = triggeringPlayer.GetComponent<PhotonView>();

		// The track is sent only to the owning client of the triggering player, so other players'
		// music is unaffected; a player without a PhotonView fails here when networking.
		if(GlobalState.DoNetworking && !playerView.isMine) {
			photonView.RPC("RemoteChangePickupMusic", playerView.owner, musicTrack, forceChange);
		} else {
			music.ChangeMusic(musicTrack, forceChange);
		}
	}

	[RPC]
	public void RemoteChangePickupMusic(string musicTrack, bool forceChange) {
		music.ChangeMusic(musicTrack, forceChange);
	}

	public void RegisterHareDeath(Transform sender) {
		//This announces to the walkabout that the pickup mission is complete.
		//Should allow another pickup mission to spawn.
		walkabout.SetPickupMissionStatus(false);
	}

	string CurrentExplorationMusic {
		get {
			// Final Journey replaces the open exploration track while that mission is active.
			return FinalJourneyMission.Main.MissionIsActive ? "Final Journey" : "Exploration-Open";
		}
	}

	public string GetCurrentExplorationMusic(){
		return FinalJourneyMission.Main.MissionIsActive ? "Final Journey" : "Exploration-Open";
	}

	void LowHuntMusic() {
		if (IsInState(elkHunting)) {
			music.ChangeMusic("Low Hunt", true);
		}
	}


	void ResetAllMissions() {
		CreatureFSM[] creatures = (CreatureFSM[])FindObjectsOfType(typeof(CreatureFSM));
        for(int n=0;n<creatures.Length; n++) {
	        // The player wolves and pups are kept; every other creature farther than
	        // resetSafeDistance (20 units) from the death position is destroyed.
	        if(!creatures[n].GetComponent(typeof(WolfFSM)) && !creatures[n].GetComponent(typeof(PupFSM))) {
                //If the creature is not in the vecinity of the player's last known death
                //Then destroy that creature's controller object

				if ((savedDeathPosition - creatures[n].transform.position).magnitude > resetSafeDistance) {
                    if (!GlobalState.DoNetworking) {
                        Destroy(creatures[n].gameObject);
                    }
                    else
                    {
                        PhotonNetwork.Destroy(creatures[n].gameObject);
                    }
                }
	        }
		}

		// The reset always ends by returning to walkabout.
		ChangeState(walkabout);
	}

    void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        // Steam reports a nonzero flag while the overlay is shown.
        if (pCallback.m_bActive != 0)
        {
            RegisterEvent(MissionEvent.SuspendMission);
        }
        else
        {
            RegisterEvent(MissionEvent.ResumeMission);
        }
    }
	
	public void RegisterEvent(MissionEvent et) {
		RegisterEvent(et,null);
	}
	
	/// <summary>
	/// Events registered with the mission controller
	/// </summary>
	public void RegisterEvent(MissionEvent et, List<CreatureFSM> playersInvolved) {
		switch(et) {
		case MissionEvent.CowElkKilled:
			stats.cowElkKilled++;
			break;
		case MissionEvent.BullElkKilled:
			stats.bullElkKilled++;
			break;
		case MissionEvent.CoyoteKilled:
			stats.coyotesKilled++;
			GiveXP(25, playersInvolved);
			break;
		case MissionEvent.GrizzlyKilled:
			stats.grizzliesKilled++;
			GiveXP(500, playersInvolved);
			break;
        case MissionEvent.CougarKilled:
            // Cougar kills are added to the cow elk statistic rather than a cougar counter.
            stats.cowElkKilled++;
            GiveXP(350, playersInvolved);
            break;
        case MissionEvent.FoxKilled:
            GiveXP(100, playersInvolved);
            break;
        case MissionEvent.HareKilled:
			stats.haresKilled++;
			GiveXP(10, playersInvolved);
			break;
		case MissionEvent.CarcassFed:
			stats.carcassesFed++;
			break;
		case MissionEvent.GrizzlyChased:
            stats.grizzliesChasedAway++;
            GiveXP(200, playersInvolved);
            break;
        case MissionEvent.CougarChased:
            stats.cougarsChasedAway++;
            GiveXP(200, playersInvolved);
            break;
		case MissionEvent.PupKillerStrangerChased:
			GiveXP(300, playersInvolved);
			break;
		case MissionEvent.PupKillerDefeatedInTime:
            stats.pupKillersDefeated++;
			DefendDenMission.Main.OnPredatorDefeated();
			break;
		case MissionEvent.PupKillerDefeatedTooLate:
			DefendDenMission.Main.OnPredatorDefeated();
			break;
		case MissionEvent.DispersalMateEncountered:
			stats.dispersalMateEncounters++;
			break;
		case MissionEvent.ChasingElk:
			if (music) {
				music.ChangeMusic("Low Hunt", true);
			}
			break;
        case MissionEvent.PlayerWolfDied:
            //only need this if no networking
			if (!PhotonNetwork.isNonMasterClientInRoom && !PhotonNetwork.isMasterClient) {
				Invoke("ResetAllMissions", 12f);
				// Assumes a PlayerControlState exists in the scene when the wolf dies.
				savedDeathPosition = ((PlayerControlState)FindObjectOfType(typeof(PlayerControlState))).transform.position;
			}

			socialActive = false;
			respawn = true;
            stats.deaths++;
            if (music) {
                music.ChangeMusic("Death", true);
            }
            break;
        
		case MissionEvent.SocialMateAdded:
			if (music) {
                music.BlipTrack(mateFoundMusic);
            }

			hasMate = true;
			break;
        case MissionEvent.SocialWolfRan:
            socialActive = false;
            GiveXP(25, playersInvolved);
            break;
        case MissionEvent.SocialWolfSubmitted:
            socialActive = false;
            GiveXP(50, playersInvolved);
            break;
        case MissionEvent.SocialWolfStarted:
            socialActive = true;
            if (music)
            {
                music.ChangeMusic("Wary", true);
            }
            break;
        case MissionEvent.SocialWolfEnded:
            socialActive = false;
			stats.strangerWolfSurvivals ++;
            if (music)
            {
                music.ChangeMusic(CurrentExplorationMusic);
            }
            break;
        case MissionEvent.SocialWolfDied:
            socialActive = false;
            if (music)
            {
                music.ChangeMusic(CurrentExplorationMusic);
            }
            break;
        case MissionEvent.SocialWolfDanger:
            if (music && music.GetCurrentTrack() != "Major Danger")
            {
                music.ChangeMusic("Major Danger", true);
            }
            break;
        case MissionEvent.StrangerWolfStarted:
            socialActive = true;
            if (music)
            {
                music.ChangeMusic("Forboding", true);
            }
            break;
        case MissionEvent.StrangerWolfEnded:
            socialActive = false;
            if (music)
            {
                music.ChangeMusic(CurrentExplorationMusic);
            }
            break;
        case MissionEvent.EagleStarted:
            if (music && music.GetCurrentTrack() != "Major Danger")
            {
                music.ChangeMusic("Major Danger", true);
            }
            break;


        case MissionEvent.PickupChaseStarted:
            if (music)
            {
                music.ChangeMusic("Chase");
            }
            break;
        case MissionEvent.PickupFinished:
            if (music)
            {
                music.ChangeMusic(CurrentExplorationMusic);
            }
            break;
        case MissionEvent.WalkaboutStarted:
            if (music)
            {
                music.ChangeMusic(CurrentExplorationMusic);
            }
            break;
        case MissionEvent.ElkHuntStarted:
			stats.elkHunts++;
            if (music)
            {
                music.ChangeMusic("Low Hunt", true);
            }
            break;
        case MissionEvent.ElkHuntEnded:
            if (music)
            {
                music.ChangeMusic(CurrentExplorationMusic);
            }
            break;
        case MissionEvent.ElkBiteZoneEntered:
            if (music)
            {
                music.BlipTrack("High Hunt");
            }
            break;
        case MissionEvent.ElkBiteZoneExited:
            // Leaving the bite zone during a hunt restarts a 60 second timer back to low hunt
            // music; cancelling first prevents stacked timers.
            if (IsInState(elkHunting))
            {
                CancelInvoke("LowHuntMusic");
                Invoke("LowHuntMusic", timerFromLastBiteHead);
            }
            else
            {
                music.ChangeMusic(CurrentExplorationMusic);
            }
            break;

        case MissionEvent.CarcassBiteZoneEntered:
            break;
        case MissionEvent.CarcassBiteZoneExited:
            break;

        case MissionEvent.SuspendMission:
            // Multiplayer cannot freeze time, so it switches to the menu state instead; single
            // player sets timeScale to 0.
            if (!singlePlayer)
            {
                ChangeState(optionMenu);
            }
            else
            {
                Time.timeScale = 0;
            }
             
            break;

        case MissionEvent.ResumeMission:
            if (!singlePlayer)
            {
                // Resume only reverts when the menu is the current state, so a resume without a
                // prior suspend does not change state.
                if (IsInState(optionMenu))
                {
                    RevertToPreviousState();
                }
            }
            else
            {
                Time.timeScale = 1;
            }
            break;

        case MissionEvent.WoodedAreaEntered:
            currentExplorationMusic = "Exploration-Woods";
            // Area music only replaces the open or Final Journey tracks, so hunt, danger or other
            // event music keeps playing.
            if (music.GetCurrentTrack() == "Exploration-Open" || music.GetCurrentTrack() == "Final Journey")
            {
                music.ChangeMusic(currentExplorationMusic);
            }
            break;
        case MissionEvent.WoodedAreaExited:
            // Leaving an area restores the open or Final Journey track, but only if the area's own
            // track is still playing.
            currentExplorationMusic = FinalJourneyMission.Main.MissionIsActive ? "Final Journey" : "Exploration-Open";
            if (music.GetCurrentTrack() == "Exploration-Woods")
            {
                music.ChangeMusic(currentExplorationMusic);
            }
            break;
        case MissionEvent.NeighbourhoodAreaEntered:
            currentExplorationMusic = "Exploration-Neighbourhood";
            if (music.GetCurrentTrack() == "Exploration-Open" || music.GetCurrentTrack() == "Final Journey")
            {
                music.ChangeMusic(currentExplorationMusic);
            }
            break;
        case MissionEvent.NeighbourhoodAreaExited:
            currentExplorationMusic = FinalJourneyMission.Main.MissionIsActive ? "Final Journey" : "Exploration-Open";
            if (music.GetCurrentTrack() == "Exploration-Neighbourhood")
            {
                music.ChangeMusic(currentExplorationMusic);
            }
            break;

        case MissionEvent.DisableLoadSave:
            canLoadSave = false;
            break;

        case MissionEvent.EnableLoadSave:
            canLoadSave = true;
            break;

        case MissionEvent.PlayerRespawned:
            respawn = false;
			if (music) {
				music.ChangeMusic(CurrentExplorationMusic);
			}
            break;

		case MissionEvent.FlybyDone:
			StartWalkabout();
			break;

		case MissionEvent.SocialMateRejected:
			break;

		// Unhandled events are logged but still forwarded to achievements below.
		default:
			Debug.LogError("UNKNOWN EVENT REGISTERED: " + et);
			break;
		}

		// Every event, handled or not, reaches the achievement manager with the same player list.
		AchievementManager.Main.RegisterEvent(et, playersInvolved);
	}

	void GiveXP(int xpGiven, List<CreatureFSM> playersInvolved) {
		
		// Offline XP always goes to the single local wolf at its position, ignoring the player
		// list.
		if (!GlobalState.DoNetworking) {
			WolfWalker.singleton.GainXP(xpGiven, WolfWalker.singleton.transform.position);
		} else {
			//Only the master client can change the XP of other players
			if (PhotonNetwork.isMasterClient) {
                foreach (CreatureFSM f in playersInvolved) {
					if(f != null) {
						f.photonView.RPC("GainXP", f.photonView.owner, xpGiven, f.transform.position);
					}
                }
			}
		}
	}
    #endregion
}
