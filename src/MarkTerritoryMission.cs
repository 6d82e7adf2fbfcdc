/*
 * Runs the territory-marking mission: pee and howl events go to the den territory, either directly
 * or, when networking, by Photon RPC to the master client. The mission switches between a breather
 * countdown and a meeting with a stranger wolf. During a breather, MissionUpdate waits for
 * nextEvalTime, then checks the player's position and either spawns a stranger or starts a new
 * breather. The meeting ends when the stranger's success or failure is registered or when
 * StrangerWolfController no longer has an active wolf. The mission exits once total territory
 * quality passes finishedMarkQualityPercentage, and each frame rebuilds the details text that
 * ToString reports.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class MarkTerritoryMission : Ep2Mission
{
	public TerritoryMarkingLevels_[] MarkingLevels;
	
	private static MarkTerritoryMission main;
	
	private States missionState;
	private RejectReasons rejected;
	private Causes spawnReason;
	private float nextEvalTime;
	private string details = "*NA*";
	
	/// <summary>
	/// Finds the instance by scene search on first use and caches it. OnDisable clears the cache,
	/// so the next access searches again.
	/// </summary>
	public static MarkTerritoryMission Main
	{
		get
		{
			if(main == null)
				main = GameObject.FindObjectOfType(typeof(MarkTerritoryMission)) as MarkTerritoryMission;
			return MarkTerritoryMission.main;
		}
	}
	
	public void OnDisable()
	{
		main = null; 
	}
	
	public int markingsPerWedge = 12;
	/// <summary>
	/// 420 * 2 gives 840.
	/// </summary>
	public float markLifetime = 420 * 2f;
	public int finishedMarkQualityPercentage = 90;
	public float peeXPDelay = 1.0f; //provides a short window where the user can get untracked strays, since pupTraining XP is shared.
	
	public float minTimeBetweenStrangerEval = 240f;
	public float maxTimeBetweenStrangerEval = 420f;
	
	public void Start()
	{
		// Copies the inspector value into DenTerritory's static setting at startup.
		DenTerritory.MarkingsPerWedge = markingsPerWedge;
	}
	
	public static float MarkLifetime { get { return Main.markLifetime; } set { Main.markLifetime = value; } }
	
	public delegate void VoidDelegate();
	public delegate void VoidDelegateBool(bool permanent);

    public static VoidDelegate disableMapFunction;
	public static VoidDelegate DisableFunction { get { return disableMapFunction; } set { disableMapFunction = value; } }

    public static VoidDelegateBool display;
	public static VoidDelegateBool Display { get { return display; } set { display = value; } }
	public VoidDelegate CompletedCallback {get;set;}
	
	public static DenTerritory Territory { get { return PupManager.Den.Territory; } private set{} }
	
	public void SkipIntro()
	{
		// Setting this flag makes MissionStarting skip the intro display and its RPC.
		MissionHasExecuted = true;
	}
	
	public override void SetupMission()
	{
		
	}
	
	public override void MissionStarting()
	{
		missionState = States.Breather;		
		rejected = RejectReasons.None;
		// MissionStarting does not reset nextEvalTime, so if the stored value has already passed,
		// a stranger evaluation runs on the next update.
		if(!MissionHasExecuted)
		{
			Display(true);
			
			if(GlobalState.DoNetworking)
			{
				// The buffered RPC also reaches clients that join later.
				photonView.RPC("RemoteDisplay", PhotonTargets.OthersBuffered, new object[]{true});
			}
		}
	}
	
	[RPC]
	public void RemoteDisplay(bool display)
	{
		Display(display);
	}
	
	private void ShowTerritoryMap()
	{
		if(MissionIsUnlocked && !MissionIsActive)
		{
			//display full map with new markings
			Display(false);
		}
	}
	
	public void RegisterPee(Vector3 peePosition, int playerViewID, bool isPlayer)
	{
		ShowTerritoryMap();
		if(!GlobalState.DoNetworking)
		{
			// Only this local path passes isPlayer through. RemoteRegisterPee always uses true.
			Territory.RegisterPee(peePosition, playerViewID, peeXPDelay, isPlayer);	
		}
		else
		{
			photonView.RPC("RemoteRegisterPee", PhotonTargets.MasterClient, new object[]{peePosition, playerViewID});
		}
	}
	
	[RPC]
    public void RemoteRegisterPee(Vector3 peePosition, int playerViewID)
	{
		Territory.RegisterPee(peePosition, playerViewID, peeXPDelay, true);		
	}
	
	public void RegisterHowl(Vector3 howlPosition, int playerViewID)
	{
		ShowTerritoryMap();
		if(!GlobalState.DoNetworking)
		{
			Territory.RegisterHowl(howlPosition, playerViewID);
		}
		else
		{
			photonView.RPC("RemoteRegisterHowl", PhotonTargets.MasterClient, new object[]{howlPosition, playerViewID});
		}
	}
	
	[RPC]
	public void RemoteRegisterHowl(Vector3 howlPosition, int playerViewID)
	{
		Territory.RegisterHowl(howlPosition, playerViewID);		
	}
	
	public void RegisterStrangerSuccess(Transform position)
	{
		// Places a marker object named "sw" at the stranger's position, parents it under
		// MissionManager, and hands it to the territory.
		GameObject strangerMarkingpoint = new GameObject();
		strangerMarkingpoint.name = "sw";
		strangerMarkingpoint.transform.position = position.position;
		GameObject missionMgr = GameObject.Find("MissionManager");
		strangerMarkingpoint.transform.parent = missionMgr.transform;
		Territory.RegisterStrangerSuccess(strangerMarkingpoint.transform);
		
		DoBreather();
	}
	
	public void RegisterStrangerFailure(Transform position)
	{		
		DoBreather();
	}
	
	private bool StrangerCanSpawn(Transform ploc)
	{
		// The checks below are not exclusive, so rejected keeps the last failing reason. For
		// example, uneven terrain within 30 seconds of game start reports JustLoaded.
		rejected = RejectReasons.None;

        //Check if the stranger position would be in the territory
        if (Territory.WithinSafeRadius(ploc.position)) rejected = RejectReasons.MinimumTerritory;

        //check cliff
        if (Mathf.Abs(SpawnUtils.GroundPosition(ploc.position + ploc.TransformDirection(Vector3.forward) * StrangerWolfController.distanceFromPlayer).y - ploc.position.y) > 1f)
            rejected = RejectReasons.UnevenTerrain;

        if (!Territory.OutsideTerritory(ploc.position) && !Territory.WithinMarkers(ploc.position)) rejected = RejectReasons.SafeCircle;
        if(WaterBodyManager.IsPlayerInRiverWater()) rejected = RejectReasons.InPuppyLoadingZone;
        if(Time.time - Ep2MissionManager.GameStartTime < 30) rejected = RejectReasons.JustLoaded;

        return rejected == RejectReasons.None;
	}
	
	private bool OutsideDenCircle(Transform ploc)
	{		
		bool isOutside = false;
		// With a null territory or transform this returns false and logs a warning rather than
		// throwing.
		if(Territory != null && ploc != null)
		{
			isOutside = Territory.OutsideTerritory(ploc.position);
		}
		else
		{
			Debug.LogWarning("Territory (" + Territory + ") or ploc (" + ploc + ") is null");
		}
	
		if(isOutside)
		{
			spawnReason = Causes.OutsideTerritory;
		}
		return isOutside;
	}
	
	private bool Unlucky(Transform ploc)
	{
		if(ploc == null || Territory == null) return false;
		
		//make it less likely that stranger will spawn near den.
		float ratioFromCenter = Territory.DistanceRatioFromCenter(ploc.position);
		float random = Random.Range(0f, 1f);
		// With a ratio of 0.3, a draw of 0.25 spawns a stranger, while a draw of 0.6 records
		// Lucky.
		if(random < ratioFromCenter)
		{
			spawnReason = Causes.BadLuck;
			return true;
		}
		rejected = RejectReasons.Lucky;
		return false;
	}
	
	private void SpawnStranger(Transform pl)
	{
		StrangerWolfController.SpawnStranger(pl);
		missionState = States.StrangerMeeting;
	}
	
	private void DoBreather()
	{
		missionState = States.Breather;
		// The wait is drawn from 240 to 420 by default.
		nextEvalTime = Time.time + Random.Range(minTimeBetweenStrangerEval, maxTimeBetweenStrangerEval);
	}
	
	private bool MarkingFailed()
	{
		float QP = Territory.TotalTerritoryQuality;
		float random = Random.Range(0f, 1f);
		if(random > QP) //random is 0 to 1, 1 being max C, so if its greater it "fails"
		{
			return true;
		}
		return false;
	}
	
	public override void MissionUpdate()
	{	
		bool strangerEval = false;
		
		if(Territory != null)
			Territory.DebugVisualization();
		
		details = missionState.ToString() + "\n";
		switch (missionState)
		{
		case States.Breather :
			if(Time.time > nextEvalTime)
			{
				strangerEval = true;
			}
			else
			{
				details += "next eval: " + (nextEvalTime - Time.time).ToString("0") + "\n";	
			}
			if(rejected != RejectReasons.None)
			{				
				details += "reject: " + rejected + "\n";
			}
			details += Territory.PeeQualityString;
			break;
		case States.StrangerMeeting :
			details += spawnReason + "\n";
			
			//if the stranger wolf has been removed we should gracefully rinse out of this state
			if(StrangerWolfController.ActiveSW == null)
			{				
				DoBreather();
			}
			
			break;
		default :
			break;			
		}
		
		if(strangerEval)
		{
			Transform ploc = GameObject.FindWithTag("Player").transform;
			// Spawns only if every placement check passes and the player is either outside the
			// territory or loses the distance-scaled draw. The || skips Unlucky when the player is
			// outside.
			if(StrangerCanSpawn(ploc) && (OutsideDenCircle(ploc) || Unlucky(ploc)))
			{
				SpawnStranger(ploc);
			}
			else
			{
				DoBreather();
			}
		}
		
		// Uses a strict comparison, so with 90, a quality of 0.92 exits and exactly 0.9 does not.
		if(Territory.TotalTerritoryQuality * 100f > finishedMarkQualityPercentage && MissionIsActive)
		{
			MissionExit();
		}
		
		Territory.UpdateWedges();
	}

    public override void MissionCleanup()
    {
        // Removes any active stranger before resetting to a breather, so no meeting carries over
        // into the next start.
        StrangerWolfController.Destroy();

        missionState = States.Breather;
        rejected = RejectReasons.None;
    }
	
	public override string ToString()
	{
		return "Mark Territory: " + missionState.ToString() + ", " + details;
	}
	
	public enum States
	{
		Breather = 0,
		StrangerMeeting = 1,
	}
	
	private enum RejectReasons
	{
		None=0,
		MinimumTerritory=1,
		SafeCircle=2,
		NoStrangerZone=3,
		UnevenTerrain=4,
		TooManyTrees=5,
		Lucky=6,
		InPuppyLoadingZone=7,
		JustLoaded=8,
	}
	
	private enum Causes 
	{
		None=0,
		OutsideTerritory=1,
		BadLuck=2,
		BadMarking=3,
		BadLuckMarking=4,
	}
}
