/*
 * Runs a grizzly's per-frame behaviour: noticing targets, defending, escaping, eating carcasses
 * and, once it becomes a pup eater, approaching the den and eating pups. Hunger comes from
 * OnHungry and OnSated. The pup-eating flag is set by EatPups, or automatically once the final
 * journey mission is active. UpdateAlive passes through its early exits, finds the closest pup
 * that is neither carried nor safe, and runs enemy reactions first. Only without a reaction does
 * it run food search, keep away from the den, and fall back to wandering or approaching the den.
 * OnBitten counts bites, can chase the bear away for good once, sends notifications and mission
 * events, and otherwise turns the bear to defence.
 */
using UnityEngine;
using System.Collections.Generic;


public class GrizzlyFSM : CreatureFSM 
{
	#region PUBLIC VARIABLES

	/// <summary>
	/// Used only for pup eaters: the chase-away happens on exactly the bite that reaches this
	/// count. For example, 3 means the third bite.
	/// </summary>
	public int bitesNeededToScareAway = 3;

	// Enemy distances
	public float startEscapingDistance;
	/// <summary>
	/// Escape hysteresis: an escape starts within startEscapingDistance and is kept while the enemy
	/// stays closer than this.
	/// </summary>
	public float stopEscapingDistance;
	
	/// <summary>
	/// Enemies within this range trigger defence. The same range also decides whether an escaping
	/// bear keeps fleeing or falls through to fight.
	/// </summary>
	public float startDefenceDistance;
	public float stopDefenceDistance;
		
	// When to stop guarding carcass
	public float escapeFromCarcassHealthLimit;
	/// <summary>
	/// Per-bite chance of being chased away for a bear that does not eat pups, checked alongside
	/// the health limit above.
	/// </summary>
	public float escapeFromCarcassProbabilityOnBite;
	/// <summary>
	/// The bear counts as engaged, and so defends rather than flees, while its target carcass is
	/// closer than this.
	/// </summary>
	public float carcassDefenceDistance;
	
	/// <summary>
	/// Targets and enemies at or beyond this distance are first noticed through noticeState; closer
	/// ones are handled directly.
	/// </summary>
	public float minDistanceForNotice;
	
	public float minPeacefulDistanceFromDen;

	#endregion
	
	
	#region COMPONENT REFERENCES
	
	MissionFSM missionFSM;
	WanderState wanderState;
	EatCarcassState eatCarcassState;
	EatPupState eatPupState;
	ApproachDenState approachDenState;
	NoticeState noticeState;
	GrizzlyDefenceState grizzlyDefenceState;
	EscapeState escapeState;
	LeaveWaterBodyState leaveWaterBodyState;
	MoveAwayState moveAwayState;
	IdleState idleState;
	
	#endregion
	
	#region PRIVATE VARIABLES
	
	/// <summary>
	/// No shown code clears this once it is set.
	/// </summary>
	bool eatsPups;
	bool hungry;
	PupFSM targetPup;
	Carcass targetCarcass;
	int bites;
	/// <summary>
	/// Ensures the chase-away notification and mission events happen at most once.
	/// </summary>
	bool hasBeenChasedAway;
	
	#endregion
		
	#region INITIALIZATION
		
	public void Awake ()
	{
		base.Init(CreatureType.Grizzly);
		GetPhysiology().sex = Random.value < 0.5f? Sex.Male : Sex.Female;

		missionFSM = FindObjectOfType(typeof(MissionFSM)) as MissionFSM;
		wanderState = GetComponent<WanderState>();
		eatCarcassState = GetComponent<EatCarcassState>();
		eatPupState = GetComponent<EatPupState>();
		approachDenState = GetComponent<ApproachDenState>();
		noticeState = GetComponent<NoticeState>();
		grizzlyDefenceState = GetComponent<GrizzlyDefenceState>();
		escapeState = GetComponent<EscapeState>();
		leaveWaterBodyState = GetComponent<LeaveWaterBodyState>();
		moveAwayState = GetComponent<MoveAwayState>();
		idleState = GetComponent<IdleState>();
	}

	public void OnHungry ()
	{
		hungry = true;
	}

	public void OnSated ()
	{
		hungry = false;
	}
	
	public bool IsEscapingForGood ()
	{
		return IsInState(escapeState) && escapeState.IsDisappearingForGood();
	}

	public void EatPups ()
	{
		eatsPups = true;
	}
	
	public bool EatsPups ()
	{
		return eatsPups;
	}

	#endregion
	
	
	#region BASE OVERRIDES
	
