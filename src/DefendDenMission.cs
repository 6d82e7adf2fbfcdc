/*
 * Runs the den-defense mission as a loop of breathers and raids. MissionStarting calls
 * InitPredators to enter a breather. Each MissionUpdate goes through UpdatePredators, which counts
 * the breather down and then starts the next raid from the difficulty's attack sequence. Once the
 * spawned flock or eagle is gone, it drops back to a breather of random length. OnPredatorDefeated
 * raises the count that picks the next sequence entry; when that count reaches the difficulty's
 * target and no window lock is held, the mission ends. Progress lets other code preset that count
 * so that the next InitPredators keeps it.
 */
using UnityEngine;

/// <summary>
/// Wrapped in a serializable class so that a per-difficulty array of sequences can be edited in the
/// inspector, because Unity does not serialize nested arrays directly.
/// </summary>
[System.Serializable]
public class DefendDenAttackSequence {
	public DefendDenState[] sequence;
}

public class DefendDenMission : Ep2Mission {
	private static DefendDenMission main;
	public static DefendDenMission Main {
		get {
			// Cached after the first scene search. OnDisable clears the cache so that a later
			// access searches again.
			if(main == null) {
				main = FindObjectOfType(typeof(DefendDenMission)) as DefendDenMission;
			}
			return main;
		}
	}
	public void OnDisable() {
		main = null;
	}
	
	// how many predators in a row you need to defeat before you win the mission
	public int[] numberOfPredatorsToDefeatByDifficulty;
	// sequence of predators (no breather, no random)
	public DefendDenAttackSequence[] attackSequenceByDifficulty;
	
	public GameObject coyoteFlockPrefab, grizzlyFlockPrefab, cougarFlockPrefab, eaglePrefab;
	/// <summary>
	/// Static, so Unity does not serialize it with the inspector prefabs. A stranger raid spawns
	/// whatever was assigned here at runtime.
	/// </summary>
	public static GameObject strangerPrefab;
	// spawn distance (from den) to spawn each type of predator
	public float predatorSpawnDistance;
	
	public float eagleSpawnDistance;
	public float eagleSpawnHeight;
	
	public float initialBreatherDuration;
	public int firstDifficultyLevelWithEagles = 2;
		
	public float[] minBreatherDurationByDifficulty;
	public float[] maxBreatherDurationByDifficulty;
	
	public float maxTerritoryQualityForStrangers = 80;
	
	private DefendDenState missionState;
	
	private MissionFSM missionFSM;
	
	private int numberOfPredatorsDefeated;
	public int Progress {
		get {
			return numberOfPredatorsDefeated;
		}
		set {
			// Setting Progress marks the value so that the next InitPredators keeps it instead of
			// zeroing it. That call then clears the flag.
			skipNumberOfPredatorsInitiation = true;
			numberOfPredatorsDefeated = value;
		}
	}
	private bool skipNumberOfPredatorsInitiation;
	
	private float breatherTimer;
	
	private Flock raidFlock;
	private EagleBehavour raidEagle;
	
	private string details = "*NA*";
	
	public override void SetupMission()
	{
	}
	
	
	private void StartAttack(DefendDenState newState)
	{
		// if we want random, pick one
		if(newState == DefendDenState.RandomRaid)
		{
			// Random.Range with int arguments excludes the maximum. This picks among the first
			// three enum values, or the first four once the difficulty is above
			// firstDifficultyLevelWithEagles. With the default of 2, that means difficulty 3 or
			// higher.
			newState = (DefendDenState)UnityEngine.Random.Range(0, (GlobalStated.DifficultyLevel > firstDifficultyLevelWithEagles)?4:3);
		}
		// Compared on the 0–100 percentage scale. For example, territory at 85% against the
		// default 80 turns a stranger raid into a coyote raid.
		if(newState == DefendDenState.StrangerRaid && MarkTerritoryMission.Territory.TotalTerritoryQualityPercentage > maxTerritoryQualityForStrangers) {
			newState = DefendDenState.CoyoteRaid;
		}
		
		// spawn new thing
		missionState = newState;
		GameObject predator = null;
		switch(missionState)
		{
			case DefendDenState.CoyoteRaid: predator = coyoteFlockPrefab; break;
			case DefendDenState.GrizzlyRaid: predator = grizzlyFlockPrefab; break;
			case DefendDenState.CougarRaid: predator = cougarFlockPrefab; break;
			case DefendDenState.StrangerRaid: predator = strangerPrefab; break;
			case DefendDenState.EagleRaid: predator = eaglePrefab; break;
			// Any state without a prefab returns here after missionState has already been
			// assigned.
			default: return;
		}
		
		// Spawn points lie past the den, on the side away from the pack leader. For example, with
		// the leader 10 m west of the den and predatorSpawnDistance 30, a flock appears 30 m east
		// of the den, rotated to face back toward the leader.
		Vector3 directionFromLeaderToDen = PupManager.DenCenter.position - NetworkController.GetPackLeader().transform.position;
		if(missionState == DefendDenState.EagleRaid)
		{
			Vector3 spawnLocation = PupManager.DenCenter.position + directionFromLeaderToDen.normalized * eagleSpawnDistance + Vector3.up * eagleSpawnHeight;

			raidFlock = null;
			// PhotonNetwork.Instantiate loads by resource path, hence "Prefabs/" plus the prefab
			// name. The mission FSM is found lazily and told that the eagle started. Ground flocks
			// are instantiated locally in both modes.
			if(GlobalState.DoNetworking) {
				raidEagle = PhotonNetwork.Instantiate(
					"Prefabs/"+predator.name,
					spawnLocation,
					Quaternion.identity,
					0).GetComponent<EagleBehavour>();	
				if(missionFSM == null) missionFSM = FindObjectOfType(typeof(MissionFSM)) as MissionFSM;
				missionFSM.RegisterEvent(MissionEvent.EagleStarted);
			} else {
				raidEagle = ((GameObject)GameObject.Instantiate(predator, spawnLocation, Quaternion.identity)).GetComponent<EagleBehavour>();
			}
		}
		else
		{
			Vector3 spawnLocation = PupManager.DenCenter.position + directionFromLeaderToDen.normalized * predatorSpawnDistance;
			raidFlock = ((GameObject)GameObject.Instantiate(predator, spawnLocation, Quaternion.LookRotation(-directionFromLeaderToDen, Vector3.up))).GetComponent<Flock>();
			raidEagle = null;
		}
		Debug.Break();
		// Only flocks get pup-eating behaviour. MakePupEaters is hooked to flockSpawned because it
		// reads the flock's members.
		if(raidFlock != null) {
			raidFlock.DisableSpreadOverFrames();
			raidFlock.flockSpawned += MakePupEaters;
		}
	}
	
