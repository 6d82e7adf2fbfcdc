/*
 * Keeps the creature still for a random delay, then plays the howl animation once at
 * animationSpeed with its mouth sound. The state finishes when that animation ends, and exiting
 * stops the override.
 */
using UnityEngine;

public class HowlState : CreatureStateBase
{
	public string animationName;
	public float animationSpeed = 1;
	public float minDelay;
	public float maxDelay;
	public AudioClip sound;
	private float timer;
	private bool startedHowling;

	void Awake()
	{
		Init();
		creatureAnimator.RegisterSoundFromState(sound);
	}

	public override void Enter()
	{
		timer = Random.Range(minDelay, maxDelay);
		startedHowling = false;
	}

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(animationName);
	}

	public override void ExecuteUpdate()
	{
		DefaultStayStill();
		
		timer -= Time.deltaTime;
		// The startedHowling flag allows only one howl per entry, even after the animation has
		// ended.
		if (!startedHowling && timer <= 0)
		{
			creatureAnimator.PlayOverridingAnimation(animationName, animationSpeed, WrapMode.Once);
			creatureAnimator.PlayMouthAudio(sound);
			startedHowling = true;
		}
	}

	public override bool IsFinished()
	{
		return startedHowling && !creatureAnimator.IsPlayingAnimation(animationName);
	}

}
