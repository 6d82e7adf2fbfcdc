/*
 * Picks the nearest side of a box-shaped water body and moves the creature straight out through
 * that side for duration seconds. SetWaterBodyCollider has to run before the state updates,
 * because direction otherwise stays Vector3.zero.
 */
using UnityEngine;

public class LeaveWaterBodyState : CreatureStateBase
{
	public float duration;
	public float speed;

	private Vector3 direction;

	private float timer;

	public void SetWaterBodyCollider( BoxCollider waterBodyCollider )
	{
		Vector3 creaturePosition = waterBodyCollider.transform.InverseTransformPoint( transform.position );
		// Side distances are measured along the collider's local x and z axes and scaled by its
		// localScale; center.x 0, size.x 10, local x 3 and scale 2 give forward (5 - 3) * 2 = 4
		// and back (5 + 3) * 2 = 16.
		float forwardDist = (waterBodyCollider.center.x + waterBodyCollider.size.x / 2.0f - creaturePosition.x) * waterBodyCollider.transform.localScale.x;
		float backDist = (-waterBodyCollider.center.x + waterBodyCollider.size.x / 2.0f + creaturePosition.x) * waterBodyCollider.transform.localScale.x;
		float rightDist = (waterBodyCollider.center.z + waterBodyCollider.size.z / 2.0f - creaturePosition.z) * waterBodyCollider.transform.localScale.z;
		float leftDist = (-waterBodyCollider.center.z + waterBodyCollider.size.z / 2.0f + creaturePosition.z) * waterBodyCollider.transform.localScale.z;

		// Ties go to the first match in the order forward, back, right, left.
		float minDist = Mathf.Min( forwardDist, backDist, rightDist, leftDist );
		if ( minDist == forwardDist )
		{
			direction = waterBodyCollider.transform.right;
		}
		else if ( minDist == backDist )
		{
			direction = -waterBodyCollider.transform.right;
		}
		else if ( minDist == rightDist )
		{
			direction = waterBodyCollider.transform.forward;
		}
		else
		{
			direction = -waterBodyCollider.transform.forward;
		}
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
		// The chosen direction is fixed for the whole state, so the creature keeps a straight
		// course even as it leaves the box.
		DefaultExecuteUpdate( speed, direction, boidDefaults.moveInDirection );

		timer -= Time.deltaTime;
	}

	public override bool IsFinished()
	{
		return timer <= 0;
	}
}
