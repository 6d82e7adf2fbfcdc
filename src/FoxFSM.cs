/*
 * Runs a fox's per-frame behaviour by switching between state components: escaping enemies, eating
 * a visible carcass when hungry, wandering, and mousing. Awake collects the state components from
 * the same object, and OnHungry and OnSated set the hunger flag that gates carcass search.
 * UpdateAlive passes through its early exits, then lets UpdateReactionsToEnemy decide first. Only
 * when that reports no reaction does it run the mousing, food or wander logic. OnTriggerStay
 * forces the water-leaving state while the fox overlaps a river or lake trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoxFSM : CreatureFSM
{
	/// <summary>
	/// After each finished mousing the wander timer is reset to this, so at least this many seconds
	/// of wandering pass before mousing is tried again.
	/// </summary>
	public float minWanderDuration;
	
	/// <summary>
	/// Escape radius used while a target carcass is held; the next field is used when there is
	/// none. UpdateReactionsToEnemy picks between them.
	/// </summary>
	public float startEscapingDistanceWithFood;
	public float startEscapingDistanceWithoutFood;	
	public float stopEscapingDistance;	
	
	WanderState wanderState;
	MousingState mousingState;
	EatCarcassState eatCarcassState;
	EscapeState escapeState;
	LeaveWaterBodyState leaveWaterBodyState;
	MoveAwayState moveAwayState;
	IdleState idleState;
	
	/// <summary>
	/// Carcasses the fox was scared away from. UpdateSearchForFood never picks an entry as a new
	/// target, and no entries are removed.
	/// </summary>
	List<Carcass> drivenAwayFrom;
	/// <summary>
	/// Counts down by Time.deltaTime on every non-mousing update and may go negative.
	/// </summary>
	float wanderTimer;
	bool hungry;					// This describes the state of the fox,
									// NOT THAT THERE's A TARGET CARCASS!
	Carcass targetCarcass;
	
	int numberOfTimesBitten;
	
	
	public void Awake ()
	{
		base.Init(CreatureType.Fox);
		GetPhysiology().sex = Random.value < 0.5f? Sex.Male : Sex.Female;
		
		wanderState = GetComponent<WanderState>();
		mousingState = GetComponent<MousingState>();
		eatCarcassState = GetComponent<EatCarcassState>();
		escapeState = GetComponent<EscapeState>();
		leaveWaterBodyState = GetComponent<LeaveWaterBodyState>();
		idleState = GetComponent<IdleState>();
		
		drivenAwayFrom = new List<Carcass>();
	}
	
	public void OnHungry ()
	{
		hungry = true;
	}

	public void OnSated ()
	{
		hungry = false;
	}
	
	public bool IsEscaping ()
	{
		return IsInState(escapeState);
	}
	
	protected override void UpdateAlive (bool socialEncounterOn)
	{
		// A fox leaving for good ignores enemies, food and social encounters until it is gone.
		if(IsInState(escapeState) && escapeState.IsDisappearingForGood())
			return;
		
		if(socialEncounterOn)
		{
			ChangeState(idleState);
			return;
		}
		
		// Keeps enemies and food from interrupting the water exit until that state reports
		// finished.
		if(IsInState(leaveWaterBodyState) && !leaveWaterBodyState.IsFinished())
			return;
		
		float distanceToEnemy;
		CreatureFSM closestEnemy = creatureSenses.GetClosestEnemy(out distanceToEnemy);
		
		float distanceToCarcass;
		Carcass closestCarcass = creatureSenses.GetClosestCarcass(out distanceToCarcass);
		
		bool reaction = false;
		if(closestEnemy != null)
		{
			// Only reacts to enemies when not in the air while mousing
			if(!IsInState(mousingState) || !mousingState.IsInAir())
				reaction = UpdateReactionsToEnemy(closestEnemy, distanceToEnemy, distanceToCarcass);
		}
		
		if(!reaction)
		{
			if(IsInState(mousingState)) // Mousing has highest prio if we ignore enemies!
			{
				if(mousingState.IsFinished())
				{
					// For example, with minWanderDuration 5 the timer is 5 here, so about five
					// seconds of wander frames pass before mousing is allowed again.
					wanderTimer = minWanderDuration;
					ChangeState(wanderState);
				}
			}
			else
			{
				wanderTimer -= Time.deltaTime;
				
				UpdateSearchForFood(closestCarcass, distanceToCarcass);
				
				// If a carcass is targeted, UpdateSearchForFood has already put the fox into
				// eating, so wander and mouse logic is skipped.
				if(targetCarcass == null)
				{
					if(IsInState(wanderState) && wanderTimer <= 0 && mousingState.CanMouseHere())
						ChangeState(mousingState);
					else if(!IsInState(wanderState))
						ChangeState(wanderState);
				}
			}
		}
	}
	
	
	// Returns true if there is a reaction
	bool UpdateReactionsToEnemy (CreatureFSM closestEnemy, float closestEnemyDistance, float closestCarcassDistance)
	{
		// Cause already escaping!
		if(IsInState(escapeState) && closestEnemyDistance < stopEscapingDistance)
			return true;
			
		// Escape because of enemy
		float escapeDist = (targetCarcass != null)? startEscapingDistanceWithFood : startEscapingDistanceWithoutFood;
		// Hysteresis: with start 10 and stop 20, the escape begins at 10 m, continues while the
		// enemy is under 20 m, and falls through to false once it is farther than both.
		if(closestEnemyDistance <= escapeDist)
		{
			// Lose our carcass
			if(targetCarcass != null)
			{
				drivenAwayFrom.Add(targetCarcass);
				targetCarcass = null;
			}
			
			ChangeState(escapeState);
			return true;
		}
		
		return false;
	}
	
	
	void UpdateSearchForFood (Carcass closestCarcass, float closestCarcassDistance)
	{
		if(IsInState(eatCarcassState) && eatCarcassState.IsFinished())
			targetCarcass = null;
		
		if(targetCarcass != null && (!creatureSenses.CanSee(targetCarcass.transform)))
			targetCarcass = null;

		if(targetCarcass == null && closestCarcass != null && hungry)
		{
			if(!drivenAwayFrom.Contains(closestCarcass))
				targetCarcass = closestCarcass;
		}
		
		if(targetCarcass != null)
		{
			// Eating is re-entered only when it is not running or has finished, so an ongoing meal
			// is not restarted every frame.
			if(!IsInState(eatCarcassState) || eatCarcassState.IsFinished())
			{
				eatCarcassState.SetFood(targetCarcass);
				ChangeState(eatCarcassState, true);
			}
		}
	}


	public void OnTriggerStay (Collider trigger)
	{
		if(IsDead()) return;

		// Fires on every physics step while overlapping, so the water-leaving state is set
		// repeatedly. The trigger is cast to BoxCollider.
		if(WaterBodyManager.IsRiverTrigger(trigger) || WaterBodyManager.IsLakeTrigger(trigger))
		{
			leaveWaterBodyState.SetWaterBodyCollider(trigger as BoxCollider);
			ChangeState(leaveWaterBodyState);
		}
	}
}