	protected override void UpdateAlive (bool socialEncounterOn)
	{
		if (!eatsPups && FinalJourneyMission.Main.MissionIsActive)
			EatPups ();
		
		if(IsInState(escapeState) && escapeState.IsDisappearingForGood())
			return;
	
		if(socialEncounterOn)
		{
			ChangeState(idleState);
			return;
		}
		
		if(IsInState(leaveWaterBodyState) && !leaveWaterBodyState.IsFinished())
			return;
		
		// Once a pup is killed the bear leaves for good, and the early exits then stop further
		// processing.
		if(IsInState(eatPupState) && eatPupState.HasKilledPup())
		{
			escapeState.SetDisappearForGood(true);
			ChangeState(escapeState);
			return;
		}
		
		if(IsInState(escapeState) && escapeState.IsDisappearingForGood())
			return;
		
		float distanceToEnemy;
		CreatureFSM closestEnemy = creatureSenses.GetClosestEnemy(out distanceToEnemy);
		
		// Starting at infinity lets any qualifying pup's distance replace it.
		float distanceToPup = Mathf.Infinity;
		PupFSM closestNonSafePup = null;
		List<float> distances;
		List<CreatureFSM> preys = creatureSenses.GetPreys(out distances);
		for(int i = 0; i < preys.Count; i++)
		{
			PupFSM prey = preys[i] as PupFSM;
			// Pups being carried or safe from predators are skipped, so only reachable pups can
			// become targets.
			if(!prey.IsBeingCarried() && !PupManager.IsSafeFromPredators(prey) && distances[i] < distanceToPup)
			{
				closestNonSafePup = prey;
				distanceToPup = distances[i];
			}
		}
		
		float distanceToCarcass;
		Carcass closestCarcass = creatureSenses.GetClosestCarcass(out distanceToCarcass);
		
		bool reaction = false;
		if(closestEnemy != null)
			reaction = UpdateReactionsToEnemy(closestEnemy, distanceToEnemy, distanceToCarcass);
		
		if(!reaction)
		{
			UpdateSearchForFood(closestNonSafePup, distanceToPup, closestCarcass, distanceToCarcass);
	
			// With no pup target the bear keeps at least minPeacefulDistanceFromDen from the den,
			// and a running move-away is allowed to finish first.
			if(targetPup == null && PupManager.DenCenter != null)
			{
				if (IsInState(moveAwayState) && !moveAwayState.IsFinished ())
					return;
				if(Vector3.Distance(transform.position, PupManager.DenCenter.position) < minPeacefulDistanceFromDen)
				{
					moveAwayState.SetTargetToMoveAwayFrom(PupManager.DenCenter);
					ChangeState(moveAwayState, true);
					return;
				}
			}
			
			if(targetPup == null && targetCarcass == null)
			{
				if(eatsPups)
					ChangeState(approachDenState);
				else
					ChangeState(wanderState);
			}
		}
	}
	
	
	// Returns true if there is a reaction
	bool UpdateReactionsToEnemy (CreatureFSM closestEnemy, float closestEnemyDistance, float closestCarcassDistance)
	{
		// A far enemy that has not been noticed is noticed first, and that counts as the reaction
		// for this frame.
		if(!noticeState.HasNoticed(closestEnemy.transform) && closestEnemyDistance >= minDistanceForNotice)
		{
			noticeState.SetTarget(closestEnemy.transform);
			ChangeState(noticeState);
			return true;
		}
	
		if (IsInState(escapeState) && closestEnemyDistance < stopEscapingDistance)
		{
			// For example, with startDefenceDistance 5 an enemy at 12 m keeps the escape going. At
			// 4 m the escape is dropped unless the bear is leaving for good, and it may turn to
			// fight.
			if(closestEnemyDistance > startDefenceDistance || escapeState.IsDisappearingForGood()) // Escape more assured for engaged enemies
				return true;
		}
	
		// Defending, being near the target carcass, or targeting a pup makes the bear stand its
		// ground instead of fleeing.
		bool engaged = 	IsInState(grizzlyDefenceState) ||
						(targetCarcass != null && Vector3.Distance(transform.position, targetCarcass.transform.position) < carcassDefenceDistance) ||
						(targetPup != null);
	
		if(escapeState.IsDisappearingForGood() || (!engaged && closestEnemyDistance > startDefenceDistance))
		{
			if (closestEnemyDistance <= startEscapingDistance)
			{
				ChangeState(escapeState);
				return true;
			}
		}
		
		// While defending it keeps reacting until the enemy is beyond stopDefenceDistance. It then
		// returns false so food and wander logic resume.
		if(IsInState(grizzlyDefenceState))
			return closestEnemyDistance <= stopDefenceDistance;
		
		if(closestEnemyDistance <= startDefenceDistance)
		{
			// The defence is reported to the mission with both the bear and its enemy.
			grizzlyDefenceState.SetDefendingCarcass(targetCarcass != null);
			missionFSM.RegisterGrizzlyDefense(gameObject, closestEnemy.gameObject);
			ChangeState(grizzlyDefenceState);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// A pup target takes precedence over a carcass.
	/// </summary>
	Transform GetTargetFoodTransform ()
	{
		if(targetPup != null)
			return targetPup.transform;
		else if(targetCarcass != null)
			return targetCarcass.transform;
			
		return null;
	}
	
	
	void UpdateSearchForFood (PupFSM closestNonSafePup, float closestPupDistance, Carcass closestCarcass, float closestCarcassDistance)
	{
		if(IsInState(eatCarcassState) && eatCarcassState.IsFinished())
		{
			targetPup = null;
			targetCarcass = null;
		}
		
		if(IsInState(eatPupState) && eatPupState.IsFinished())
		{
			targetPup = null;
			targetCarcass = null;
		}
		
		if(GetTargetFoodTransform() != null && !creatureSenses.CanSee(GetTargetFoodTransform()))
		{
			targetPup = null;
			targetCarcass = null;
		}

		// A new pup is targeted only when PupManager reports no currently targeted pup, and it
		// replaces any carcass target.
		if(eatsPups && targetPup == null && closestNonSafePup != null && PupManager.GetTargetedPup() == null)
		{
			targetPup = closestNonSafePup;
			targetCarcass = null;
		}
		
		// Casually drop carried or safe pups
		if(targetPup != null)
		{
			if(PupManager.IsSafeFromPredators(targetPup) || targetPup.IsBeingCarried())
				targetPup = null;
		}
		
		// A pup eater without a pup heads for the den. Carcasses are not targeted below unless the
		// bear does not eat pups.
		if(eatsPups && targetPup == null)
			ChangeState(approachDenState);

		if(!eatsPups && targetCarcass == null && closestCarcass != null && hungry)
			targetCarcass = closestCarcass;
				
		Transform targetFoodTransform = GetTargetFoodTransform();
		if(targetFoodTransform != null  && !noticeState.HasNoticed(targetFoodTransform))
		{
			// The distance used is the sensed closest distance of the matching kind, which may be
			// another pup or carcass than the target.
			float targetDistance = (targetPup != null)? closestPupDistance : closestCarcassDistance;
			if(targetDistance >= minDistanceForNotice)
			{
				noticeState.SetTarget(targetFoodTransform);
				ChangeState(noticeState);
				return;
			}
		}

		// The nested checks start a meal only when neither eating state is running unfinished, so
		// meals are not restarted each frame.
		if(GetTargetFoodTransform() != null)
		{
			if(!IsInState(eatCarcassState) || eatCarcassState.IsFinished())
			{
				if(!IsInState(eatPupState) || eatPupState.IsFinished())
				{
					if(targetPup != null)
					{
						eatPupState.SetFood(targetPup);
						ChangeState(eatPupState, true);
					}
					else
					{
						eatCarcassState.SetFood(targetCarcass);
						ChangeState(eatCarcassState, true);
					}
				}
			}
		}
	}
	
	
	#endregion
	
	#region Enemy feedback
	
	public override void OnBitten (Transform attackerTransform)
	{
		base.OnBitten (attackerTransform);
		if(IsDead()) return;
		
		bites++;
		// A pup eater is chased away only by the bite count. Any other bear is chased away when
		// health drops below the limit or a random roll succeeds. For example, a probability of
		// 0.2 gives a 20% chance per bite while health stays above the limit.
		bool chaseAway = 	eatsPups ?
							bites == bitesNeededToScareAway :
							physiology.Health < escapeFromCarcassHealthLimit || Random.value < escapeFromCarcassProbabilityOnBite;
		
		if(chaseAway && !hasBeenChasedAway)
		{
			hasBeenChasedAway = true;
			escapeState.SetDisappearForGood(true);
			
			// With networking, only the master client broadcasts the biter's owner id to all
			// clients. Without networking, a delayed local popup is shown.
			PhotonView playerView = attackerTransform.GetComponent<PhotonView>();
			if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
				photonView.RPC("RemoteNotifyChaseAway", PhotonTargets.All, new object[] {playerView.ownerId});
			else if(!GlobalState.DoNetworking)
				PopupInfo.NotifyWithDelay("You've chased that grizzly away!", 2f, 3f, true);
			
			missionFSM.RegisterEvent(MissionEvent.GrizzlyChased, playersWhoBitThis);
			// For a pup eater, the mission outcome depends on whether it had already killed a pup.
			if (EatsPups())
			{
				if (eatPupState.HasKilledPup())
				{
					missionFSM.RegisterEvent(MissionEvent.PupKillerDefeatedTooLate);
				}
				else
				{
					missionFSM.RegisterEvent(MissionEvent.PupKillerDefeatedInTime);
				}
			}
		}
		else if(!escapeState.IsDisappearingForGood())
		{
			ChangeState(grizzlyDefenceState, false);
			grizzlyDefenceState.Bitten(attackerTransform);
		}
	}
	
	/// <summary>
	/// Invoked on every client by the master's broadcast to show who chased the grizzly away.
	/// </summary>
	[RPC]
	public void RemoteNotifyChaseAway (int attackerOwnerID)
	{
		PopupInfo.RemoteNotifyPredatorChasedAway("You've chased that grizzly away!", " chased that grizzly away!", attackerOwnerID);
	}
	
	#endregion

	/// <summary>
	/// Fires on every physics step while overlapping a river or lake trigger, forcing the
	/// water-leaving state.
	/// </summary>
	public void OnTriggerStay (Collider trigger)
	{
		if(IsDead()) return;

		if(WaterBodyManager.IsRiverTrigger(trigger) || WaterBodyManager.IsLakeTrigger(trigger))
		{
			leaveWaterBodyState.SetWaterBodyCollider(trigger as BoxCollider);
			ChangeState(leaveWaterBodyState);
		}
	}
}
