/*
 * A cougar's brain picks one state per frame in UpdateAlive, in priority order: a final escape,
 * then a social encounter, leaving water, fleeing after a pup kill, reactions to the closest
 * enemy, food, and finally the den or wandering. The targets targetPup and targetCarcass persist
 * between frames and are rechecked each time by UpdateSearchForFood. The flags hungry and eatsPups
 * are set from outside by OnHungry, OnSated and EatPups. OnBitten counts bites and can send the
 * cougar away for good; after that, UpdateAlive returns at once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cougar brain: it keeps clear of enemies unless it has food to guard, then stands and fights
/// those that come too close; otherwise it hunts unguarded pups (when raiding the den) or feeds on
/// carcasses, and wanders. Bites can chase it away for good.
/// </summary>
public class CougarFSM : CreatureFSM
{
	/// <summary>
	/// Only used when eating pups: the cougar is chased away exactly on this bite count.
	/// </summary>
	public int bitesNeededToScareAway = 3;

	/// <summary>
	/// Escape starts within startEscapingDistance and keeps running while the enemy is nearer than
	/// stopEscapingDistance. Defence starts within startDefenceDistance and holds while the enemy
	/// is within stopDefenceDistance.
	/// </summary>
	public float startEscapingDistance;
	public float stopEscapingDistance;
	public float startDefenceDistance;
	public float stopDefenceDistance;

	// When to give up a carcass
	public float escapeFromCarcassHealthLimit;
	/// <summary>
	/// Chance per bite of giving up, used only by a cougar that is not raiding the den.
	/// </summary>
	public float escapeFromCarcassProbabilityOnBite;
	/// <summary>
	/// A cougar this close to its target carcass is engaged, so it defends instead of fleeing.
	/// </summary>
	public float carcassDefenceDistance;

	/// <summary>
	/// With no food target and no raid, a cougar closer than this to the den moves away from it.
	/// </summary>
	public float minPeacefulDistanceFromDen;

	MissionFSM missionFSM;
	WanderState wanderState;
	EatCarcassState eatCarcassState;
	EatPupState eatPupState;
	ApproachDenState approachDenState;
	GrizzlyDefenceState defenceState;
	EscapeState escapeState;
	LeaveWaterBodyState leaveWaterBodyState;
	MoveAwayState moveAwayState;
	IdleState idleState;

	/// <summary>
	/// Nothing here clears eatsPups once EatPups sets it. The hungry flag only gates the carcass
	/// search.
	/// </summary>
	bool eatsPups;
	bool hungry;
	PupFSM targetPup;
	Carcass targetCarcass;
	int bites;
	/// <summary>
	/// Makes the chase-away in OnBitten happen once, however many bites follow.
	/// </summary>
	bool hasBeenChasedAway;

	public void Awake()
	{
		Init(CreatureType.Cougar);
		GetPhysiology().sex = Random.value < 0.5f ? Sex.Male : Sex.Female;

		missionFSM = FindObjectOfType(typeof(MissionFSM)) as MissionFSM;
		wanderState = GetComponent<WanderState>();
		eatCarcassState = GetComponent<EatCarcassState>();
		eatPupState = GetComponent<EatPupState>();
		approachDenState = GetComponent<ApproachDenState>();
		defenceState = GetComponent<GrizzlyDefenceState>();
		escapeState = GetComponent<EscapeState>();
		leaveWaterBodyState = GetComponent<LeaveWaterBodyState>();
		moveAwayState = GetComponent<MoveAwayState>();
		idleState = GetComponent<IdleState>();
	}

	public void OnHungry()
	{
		hungry = true;
	}

	public void OnSated()
	{
		hungry = false;
	}

	public void EatPups()
	{
		eatsPups = true;
	}

	public bool IsEscapingForGood()
	{
		return IsInState(escapeState) && escapeState.IsDisappearingForGood();
	}

	protected override void UpdateAlive(bool socialEncounterOn)
	{
		// An escape for good is final; the escape state runs on alone.
		if (IsEscapingForGood())
			return;

		if (socialEncounterOn)
		{
			ChangeState(idleState);
			return;
		}

		// Leaving water cannot be interrupted until it has finished.
		if (IsInState(leaveWaterBodyState) && !leaveWaterBodyState.IsFinished())
			return;

		// Killing a pup makes the cougar leave for good.
		if (IsInState(eatPupState) && eatPupState.HasKilledPup())
		{
			escapeState.SetDisappearForGood(true);
			ChangeState(escapeState);
			return;
		}

		float distanceToEnemy;
		// Enemy reactions come before food; a true result means a state was chosen this frame.
		CreatureFSM closestEnemy = creatureSenses.GetClosestEnemy(out distanceToEnemy);
		if (closestEnemy != null && UpdateReactionsToEnemy(closestEnemy, distanceToEnemy))
			return;

		UpdateSearchForFood();

		if (targetPup == null && targetCarcass == null)
		{
			// A raiding cougar with no pup in sight heads for the den every frame.
			if (eatsPups)
			{
				ChangeState(approachDenState);
				return;
			}
			if (PupManager.DenCenter != null)
			{
				// A move away from the den runs to its end before the distance is checked again.
				if (IsInState(moveAwayState) && !moveAwayState.IsFinished())
					return;
				if (Vector3.Distance(transform.position, PupManager.DenCenter.position) < minPeacefulDistanceFromDen)
				{
					moveAwayState.SetTargetToMoveAwayFrom(PupManager.DenCenter);
					ChangeState(moveAwayState, true);
					return;
				}
			}
			if (!IsInState(wanderState) || wanderState.IsFinished())
				ChangeState(wanderState, true);
		}
	}

	// Returns true if there is a reaction
	bool UpdateReactionsToEnemy(CreatureFSM closestEnemy, float closestEnemyDistance)
	{
		// Example: with startEscapingDistance 15 and stopEscapingDistance 30, an enemy at 20 does
		// not start an escape but keeps a running one going.
		if (IsInState(escapeState) && closestEnemyDistance < stopEscapingDistance)
			return true;

		// A false result, with the enemy beyond stopDefenceDistance, lets the food search pick the
		// next state.
		if (IsInState(defenceState))
			return closestEnemyDistance <= stopDefenceDistance;

		// Food close by or a pup in its sights makes the cougar fight rather than flee.
		bool engaged = (targetCarcass != null && Vector3.Distance(transform.position, targetCarcass.transform.position) < carcassDefenceDistance) ||
					   (targetPup != null);

		if (!engaged && closestEnemyDistance <= startEscapingDistance)
		{
			ChangeState(escapeState);
			return true;
		}

		// Reached when the cougar is engaged, or when the enemy is beyond startEscapingDistance
		// yet within startDefenceDistance.
		if (closestEnemyDistance <= startDefenceDistance)
		{
			defenceState.SetDefendingCarcass(targetCarcass != null);
			missionFSM.RegisterCougarDefense(gameObject, closestEnemy.gameObject);
			ChangeState(defenceState);
			return true;
		}

		return false;
	}

	void UpdateSearchForFood()
	{
		// A finished meal clears both targets so the search starts fresh.
		if ((IsInState(eatCarcassState) && eatCarcassState.IsFinished()) || (IsInState(eatPupState) && eatPupState.IsFinished()))
		{
			targetPup = null;
			targetCarcass = null;
		}
		if (targetPup != null && (!creatureSenses.CanSee(targetPup.transform) || targetPup.IsBeingCarried() || PupManager.IsSafeFromPredators(targetPup)))
			targetPup = null;
		if (targetCarcass != null && !creatureSenses.CanSee(targetCarcass.transform))
			targetCarcass = null;

		// Only one predator targets a pup at a time, through PupManager.GetTargetedPup.
		if (eatsPups && targetPup == null && PupManager.GetTargetedPup() == null)
		{
			float closestDistance = Mathf.Infinity;
			List<float> distances;
			// The distances list is read by the same index as preys, so the nearest pup that is
			// not carried and not safe wins.
			List<CreatureFSM> preys = creatureSenses.GetPreys(out distances);
			for (int i = 0; i < preys.Count; i++)
			{
				PupFSM pup = preys[i] as PupFSM;
				if (pup != null && !pup.IsBeingCarried() && !PupManager.IsSafeFromPredators(pup) && distances[i] < closestDistance)
				{
					targetPup = pup;
					closestDistance = distances[i];
				}
			}
		}

		if (!eatsPups && targetCarcass == null && hungry)
		{
			float distance;
			targetCarcass = creatureSenses.GetClosestCarcass(out distance);
		}

		// A pup target takes precedence over a carcass. The eat state is restarted only when it is
		// not running or has finished.
		if (targetPup != null)
		{
			if (!IsInState(eatPupState) || eatPupState.IsFinished())
			{
				eatPupState.SetFood(targetPup);
				ChangeState(eatPupState, true);
			}
		}
		else if (targetCarcass != null)
		{
			if (!IsInState(eatCarcassState) || eatCarcassState.IsFinished())
			{
				eatCarcassState.SetFood(targetCarcass);
				ChangeState(eatCarcassState, true);
			}
		}
	}

	public override void OnBitten(Transform attackerTransform)
	{
		base.OnBitten(attackerTransform);
		if (IsDead()) return;

		bites++;
		// A raider leaves only when bites equals bitesNeededToScareAway: with 3, on the third
		// bite, never on a later one. A carcass eater leaves when its health is below the limit or
		// the random roll succeeds.
		bool chaseAway = eatsPups ?
						 bites == bitesNeededToScareAway :
						 physiology.Health < escapeFromCarcassHealthLimit || Random.value < escapeFromCarcassProbabilityOnBite;

		if (chaseAway && !hasBeenChasedAway)
		{
			hasBeenChasedAway = true;
			targetCarcass = null;
			escapeState.SetDisappearForGood(true);
			ChangeState(escapeState);

			// Networked, only the master client broadcasts the popup, naming the biter's owner.
			// Offline, the popup is shown directly. Other clients show nothing here.
			PhotonView playerView = attackerTransform.GetComponent<PhotonView>();
			if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
				photonView.RPC("RemoteNotifyChaseAway", PhotonTargets.All, new object[] {playerView.ownerId});
			else if (!GlobalState.DoNetworking)
				PopupInfo.NotifyWithDelay("You've chased that cougar away!", 2f, 3f, true);

			// Every player who bit the cougar shares the event. A raider also reports whether it
			// was stopped before killing a pup.
			missionFSM.RegisterEvent(MissionEvent.CougarChased, playersWhoBitThis);
			if (eatsPups)
				missionFSM.RegisterEvent(eatPupState.HasKilledPup() ? MissionEvent.PupKillerDefeatedTooLate : MissionEvent.PupKillerDefeatedInTime);
		}
		else if (!escapeState.IsDisappearingForGood())
		{
			// Bites that don't chase the cougar away turn it on the biter.
			ChangeState(defenceState, false);
			defenceState.Bitten(attackerTransform);
		}
	}

	[RPC]
	public void RemoteNotifyChaseAway(int attackerOwnerID)
	{
		PopupInfo.RemoteNotifyPredatorChasedAway("You've chased that cougar away!", " chased that cougar away!", attackerOwnerID);
	}

	public void OnTriggerStay(Collider trigger)
	{
		if (IsDead()) return;

		if (WaterBodyManager.IsRiverTrigger(trigger) || WaterBodyManager.IsLakeTrigger(trigger))
		{
			// The trigger is passed as a BoxCollider, and UpdateAlive leaves this state running
			// until it finishes.
			leaveWaterBodyState.SetWaterBodyCollider(trigger as BoxCollider);
			ChangeState(leaveWaterBodyState);
		}
	}
}
