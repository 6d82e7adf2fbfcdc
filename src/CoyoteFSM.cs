/*
 * Runs a coyote's behaviour as a state machine over state components that sit on its own
 * GameObject. UpdateAlive walks the priorities on each call and stops at the first one that claims
 * the coyote, handing a target to an eat state through SetFood before switching to it. OnHungry,
 * OnSated and EatPups are set from outside and decide which branches can run, while OnBitten and
 * OnTriggerStay force escaping or leaving water between updates. targetCarcass and drivenAwayFrom
 * are shared by the carcass search, the enemy check and DropCarcass.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Coyote brain: escaping enemies outranks everything, then a pup to kill (for coyotes raiding the
/// den), then a carcass when hungry, then keeping away from the den, then wandering. Biting it
/// bitesNeededToScareAway times chases it away for good.
/// </summary>
public class CoyoteFSM : CreatureFSM
{
	/// <summary>
	/// The escape distance depends on whether a carcass is targeted: with 10 set for feeding and 20
	/// without food, for example, an enemy at 15 lets a feeding coyote stay but sends one with no
	/// carcass running.
	/// </summary>
	public float startEscapingDistanceWithFood;
	public float startEscapingDistanceWithoutFood;
	/// <summary>
	/// While the coyote is already escaping, an enemy closer than this keeps the escape going; once
	/// the enemy is farther away, the start distances decide again.
	/// </summary>
	public float stopEscapingDistance;
	public float minPeacefulDistanceFromDen;
	public int bitesNeededToScareAway;

	WanderState wanderState;
	EatCarcassState eatCarcassState;
	EatPupState eatPupState;
	ApproachDenState approachDenState;
	EscapeState escapeState;
	LeaveWaterBodyState leaveWaterBodyState;
	MoveAwayState moveAwayState;
	IdleState idleState;

	bool eatsPups;
	bool hungry;
	PupFSM targetPup;
	Carcass targetCarcass;
	/// <summary>
	/// Carcasses the coyote was chased off are never targeted again.
	/// </summary>
	List<Carcass> drivenAwayFrom;
	int numberOfTimesBitten;

	/// <summary>
	/// All eight states are taken from this GameObject, so each state component must be on it; the
	/// sex is a coin flip.
	/// </summary>
	public void Awake()
	{
		Init(CreatureType.Coyote);
		GetPhysiology().sex = Random.value < 0.5f ? Sex.Male : Sex.Female;

		wanderState = GetComponent<WanderState>();
		eatCarcassState = GetComponent<EatCarcassState>();
		eatPupState = GetComponent<EatPupState>();
		approachDenState = GetComponent<ApproachDenState>();
		escapeState = GetComponent<EscapeState>();
		leaveWaterBodyState = GetComponent<LeaveWaterBodyState>();
		moveAwayState = GetComponent<MoveAwayState>();
		idleState = GetComponent<IdleState>();

		drivenAwayFrom = new List<Carcass>();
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

	public bool IsEscaping()
	{
		return IsInState(escapeState);
	}

	/// <summary>
	/// Every bite sends the coyote running; the bite that reaches bitesNeededToScareAway sends it
	/// away for good and counts as defending the den against it.
	/// </summary>
	public override void OnBitten(Transform attackerTransform)
	{
		base.OnBitten(attackerTransform);
		if (IsDead())
			return;

		numberOfTimesBitten++;
		DropCarcass();
		ChangeState(escapeState);

		// The equality test fires once, on exactly the scaring bite. Later bites still send the
		// coyote running but do not register the event again, and a threshold of 0 is never
		// reached because the count is already 1 here.
		if (numberOfTimesBitten == bitesNeededToScareAway)
		{
			escapeState.SetDisappearForGood(true);
			if (eatsPups && MissionFSM.main != null)
			{
				MissionFSM.main.RegisterEvent(eatPupState.HasKilledPup() ? MissionEvent.PupKillerDefeatedTooLate : MissionEvent.PupKillerDefeatedInTime);
			}
		}
	}

	protected override void UpdateAlive(bool socialEncounterOn)
	{
		if (IsInState(escapeState) && escapeState.IsDisappearingForGood())
			return;

		if (socialEncounterOn)
		{
			ChangeState(idleState);
			return;
		}

		// Leaving water must finish before any other state, even escaping, can take over.
		if (IsInState(leaveWaterBodyState) && !leaveWaterBodyState.IsFinished())
			return;

		// A pup kill ends the raid: the coyote leaves for good.
		if (IsInState(eatPupState) && eatPupState.HasKilledPup())
		{
			escapeState.SetDisappearForGood(true);
			ChangeState(escapeState);
			return;
		}

		float distanceToEnemy;
		CreatureFSM closestEnemy = creatureSenses.GetClosestEnemy(out distanceToEnemy);
		if (closestEnemy != null && UpdateReactionsToEnemy(distanceToEnemy))
			return;

		// A pup-eating coyote never looks for carcasses or keeps away from the den; when it has no
		// pup to target it heads for the den.
		if (eatsPups)
		{
			UpdateSearchForPup();
			if (targetPup == null)
				ChangeState(approachDenState);
			return;
		}

		UpdateSearchForCarcass();
		if (targetCarcass != null)
			return;

		if (PupManager.DenCenter != null)
		{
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

	// Returns true if there is a reaction
	bool UpdateReactionsToEnemy(float closestEnemyDistance)
	{
		if (IsInState(escapeState) && closestEnemyDistance < stopEscapingDistance)
			return true;

		float escapeDistance = (targetCarcass != null) ? startEscapingDistanceWithFood : startEscapingDistanceWithoutFood;
		if (closestEnemyDistance <= escapeDistance)
		{
			// Dropping the carcass also means the next check uses
			// startEscapingDistanceWithoutFood.
			DropCarcass();
			ChangeState(escapeState);
			return true;
		}
		return false;
	}

	void DropCarcass()
	{
		if (targetCarcass != null)
		{
			// Recording the carcass here is what keeps UpdateSearchForCarcass from picking it
			// again.
			drivenAwayFrom.Add(targetCarcass);
			targetCarcass = null;
		}
	}

	/// <summary>
	/// Only one predator targets a pup at a time, through PupManager.GetTargetedPup.
	/// </summary>
	void UpdateSearchForPup()
	{
		if (IsInState(eatPupState) && eatPupState.IsFinished())
			targetPup = null;
		if (targetPup != null && (!creatureSenses.CanSee(targetPup.transform) || targetPup.IsBeingCarried() || PupManager.IsSafeFromPredators(targetPup)))
			targetPup = null;

		if (targetPup == null && PupManager.GetTargetedPup() == null)
		{
			float closestDistance = Mathf.Infinity;
			List<float> distances;
			List<CreatureFSM> preys = creatureSenses.GetPreys(out distances);
			// distances is read in step with preys, and the strict less-than keeps the first of
			// two equally close pups.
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

		if (targetPup != null && (!IsInState(eatPupState) || eatPupState.IsFinished()))
		{
			eatPupState.SetFood(targetPup);
			ChangeState(eatPupState, true);
		}
	}

	void UpdateSearchForCarcass()
	{
		if (IsInState(eatCarcassState) && eatCarcassState.IsFinished())
			targetCarcass = null;
		if (targetCarcass != null && !creatureSenses.CanSee(targetCarcass.transform))
			targetCarcass = null;

		float distance;
		Carcass closestCarcass = creatureSenses.GetClosestCarcass(out distance);
		// Hunger only gates choosing a new carcass, so a carcass already targeted is kept after
		// OnSated until eating finishes or it goes out of sight. Only the closest carcass is
		// tried; when that one is in drivenAwayFrom, no other carcass is picked on this call.
		if (targetCarcass == null && closestCarcass != null && hungry && !drivenAwayFrom.Contains(closestCarcass))
			targetCarcass = closestCarcass;

		if (targetCarcass != null && (!IsInState(eatCarcassState) || eatCarcassState.IsFinished()))
		{
			eatCarcassState.SetFood(targetCarcass);
			ChangeState(eatCarcassState, true);
		}
	}

	public void OnTriggerStay(Collider trigger)
	{
		if (IsDead()) return;

		if (WaterBodyManager.IsRiverTrigger(trigger) || WaterBodyManager.IsLakeTrigger(trigger))
		{
			// A trigger that is not a BoxCollider reaches SetWaterBodyCollider as null through the
			// as cast.
			leaveWaterBodyState.SetWaterBodyCollider(trigger as BoxCollider);
			ChangeState(leaveWaterBodyState);
		}
	}
}
