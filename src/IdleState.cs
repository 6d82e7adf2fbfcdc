using UnityEngine;

/// <summary>
/// Stands still, looping an optional idle animation. It finishes after a random duration between
/// minDuration and maxDuration, but keeps standing until the machine moves on.
/// </summary>
public class IdleState : CreatureStateBase
{
	public string animationName;
	public float minDuration;
	public float maxDuration;

	private float timer;

	public override void Enter()
	{
		timer = Random.Range(minDuration, maxDuration);
		if (!string.IsNullOrEmpty(animationName))
		{
			creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Loop);
		}
	}

	public override void Exit()
	{
		if (!string.IsNullOrEmpty(animationName))
		{
			creatureAnimator.StopOverridingAnimation(animationName);
		}
	}

	public override void ExecuteUpdate()
	{
		timer -= Time.deltaTime;
		DefaultStayStill();
	}

	public override bool IsFinished()
	{
		return timer <= 0f;
	}
}
