/*
 * Keeps one persistent controller that carries the player between the menu and the game scene,
 * whether hosting, joining or playing offline over Photon. A host calls StartServer, which
 * connects to Photon. OnJoinedLobby then creates a room with the session settings as custom
 * properties, OnCreatedRoom loads the level, and OnLevelWasLoaded spawns the host's wolf. A client
 * calls StartClientConnection, which copies settings from the room's properties, pauses Photon
 * messages and loads the level. OnLevelWasLoaded then joins the room, resumes messages and arms
 * TimeoutCheck. State is shared through static fields and the `main` instance. Any planned
 * disconnect must call NextDisconnectOnPurpose first so that OnDisconnectedFromPhoton shows no
 * error dialog.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System.Linq;

using Combu;

/// <summary>
/// Deriving from Photon.MonoBehaviour supplies the photonView used for the buffered RPCs below.
/// Start keeps the first instance alive across scene loads and destroys any later copy.
/// </summary>
public class NetworkController : Photon.MonoBehaviour
{
    /// <summary>
    /// Start copies this value into PhotonNetwork.sendRate. The debug panel in OnGUI can later
    /// override it within 5 to 20.
    /// </summary>
    public int sendRateOnRPCs;
    /// <summary>
    /// Start copies this value into PhotonNetwork.sendRateOnSerialize. The debug panel sets it
    /// equal to sendRate whenever the rate is changed.
    /// </summary>
    public int sendRateOnSerialize;

    /// <summary>
    /// This is the local player's wolf prefab. Online it is instantiated by name as "Prefabs/" plus
    /// the prefab name, so a resource with that exact name must exist there.
    /// </summary>
    public GameObject wolfGhost;
    /// <summary>
    /// Loaded by name in the same way when networking is on, and instantiated directly from this
    /// reference when offline.
    /// </summary>
    public GameObject wolfMate;
    public PupFSM wolfPup;

	/// <summary>
	/// The host publishes this as the "location" room property and clients parse it back. A value
	/// of 2 makes both host and client scene setup call SwitchToSpring before spawning the wolf.
	/// </summary>
	public static int location = 0;

    //the following variables correspond to the game lexicon bundle names
    public static string lexiconBundleNameOSX       = "WolfQuest_3_0_0_OSX";
    public static string lexiconBundleNameWindows   = "WolfQuest_3_0_0_Windows";
    public static string lexiconBundleNameIOS       = "WolfQuest_3_0_0_iOS";
    public static string lexiconBundleNameAndroid   = "WolfQuest_3_0_0_Android";

    /// <summary>
    /// GameFilter returns this value. The int local named gameType in StartClientConnection shadows
    /// it and does not change it.
    /// </summary>
    public static string gameType = "WolfQuest 2.5";
	/// <summary>
	/// This is the level index to load. The host sends it as "level_to_load". Levels 1 and 4 set
	/// the episode to Ep1, levels 2 and 3 set Ep2, and any other value sets None.
	/// </summary>
	public static int mainGameLevel = 1;

	/// <summary>
	/// This is the room name passed to CreateRoom, and the host also adds it to the Lexicon.
	/// </summary>
	public static string gameName = null;
	public static string localWolfName = null;
	public static string password = string.Empty;
	public static bool isHostMobile = false;
	public static bool privateFlag = false;
    /// <summary>
    /// Clients set this from the room's "game_type" property. RaisePups selects a different welcome
    /// dialog in CreateNetworkWolf.
    /// </summary>
    public static MultiplayerGameType multiplayerGameType;

    /// <summary>
    /// GetLocalPlayer fills this lazily and CreateNetworkWolf sets it directly. Each non-ignored
    /// level load resets it to null so the next lookup searches the new scene.
    /// </summary>
    private CreatureFSM localPlayer = null;
	//public positions of other wolves, updated from within their RPCs... be wary
    private List<CreatureFSM> players = null;
    private GameObject oldClientWolf;

	//this static field keeps track of whether we were trying to create
	//a room on the master server so that we can create a room when we
	//are connected thereafter
	static bool connectingToCreateRoom = false;

	/// <summary>
	/// A host sets this in StartServer and a client copies it from room.maxPlayers. PostStats
	/// reports this value plus one.
	/// </summary>
	public int maxPlayers;
	/// <summary>
	/// Each wolf spawns this far to the right of the spawn point for every player already in the
	/// room. For example, the third player with 1.0 spawns 2 units to the right.
	/// </summary>
	public float spawnMoveRightPerWolf = 1.0f;
	/// <summary>
	/// The client caches this room before loading. Its name is used for JoinRoom, the chat game
	/// name and Lexicon entries.
	/// </summary>
	public static RoomInfo room = null;
	/// <summary>
	/// This flag chooses between the host branch and the client branch of OnLevelWasLoaded.
	/// </summary>
	public static bool startServer = false;
	/// <summary>
	/// When true, AlertDone does not return to the splash screen for its fatal alert indices.
	/// </summary>
	public bool runServerOffline = false;
	/// <summary>
	/// This is a one-shot flag. The next OnLevelWasLoaded clears it and stops right after
	/// re-finding questAlert.
	/// </summary>
	private bool ignoreLoad = false;
	/// <summary>
	/// The static methods StartServer and StartClientConnection use this reference, so Start or a
	/// level load must have found a QuestAlert first.
	/// </summary>
	private static QuestAlert questAlert;
	private float entityManagementInterval = 0.5f; //seconds between checking for wolves that are too far away to deactivate
	/// <summary>
	/// ManageEntities compares this value against the full 3D distance to the local player.
	/// </summary>
	private float inactiveThreshold = 100.0f; //how far away a wolf must be to be deactivated

    /// <summary>
    /// PrintLine falls back to this text chat when phrase chat is not in use or not found.
    /// </summary>
    private TextChatController chatWindow;
    private PhraseChatController phraseChatController;

    /// <summary>
    /// The static helpers dereference this field, so they can only be called after some instance's
    /// Start has run.
    /// </summary>
    public static NetworkController main = null;
    private MissionFSM mission;

	//when joining a host, how long to wait (seconds) to join room before we show an error
	public float clientFailTimeout = 20;

    //used for adjusting the send rate for debugging
    private bool adjustSendRate = false;
    private int playerCount = 0;

    //Set to true right before you want to call PhotonNetwork.Disconnect() on purpose.
    private static bool nextDisconnectOnPurpose = false;
    /// <summary>
    /// This keeps a second disconnect dialog from stacking on the first. Every non-ignored level
    /// load clears it.
    /// </summary>
    private static bool showingDisconnectDialog = false;

    //used to track names of users other than yourself, indexed by their Photon ID
    private Dictionary<int, string> otherUserNames = null;

    private Hashtable playerNames = new Hashtable();
    private NetworkConnectionError lastError = NetworkConnectionError.NoError;
    /// <summary>
    /// PostStats appends its query string to this base.
    /// </summary>
    private string statsURL = "http://stats.example/getstats.php";


    //checks if the given transform is the player's
    public static bool IsLocalPlayer(Transform t)
    {
        if (t.tag == "Player")  //it has to be a player first and foremost
        {
            if (!GlobalState.DoNetworking) return true;

            if (t.GetComponent<PhotonView>().isMine) return true;
        }

        return false;
    }

    //returns the CreatureFSM of the local player
    public static CreatureFSM GetLocalPlayer()
    {
        // This scans the player list only while no local player is cached. The last match wins. If
        // nothing matches, it returns null and scans again on the next call.
        if (!main.localPlayer)
        {
            foreach(CreatureFSM ent in GetPlayers())
            {
                if (IsLocalPlayer(ent.transform))
                {
                    main.localPlayer = ent;
                }
            }
        }

        return main.localPlayer;
    }

    //adds a local player to the player list
	public static void AddPlayer(CreatureFSM player)
	{
		// The master client's creature is inserted at the front so GetPackLeader returns the host
		// even if it registers after other wolves. Offline, every player is appended.
		if( GlobalState.DoNetworking && player.photonView.owner == PhotonNetwork.masterClient )
		{//always place the host first on the list
			GetPlayers().Insert(0, player);
		}
		else
		{
			GetPlayers().Add(player);
		}
	}
	
	public static CreatureFSM GetPackLeader()
	{
		// An empty list means there is no leader, so the result is null.
		if (GetPlayers().Count <= 0) {
			return null;
		}
		return GetPlayers()[0];
	}
	
    //returns a list of players
	public static List<CreatureFSM> GetPlayers()
    {
		// The list is created on first access, so callers never see null.
		if (main.players == null) {
			main.players = new List<CreatureFSM>();
		}
		
		//if any (netWork) cre's have changed scenes, they will be in the list as a dead
		//ref to GO that scenes put there. Make sure we remove those NULL GO's each time
		//we access player list. 
		for (int i=0; i < main.players.Count; i++) {
			if (main.players[i] == null) {
				main.players.RemoveAt(i);
				i--;
			}
		}

        return main.players;
    }

    //given a starting position, finds the next closest playerID
    public static CreatureFSM GetClosestPlayer(Vector3 position, out float shortestDistance)
    {
		// With no players this returns null and leaves shortestDistance at PositiveInfinity. On
		// ties the earlier player in the list wins because the comparison is strict.
		CreatureFSM closest = null;
		shortestDistance = float.PositiveInfinity;
		foreach( CreatureFSM ent in GetPlayers() )
        {
			float dist = HelperFunctions.FlatDistance(position, ent.transform.position);
            if (dist < shortestDistance)
            {
				closest = ent;
                shortestDistance = dist;
            }
        }

		return closest;
    }

    //returns distance from local player
    public float DistanceFromLocalPlayer(Vector3 pos)
    {
        // This throws a NullReferenceException when no local player exists yet.
        return Vector3.Distance(pos, GetLocalPlayer().transform.position);
    }

    public static string GameFilter()
    {
        return gameType;
    }

    /// <summary>
    /// The flags are set before ConnectUsingSettings because OnJoinedLobby only creates the room
    /// when connectingToCreateRoom is true. Screen sleep stays disabled until level 0 loads again.
    /// </summary>
    public static void StartServer(string gameName, int maxPlayers, string passwd)
	{
		GlobalState.DoNetworking = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        NetworkController.gameName = gameName;
		main.maxPlayers = maxPlayers;
        password = passwd;
		
		questAlert.StartCoroutine(questAlert.ShowAlert(4));
		startServer = true;
		connectingToCreateRoom = true;
		
		//networking starts by connecting to Photon...
        PhotonNetwork.ConnectUsingSettings("v3.0");
	}

    //triggered by PhotonNetwork.ConnectUsingSettings
	public void OnJoinedLobby()
	{
		// Only the host flow sets this flag, so any other lobby join is ignored. Clearing it keeps
		// a later lobby join from creating a second room.
		if( !connectingToCreateRoom )
			return;

		connectingToCreateRoom = false;
		
		GameObject.Find("Theme-Music").transform.parent = null;

		//now that we're connected, we can create a room to host a game in and allow players to join
		PlayerRest.TodIndexInit( Splash.timeOfDaySelection );

		//send the time of day via the photon custom properties
		ExitGames.Client.Photon.Hashtable custProps = new ExitGames.Client.Photon.Hashtable();
        // Every value is stored as a string. Clients read the numeric ones with int.Parse, so they
        // must stay decimal integer text.
        custProps.Add("host_combu_username", CombuManager.localUser != null ? CombuManager.localUser.userName : "NO COMBU USERNAME");
        custProps.Add("password", password);
        custProps.Add("time_of_day", Splash.timeOfDaySelection.ToString());
        custProps.Add("chat_type", Splash.chatTypeSelection.ToString());
        custProps.Add("game_type", Splash.gameTypeSelection.ToString());
		custProps.Add("level_to_load", NetworkController.mainGameLevel.ToString());
		custProps.Add("location", NetworkController.location.ToString());
		Debug.Log("VC: Setting is_host_mobile to true");
		custProps.Add("is_host_mobile", true.ToString());
		custProps.Add("kicked_players", string.Empty);
		Debug.Log("VC: is_host_mobile afterwards: " + custProps["is_host_mobile"]);

		//set currentEpisode
		switch (NetworkController.mainGameLevel) {
			case 1:
			case 4:
				GlobalStated.CurrentEpisode = WQEpisode.Ep1;
				break;
			case 2:
			case 3:
				GlobalStated.CurrentEpisode = WQEpisode.Ep2;
				break;	
			default:
				GlobalStated.CurrentEpisode = WQEpisode.None;
				break;
		}

		// These keys are exposed in the lobby so that clients find them in
		// RoomInfo.customProperties. StartClientConnection parses several of them, and a key left
		// out here would make its lookup null and int.Parse throw.
		string[] customPropsForLobby = new string[] { "host_combu_username", "password", "time_of_day", "chat_type", "game_type", "level_to_load", "location", "is_host_mobile", "kicked_players" };
        // The result arrives later through either OnCreatedRoom or OnPhotonCreateRoomFailed.
        PhotonNetwork.CreateRoom(NetworkController.gameName, true, true, NetworkController.main.maxPlayers, custProps, customPropsForLobby);

		//we must wait for the event about the room creation, OnCreatedRoom. Then we should join the just-created room
	}
	
	//performed by the client
    public static void StartClientConnection(RoomInfo room, string passwd)
    {
        // Photon message dispatch is paused while the level loads. OnLevelWasLoaded re-enables it
        // after calling JoinRoom.
        PhotonNetwork.isMessageQueueRunning = false;
        NetworkController.password = passwd;
        GlobalState.DoNetworking = true;
        
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		//cache the room info so we can connect to it later
		NetworkController.room = room;
		questAlert.StartCoroutine(questAlert.ShowAlert(4));
		
		GameObject.Find("Theme-Music").transform.parent = null;
		
		startServer = false;
		
		//grab custom properties off of the room object
		ExitGames.Client.Photon.Hashtable custProps = room.customProperties;
        
		// A missing or non-numeric property makes int.Parse throw here and in the parses below.
		int tod = int.Parse(custProps["time_of_day"] as string);

		int chatType = int.Parse(custProps["chat_type"] as string);

		// A value of 0 selects Free and 1 selects SoloFindMate. Any other number, for example 2,
		// selects RaisePups.
		int gameType = int.Parse((custProps["game_type"] as string));
		switch (gameType) {
			case 0:
				multiplayerGameType = MultiplayerGameType.Free;
				break;
			case 1:
				multiplayerGameType = MultiplayerGameType.SoloFindMate;
				break;
			default:
				multiplayerGameType = MultiplayerGameType.RaisePups;
				break;
		}
		
		mainGameLevel = int.Parse((custProps["level_to_load"] as string));

		location = int.Parse(custProps["location"] as string);
		
		// The client takes the room's own limit rather than any local setting.
		main.maxPlayers = room.maxPlayers;

		//initialize time of day from host's settings
		if( tod == -1 )
		{
			tod = 1;
			Debug.LogWarning("Didn't get time of day with server info");
		}
		else
		{
			Debug.LogWarning("Got time of day " + tod + " with server info");
		}
		// Both the rest index and the next-load time are set before Loader.LoadLevel, so the scene
		// starts at the host's time of day.
		PlayerRest.TodIndexInit( tod );
		TimeOfDayManager.SetTimeOnNextLoad((TimeOfDayManager.DayTime)tod);

        // The parsed integer is cast directly to ChatMode.
        ChatModes.SetPrimaryChat((ChatMode)chatType);

        //set episode
        switch (NetworkController.mainGameLevel) {
            case 1:
            case 4:
                GlobalStated.CurrentEpisode = WQEpisode.Ep1;
                break;
            case 2:
            case 3:
                GlobalStated.CurrentEpisode = WQEpisode.Ep2;
                break;
            default:
                GlobalStated.CurrentEpisode = WQEpisode.None;
                break;
        }

        //load the level
		Loader.LoadLevel(mainGameLevel);
    }
    
	/// <summary>
	/// Every NPCPackDefinition in the scene has its GameObject name added to the Lexicon both as an
	/// entry and as a name.
	/// </summary>
	public void AddStrangerWolvesToLexicon()
	{
		//find all stranger packs in the level to advertise them to client
		
		Object[] found = FindObjectsOfType( typeof(NPCPackDefinition) );
		NPCPackDefinition[] strangers = new NPCPackDefinition[found.Length];
		for (int i = 0; i < strangers.Length; i++) {
			strangers[i] = found[i] as NPCPackDefinition;
		}
		foreach (NPCPackDefinition pack in strangers) {
			Lexicon.AddEntry( pack.name );
			Lexicon.AddName( pack.name );
		}
		
	}
	
	//disable status
	public void SetEntityStatus(CreatureFSM ent, bool stat)
	{
		// Only the skinned mesh and the animation are toggled. The GameObject stays active, so the
		// activeSelf checks in ManageEntities keep matching.
		if (ent.transform) {
			SkinnedMeshRenderer mesh = ent.GetComponentInChildren<SkinnedMeshRenderer>();
			if (mesh) mesh.enabled = stat;
			
			Animation anim = ent.GetComponentInChildren<Animation>();
			if (anim) anim.enabled = stat;
		}
	}

    //deactivates any wolf that is off-screen and farther than a certain distance away from the player
	public void ManageEntities()
    {
		// This skips null, dead and local creatures and needs main.localPlayer to be set. Active
		// creatures beyond inactiveThreshold are hidden and those within it are shown. With the
		// threshold at 100, a wolf at 120 is hidden and reappears once it is at 80.
		List<Transform> wolves = DetectionRegistry.GetCreatureTransforms(CreatureType.All);
		
		foreach (Transform trans in wolves)
		{
			CreatureFSM ent = DetectionRegistry.GetCreatureFSM(trans);

			if (ent == null || trans == main.localPlayer.transform || ent.IsDead())
				continue;
			
            if (DistanceFromLocalPlayer(trans.position) > inactiveThreshold && trans.gameObject.activeSelf)
            {
				SetEntityStatus(ent, false);
            }
            else if (DistanceFromLocalPlayer(trans.position) <= inactiveThreshold && trans.gameObject.activeSelf)
            {
				SetEntityStatus(ent, true);
            }
        }
    }

    //triggered when quest alert is closed
    public void AlertDone(int ind)
    {
        // Indices 5, 10, 11 and 25 destroy the music, unlock the cursor and return to the splash
        // screen, unless runServerOffline is set. Index 27 reopens the start window, and 28, 38
        // and 41 reopen the join window. Any other index does nothing.
        if (ind == 5 || ind == 10 || ind == 11 || ind == 25)
        {
            if (runServerOffline) return;

            Destroy(GameObject.Find("Theme-Music"));
            Screen.lockCursor = false;
            Loader.LoadSplash(true, false);
        }

		if (ind == 27)
		{
			//room creation failed, open the start game window
			FindObjectOfType<StartMultiplayerWindow>().Open();
		}
		
		if (ind == 28 || ind == 38 || ind == 41)
		{
			//on failed connection or room full, open the join game window
			FindObjectOfType<JoinMultiplayerWindow>().OpenAndDisplay();
		}
    }

    //triggered by a timeout, checks to see if local player is finished instantiating... if not shows an error and returns to splash
    public void TimeoutCheck()
    {
		// At level 0 there is no game scene to check, so the pending timeout is ignored.
		if( Application.loadedLevel == 0 )
		{
			return;
		}
        // There are two stall conditions: no local wolf exists, or its camera is still at its
        // start state. Both show alert 5, which AlertDone routes back to the splash screen.
        CreatureFSM ent = GetLocalPlayer();
		if( !ent )
        {
            print("Connection stalled -- Local player not instantiated");
            StartCoroutine((FindObjectOfType(typeof(QuestAlert)) as QuestAlert).ShowDialog(5)); //5 is alert index
            return;
        }
		
		if( ent.GetComponent<WolfCamera>().CameraAtStart() )
		{
			print("Connection stalled -- Couldn't finish initialization");
            StartCoroutine((FindObjectOfType(typeof(QuestAlert)) as QuestAlert).ShowDialog(5));
		}
        
    }

    public void IgnoreNextLoadedLevel()
    {
        ignoreLoad = true;
    }
    
    //called by the engine
	public IEnumerator OnLevelWasLoaded(int lvl)
	{
		// Unity runs this method as a coroutine, which lets the host and offline branches wait one
		// frame before spawning.
		Resources.UnloadUnusedAssets();
		
		// initialize state
		if (questAlert == null) {
			questAlert = FindObjectOfType<QuestAlert>();
			if (questAlert != null) questAlert.RegisterListener(gameObject);
		}
		
		// This returns after clearing the flag, which skips all setup and leaves
		// showingDisconnectDialog unchanged.
		if (ignoreLoad)
        {
            ignoreLoad = false;
            yield break;
        }

        localPlayer = null;

        (FindObjectOfType(typeof(QuestAlert)) as QuestAlert).RegisterListener(gameObject);

        chatWindow = TextChatController.Main;

		// The mission reference is looked up again when the previous scene's MissionFSM was
		// destroyed.
		if (!mission)
			mission = FindObjectOfType(typeof(MissionFSM)) as MissionFSM;

        //this function is called on level switch in both SP & MP...
        if (lvl > 0 && !startServer && GlobalState.DoNetworking)
        {//this last condition is added to handle the case of exiting the game but still negotiating with the server connection...
            // If Photon already reports a room, the scene is set up right away. Otherwise the
            // client joins now, and OnJoinedRoom performs the setup once the join succeeds.
            if (PhotonNetwork.room != null) //we're already connected to the room
            {
                InitSceneForNonMaster();
            }
            else
            {
                //we must be a client and just arrived in the main game scene... connect to the game room!
                PhotonNetwork.JoinRoom(room.name);

                //a timer to catch connection failures
                Invoke("TimeoutCheck", clientFailTimeout);

                //activate Photon networking messages once we're loaded
                PhotonNetwork.isMessageQueueRunning = true;
            }

        }
        else if (lvl > 0 && startServer && GlobalState.DoNetworking)
        {//we're a host server and arrived in the main game scene

			GlobalState.DoNetworking = true;
			
			mission.SetMultiPlayer();

			// disable nametag so users can create a new one
			FindObjectOfType<TogglePlayerName>().SetNametagStatus(true);

            // The game keeps running while the window is unfocused.
            Application.runInBackground = true;

            TextChatController.chatActive = false;

            PrintLine("Main game level loaded");
            PrintLine("Initializing server...");

			yield return null; //returns the server 1 frame to do stuff

			// The spring switch happens before the wolf is created, as it does in
			// InitSceneForNonMaster.
			if (NetworkController.location == 2) {
				FindObjectOfType<Ep2MissionManager>().SwitchToSpring();		
			}

            // CreateNetworkWolf also caches the result as main.localPlayer.
            GameObject wolf = CreateNetworkWolf();

            wolf.name = "WolfPlayer (Server)";
			
            // The stranger packs and the game name are registered only when the loaded level is
            // the configured main level.
            if (lvl == NetworkController.mainGameLevel)
            {
                AddStrangerWolvesToLexicon();
                Lexicon.AddEntry(NetworkController.gameName);
                Lexicon.AddName(NetworkController.gameName);
                TextChatController.Main.SetGameName(NetworkController.gameName);
			}
        }
        else if (lvl > 0 && !GlobalState.DoNetworking)
        {
            // In offline play the mission runs in single-player mode and the game pauses when
            // unfocused.
            mission.SetSinglePlayer();
			
			Application.runInBackground = false;
			
			yield return null; //returns the server 1 frame to do stuff
			
            CreateOfflineWolf();
        }
        else if (lvl == 0)
        {
            // Returning to level 0 ends the session. The flag is set before Disconnect so
            // OnDisconnectedFromPhoton stays silent.
            GlobalState.DoNetworking = false;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
			
			NetworkController.NextDisconnectOnPurpose();
            PhotonNetwork.Disconnect();
        }
        
        // This is reached by every non-ignored load, so each new scene starts able to show one
        // disconnect dialog.
        showingDisconnectDialog = false;
    }
    
	/// <summary>
	/// Online, the mate is spawned by prefab name in group 0. Offline, it is a local copy that must
	/// be registered with the compass immediately.
	/// </summary>
	public static GameObject CreateWolfMate(Vector3 pos, Quaternion rot)
	{
		GameObject mate = null;
		if( GlobalState.DoNetworking )
		{
			mate = PhotonNetwork.Instantiate("Prefabs/"+main.wolfMate.name, pos, rot, 0);
		}
        else
        {
			mate = Instantiate(main.wolfMate, pos, rot) as GameObject;

			//since this is a client-side wolf, we must manally register it for tracking right away...
			(FindObjectOfType(typeof(CompassController)) as CompassController).RegisterMate( mate.transform );
		}
		
		return mate;
	}

    public GameObject CreateOfflineWolf()
    {
        // This requires a scene object named WolfPlayerSpawn; without one, the .transform access
        // throws.
        Transform spawn = GameObject.Find("WolfPlayerSpawn").transform;
        GameObject wolf = Instantiate(wolfGhost, spawn.position, spawn.rotation) as GameObject;

        // Both compass components follow the new wolf, and WolfMeters uses it as the player wolf.
        // CreateNetworkWolf repeats these steps.
        CompassController.main.SetTrackByObject(wolf);
        CompassRotate.main.SetTrackByObject(wolf.transform.Find("CompassDirection"));

		//set the player wolf for keeping track of stinky areas
		(FindObjectOfType(typeof(WolfMeters)) as WolfMeters).SetPlayerWolf( wolf );
        
        return wolf;
    }

    public GameObject CreateNetworkWolf()
    {
        Transform spawn = GameObject.Find("WolfPlayerSpawn").transform;
        // The offset uses the room's player count minus one. For example, with 2 players and
        // spawnMoveRightPerWolf at 1.5, the wolf appears 1.5 units right of the spawn point.
        GameObject wolf = PhotonNetwork.Instantiate("Prefabs/" + wolfGhost.name, spawn.position + spawn.right * spawnMoveRightPerWolf * (float)(PhotonNetwork.room.playerCount - 1), spawn.rotation, 0);

        CompassController.main.SetTrackByObject(wolf);
        CompassRotate.main.SetTrackByObject(wolf.transform.Find("CompassDirection"));

		//set the player wolf for keeping track of stinky areas
		(FindObjectOfType(typeof(WolfMeters)) as WolfMeters).SetPlayerWolf( wolf );

        QuestAlert qa = FindObjectOfType<QuestAlert>();
        // RaisePups shows dialog 23. Otherwise, level 3 shows dialog 30 and any other level shows
        // dialog 3.
        StartCoroutine(qa.ShowDialog(multiplayerGameType == MultiplayerGameType.RaisePups ? 23 : (Application.loadedLevel == 3 ? 30 : 3)));

        // The tutorial is shown only when the current chat mode uses voice.
        if (ChatModes.UsesVoiceChat) StartCoroutine(qa.ShowTutorial(34));

        // The instantiating client owns this wolf, so it is cached as the local player without a
        // search.
        main.localPlayer = wolf.GetComponent<CreatureFSM>(); //it's us!!

        return wolf;
    }

    //called when the game quits... closes the server if you are the host
    public void OnApplicationQuit()
    {
        // Only the master client disconnects on quit, and it flags the disconnect as intentional
        // first.
        if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
        {
            NetworkController.NextDisconnectOnPurpose();
            PhotonNetwork.Disconnect();
        }
    }

    //Called when this gameObject is ready to go
    public void Start()
    {
        PhotonNetwork.sendRate = sendRateOnRPCs;
        PhotonNetwork.sendRateOnSerialize = sendRateOnSerialize;
        // This runs before the duplicate check, but a duplicate is destroyed right after, so only
        // `main` persists.
        DontDestroyOnLoad(gameObject);

        if (questAlert == null)
        {
            questAlert = FindObjectOfType<QuestAlert>();
            // The first scene must contain a QuestAlert, because this dereferences it without a
            // null check.
            questAlert.RegisterListener(gameObject);
        }
		
        chatWindow = TextChatController.Main;
        phraseChatController = FindObjectOfType<PhraseChatController>();

        // Every instance begins in offline mode until StartServer or StartClientConnection turns
        // networking on.
        GlobalState.DoNetworking = false;

        // The first instance becomes `main`, and any later one destroys its own GameObject.
        if (main != null && main != this)
        {//already have a loaded object
            Destroy(gameObject);
        }
        else
        {
            main = this;
        }

        mission = FindObjectOfType(typeof(MissionFSM)) as MissionFSM;

        otherUserNames = new Dictionary<int, string>();
    }
    
    //checks validity of setting nextDisconnectOnPurpose
    public void Update()
    {
        // Whenever Photon reports no connection the flag is dropped, so it only covers a
        // disconnect that starts while connected.
        if (!PhotonNetwork.connected) NetworkController.nextDisconnectOnPurpose = false;

        //automatically spawn a wolf mate when we press F12...
        if (Application.isEditor && Input.GetKeyDown(KeyCode.F12))
        {
            print("Creating mate");

            // In the editor, F12 spawns a mate 5 units in front of the WolfWalker singleton,
            // facing the same direction.
            WolfWalker.singleton.mate = CreateWolfMate(WolfWalker.singleton.transform.position + WolfWalker.singleton.transform.TransformDirection(Vector3.forward) * 5.0f, WolfWalker.singleton.transform.rotation);


            Physiology mateStats = WolfWalker.singleton.mate.GetComponent<Physiology>();
            Physiology playerStats = WolfWalker.singleton.GetComponent<Physiology>();

            // The test mate is always the opposite sex to the player.
            mateStats.sex = (playerStats.sex == Sex.Male) ? Sex.Female : Sex.Male;

            mateStats.ProperName = "Test mate";

            WolfPelts pelts = mateStats.GetComponentInChildren<WolfPelts>();
            pelts.SetPeltColor(Color.black, mateStats.transform);
            pelts.SetPeltTexture(0, 2, mateStats.transform);
        }
        
        // Holding S and RightShift while pressing Y toggles the send-rate panel. The cursor stays
        // unlocked while the panel is open.
        if (Input.GetKey(KeyCode.S) && Input.GetKey(KeyCode.RightShift) && Input.GetKeyDown(KeyCode.Y))
        {
            adjustSendRate = !adjustSendRate;
			
			if( adjustSendRate )
				WindowManager.UnlockCursor();
			else
				WindowManager.RelockCursor();
        }
    }

    public void OnGUI()
    {
        if (adjustSendRate)
        {
            GUILayout.BeginArea(new Rect(50.0f, 50.0f, 200.0f, 70.0f));
            GUILayout.BeginHorizontal("box");
            GUILayout.Label("Send rate:");
            if( GUILayout.Button("-", "box") )
            {
                // The rate moves in steps of 5 and is clamped to 5 through 20. Pressing minus at 5
                // stays at 5, and pressing plus at 20 stays at 20.
                PhotonNetwork.sendRate = Mathf.Max(5, PhotonNetwork.sendRate - 5);
                PhotonNetwork.sendRateOnSerialize = PhotonNetwork.sendRate;
            }
            GUILayout.Label(PhotonNetwork.sendRate.ToString());
            if( GUILayout.Button("+", "box") )
            {
                PhotonNetwork.sendRate = Mathf.Min(20, PhotonNetwork.sendRate + 5);
                PhotonNetwork.sendRateOnSerialize = PhotonNetwork.sendRate;
            }
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }
	
	public IEnumerator PostStats(bool isServer)
	{
		// The device strings are URL-escaped. The bools format as True or False, and n is
		// maxPlayers plus one. The response is never read after the request completes.
		WWW www = new WWW(statsURL + "?gdev=" + WWW.EscapeURL(SystemInfo.graphicsDeviceName)
						+ "&gver=" + WWW.EscapeURL(SystemInfo.graphicsDeviceVersion)
						+ "&s=" + isServer
						+ "&p=" + privateFlag
						+ "&n=" + (main.maxPlayers + 1));
		yield return www;
	}

    //prints a line of text to the chat window
    public void PrintLine(string msg)
    {
        // Phrase chat is re-found lazily. Text goes to phrase chat when the mode uses it and one
        // exists, otherwise to the text chat window. If neither exists, the message is dropped.
        if (!phraseChatController) phraseChatController = FindObjectOfType<PhraseChatController>();
        if (ChatModes.UsesPhraseChat && phraseChatController)
            phraseChatController.PrintLine(msg, false);
        else if (chatWindow)
            chatWindow.println(msg, false);
    }
    
    #region DisconnectionNotices
    public void OnPhotonPlayerConnected( PhotonPlayer player )
    {
    }

    /// <summary>
    /// The disconnect is flagged as intentional so that only dialog 27 appears, and AlertDone maps
    /// that dialog to reopening the start window.
    /// </summary>
    public void OnPhotonCreateRoomFailed()
    {
        NetworkController.NextDisconnectOnPurpose();
        PhotonNetwork.Disconnect();
        questAlert.StartCoroutine(questAlert.ShowDialog(27));
        questAlert.Close(false, true);
    }

    /// <summary>
    /// This runs on the host only. The wolf name is registered and sent to the others as a buffered
    /// RPC so later joiners receive it too. In a private game the user slot is empty, which makes
    /// OnServerInfo print the wolf name instead.
    /// </summary>
    public void OnCreatedRoom()
    {
        Lexicon.AddEntry(NetworkController.localWolfName);
        Lexicon.AddName(NetworkController.localWolfName);

        PrintLine("Server initialized and ready");
        
        //broadcast server info to other players connected to the room
        if (!privateFlag)
        {
            photonView.RPC("OnServerInfo", PhotonTargets.OthersBuffered, NetworkController.localWolfName, NetworkController.localWolfName);
        } else
        {
            photonView.RPC("OnServerInfo", PhotonTargets.OthersBuffered, NetworkController.localWolfName, string.Empty);
        }

		// The level loads after the RPC is queued, and the load then takes the host branch of
		// OnLevelWasLoaded.
		StartCoroutine(PostStats(true));
		
		//loads the specified game scene
		Loader.LoadLevel(NetworkController.mainGameLevel);
    }

	public static void NextDisconnectOnPurpose()
	{
        Debug.Log("DC: NextDisconnectOnPurpose");
		NetworkController.nextDisconnectOnPurpose = true;
	}

    public static void SetShowingDisconnectDialog(bool showingDisconnectDialog)
    {
        NetworkController.showingDisconnectDialog = showingDisconnectDialog;
    }

    /// <summary>
    /// The wolf owned by the leaving player's ID supplies the display name, with the last match
    /// winning and "No name" as the fallback. A stored username is appended after "@". Waiting one
    /// frame lets the message print before the host destroys that player's objects and buffered
    /// RPCs.
    /// </summary>
    public IEnumerator OnPhotonPlayerDisconnected( PhotonPlayer player )
    {
        //we must print the name of the user who left
        string nm = null;
        foreach (CreatureFSM wolf in NetworkController.GetPlayers())
        {
            if (wolf.photonView.ownerId == player.ID) 
            {
                nm = wolf.GetPhysiology().ProperName;
            }
        }

        if (nm == null) nm = "No name";

        string userName = otherUserNames.ContainsKey(player.ID) ? otherUserNames[(player.ID)] : null;

        if (!string.IsNullOrEmpty(userName))
        {
            nm += "@" + userName;
        }

        PrintLine(nm + " has left the game.");

        yield return null;
        
        //only the host must take care of removing the player's updates
        if (PhotonNetwork.connected && PhotonNetwork.isMasterClient) 
        {
            PhotonNetwork.DestroyPlayerObjects(player);
            PhotonNetwork.RemoveRPCs(player);
        }
    }

    //host wolf has left the game... display a dialog then disconnect
    public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        // A master switch means the original host is gone. Dialog 11, which AlertDone routes to
        // the splash screen, is shown once. The disconnect is flagged so no second dialog follows,
        // and time is frozen.
        if (!showingDisconnectDialog)
        {
            showingDisconnectDialog = true;
            questAlert.StartCoroutine(questAlert.ShowDialog(11));
        }
        NetworkController.NextDisconnectOnPurpose();
        PhotonNetwork.Disconnect();
		Time.timeScale = 0.0f;
    }
    #endregion
    #region RoomFunctions

    /// <summary>
    /// A non-empty user value adds only the user entry and prints nothing. An empty or null value
    /// prints the host's wolf name. The wolf name is always added.
    /// </summary>
    [RPC]
    public void OnServerInfo(string serverWolf, string serverUser)
    {
        if (serverUser != string.Empty && serverUser != null)
        {
            Lexicon.AddEntry(serverUser);
        } else
        {
            PrintLine("Server hosted by wolf: " + serverWolf);
        }
        Lexicon.AddEntry(serverWolf);
        Lexicon.AddName(serverWolf);
    }

    //triggered when this wolf has joined a room
    public void OnJoinedRoom()
    {
        //we're a client and just joined a room -- we've got to launch the game scene...
        if (!PhotonNetwork.isMasterClient)
        {
            // Only non-master clients run this setup. The master is the room creator and is
            // handled through OnCreatedRoom and the host level-load branch.
            InitSceneForNonMaster();

            //add in the game name and local ID before we send info to other players
            Lexicon.AddEntry(room.name);
            Lexicon.AddName(room.name);
            Lexicon.AddEntry(NetworkController.localWolfName);
            Lexicon.AddName(NetworkController.localWolfName);

            AddStrangerWolvesToLexicon();
            
            // Only an authenticated Combu user sends a username. The empty string makes
            // OnRegisterClientData skip the "@" suffix.
            string combuUserName = (CombuManager.localUser != null && CombuManager.localUser.authenticated) ? CombuManager.localUser.userName : string.Empty;

            if (!privateFlag)
            {
                // AllBuffered delivers the registration to the sender as well and replays it to
                // players who join later.
                photonView.RPC("OnRegisterClientData", PhotonTargets.AllBuffered, PhotonNetwork.player, NetworkController.localWolfName, combuUserName);
            } else
            {
                photonView.RPC("OnRegisterClientData", PhotonTargets.AllBuffered, PhotonNetwork.player, NetworkController.localWolfName, combuUserName);
            }
        }
    }

    /// <summary>
    /// This is the client counterpart of the host branch in OnLevelWasLoaded, and it needs the
    /// cached room for the game name.
    /// </summary>
    private void InitSceneForNonMaster()
    {
        GlobalState.DoNetworking = true;
        
        TextChatController.chatActive = false;

		mission.SetMultiPlayer();

        // disable nametag so users can create a new one
        FindObjectOfType<TogglePlayerName>().SetNametagStatus(true);

        Application.runInBackground = true;
        lastError = NetworkConnectionError.NoError;

        TextChatController.Main.SetGameName(room.name);

		if (location == 2) {
			FindObjectOfType<Ep2MissionManager>().SwitchToSpring();
		}

		// CreateNetworkWolf caches the result as main.localPlayer and shows the welcome dialog.
		GameObject wolf = CreateNetworkWolf();
        
        wolf.name = "WolfPlayer (Client)";

		StartCoroutine(PostStats(false));
    }

    //show the player a notice that something wrong has happened... master client leaves
    public void OnDisconnectedFromPhoton()
    {
        Debug.Log("DC: OnDisconnectedFromPhoton: nextDisconnectOnPurpose: " + nextDisconnectOnPurpose + ", showingDisconnectDialog: " + showingDisconnectDialog + ", questAlert.enabled: " + questAlert.enabled);

        // An intentional disconnect consumes the flag exactly once.
        if (nextDisconnectOnPurpose)
        {
            nextDisconnectOnPurpose = false;
            return;
        }

        // The first unplanned disconnect closes any open alert and shows dialog 25, which returns
        // to the splash screen. Time is frozen in every case.
        if (!showingDisconnectDialog)
        {
            showingDisconnectDialog = true;
            if (questAlert.enabled)
                questAlert.Close(false, false);
            questAlert.StartCoroutine(questAlert.ShowDialog(25));
        }

		Time.timeScale = 0.0f;
    }
    #endregion
    #region ServerClientFuncs
    //triggered by the server... the client first registers their local wolf name and COMBU username with the server, then this function is called to trigger
    //the server to broadcast this information to all other clients
    [RPC]
    public void OnRegisterClientData(PhotonPlayer player, string nm, string userName)
    {
        // Entries are keyed by Photon ID, so a repeated registration for the same ID overwrites
        // the earlier one.
        otherUserNames[player.ID] = userName;

        // A wolf named Ash whose user is player1 is shown as "Ash@player1". An empty username
        // leaves the wolf name unchanged.
        if (userName != string.Empty)
        {
            nm += "@" + userName;
        }

        // Both branches print the join message, but only a public game also adds the bare username
        // to the Lexicon.
        if (privateFlag)
        {//since a data message isn't broadcast, we must actually print to the chat window
            PrintLine(nm + " has entered the game.");
        } else
        {
            PrintLine(nm + " has entered the game");
            Lexicon.AddEntry(userName);
            Lexicon.AddName(userName);   
        }

		// The combined name is always added to the Lexicon, whichever branch ran above.
		Lexicon.AddEntry(nm);
        Lexicon.AddName(nm);
    }
    #endregion
}
