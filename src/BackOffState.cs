/*
 * Walks the creature away from the target set by SetTargetToAvoid, which must run before Enter,
 * until a countdown started in Enter reaches zero.
 */
using UnityEngine;

public class BackOffState : CreatureStateBase
{
	public float speed;
	public float duration;
	
	private Transform targetToAvoid;
	private bool walkBackwards;
	private float timer;

	public void SetTargetToAvoid(Transform targetToAvoid)
	{
		this.targetToAvoid = targetToAvoid;
	}
	
	public override void Enter()
	{
		timer = duration;
		// A positive dot product means the target lies ahead, so the creature backs away instead
		// of turning.
		walkBackwards = Vector3.Dot(transform.forward, targetToAvoid.position - transform.position) > 0f;
	}
	
	public override void Exit()
	{
	}

	public override void ExecuteUpdate()
	{
		timer -= Time.deltaTime;
		DefaultMoveAwayFrom(speed, walkBackwards, targetToAvoid);
	}
	
	public override bool IsFinished()
	{
		return timer <= 0f;
	}
}
