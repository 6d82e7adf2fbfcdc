/*
 * Loops a beg animation while turning toward the parent given to SetParent, which must run first;
 * Exit stops the animation, and the state never finishes on its own.
 */
using UnityEngine;

public class BegState : CreatureStateBase 
{
	public string begAnimationName;
	CreatureFSM parent;
	
	public void SetParent(CreatureFSM parent)
	{
		this.parent = parent;
	}
	
	public override void Enter()
	{
		creatureAnimator.PlayOverridingAnimation(begAnimationName, WrapMode.Loop);
	}
	
	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(begAnimationName);
	}
	
	public override void ExecuteUpdate() 
	{
		DefaultRotateTowards(parent.transform, false);
	}
	
	public override bool IsFinished()
	{
		// can only bail out of this state through transitions
		return false;
	}
}
