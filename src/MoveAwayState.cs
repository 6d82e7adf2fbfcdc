/*
 * Moves the creature for duration seconds along a fixed direction away from a target, turned by a
 * random yaw of up to maxRandomAngle either way.
 */
using UnityEngine;

public class MoveAwayState : CreatureStateBase
{
	public float duration;
	public float speed;
	public float maxRandomAngle;

	private Vector3 direction;
	private float timer;

	public void SetTargetToMoveAwayFrom( Transform targetToMoveAwayFrom )
	{
		// Not normalized, so its length equals the distance to the target at the time of the call.
		direction = Quaternion.Euler( 0.0f, Random.Range( -maxRandomAngle, maxRandomAngle ), 0.0f ) * (transform.position - targetToMoveAwayFrom.position);
	}

	public override void Enter()
	{
		timer = duration;
	}

	public override void Exit()
	{
	}

	public override void ExecuteUpdate()
	{
		DefaultExecuteUpdate( speed, direction, boidDefaults.moveInDirection );

		timer -= Time.deltaTime;
	}

	public override bool IsFinished()
	{
		return timer <= 0;
	}
}
