using System;
using System.Collections.Generic;
using UnityEngine;

public class Ep2ExperienceLevels_
{
	public int unlockFourthDen = 60000;
	public int canNamePups = 10000;
	public int whitePup = 50000;
}

public class Ep2MissionManager : Photon.MonoBehaviour
{
    public delegate bool ReturnBool();
	
	LandscapeQualityManager landscapeQualityManager;

	Ep2Mission currentMission;

	public Ep2ExperienceLevels experienceLevels;

	public static ReturnBool TutorialsOn;

	string registeredDen;
	
	bool jumpStarted;
	bool exitAfterJumpStart;

	/// <summary>
	/// Reset to 0 by Shutdown.
	/// </summary>
	public static float GameStartTime;
	bool loadedIntoFinalJourney = false;
	
	List<Transform > elkHuntingGrounds = new List<Transform >();
	
	public Ep2MissionManager() : base() {}

	public void Awake()
	{
		landscapeQualityManager = LandscapeQualityManager.Main;
	}
	
	public static bool IsFromCattleRanch {get; set;}
	
	static Ep2MissionManager main = null;
	public static Ep2MissionManager Main
	{
		get
		{
			if(main == null)
			{
				// The lookup is cached. Shutdown clears the cache so a new scene can find its own
				// manager.
				main = GameObject.FindObjectOfType(typeof(Ep2MissionManager)) as Ep2MissionManager;
			}
			return main;
		}
	}

	public static void Shutdown()
	{
		GameStartTime = 0;
		main = null;
		PupManager.Shutdown();
	}

	/// <summary>
	/// This uses the cached field directly, not Main. It fails if Main has not been read since
	/// startup or since Shutdown.
	/// </summary>
	public static Ep2Mission CurrentMission
	{
		get
		{
			return main.currentMission;
		}
		set
		{
			main.currentMission = value;
		}
	}

	public static bool CanNamePups
	{
		get
		{
			// The comparison is strict: experience exactly equal to the threshold does not
			// qualify.
			return (Physiology.GetHighestExperience () > Main.experienceLevels.canNamePups);
		}
	}

	public static bool CanColorPup
	{
		get
		{
			return (Physiology.GetHighestExperience () > Main.experienceLevels.whitePup);
		}
	}

	void NoDenFound(string value)
	{
		FindDenMission.Main.UnlockMission(  );
		
		// Although there's no dens yet, we are now ready to
		// start handling cub issues.
		// This allows GameCompass and ProcessingTab to not
		// NullReferenceException on stuff like findActivePups.
		PupManager.Initialized = true;
	}

	public static string RegisteredDen
	{
		get
		{
			return Main.registeredDen;
		}
		set
		{
			Main.SetRegisteredDenInst(value);
		}
	}

