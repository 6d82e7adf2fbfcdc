using UnityEngine;
using System.Collections.Generic; 

/// <summary>
/// Stranger wolf that stalks unguarded pups near the den and is chased off after a set number of
/// bites. Priority each tick: disappearing for good, social encounter, finished meal, escaping, pup
/// hunting, keeping away from the den.
/// </summary>
public class PupKillerStrangerFSM : CreatureFSM
{
	public float startEscapingDistanceWithFood; // while the enemy is this close to the food, run off with the food
	public float startEscapingDistanceWithoutFood; // while the enemy is this close to the fsm directly, run off with the food
	public float stopEscapingDistance; // between these two values is the gap in which the stranger neither has food in its mouth nor runs away (OSCILLATIONS OCCUR IF startEscapingDistance = stopEscapingDistance!!!)
	public float minPeacefulDistanceFromDen; // if the enemy is this close to the den, it's not in a rush and runs away
	public int bitesNeededToScareAway;
	private WanderState wanderState;
	private EatPupState eatPupState;
	private ApproachDenState approachDenState;
	private EscapeState escapeState;
	private MoveAwayState moveAwayState;
	private IdleState idleState;

	private bool eatsPups;
	private bool hungry;
	private PupFSM targetPup;
	private int numberOfTimesBitten;
	
	// Use this for initialization
	public void Awake() 
	{
		Init(CreatureType.Wolf);
		this.wanderState = GetComponent<WanderState>();
		this.eatPupState = GetComponent<EatPupState>();
		this.approachDenState = GetComponent<ApproachDenState>();
		this.escapeState = GetComponent<EscapeState>();
		this.moveAwayState = GetComponent<MoveAwayState>();
		this.idleState = GetComponent<IdleState>();
		if (FinalJourneyMission.Main.MissionIsActive)
		{
			EatPups();
		}
	}
	
	public void OnHungry()
	{
		this.hungry = true;
	}
	
	public void OnSated()
	{
		this.hungry = false;
	}
	
	public void EatPups() 
	{
		this.eatsPups = true;
	}

