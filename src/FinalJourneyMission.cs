/*
 * Runs the final journey mission. Starting the journey moves the territory zones, hides the den
 * and cattle-sphere landmarks, shows the rendezvous landmark and changes the music. A networked
 * master replays the start to the other clients as a buffered RPC. Rendezvous trigger events move
 * dialogProgression from None through FetchFamily to Howl. MissionUpdate then completes the
 * mission once every counted family member is within zoneRadius and at least one pup is alive.
 * Landmark, icon and GUI behaviour comes through static delegates that other code assigns. They
 * are invoked without null checks, so they must be set before the journey starts or completes.
 */
using UnityEngine;

public class FinalJourneyMission : Ep2Mission
{
	public SourceAndDestination_[] ZonesToMove;

	public ZoneKicks_[] StrangerZonePlayerExits;
	
	public CreatureFSM strangerWolfBoidPrefab;
	public float strangerSpawnDistance = 10.0f;
	
	public AudioClip triumphMusic;
	public float triumphVolume;
	public bool loopMusicOnFinish;

	public float minDistanceForFinalHowl;

	public float zoneRadius;

	public GameObject cattleEntrySphere;
	
	/// <summary>
	/// Cached by Main on first access and cleared in OnDisable, so the next access searches the
	/// scene again.
	/// </summary>
	private static FinalJourneyMission main;
	
	private static Rendezvous rendezvous;
	public static Rendezvous Rendezvous
	{
		get
		{
			return rendezvous;
		}
		set
		{
			rendezvous = value;
		}
	}
	
	public static FinalJourneyMission Main 
	{
		get
		{
			if (FinalJourneyMission.main == null)
			{
				FinalJourneyMission.main = GameObject.FindObjectOfType<FinalJourneyMission>();
			}
			
			return FinalJourneyMission.main;
		}
	}
	
	public void OnDisable()
  	{
		FinalJourneyMission.main = null;
	}
	
	
	/// <summary>
	/// The delegate types below let other systems plug in landmark, dialog and pup actions without
	/// this class referencing them.
	/// </summary>
	public delegate void VoidDelegateGameObject(GameObject go);
	
	public delegate void VoidBoolDelegate(bool fast);
	
	public delegate void VoidDelegate();
	
	public delegate GameObject GameObjectDelegateGameObject(GameObject go);
	
	private static VoidDelegateGameObject hideLandmarkCallback;
	private static VoidDelegateGameObject showLandmarkCallback;
	
	private static VoidDelegateGameObject destroyLandmarkCallback;
	
	private static VoidDelegateGameObject hideActiveMissionIconCallback;
	
	private static GameObjectDelegateGameObject landmarkForMission;
	
	public static VoidDelegateGameObject HideLandmark { get { return hideLandmarkCallback; } set { hideLandmarkCallback = value; } }
	public static VoidDelegateGameObject ShowLandmark { get { return showLandmarkCallback; } set { showLandmarkCallback = value; } }
	public static VoidDelegateGameObject DestroyLandmark { get { return destroyLandmarkCallback; } set { destroyLandmarkCallback = value; } }
	public static VoidDelegateGameObject HideActiveMissionIcon { get { return hideActiveMissionIconCallback; } set { hideActiveMissionIconCallback = value; } }
	public static GameObjectDelegateGameObject LandmarkForMission { get { return landmarkForMission; } set { landmarkForMission = value; } }
	
	private Ep2Mission.InitGUICallback missionCanceledGuiCallback;
	public Ep2Mission.InitGUICallback MissionCanceledFunction { get { return missionCanceledGuiCallback; } set { missionCanceledGuiCallback = value; } }
	
	private string strangerTerritoryDialogText;
	public string StrangerTerritoryDialogText { get { return "Temp placeholder text"; } set { strangerTerritoryDialogText = value; } }
	private Ep2Mission.InitGUICallback strangerTerritoryGuiCallback;
	public Ep2Mission.InitGUICallback StrangerTerritoryFunction { get { return strangerTerritoryGuiCallback; } set { strangerTerritoryGuiCallback = value; } }
	
	private string triumphDialogText;
	public string TriumphDialogText { get { return "Temp placeholder text"; } set { triumphDialogText = value; } }
	private Ep2Mission.InitGUICallback triumphGuiCallback;
	/// <summary>
	/// Assigning through this setter adds the handler to the existing invocation list instead of
	/// replacing it.
	/// </summary>
	public Ep2Mission.InitGUICallback MissionTriumphFunction { get { return triumphGuiCallback; } set { triumphGuiCallback += value; } }
	
	private bool journeyComplete;
	public bool JourneyComplete { get { return journeyComplete; } set { journeyComplete = value; } }
	
