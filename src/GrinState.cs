/*
 * Holds the creature still for a random delay, then plays a one-shot grin animation with its mouth
 * sound. The state finishes once that animation has started and stopped, and exiting stops the
 * override.
 */
using UnityEngine;

public class GrinState : CreatureStateBase
{
	public string animationName;
	public AudioClip sound;
	public float minDelay;
	public float maxDelay;

	private float timer;
	private bool playedAnimation;

	void Awake()
	{
		Init();
		creatureAnimator.RegisterSoundFromState(sound);
	}

	public override void Enter()
	{
		timer = Random.Range(minDelay, maxDelay);
		playedAnimation = false;
	}

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(animationName);
	}

	public override void ExecuteUpdate()
	{
		DefaultStayStill();

		timer -= Time.deltaTime;
		// Requiring that the animation not be playing keeps a grin that is already underway from
		// being restarted.
		if (timer <= 0 && !creatureAnimator.IsPlayingAnimation(animationName))
		{
			creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
			creatureAnimator.PlayMouthAudio(sound);
			playedAnimation = true;
		}
	}

	public override bool IsFinished()
	{
		return playedAnimation && !creatureAnimator.IsPlayingAnimation(animationName);
	}

}
