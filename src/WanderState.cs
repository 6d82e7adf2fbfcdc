/*
 * Wanders along a series of randomly chosen directions, each held for a random time, with an
 * optional look-around animation between legs, and finishes when the chosen number of directions
 * is used up. Creatures not constrained to the ground also get random turns about the world x and
 * z axes.
 */
using UnityEngine;

public class WanderState : CreatureStateBase
{
	public SteeringParameters steeringParameters;
	public bool overrideSpeed;
	public float overridingSpeed;
	public string lookAroundAnimationName;
	public float lookAroundProbability = 0.5f;
	public float minTimeInOneDirection;
	public float maxTimeInOneDirection;
	public float maxAngleDelta;
	public int minNumberOfDirections;
	public int maxNumberOfDirections;

	private Vector3 direction;
	private bool lookingAround;
	private float timer;
	private int directionsLeft;

	public override void Enter()
	{
		// The integer range excludes the maximum; a count of 3 gives three walking legs, and 0
		// finishes at the first check.
		directionsLeft = Random.Range( minNumberOfDirections, maxNumberOfDirections );
		StartInNewDirection();
	}

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation( lookAroundAnimationName );
	}

	public override void ExecuteUpdate()
	{
		timer -= Time.deltaTime;

		if ( lookingAround )
		{
			if ( !creatureAnimator.IsPlayingAnimation( lookAroundAnimationName ) )
			{
				StartInNewDirection();
			}
		}
		else if ( timer <= 0 )
		{
			// When the last leg ends, no new direction is picked; directionsLeft stays at 0 for
			// IsFinished while the old direction remains in use.
			directionsLeft--;

			if ( directionsLeft > 0 )
			{
				StartLookingAround();
			}
		}

		if ( lookingAround )
		{
			DefaultStayStill();
		}
		else if ( overrideSpeed )
		{
			DefaultExecuteUpdate( overridingSpeed, direction, steeringParameters );
		}
		else
		{
			DefaultExecuteUpdate( direction, steeringParameters );
		}
	}

	private void StartInNewDirection()
	{
		creatureAnimator.StopOverridingAnimation();

		// Each new direction turns the current forward by up to maxAngleDelta either way.
		direction = Quaternion.AngleAxis( Random.Range( -maxAngleDelta, maxAngleDelta ), Vector3.up ) * transform.forward;
		if ( !creatureMover.constrainToGround )
		{
			direction = Quaternion.AngleAxis( Random.Range( -maxAngleDelta, maxAngleDelta ), Vector3.right ) * direction;
			direction = Quaternion.AngleAxis( Random.Range( -maxAngleDelta, maxAngleDelta ), Vector3.forward ) * direction;
		}

		timer = Random.Range( minTimeInOneDirection, maxTimeInOneDirection );
		lookingAround = false;
	}

	private void StartLookingAround()
	{
		direction = Vector3.zero;

		// An empty animation name or a failed lookAroundProbability roll goes straight to the next
		// direction.
		if ( lookAroundAnimationName != string.Empty && Random.value < lookAroundProbability )
		{
			lookingAround = true;
			creatureAnimator.PlayOverridingAnimation( lookAroundAnimationName, 1.0f, WrapMode.Once );
		}
		else
		{
			StartInNewDirection();
		}
	}

	public override bool IsFinished()
	{
		return directionsLeft == 0;
	}
}
