using UnityEngine;

/// <summary>
/// Elk brain: an elk flees enemies that come near, but one too tired to run (energy under
/// defendEnergyLimit) turns and stands at bay while they stay close. In safety it rejoins its herd
/// when it has strayed, and otherwise wanders and grazes in turn.
/// </summary>
public class ElkFSM : CreatureFSM
{
	public float startEscapingDistance;
	public float stopEscapingDistance;
	public float startDefenceDistance;
	public float stopDefenceDistance;
	public float defendEnergyLimit;
	public float maxDistanceFromHerd;
	/// <summary>
	/// Experience shared by the players who bit the elk when it dies.
	/// </summary>
	public int killBonusPoints;

	WanderState wanderState;
	EatGrassState eatGrassState;
	RegroupState regroupState;
	EscapeState escapeState;
	// Standing at bay is the same stand-and-strike as a bear's defence.
	GrizzlyDefenceState defenceState;
	LeaveWaterBodyState leaveWaterBodyState;
	IdleState idleState;

	public void Awake()
	{
		Init(CreatureType.Elk);

		wanderState = GetComponent<WanderState>();
		eatGrassState = GetComponent<EatGrassState>();
		regroupState = GetComponent<RegroupState>();
		escapeState = GetComponent<EscapeState>();
		defenceState = GetComponent<GrizzlyDefenceState>();
		leaveWaterBodyState = GetComponent<LeaveWaterBodyState>();
		idleState = GetComponent<IdleState>();
	}

	public bool IsDefending()
	{
		return IsInState(defenceState);
	}

	protected override void UpdateAlive(bool socialEncounterOn)
	{
		if (socialEncounterOn)
		{
			ChangeState(idleState);
			return;
		}

		if (IsInState(leaveWaterBodyState) && !leaveWaterBodyState.IsFinished())
			return;

		float enemyDistance;
		CreatureFSM closestEnemy = creatureSenses.GetClosestEnemy(out enemyDistance);
		if (closestEnemy != null && UpdateReactionsToEnemy(closestEnemy, enemyDistance))
			return;

		UpdateInSafety();
	}

	// Returns true if there is a reaction
	bool UpdateReactionsToEnemy(CreatureFSM closestEnemy, float closestEnemyDistance)
	{
		if (IsInState(defenceState) && closestEnemyDistance <= stopDefenceDistance)
			return true;

		if (physiology.energy < defendEnergyLimit && closestEnemyDistance <= startDefenceDistance)
		{
			ChangeState(defenceState);
			return true;
		}

		if (IsInState(escapeState) ? closestEnemyDistance < stopEscapingDistance : closestEnemyDistance <= startEscapingDistance)
		{
			// A player wolf setting the elk running starts the hunting music.
			if (!IsInState(escapeState) && closestEnemy is WolfFSM && MissionFSM.main != null)
				MissionFSM.main.RegisterEvent(MissionEvent.ChasingElk);
			ChangeState(escapeState);
			return true;
		}

		return false;
	}

	void UpdateInSafety()
	{
		Flock herd = boid.GetFlock();
		if (herd != null)
		{
			bool strayed = HelperFunctions.FlatDistance(transform.position, herd.transform.position) > maxDistanceFromHerd;
			if (strayed || (IsInState(regroupState) && !regroupState.IsFinished()))
			{
				ChangeState(regroupState);
				return;
			}
		}

		if (IsInState(wanderState))
		{
			if (wanderState.IsFinished())
				ChangeState(eatGrassState);
		}
		else if (IsInState(eatGrassState))
		{
			if (eatGrassState.IsFinished())
				ChangeState(wanderState);
		}
		else
		{
			ChangeState(wanderState);
		}
	}

	/// <summary>
	/// The dead elk's brain goes, leaving its body and carcass where it fell: a wolf hunting it
	/// finds its elk gone and turns to the carcass.
	/// </summary>
	public override void Death()
	{
		base.Death();
		Destroy(this);
	}

	/// <summary>
	/// A bull's death and a cow's are counted apart; the players who bit the elk share its bonus.
	/// </summary>
	protected override void ReportDeath(MissionFSM mission)
	{
		mission.RegisterEvent(physiology.sex == Sex.Male ? MissionEvent.BullElkKilled : MissionEvent.CowElkKilled, playersWhoBitThis);
		mission.RegisterElkDeath(killBonusPoints, playersWhoBitThis);
	}

	public void OnTriggerStay(Collider trigger)
	{
		if (IsDead()) return;

		if (WaterBodyManager.IsRiverTrigger(trigger) || WaterBodyManager.IsLakeTrigger(trigger))
		{
			leaveWaterBodyState.SetWaterBodyCollider(trigger as BoxCollider);
			ChangeState(leaveWaterBodyState);
		}
	}
}
