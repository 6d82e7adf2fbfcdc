/*
 * Moves the creature back toward its flock's transform and finishes within arrivedDistance flat
 * distance of it, or at once when the boid has no flock.
 */
using UnityEngine;

public class RegroupState : CreatureStateBase
{
	public float arrivedDistance = 10.0f;

	public override void Enter()
	{
	}

	public override void Exit()
	{
	}

	public override void ExecuteUpdate()
	{
		Flock flock = boid.GetFlock();
		if ( flock != null )
		{
			DefaultMoveTowards( boid.GetFlock().transform, arrivedDistance );
		}
		else
		{
			DefaultStayStill();
		}
	}

	public override bool IsFinished()
	{
		return boid.GetFlock() == null || HelperFunctions.FlatDistance( boid.GetFlock().transform.position, transform.position ) <= arrivedDistance;
	}
}
