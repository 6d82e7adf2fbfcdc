/*
 * Stands still for a random delay, then plays the play-bow animation once with its mouth sound.
 * The state finishes when the bow has started and is no longer playing, and exiting stops the
 * override.
 */
using UnityEngine;

public class MatePlayBowState : CreatureStateBase
{
	public string animationName;
	public float minDelay;
	public float maxDelay;
	public AudioClip sound;
	private float timer;
	private bool animationStarted;
	
	void Awake()
	{
		Init();
		creatureAnimator.RegisterSoundFromState(sound);
	}

	public override void Enter()
	{
		timer = Random.Range(minDelay, maxDelay);
		animationStarted = false;
	}

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(animationName);
	}

	public override void ExecuteUpdate()
	{
		DefaultStayStill();

		timer -= Time.deltaTime;
		// The flag limits each entry to a single bow.
		if (timer <= 0 && !animationStarted)
		{
			creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
			creatureAnimator.PlayMouthAudio(sound);
			animationStarted = true;
		}
	}

	public override bool IsFinished()
	{
		return animationStarted && !creatureAnimator.IsPlayingAnimation(animationName);
	}

}