	public static void StartJourney()
	{
		FinalJourneyMission.Main.StartJourneyInst();
	}
	
	[RPC]
	public void StartJourneyInst()
	{
		if (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient)
		{
			if (!this.MissionIsActive)
			{
				this.MissionSetup();
			}
			Ep2MissionManager.CurrentMission = this;
		}
		
		MarkTerritoryMission.DisableFunction();
		MoveTerritories();
		Rendezvous.EnableRendezvous();
		DisableDenIcon();
		// landmarkForMission maps a scene object to its landmark before it is hidden. The sphere
		// itself is deactivated only after its landmark is hidden.
		FinalJourneyMission.hideLandmarkCallback (
			FinalJourneyMission.landmarkForMission(cattleEntrySphere)
			);
		cattleEntrySphere.SetActive(false);
		
		showLandmarkCallback (
			FinalJourneyMission.landmarkForMission(Rendezvous.gameObject)
			);
		
		GameObject musicMan = GameObject.Find ("MusicManager");
		musicMan.GetComponent<MusicFSM>().ChangeMusic("Final Journey");

		
		// OthersBuffered replays the start for players who join later. Clients receiving the RPC
		// skip this branch, so the call does not echo back.
		if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
		{
			this.photonView.RPC("StartJourneyInst", PhotonTargets.OthersBuffered, new object[0]);
		}
	}
	
	public static void DisableJourneyDestination()
	{
		FinalJourneyMission.Main.DisableJourneyDestinationInst();
	}
	[RPC]
	public void DisableJourneyDestinationInst()
	{
		FinalJourneyMission.hideLandmarkCallback (
			FinalJourneyMission.landmarkForMission(Rendezvous.gameObject)
			);
		
		// Same master-only buffered forwarding as StartJourneyInst.
		if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
		{
			this.photonView.RPC("DisableJourneyDestinationInst", PhotonTargets.OthersBuffered, new object[0]);
		}
	}
	
	public override void SetupMission()
	{
	}
		
	private static VoidBoolDelegate setFastWater;
	public static VoidBoolDelegate SetFastWater { get { return setFastWater; } set { setFastWater = value; } }

	public static VoidDelegate strangerWarningDialog;
	public static VoidDelegate StrangerWarningDialog { get { return strangerWarningDialog; } set { strangerWarningDialog = value; } }

	private static VoidDelegate dropPup;
	public static VoidDelegate DropPup { get { return dropPup; } set { dropPup = value; } }
	private static VoidDelegate mateDropPup;
	public static VoidDelegate MateDropPup { get { return mateDropPup; } set { mateDropPup = value; } }
		
	/// <summary>
	/// Returns kicksPlayerTo of the last entry whose strangerZoneRoot matches, or null when none
	/// matches.
	/// </summary>
	private Transform GetZoneBoot(Transform forZone)
	{
		Transform toReturn = null;
		foreach (ZoneKicks_ zone in StrangerZonePlayerExits)
		{
			if (zone.strangerZoneRoot == forZone)
			{
				toReturn = zone.kicksPlayerTo;
			}
		}
		return toReturn;
	}
		
	private GameObject strangerWolf;
	
	public static void SWZoneBreached(Transform sender, Transform colliderCenter, Collider triggeredBy)
	{
		Main.SWZoneBreachedInst(sender, colliderCenter, triggeredBy);
	}
	
	private void SWZoneBreachedInst(Transform sender, Transform colliderCenter, Collider triggeredBy)
	{
		// Assumes the collider belongs to a wolf with a WolfFSM. Dialog 20 is shown only when the
		// wolf is not already turning away, so re-entering during a turn does not repeat it.
		WolfFSM wolf = triggeredBy.GetComponent<WolfFSM>();
		if (!wolf.IsTurningAway())
		{
			wolf.TurnAway(colliderCenter);
			if (dialogs == null)
			{
				dialogs = GameObject.FindObjectOfType<QuestAlert>();
			}
			dialogs.StartCoroutine(dialogs.ShowDialog(20));
		}
	}
	
	public static void SWZoneLeft(Collider triggeredBy)
	{
		triggeredBy.GetComponent<WolfFSM>().StrangerZoneExited();
	}
	
	private void MoveTerritories()
	{
		foreach (SourceAndDestination_ move in ZonesToMove)
		{
			// Each moved object is snapped to the ground below its destination marker, not placed
			// at the marker's exact height.
			move.objectToMove.position = SpawnUtils.GroundPosition(move.destinationMarker.position);
		}
	}
	