	/// <summary>
	/// Calls EatPups on each member's FSM of the type matching missionState at the moment the event
	/// fires. Eagle raids have no case here.
	/// </summary>
	private void MakePupEaters() {
		if(raidFlock != null) {
			var members = raidFlock.Members;
			foreach(Boid b in members) {
				switch(missionState) {
					case DefendDenState.CoyoteRaid:
						b.GetComponent<CoyoteFSM>().EatPups();
						break;
					case DefendDenState.GrizzlyRaid:
						b.GetComponent<GrizzlyFSM>().EatPups();
						break;
					case DefendDenState.CougarRaid:
						b.GetComponent<CougarFSM>().EatPups();
						break;
					case DefendDenState.StrangerRaid:
						b.GetComponent<PupKillerStrangerFSM>().EatPups();
						break;
				}
			}
		}
	}
	
	public override void MissionStarting()
	{
		InitPredators(initialBreatherDuration);
	}
	
	public void InitPredators(float initialBreatherDurationToUse)
	{	
		// set the initial state and timing values
		missionState = DefendDenState.Breather;
		// The first raid starts only after this duration has counted down in UpdatePredators.
		breatherTimer = initialBreatherDurationToUse;
		
		// restart number of predators killed:
		// reset to zero, EXCEPT if this mission object was explicitly set to in ep2 scene controller
		if(!skipNumberOfPredatorsInitiation)
		{
			numberOfPredatorsDefeated = 0;
		}
		skipNumberOfPredatorsInitiation = false;
	}
	
	public override void MissionUpdate()
	{
		// Holding Shift and P while pressing O skips ahead. During a breather it zeroes the timer
		// so that a raid starts on this update. During a ground raid it destroys the flock, which
		// UpdatePredators later sees as null and treats as over.
		if(Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
		{
			if(Input.GetKey(KeyCode.P) && Input.GetKeyDown(KeyCode.O)) {
				if(raidFlock == null) {
					breatherTimer = 0;
				} else {
					raidFlock.DestroyMembers();
					Destroy(raidFlock.gameObject);
				}
			}
		}
		
		// Breather lengths and the win target are indexed by GlobalStated.DifficultyLevel, so
		// every per-difficulty array needs an entry for each level in use.
		UpdatePredators(false, minBreatherDurationByDifficulty[GlobalStated.DifficultyLevel], maxBreatherDurationByDifficulty[GlobalStated.DifficultyLevel]);
			
		// check if mission is won:
		if(numberOfPredatorsDefeated >= numberOfPredatorsToDefeatByDifficulty[GlobalStated.DifficultyLevel] && !WindowManager.isLocked)
		{
			MissionExit();
		}
	}
	
	public void UpdatePredators(bool alwaysRandom, float minBreatherDurationToUse, float maxBreatherDurationToUse)
	{
		// handle predator state
		switch(missionState)
		{
		case DefendDenState.CoyoteRaid:
		case DefendDenState.GrizzlyRaid:
		case DefendDenState.StrangerRaid:
		case DefendDenState.CougarRaid:
			if(raidFlock == null)
			{
				// A destroyed Unity object compares equal to null, which is how the end of a raid
				// is detected here.
				missionState = DefendDenState.Breather;
				breatherTimer = UnityEngine.Random.Range(minBreatherDurationToUse, maxBreatherDurationToUse);
			}
			break;
		case DefendDenState.EagleRaid:
			if(raidEagle == null)
			{
				missionState = DefendDenState.Breather;
				breatherTimer = UnityEngine.Random.Range(minBreatherDurationToUse, maxBreatherDurationToUse);
			}
			break;
		case DefendDenState.Breather:
			breatherTimer -= Time.deltaTime;
			if(breatherTimer <= 0)
			{
				DefendDenState[] sequence = attackSequenceByDifficulty[GlobalStated.DifficultyLevel].sequence;
				// The sequence entry is chosen by how many predators have been defeated, clamped
				// to the last entry. For example, a three-entry sequence after five defeats keeps
				// repeating its third entry. alwaysRandom ignores the sequence.
				StartAttack(alwaysRandom ? DefendDenState.RandomRaid : sequence[Mathf.Min(numberOfPredatorsDefeated, sequence.Length-1)]);
			}
			break;
		}
	}
	
	public void OnPredatorDefeated()
	{
		numberOfPredatorsDefeated++;
	}
	
	public override void MissionCleanup()
	{		
	}
	
	public override string ToString ()
	{
		return "Defend Den: " + missionState.ToString() + ", " +details;
	}
}