	/// <summary>
	/// Each bite forces the escape state; the stranger leaves for good only on the bite whose count
	/// equals bitesNeededToScareAway. Later bites do not repeat the mission events because the
	/// count is compared with ==.
	/// </summary>
	public void OnBitten(Transform attackerTransform)
	{
		base.OnBitten(attackerTransform);
		if (IsDead())
		{
			return;	
		}
		
		this.numberOfTimesBitten++;
		
		this.ChangeState(escapeState);
		
		if (this.numberOfTimesBitten == this.bitesNeededToScareAway)
		{
			escapeState.SetDisappearForGood(true);
			// tell all clients that this player's wolf has chased the stranger away
			PhotonView photonView = attackerTransform.GetComponent<PhotonView>();
			// Only the master client sends the RPC, so each client gets one popup rather than one
			// per client.
			if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient) // note that pup killer shows up only in local scene
			{
				this.photonView.RPC("RemoteNotifyChaseAway", PhotonTargets.All, photonView.ownerId);
			}
			if (GlobalState.DoNetworking == false) // if singleplayer, we will never get the remote RPC call so do it here itself
			{
				PopupInfo.NotifyWithDelay("You've chased that stranger away!", 2f, 3f, true);
			}	
			
			// do mission stuff
			MissionFSM mission = (MissionFSM)GameObject.FindObjectOfType(typeof(MissionFSM));
			// The chased event is registered before the in-time or too-late event, and both come
			// after the escape state has been set to disappear for good.
			mission.RegisterEvent(MissionEvent.PupKillerStrangerChased, playersWhoBitThis);
			if (eatPupState.HasKilledPup())
			{
				mission.RegisterEvent(MissionEvent.PupKillerDefeatedTooLate);
			}
			else
			{
				mission.RegisterEvent(MissionEvent.PupKillerDefeatedInTime);
			}
		}
	}

	[RPC]
	public void RemoteNotifyChaseAway(int attackerOwnerID)
	{
		PopupInfo.RemoteNotifyPredatorChasedAway("You've chased that stranger away!", " chased that stranger away!", attackerOwnerID);
	}
	
	public bool IsEscaping()
	{
		return IsInState(escapeState);
	}
	
	/// <summary>
	/// Returning early while disappearing for good keeps every later branch from pulling the
	/// stranger back into hunting or wandering.
	/// </summary>
	protected override void UpdateAlive(bool socialEncounterOn)
	{
		if (IsInState(escapeState) && this.escapeState.IsDisappearingForGood())
		{
			return;
		}
			
		if (socialEncounterOn)
		{
			ChangeState(this.idleState);
			return;
		}
		
		// A pup kill ends the stranger's visit: it escapes for good instead of looking for another
		// pup.
		if (IsInState(eatPupState) && eatPupState.HasKilledPup()) // just finished eating a pup 
		{
			this.escapeState.SetDisappearForGood(true);
			ChangeState(this.escapeState);
			return;	
		}
		
		float closestEnemyDistance;
		CreatureFSM closestEnemy = creatureSenses.GetClosestEnemy(out closestEnemyDistance);
		
		// see if there are any pups to kill
		float closestUnsafePupDistance = Mathf.Infinity;
		PupFSM closestUnsafePup = null;
		List<float> distancesToNotYetKilledPups;
		List<CreatureFSM> notYetKilledPups = creatureSenses.GetPreys(out distancesToNotYetKilledPups);
		// Pups being carried or counted as safe by PupManager are skipped. The nearest remaining
		// pup is kept, and with none left the distance stays at Infinity and the pup at null.
		for (int i = 0; i < notYetKilledPups.Count; i++)
		{
			// Assumes GetPreys returns only PupFSM instances for this creature; any other prey
			// would make pup null and throw on the next line.
			PupFSM pup = notYetKilledPups[i] as PupFSM;
			if (pup.IsBeingCarried())
			{
				continue;	
			}
			if (PupManager.IsSafeFromPredators(pup))
			{
				continue;
			}
			if (distancesToNotYetKilledPups[i] < closestUnsafePupDistance)
			{
				closestUnsafePup = pup;
				closestUnsafePupDistance = distancesToNotYetKilledPups[i];
			}
		}
		
		// first, see if the enemy is worth engaging, if so engage it
		bool pursuingEnemy = false;
		if (closestEnemy != null)
		{
			pursuingEnemy = UpdateReactionsToEnemy(closestEnemy, closestEnemyDistance); // attack! attack!
		}
		
		// if the enemy is not closeby, focus on other goals
		if (!pursuingEnemy)
		{
			UpdateSearchForFood(closestUnsafePup, closestUnsafePupDistance);
			
			if (this.targetPup == null) // not chasing food
			{
				// if there's a den, don't get too close!
				if (PupManager.DenCenter != null)
				{
					// An unfinished move-away keeps running, so the stranger is not retargeted
					// every frame while it is still inside minPeacefulDistanceFromDen.
					if (IsInState(moveAwayState) && !(moveAwayState.IsFinished()))
					{
						return;	
					}
					if (Vector3.Distance(transform.position, PupManager.DenCenter.position) < minPeacefulDistanceFromDen)
					{
						this.moveAwayState.SetTargetToMoveAwayFrom(PupManager.DenCenter);
						// The true argument is passed so the move-away state is entered even if it
						// is already current, which picks up the new target.
						this.ChangeState(moveAwayState, true);
						return;	
					}
				}
			}
			
			// if nothing important going on, wander or approach den idly
			if (this.targetPup == null) 
			{
				if (this.eatsPups == true)
				{
					ChangeState(approachDenState);
				}
				else
				{
					ChangeState(wanderState);
				}
			}
		}
	}
	
	// return value: true if going after the enemy
	private bool UpdateReactionsToEnemy(CreatureFSM closestEnemy, float closestEnemyDistance) 
	{		
		// The stranger stays committed to escaping only while an enemy is within
		// stopEscapingDistance or it is leaving for good. Otherwise it falls back to food and den
		// goals.
		if (IsInState(escapeState))
		{
			if (closestEnemyDistance < this.stopEscapingDistance || escapeState.IsDisappearingForGood())
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Drops a target pup that is eaten, out of sight, safe or being carried. It picks a new target
	/// only when no other predator has a pup targeted, so two strangers never share one pup.
	/// </summary>
	private void UpdateSearchForFood(PupFSM closestNonSafePup, float closestPupDistance) 
	{
		if (IsInState(eatPupState) && eatPupState.IsFinished())
		{
			targetPup = null;
		}
		// if visible food is no longer visible, null it
		if (targetPup != null && creatureSenses.CanSee((targetPup.transform)) == false)
		{
			targetPup = null;
		}
		// try to set target pup to a non-safe pup
		if (this.eatsPups && targetPup == null && closestNonSafePup != null && PupManager.GetTargetedPup() == null)
		{
			this.targetPup = closestNonSafePup;
		}
		
		if (this.targetPup != null)
		{
			if (PupManager.IsSafeFromPredators(targetPup) || targetPup.IsBeingCarried()) // pup is being carried, and can't be worth eating either way
			{
				targetPup = null;
			}
		}

		if (this.eatsPups && targetPup == null)
		{
			ChangeState(approachDenState);
		}
		
		// if we have a chosen target, set to approach it
		if (targetPup != null && (IsInState(eatPupState) == false || eatPupState.IsFinished()))
		{
			eatPupState.SetFood(targetPup);
			ChangeState(eatPupState, true);
		}
		
	}
}
