/*
 * Plays one animation picked uniformly from animationNames on each Enter, keeps the creature
 * still, and finishes when that animation stops.
 */
using UnityEngine;

public class RandomAnimationState : CreatureStateBase
{
	public string[] animationNames;

	private string animationName;

	public override void Enter()
	{
		// Stored, so Exit stops the same animation that Enter started.
		animationName = animationNames[Random.Range( 0, animationNames.Length )];

		creatureAnimator.PlayOverridingAnimation( animationName, WrapMode.Once );
	}

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation( animationName );
	}

	public override void ExecuteUpdate()
	{
		DefaultStayStill();
	}

	public override bool IsFinished()
	{
		return !creatureAnimator.IsPlayingAnimation( animationName );
	}
}