	[RPC]
	public void SetRegisteredDenInst(string denName)
	{
		// Early missions (like not finding a den id'ed by its name) leave registeredDen set to null,
		// which leaves CurrentMission locked and the game giving the impression it's hung.
		// Result: Unlock FindDenMission.

		// FindObject(Name) does not work on disabled game objects.
		
		GameObject denObject = null;
		GameObject dens = GameObject.Find("Dens");
		// Searches the children of "Dens" by name because inactive objects cannot be found by
		// name. If several children match, the last one wins.
		foreach(Transform t in dens.transform)
		{
			if(t.name.Equals(denName))
			{
				denObject = t.gameObject;
			}
		}
		
		if(denObject != null)
		{
			Den denComponent = (Den) denObject.GetComponent(typeof(Den));
			// Sometimes the great caverns has a null den here
			if(denComponent == null){
				// If the den is missing or has no Den component, registeredDen keeps its old value
				// and Find Den is unlocked instead.
				NoDenFound(denName);
			} else {

				FindDenMission.SetDenSite( denComponent );
				registeredDen = denName;
			}
		}
		else
		{
			NoDenFound(denName);
		}
		
		// Only the master client forwards the call. Buffering it means players who join later also
		// receive the den.
		if(GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
		{
			photonView.RPC("SetRegisteredDenInst", PhotonTargets.OthersBuffered, denName);
		}
	}


	public static void RegisterElkHuntingGrounds(Transform eht)
	{
		Main.elkHuntingGrounds.Add(eht);
	}
	
	void ExperienceUpdated()
	{
		// Runs on every experience change. Dens that are already active get activated again.
		if( Physiology.GetHighestExperience() > Main.experienceLevels.unlockFourthDen )
		{
			// iterate through all dens and unlock 4th den on each home den
			foreach( Den den in Den.DenRegistry )
			{
				if( den.unlockableDenSite )
				{
					den.ActivateDenSite();
				}
			}
		}
	}

	/// <summary>
	/// Jumps to point (5/9/2012)
	/// </summary>
	public static void JumpStart()
	{
		Main.JumpStartInst();
	}

	/// <summary>
	/// Jumps to point (5/9/2012)
	/// </summary>
	void JumpStartInst()
	{
		GameStartTime = Time.time;
		
		if( ! CattleRanchMission.Main.MissionIsUnlocked )
		{
			CattleRanchMission.DisableCompassMarker();
		}
		
		// Networked games other than pup raising, and clients that are not the master, stop here.
		// Only the authority drives the missions.
		if( GlobalState.DoNetworking && ( NetworkController.multiplayerGameType != MultiplayerGameType.RaisePups || PhotonNetwork.isNonMasterClientInRoom ) )
		{
			return;
		}
		
		FinalJourneyMission.DisableJourneyDestination();
		
		Physiology.SubscribeToExp( ExperienceUpdated );
		// Called once directly so experience earned before subscribing is also checked.
		ExperienceUpdated();
		
		exitAfterJumpStart = false;
		if( ! FindDenMission.Main.MissionIsUnlocked )
		{
			FindDenMission.Main.UnlockMission(  );
		}

		// Kludge for restoring coming out of FinalJourneyMission.
		// If you reload the game while (or after?) playing FinalJourney, CattleRanchMission is registered as
		// the current mission. But CattleRanchMission MissionIsActive = false so
		// MissionExecute won't execute. So CattleRanchMission will never be forced to Exit. So the game
		// will hang on SelectNextMission. We need to force it to exit MissionExit() ... from...
		if(	CurrentMission == CattleRanchMission.Main ){
			Debug.LogWarning("Cattle Ranch Mission active at start");
			exitAfterJumpStart = true;
		}
		
		Time.timeScale = 1;
		jumpStarted = true;
	}

	public static string EncodedMissionStatus
	{
		get{
			return Main.GetEncodedMissionStatus();
		}
		set{
			Main.SetEncodedMissionStatus(value);
		}
	}
	
	/// <summary>
	/// Builds one character per mission in fixed order, with "*" at the end. Any mission that is
	/// neither unlocked nor exited repeats the previous letter. For example, only Find Den unlocked
	/// gives "ffffff" plus a final "f".
	/// </summary>
	string GetEncodedMissionStatus()
	{
		/*
		 * f t m d g j *
		 * F T M D G J
		 * 
		 * Capital letters represent missions that have been completed.
		 * Lowercase letters represent previously-completed missions that are unlocked for replaying.
		 * To resume where the player last left off, use lowercase.
		 * To disable the ability to re-do a previous mission, use uppercase.
		 * 
		 * Asterisk represents Final Journey mission in progress.
		 * Having a J or Jj with no * means that the journey has not yet started.
		 */

		string encoded = string.Empty;
		string letter = string.Empty;
		
		// FIND DEN
		if( FindDenMission.Main.MissionIsUnlocked )
		{
			letter = "f";
		}
		if( FindDenMission.Main.MissionHasExitedOnce )
		{
			letter = "F";
		}
		
		encoded = letter;
		
		// TRAIN PUPS
		if( TrainPupsMission.Main.MissionIsUnlocked )
		{
			letter = "t";
		}
		if( TrainPupsMission.Main.MissionHasExitedOnce )
		{
			letter = "T";
		}
		
		encoded += letter;
		
		// MARK TERRITORY
		if( MarkTerritoryMission.Main.MissionIsUnlocked )
		{
			letter = "m";
		}
		if( MarkTerritoryMission.Main.MissionHasExitedOnce )
		{
			letter = "M";
		}
		
		encoded += letter;
		
		// DEFEND DEN
		if( DefendDenMission.Main.MissionIsUnlocked )
		{
			letter = "d";
		}
		if( DefendDenMission.Main.MissionHasExitedOnce )
		{
			letter = "D";
		}
		
		encoded += letter;
		
		// GROW PUPS
		if( GrowPupsMission.Main.MissionIsUnlocked )
		{
			letter = "g";
		}
		if( GrowPupsMission.Main.MissionHasExitedOnce )
		{
			letter = "G";
		}
		
		encoded += letter;
		
		// FINAL JOURNEY
		if( FinalJourneyMission.Main.MissionIsUnlocked )
		{
			letter = "j";
		}
		if( FinalJourneyMission.Main.MissionHasExitedOnce )
		{
			letter = "J";
		}
		
		encoded += letter;
		
		if( FinalJourneyMission.Main.MissionIsActive )
		{
			letter = "*";
		}
		
		// Appended even when the journey is inactive, so the result is always seven characters.
		// The last one repeats the previous letter.
		encoded += letter;
		
		return encoded;
	}
	
	void SetEncodedMissionStatus( string status )
	{
		loadedIntoFinalJourney = false;
		
		// An empty status restores nothing and leaves every mission as it was.
		if( status == null )
		{
			status = string.Empty;
		}
		
		// Lowercase is checked first, so a string holding both cases takes the lowercase branch
		// and the mission is not marked as exited.
		if( status.Contains("f") )
		{
			FindDenMission.Main.UnlockMission();
		}
		else if( status.Contains("F") )
		{
			FindDenMission.Main.UnlockMission();
			FindDenMission.Main.MissionHasExitedOnce = true;
		}
		
		if( status.Contains("t") )
		{
			TrainPupsMission.Main.UnlockMission();
		}
		else if( status.Contains("T") )
		{
			TrainPupsMission.Main.UnlockMission();
			TrainPupsMission.Main.MissionHasExitedOnce = true;
			
			// Enabling the marker here at least partially resolves FDM #11604:
			// Following a crash during Find Den (Exploration), when the marker
			// reappears at the Cattle Ranch, Den HUD still directs the player
			// to the next Find Den destination.
			
			// Fix is not perfect when joining a game in that state.
			
			CattleRanchMission.Main.ShowCompassMarker();
			CattleRanchMission.Main.MissionIsUnlocked = true;
		}
		
		if( status.Contains("m") )
		{
			MarkTerritoryMission.Main.UnlockMission();
		}
		else if( status.Contains("M") )
		{
			MarkTerritoryMission.Main.UnlockMission();
			MarkTerritoryMission.Main.MissionHasExitedOnce = true;
			
			FindDenMission.InstantiatePups( true );
		}
		
		if( status.Contains("d") )
		{
			DefendDenMission.Main.UnlockMission();
		}
		else if( status.Contains("D") )
		{
			DefendDenMission.Main.UnlockMission();
			DefendDenMission.Main.MissionHasExitedOnce = true;
		}
		
		if( status.Contains("g") )
		{
			GrowPupsMission.Main.UnlockMission();
		}
		else if( status.Contains("G") )
		{
			GrowPupsMission.Main.UnlockMission();
			GrowPupsMission.Main.MissionHasExitedOnce = true;
		}
		
		// Only the lowercase "j" marks a load into the final journey, which lets SelectNextMission
		// set that mission up again.
		if( status.Contains("j") )
		{
			FinalJourneyMission.Main.UnlockMission();
			
			loadedIntoFinalJourney = true;
		}
		else if( status.Contains("J") )
		{
			FinalJourneyMission.Main.UnlockMission();
			FinalJourneyMission.Main.MissionHasExitedOnce = true;
		}
		
		if( status.Contains("*") )
		{
			// Re-inits GUI without dialog. It can't start the mission because of CurrentMission being null.
			FinalJourneyMission.Main.InitGUIFinished( true );
		}
		
		// Cleared so the next update picks a mission based on the restored flags.
		currentMission = null;
		
		// Runs only when the restored state falls between Train Pups and Defend Den.
		if( TrainPupsMission.Main.MissionIsUnlocked && ! DefendDenMission.Main.MissionIsUnlocked )
		{
			LandscapeQualityManager.Main.SwitchToSpringTerrain( false );
			
			// This is last in case DefendDenMission initializes the terrain
			TrainPupsMission.Main.SkipWolfPositioning();
			TrainPupsMission.Main.InitGUIFinished( true );
		}
	}

	public static bool LoadedFinalJourney
	{
		get
		{
			return Main.loadedIntoFinalJourney;
		}
		private set
		{
		}
	}
	
	[RPC]
	public void SwitchToSpring()
	{
		landscapeQualityManager.SwitchToSpringTerrain(true);
		
		if( GlobalState.DoNetworking && PhotonNetwork.isMasterClient )
		{
			photonView.RPC( "SwitchToSpring", PhotonTargets.OthersBuffered );
		}
	}

	void SelectNextMission()
	{
		if(FinalJourneyMission.Main.JourneyComplete){
			Debug.LogWarning("Finished final journey mission");
		} else if( GrowPupsMission.Main.MissionHasExitedOnce )
		{
			// Final Journey is set up only when it is still locked or was just loaded. Otherwise
			// no mission is chosen.
			if( ! FinalJourneyMission.Main.MissionIsUnlocked || loadedIntoFinalJourney )
			{
				// If Grow Pups exited once, it's already been executed at least once.
				SetMission( FinalJourneyMission.Main );
			}
		}
		else if( DefendDenMission.Main.MissionHasExitedOnce )
		{
			SetMission( GrowPupsMission.Main );
		}
		else if( TrainPupsMission.Main.MissionHasExitedOnce )
		{
			SetMission( DefendDenMission.Main );
		}
		else if( MarkTerritoryMission.Main.MissionHasExitedOnce )
		{
			FindDenMission.InstantiatePups( false );
			SetMission( TrainPupsMission.Main );
		}
		else if( FindDenMission.Main.MissionHasExitedOnce )
		{
			SetMission( MarkTerritoryMission.Main );
		}
		else if( FindDenMission.Main.MissionIsUnlocked )
		{
			SetMission( FindDenMission.Main );
		}
		
		// Called on every selection once Train Pups is unlocked. Each call buffers another network
		// message on the master.
		if( TrainPupsMission.Main.MissionIsUnlocked )
		{
			SwitchToSpring();
		}
	}

	void SetMission(Ep2Mission m)
	{
		currentMission = m;
		// The mission is unlocked before setup so its registered components are enabled first.
		m.UnlockMission();
		m.MissionSetup();
	}

	/// <summary>
	/// Lowers the player's experience by ten percent when playing offline,
	/// then reloads the pups autosave of the local player.
	/// </summary>
	public static void ResetToTrainPups()
	{
		Main.ResetToTrainPupsInst();
	}

	void ResetToTrainPupsInst()
	{
		if( ! GlobalState.DoNetworking )
		{
			// Truncates toward zero. For example, 1234 experience becomes 1110.
			int playerScore = (int) ( PupManager.LocalPlayer.GetPhysiology().Experience * 0.9f );
			PupManager.LocalPlayer.GetPhysiology().Experience = playerScore;
		}
		
		// The save is named from the local player's proper name, so it must match the autosave
		// naming.
		string saveName = "Autosave-pups-" + NetworkController.GetLocalPlayer().GetPhysiology().ProperName + ".wolfquest";

		StartCoroutine( SaveUtil.LoadSaveWithName( saveName ) );
	}

	void MissionMaintenanceUpdate()
	{
		// Runs territory upkeep only after the first 10 seconds of play.
		if(	Time.time > 10 && MarkTerritoryMission.Main.MissionIsUnlocked && ! FinalJourneyMission.Main.MissionIsActive && ! FinalJourneyMission.Main.MissionIsActive )
		{
			MarkTerritoryMission.Main.MissionUpdate();
		}
	}

	public static void UpdateEp2Missions()
	{
		Main.UpdateEp2MissionsInst();
	}
	
	void UpdateEp2MissionsInst()
	{
		if( GlobalState.DoNetworking && ( NetworkController.multiplayerGameType != MultiplayerGameType.RaisePups || PhotonNetwork.isNonMasterClientInRoom ) )
		{
			return;
		}
		
		if( ! jumpStarted )
		{
			return;
		}
		
		if( exitAfterJumpStart )
		{
			exitAfterJumpStart = false;
			// Assumes a current mission exists. JumpStart sets this flag only when the cattle
			// ranch mission is current.
			currentMission.MissionExit();
		}
		
		if( currentMission != null && currentMission.MissionIsActive )
		{
			currentMission.MissionExecute();
		}
		else if( currentMission == FinalJourneyMission.Main && ! currentMission.MissionIsActive )
		{
			// Only checks objectives if Exploration/Journey hasn't started.
			// If not for this, there'd be a pause after walking through the portal to get to the final journey.
			FinalJourneyMission.ExecuteBeforeJourney();
		}
		else if( currentMission == null )
		{
			SelectNextMission();
		}

		MissionMaintenanceUpdate();
	}

	public static void StartCattleRanch()
	{
		CattleRanchMission.Main.MissionSetup();
		// Setup runs before the mission becomes current.
		Main.currentMission = CattleRanchMission.Main;
	}
	
	public static void StrangerWolfFailure()
	{
		GameObject player = GameObject.FindWithTag("Player");
		TerritoryWedge tw = PupManager.Den.Territory.GetWedge( player.transform.position );
		
		if( tw != null )
		{
			// Halves the quality of the territory wedge at the player's position. Nothing happens
			// outside any wedge.
			tw.MultiplyQualityBy( 0.5f );
		}
		MarkTerritoryMission.Main.RegisterStrangerFailure( player.transform );
	}
	
	public static void StrangerWolfSuccess()
	{
		GameObject player = GameObject.FindWithTag("Player");
		
		MarkTerritoryMission.Main.RegisterStrangerSuccess( player.transform );
	}

	public static void GameCompleted()
	{
		Loader.LoadSplash( true, true );
	}
	
}