	private void DisableDenIcon()
	{
		FinalJourneyMission.HideActiveMissionIcon(PupManager.Den.gameObject);
		
		FinalJourneyMission.hideLandmarkCallback (
			FinalJourneyMission.landmarkForMission(PupManager.Den.gameObject)
			);
		
		// The den must have a child named MapMarker with a MeshRenderer, or this lookup fails.
		PupManager.Den.gameObject.SendMessage("DisableCompass");
		MeshRenderer mapMarker = (MeshRenderer)
			PupManager.Den.transform.Find("MapMarker").GetComponent(typeof(MeshRenderer));
		mapMarker.enabled = false;
	}
	
	public override void MissionStarting()
	{
		StartJourney();
	}
	
	private QuestAlert dialogs;
	
	private RendezvousGUI rendezvousGui;
	
	/// <summary>
	/// Returns the largest flat distance from the rendezvous trigger, 0 when nobody is counted.
	/// Pups are always included; players and mate only when countAdults is true. Dead pups are
	/// skipped.
	/// </summary>
	private float GetFarthestFamilyMemberDistance(bool countAdults)
	{
		// Starting at 0 means an empty family, or only dead pups with countAdults false, gives 0.
		float toReturn = 0.0f;
		
		if (countAdults)
		{
			if (PupManager.Mate != null)
			{
				toReturn = Mathf.Max(toReturn,
					HelperFunctions.FlatDistance(rendezvousTrigger.transform.position,
					PupManager.Mate.transform.position));
			}
			foreach (CreatureFSM player in PupManager.Players)
			{
				toReturn = Mathf.Max(toReturn,
					HelperFunctions.FlatDistance(rendezvousTrigger.transform.position,
					player.transform.position));
			}
		}
		
		foreach (PupFSM pup in PupManager.Pups)
		{
			if (pup.IsDead())
			{
				continue;
			}
			toReturn = Mathf.Max(toReturn,
				HelperFunctions.FlatDistance(rendezvousTrigger.transform.position,
				pup.transform.position));
		}
		
		return toReturn;
	}
	
	private int GetNumberOfPupsAlive()
	{
		int toReturn = 0;
		
		foreach (PupFSM pup in PupManager.Pups)
		{
			if (!pup.IsDead())
			{
				toReturn++;
			}
		}
		
		return toReturn;
	}
	
	private SphereCollider rendezvousTrigger;
	
	private bool pupsSummoned = false;
	
	private bool hasDisabledCamera = false;
	
	private RendezvousDialogProgression dialogProgression;
	public static RendezvousDialogProgression DialogProgression { get { return FinalJourneyMission.Main.dialogProgression; } }

	public static void RendezvousTriggered(SphereCollider trigger)
	{
		Main.RendezvousTriggeredInst(trigger);
	}
	
	private bool hasSomeoneReachedRendezvous = false;
	private void RendezvousTriggeredInst(SphereCollider trigger)
	{
		// The trigger is stored first because GetFarthestFamilyMemberDistance measures from it.
		rendezvousTrigger = trigger;

		if (dialogs == null)
		{
			dialogs = GameObject.FindObjectOfType<QuestAlert>();
		}

		if (rendezvousGui == null)
		{
			rendezvousGui = GameObject.FindObjectOfType<RendezvousGUI>();
		}
		// Example: minDistanceForFinalHowl 30 and the farthest living pup at 40 moves None to
		// FetchFamily and shows dialog 21. The next block is skipped because 40 is not at most 30.
		if (GetFarthestFamilyMemberDistance(false) > minDistanceForFinalHowl &&
			dialogProgression == RendezvousDialogProgression.None)
		{
			dialogProgression = RendezvousDialogProgression.FetchFamily;
			dialogs.StartCoroutine(dialogs.ShowDialog(21));
		}
		
		// Once every living pup is within the howl distance, the GUI ring is shown and the stage
		// becomes Howl. Dialog 22 appears only if some adult or pup is still at or beyond
		// zoneRadius.
		if (GetFarthestFamilyMemberDistance(false) <= minDistanceForFinalHowl)
		{
			if (dialogProgression == RendezvousDialogProgression.None ||
				dialogProgression == RendezvousDialogProgression.FetchFamily)
			{
				rendezvousGui.SetDisplaying(true,
					rendezvousTrigger.transform.position,
					zoneRadius);
				dialogProgression = RendezvousDialogProgression.Howl;
				if (GetFarthestFamilyMemberDistance(true) >= zoneRadius)
				{
					dialogs.StartCoroutine(dialogs.ShowDialog(22));
				}
			}
		}
		
		// Only the first local arrival is broadcast. The flag is shared with
		// ShowOtherAtRendezvousDialog, so a client already told about another player does not
		// broadcast either.
		if (!hasSomeoneReachedRendezvous)
		{
			hasSomeoneReachedRendezvous = true;
			if (GlobalState.DoNetworking)
			{
				this.photonView.RPC("ShowOtherAtRendezvousDialog",
					PhotonTargets.Others,
					NetworkController.GetLocalPlayer().GetPhysiology().ProperName);
			}
		}
	}
	
