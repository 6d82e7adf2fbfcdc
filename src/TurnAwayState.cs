/*
 * Walks the creature backwards away from a target for walkDuration seconds, finishing when that
 * time runs out.
 */
using UnityEngine;

public class TurnAwayState : CreatureStateBase {
	
	public float walkDuration = 0f;
	public float walkSpeed = 0f;
	public float teleportDistance = 5f;
	public float anglePrecision;
	Transform turnAwayFromTarget;
	
	private float walkTimeLeft;
	private bool zoneExited;

	public void SetTurnAwayFromTarget(Transform turnAwayFromTarget)
	{
		this.turnAwayFromTarget = turnAwayFromTarget;
	}
	
	public void ZoneExited() {
		zoneExited = true;
	}
	
	public override void Enter() {
		walkTimeLeft = walkDuration;
		zoneExited = false;
	}
	
	public override void Exit() {
		if (!zoneExited) {
			// Unless ZoneExited was called since Enter, leaving the state teleports the creature
			// teleportDistance further from the target, along the line pointing away from it.
			transform.position = transform.position + (transform.position - turnAwayFromTarget.position).normalized * teleportDistance;
		}
	}

	public override void ExecuteUpdate() {
		if(walkTimeLeft > 0f)
		{
			walkTimeLeft -= Time.deltaTime;
			bool walkBackwards = true;
			DefaultMoveAwayFrom(walkSpeed, walkBackwards, turnAwayFromTarget);
		}
	}
	
	public override bool IsFinished()
	{
		return walkTimeLeft <= 0f;
	}
}
