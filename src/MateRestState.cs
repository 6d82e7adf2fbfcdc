using UnityEngine;

/// <summary>
/// Walks towards the den drop target, turns to a random heading near facing away from its forward,
/// then loops the rest animation. It never finishes by itself.
/// </summary>
public class MateRestState : CreatureStateBase
{
	public string animationName;
	public float distanceFromDen;
	public float minWalkDistance; // don't go right up to the den
	public float angleVariance; // angle there can initially be from perfect toward the den
	public float angleTolerance;
	public float rotationSpeed; // how quickly the mate turns to lay down facing the den
	float arrivalDistance; // computed at the start given distanceFromDen & minWalkDistance

	private bool atDen;
	private Vector3 lookDirection;
	private bool resting;

	public override void Enter()
	{
		// Stops short of the den by distanceFromDen, or minWalkDistance less than the current
		// distance if that is smaller, but at least 0.5. For example, 6 units away with
		// minWalkDistance 2 and distanceFromDen 5 gives 4.
		arrivalDistance = Mathf.Max(0.5f, Mathf.Min(distanceFromDen, Vector3.Distance(transform.position, PupManager.PupDropTarget.position) - minWalkDistance));
		atDen = false;
		// The heading is the reverse of the drop target's forward, rotated about the vertical axis
		// by up to plus or minus angleVariance degrees.
		lookDirection = Quaternion.Euler(0, Random.Range(-angleVariance, angleVariance), 0) * 
			(-PupManager.PupDropTarget.forward);
		resting = false;
    }

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(animationName);
    }

	public override void ExecuteUpdate()
	{
		if (!atDen)
		{
			atDen = DefaultMoveTowards(PupManager.PupDropTarget, arrivalDistance, true);
		}
		else if (!resting)
		{
			DefaultExecuteUpdate(0, rotationSpeed, false, null, lookDirection, boidDefaults.rotateInDirection);

			// FlatAngle compares the headings within angleTolerance, so rest starts when the turn
			// is close enough rather than exact.
			if (HelperFunctions.FlatAngle(transform.forward, lookDirection) <= angleTolerance)
			{
				resting = true;
				creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Loop);
			}
		}
		else
		{
			DefaultStayStill();
		}
	}

	public override bool IsFinished()
	{
		return false;
	}

}