	[RPC]
	public void ShowOtherAtRendezvousDialog(string otherPlayerName)
	{
		// Shows dialog 24 at most once and only if this client has not reached the rendezvous
		// itself.
		if (!hasSomeoneReachedRendezvous)
		{
			hasSomeoneReachedRendezvous = true;
			
			if (dialogs == null)
			{
				dialogs = GameObject.FindObjectOfType<QuestAlert>();
			}
			
			dialogs.StartCoroutine(dialogs.ShowDialogWithPlayerName(24, otherPlayerName));
		}
	}

	public bool IsAtRendezvousPoint(Vector3 position)
	{
		// Uses flat distance, so height is ignored. A point exactly at zoneRadius counts as
		// outside.
		return HelperFunctions.FlatDistance(position, Rendezvous.transform.position) <
			zoneRadius;
	}
		
	[RPC]
	public void RegisterHowl(Vector3 howlerPosition)
	{
		// Clients forward the howl to the master. Only the master decides, and only a howl inside
		// the zone during the Howl stage sets pupsSummoned.
		if (Main.MissionIsActive)
		{
			if (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient)
			{
				if (IsAtRendezvousPoint(howlerPosition) &&
					dialogProgression == RendezvousDialogProgression.Howl)
				{
					pupsSummoned = true;
				}
			}
			else
			{
				photonView.RPC("RegisterHowl", PhotonTargets.MasterClient,
					howlerPosition);
			}
		}
	}
	
	public bool HavePupsBeenSummoned()
	{
		return pupsSummoned;
	}
	
	[RPC]
	public void CompleteMission()
	{
		// Setting Over first stops MissionUpdate from calling this again on later frames.
		dialogProgression = RendezvousDialogProgression.Over;
		
		if (!hasDisabledCamera)
		{
			foreach (CreatureFSM creature in PupManager.Players)
			{
				// RequireReceiver makes Unity report an error for any player without a
				// DisableScentView handler.
				creature.SendMessage("DisableScentView",
					SendMessageOptions.RequireReceiver);
			}
			hasDisabledCamera = true;
		}
		
		AchievementManager.Main.OnEp2MissionFinished(this);
		
		NetworkController.GetLocalPlayer().SendMessage("DropPupAndHowl");
		if (PupManager.Mate != null)
		{
			PupManager.Mate.SendMessage("DropPup");
		}
		foreach (PupFSM pup in PupManager.Pups)
		{
			pup.Howl();
		}
		// An AudioSource is added to the main camera when missing so the triumph clip can play.
		if (Camera.main.audio == null)
		{
			Camera.main.gameObject.AddComponent<AudioSource>();
		}
		Camera.main.audio.volume = triumphVolume;
		Camera.main.audio.clip = triumphMusic;
		Camera.main.audio.loop = loopMusicOnFinish;
		Camera.main.audio.Play();
		triumphGuiCallback(triumphDialogText);
		journeyComplete = true;
		
		// Only the master forwards completion, buffered so late joiners also see the finish.
		if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
		{
			this.photonView.RPC("CompleteMission", PhotonTargets.OthersBuffered, new object[0]);
		}
	}
	
	public static void ExecuteBeforeJourney()
	{
		FinalJourneyMission.Main.ExecuteBeforeJourneyInst();
	}
	
	private void ExecuteBeforeJourneyInst()
	{
		// Reuses GrowPupsMission's per-difficulty breather ranges, so both arrays must have an
		// entry for the current difficulty index.
		DefendDenMission.Main.UpdatePredators(true,
			GrowPupsMission.Main.predatorMinBreatherDurationByDifficulty[GlobalStated.DifficultyLevel],
			GrowPupsMission.Main.predatorMaxBreatherDurationByDifficulty[GlobalStated.DifficultyLevel]);
	}
	
	public override void MissionUpdate()
	{
		switch (dialogProgression)
		{
		case RendezvousDialogProgression.None:
			break;
		case RendezvousDialogProgression.FetchFamily:
		case RendezvousDialogProgression.Howl:
			// Example: zoneRadius 15, farthest member at 14 and two pups alive completes the
			// mission. If every pup has died, the alive count is 0 and the mission never completes
			// here.
			if (GetFarthestFamilyMemberDistance(true) < zoneRadius &&
				GetNumberOfPupsAlive() > 0)
			{
				CompleteMission();
			}
			break;
		case RendezvousDialogProgression.Over:
			break;
		}
	}
	
	public override void MissionCleanup()
	{
	}

	public override string ToString()
	{
		return "Final Journey";
	}
}
