/*
 * Walks the creature toward the transform passed to SetExitTarget and ends on arrival within
 * arrivalDistance or once maxDuration seconds pass, whichever comes first.
 */
using UnityEngine;

public class LeaveSocialEncounterState : CreatureStateBase
{
	public float speed;
	public float arrivalDistance;
	public float maxDuration;

	private Transform exitTarget;

	private bool atTarget;

	private float timer;

	public void SetExitTarget( Transform exitTarget )
	{
		this.exitTarget = exitTarget;
	}

	public override void Enter()
	{
		atTarget = false;
		timer = maxDuration;
	}

	public override void Exit()
	{
	}

	public override void ExecuteUpdate()
	{
		timer -= Time.deltaTime;

		// Overwritten every frame, so arrival counts on the frame it is reported.
		atTarget = DefaultMoveTowards( speed, exitTarget, arrivalDistance );
	}

	public override bool IsFinished()
	{
		return atTarget || timer <= 0;
	}
}
