/*
 * Runs a hare that escapes whenever any enemy is sensed and otherwise alternates between wandering
 * and grazing, each state handing over to the other once finished. A river or lake trigger
 * switches it to leaving the water, which blocks all other updates until finished.
 */
using UnityEngine;


public class HareFSM : CreatureFSM 
{
	WanderState wanderState;
	EatGrassState eatGrassState;
	EscapeState escapeState;
	LeaveWaterBodyState leaveWaterBodyState;
	
	public void Awake ()
	{
		base.Init(CreatureType.Hare);
		GetPhysiology().sex = Random.value < 0.5f? Sex.Male : Sex.Female;
		
		wanderState = GetComponent<WanderState>();
		eatGrassState = GetComponent<EatGrassState>();
		escapeState = GetComponent<EscapeState>();
		leaveWaterBodyState = GetComponent<LeaveWaterBodyState>();
	}
	
	public void Start ()
	{
		// Starts in wander so UpdateInSafety has a known state to alternate from.
		ChangeState(wanderState);
	}
	
	protected override void UpdateAlive (bool socialEncounterOn)
	{
		if(IsInState(leaveWaterBodyState) && !leaveWaterBodyState.IsFinished())
			return;
			
		float enemyDistance;
		CreatureFSM closestEnemy = creatureSenses.GetClosestEnemy(out enemyDistance);
	
		// Any sensed enemy triggers escape, whatever its distance.
		if(closestEnemy != null)
			ChangeState(escapeState);
		else
			UpdateInSafety();
	}
	
	
	void UpdateInSafety ()
	{
		if(IsInState(wanderState))
		{
			if(wanderState.IsFinished())
				ChangeState(eatGrassState);
		}
		else if(IsInState(eatGrassState))
		{
			if(eatGrassState.IsFinished())
				ChangeState(wanderState);
		}
		else
		{
			// Coming from any other state, such as escape after the enemy is gone, the hare
			// resumes wandering.
			ChangeState(wanderState);
		}
	}


	public void OnTriggerStay (Collider trigger)
	{
		// Dead hares ignore water triggers.
		if(IsDead()) return;

		if(WaterBodyManager.IsRiverTrigger(trigger) || WaterBodyManager.IsLakeTrigger(trigger))
		{
			leaveWaterBodyState.SetWaterBodyCollider(trigger as BoxCollider);
			ChangeState(leaveWaterBodyState);
		}
	}
}
