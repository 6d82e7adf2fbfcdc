using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public abstract class TrainPupsSettings_
{
	//PUP SETTINGS
	public float minPupPickupDistance = 10f;
	public float maxPupDropDistance = 4f;
	public float baseAffinityFromTraining = 0.02f;
	public float perMeterAffinityFromTraining = 0.001f;
	public float mateAffinityMultiplier = 0.1f;
	//affinity from howling should be at frustration level or _.4f if frustration is very low
	//these two should likely be percentages and scale up with Hp depending on your difficulty settings, (and last two as well)
	public float pupStartWeight = 5f;
	public float weightRange = 1f;
	
	public float affinityLapsePerSecond = 0.0025f; // should reach 0 in about 6-10 min...
	
}

public class TrainPupsMission : Ep2Mission
{
	/////////////////////////////////////////
	//Static Interface
	
	private static TrainPupsMission main;
	public static TrainPupsMission Main
	{
		get
		{
			if(main == null)
				main = UnityEngine.Object.FindObjectOfType(typeof(TrainPupsMission)) as TrainPupsMission;
			return TrainPupsMission.main;
		}
	}
	
	public void OnDisable()
	{
		main = null; 
	}
	
	/////////////////////////////////////////
	//Public Interface
	
	public static void RegisterHowl()
	{	
		if(Main.MissionIsUnlocked)
		{
			PupManager.PackAffinity += 0.15f;
			PupManager.PuppiesHowl();
		}
	}
	
	/////////////////////////////////////////
	//Private Variables
	//This is the stuff that you'll want to change in the inspector.
	private List<CreatureFSM> playersPositioned;
	private bool skipWolfPositioning;
	
	//PUP SETTINGS
	public float minPupPickupDistance = 10f;
	public float maxPupDropDistance = 4f;
	public float baseAffinityFromTraining = 0.02f;
	public float perMeterAffinityFromTraining = 0.001f;
	public float mateAffinityMultiplier = 0.1f;
	//affinity from howling should be at frustration level or _.4f if frustration is very low
	public float affinityFromWagging = 0.005f;
	public float affinityFromPlayBow = 0.01f;
	public float mateAffinityMultiplierPlay = 0.5f;
	//these three should likely be percentages and scale up with Hp depending on your difficulty settings
	public float affinityLapsePerSecond = 0.0025f;
	public float pupStartWeight = 5f;
	public float weightRange = 1f;
	public float initialGapBetweenWolves = 2.5f;
	
	public void SkipWolfPositioning()
	{
		skipWolfPositioning = true;
	}
	
	public override void SetupMission ()
	{
	}

    public override void MissionStarting()
    {
		if(skipWolfPositioning == false)
		{
			if(playersPositioned == null)
				playersPositioned = new List<CreatureFSM>();
			
			playersPositioned.Clear();
			
			foreach(CreatureFSM player in PupManager.Players)
			{
				PositionWolf(player);
			}
			if(PupManager.Mate != null) PositionWolf(PupManager.Mate);

			WaterBodyManager.ResetBankStatuses();	
		}
    }
	
	private void PositionWolf(CreatureFSM wolf)
	{
		// Wolves line up ahead of the den, spaced by the count already placed. The third wolf
		// lands at 2 × 2.5 = 5 units.
		Vector3 newPosition = PupManager.Den.transform.position + PupManager.Den.transform.TransformDirection(Vector3.forward) * (initialGapBetweenWolves * playersPositioned.Count);
			
		if(GlobalState.DoNetworking && PhotonNetwork.isMasterClient && !wolf.photonView.isMine)
		{
            // The master cannot move wolves it does not own, so it asks each owner to move its own
            // wolf.
            photonView.RPC("RemotePositionWolf", wolf.photonView.owner, new object[]{newPosition });
		}
		else
		{
			wolf.transform.position = newPosition;
			wolf.transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);			
			WolfCamera camera = wolf.GetComponent<WolfCamera>();
			if(camera != null)
				camera.ResetCamera();
		}
		
		// The mate is kept out of the list, so each later wolf is spaced only by players, and the
		// mate shares the slot of the next player.
		if(wolf != PupManager.Mate)
		{
			playersPositioned.Add(wolf);
		}		
	}
	
	[RPC] 
	public void RemotePositionWolf(Vector3 newPosition)
	{
		PupManager.LocalPlayer.transform.position = newPosition;	
	}
	
    public override void MissionUpdate()
    {   
		if(skipWolfPositioning == false)
		{
			// Players who join after the mission starts are positioned here on the update after
			// they appear.
			foreach(CreatureFSM player in PupManager.Players)
			{
				if(playersPositioned.Contains(player) == false)
				{
					PositionWolf(player);
				}
			}
		}

		if(PupManager.PackAffinity >= .99f)
		{
			MissionExit();
		}
		
		foreach(PupFSM pup in PupManager.Pups)
		{
			// Only the first pup below 70% health triggers the message, and the message is shown
			// once per mission instance, only when no other dialog is queued.
			if(pup.GetPhysiology().getHealthFraction() < 0.7f && hungryDisplayed == false && Ep2MissionDialog.HasDialogsToDisplay() == false)
			{
				pupsHungryCallback(pupsHungryText);
				hungryDisplayed = true;
				break;
			}
		}
		
		
		// The low-quality alert repeats at most once every 60 seconds while quality stays below
		// 75%.
		if(MarkTerritoryMission.Territory.TotalTerritoryQualityPercentage < 75f && Time.time - lastAlertTime > 60f)
		{
			lastAlertTime = Time.time;
			GameObject playerGO = GameObject.FindWithTag("Player");
			playerGO.transform.SendMessage("ShowTQAlert");
		}
    }
	
	private string pupsHungryText;
	public string PupsHungryText {
		get {
			// The getter ignores any value that was set.
			return "Temp placeholder text";
		}
		set {
			pupsHungryText = value;
		}
	}
	
    private Ep2Mission.InitGUICallback pupsHungryCallback;
	public Ep2Mission.InitGUICallback PupsHungryFunction {
		get {
			return pupsHungryCallback;
		}
		set {
			pupsHungryCallback = value;
		}
	}
	
	private bool hungryDisplayed;
	private float lastAlertTime;
	
	public override void MissionCleanup ()
	{
	}
}
