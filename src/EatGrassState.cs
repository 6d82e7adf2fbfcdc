using UnityEngine;

/// <summary>
/// Grazes in place, looping the grazing animation for a random duration between minDuration and
/// maxDuration.
/// </summary>
public class EatGrassState : CreatureStateBase
{
	public string animationName;
	public float minDuration;
	public float maxDuration;

	private float timer;

	public override void Enter()
	{
		timer = Random.Range(minDuration, maxDuration);
		creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Loop);
	}

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(animationName);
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
