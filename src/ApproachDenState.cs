/*
 * Each update, moves the creature toward whichever pup is currently closest to it. The state
 * finishes once the movement call reports arrival within arrivalDistance.
 */
using UnityEngine;

public class ApproachDenState : CreatureStateBase
{
	public float arrivalDistance;
	private bool atDen = false;

	public override void Enter()
	{
		atDen = false;
	}
	
	public override void Exit()
	{
		
	}
	
	public override void ExecuteUpdate()
	{
		if(!atDen)
		{
			PupFSM pup = PupManager.GetClosestPupTo(transform.position);
			if(pup != null)
			{
				atDen = DefaultMoveTowards(pup.transform, arrivalDistance, true, true, false);
			}
		}
	}
	
	public override bool IsFinished()
	{
		return atDen;
	}
}
