using UnityEngine;

/// <summary>
/// A dead creature's state: it plays its death animation once and its mover stops for good. Its
/// carcass object (Physiology.carcassObject, a child under the body) is switched on so it can be
/// eaten.
/// </summary>
public class DeadState : CreatureStateBase
{
	public string animationName;

	public override void Enter()
	{
		creatureMover.SetSuspended(true);
		if (!string.IsNullOrEmpty(animationName))
		{
			creatureAnimator.PlayOverridingAnimation(animationName, 1f, WrapMode.ClampForever);
		}
		if (physiology.carcassObject != null)
		{
			physiology.carcassObject.SetActive(true);
		}
	}

	public override void Exit()
	{
	}

	public override void ExecuteUpdate()
	{
	}

	public override bool IsFinished()
	{
		return false;
	}
}
