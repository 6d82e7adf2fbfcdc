using UnityEngine;

/// <summary>
/// Moves to a pup under threat and stays by it. Ends when the pup or its aggressor dies or
/// disappears, or when the reevaluation timer expires, so the pup choice is made again.
/// </summary>
public class GuardPupState : CreatureStateBase
{
	public float maxPupDistanceFromWaypoint; // farthest the pup can be from its waypoint and be targeted
	public float maxGuardDistance; // within this distance from the target pup, stay still
	public float walkToPupFromDistance; // from farther than this distance walk to pup
	public float runToPupSpeed;
	public float walkToPupSpeed;
	public float reevaluationInterval = 5; // how often to reevaluate choice of what pup to guard
	public float stopIfPredatorThisFar = 30; // if pup's predator is no longer close to pup, stop guarding the pup
	private PupFSM targetPup;
	private CreatureFSM targetPredator;
	private float reevaluationTimer;

	public void SetTargetPup(PupFSM targetPup)
	{
		this.targetPup = targetPup;
		// If the pup has no aggressor, targetPredator keeps its previous value, which may be null
		// and finish the state at once.
		if (targetPup.GetAggressor() != null)
			targetPredator = targetPup.GetAggressor().GetComponent<CreatureFSM>();
	}

	public override void Enter()
	{
		reevaluationTimer = reevaluationInterval;
	}

	public override void Exit()
	{
    }

	public override void ExecuteUpdate()
	{
		// Counts down before the pup check, so reevaluation still happens while the pup is
		// missing.
		reevaluationTimer -= Time.deltaTime;
		if (targetPup == null || targetPup.IsDead())
			return;

		float speed;
		float dist = Vector3.Distance(transform.position, targetPup.transform.position);
		// Speed tiers by distance: still within maxGuardDistance, walking up to
		// walkToPupFromDistance, running beyond it.
		if (dist <= maxGuardDistance)
		{
			speed = 0;
		}
		else if (dist <= walkToPupFromDistance)
		{
			speed = walkToPupSpeed;
		}
		else
		{
			speed = runToPupSpeed;
		}
		DefaultMoveTowards(speed, targetPup.transform, maxGuardDistance, true);
	}

	public override bool IsFinished()
	{
		// The timer uses < 0 rather than <= 0, so the state ends on the frame after it reaches
		// zero.
		return targetPup == null || targetPup.IsDead() ||
			   targetPredator == null || targetPredator.IsDead() ||
			   reevaluationTimer < 0;
	}

}
