/*
 * Stands still, waits a random delay, then plays the one-shot wag animation back to back until
 * `repeats` plays have started. The state finishes once the count is reached and the last wag has
 * stopped, so zero repeats finishes without wagging.
 */
using UnityEngine;

public class WagState : CreatureStateBase
{
	public string animationName;
	public float minDelay;
	public float maxDelay;
	public int repeats;
	private float timer;
	private int repeatsStarted;
	
	public override void Enter()
	{
		timer = Random.Range(minDelay, maxDelay);
		repeatsStarted = 0;
	}

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(animationName);
	}

	public override void ExecuteUpdate()
	{
		DefaultStayStill();

		timer -= Time.deltaTime;
		if (repeatsStarted < repeats && timer <= 0 && !creatureAnimator.IsPlayingAnimation(animationName))
		{
			creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
			repeatsStarted++;
		}
	}

	public override bool IsFinished()
	{
		return repeatsStarted == repeats && !creatureAnimator.IsPlayingAnimation(animationName);
	}

}
