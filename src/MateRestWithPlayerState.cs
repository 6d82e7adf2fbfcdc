/*
 * Mirrors the player's rest pose. When PlayerRest switches to sitting, laying down or waking, the
 * creature waits a random delay and then plays the matching animation while standing still.
 * Sitting is kept going by bouncing the sit animation back and forth between two normalized times,
 * and laying down is followed by a looping lay animation. The state finishes once the player is in
 * none of the three poses.
 */
using UnityEngine;

public class MateRestWithPlayerState : CreatureStateBase
{
	public string sitAnimationName;
	public float sitAnimationSpeed;
	public float sitRepeatMinNormTime;
	public float sitRepeatMaxNormTime;
	public string layDownAnimationName;
	public float layDownAnimationSpeed;
	public string layAnimationName;
	public string wakeAnimationName;
	public float wakeAnimationSpeed;
	public float minDelay;
	public float maxDelay;
	private bool sitting;
	private bool laying;
	private bool waking;
	private bool animationDelayed;
	private float timer;
	
	public override void Enter()
	{
		sitting = false;
		laying = false;
		waking = false;
		animationDelayed = false;
    }

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(sitAnimationName);
		creatureAnimator.StopOverridingAnimation(layDownAnimationName);
		creatureAnimator.StopOverridingAnimation(layAnimationName);
		creatureAnimator.StopOverridingAnimation(wakeAnimationName);
	}

	public override void ExecuteUpdate()
	{
		// check for animation change
		if (PlayerRest.Sitting && !sitting)
		{
			sitting = true;
			laying = false;
			waking = false;
			animationDelayed = true;
			timer = Random.Range(minDelay, maxDelay);
		}
		if (PlayerRest.LayingDownOrLaying && !laying)
		{
			sitting = false;
			laying = true;
			waking = false;
			animationDelayed = true;
			timer = Random.Range(minDelay, maxDelay);
		}
		if (PlayerRest.Waking && !waking)
		{
			sitting = false;
			laying = false;
			waking = true;
			animationDelayed = true;
			timer = Random.Range(minDelay, maxDelay);
		}

		// handle delay
		if (animationDelayed)
		{
			timer -= Time.deltaTime;
			if (timer <= 0)
			{
				if (sitting)
				{
					creatureAnimator.PlayOverridingAnimation(sitAnimationName, sitAnimationSpeed, WrapMode.Once);
				}
				else if (laying)
				{
					creatureAnimator.PlayOverridingAnimation(layDownAnimationName, layDownAnimationSpeed, WrapMode.Once);
				}
				else if (waking)
				{
					creatureAnimator.PlayOverridingAnimation(wakeAnimationName, wakeAnimationSpeed, WrapMode.Once);
				}
				animationDelayed = false;
			}
		}

		// repeat sit animation
		if (sitting && !animationDelayed && creatureAnimator.GetNormalizedTime(sitAnimationName) >= sitRepeatMaxNormTime)
		{
			creatureAnimator.SetAnimationSpeed(sitAnimationName, -sitAnimationSpeed);
		}
		if (sitting && !animationDelayed && creatureAnimator.GetNormalizedTime(sitAnimationName) <= sitRepeatMinNormTime)
		{
			creatureAnimator.SetAnimationSpeed(sitAnimationName, sitAnimationSpeed);
		}

		// handle laying after lay down animation
		if (laying && !animationDelayed && !creatureAnimator.IsPlayingAnimation(layDownAnimationName))
		{
			creatureAnimator.PlayOverridingAnimation(layAnimationName, WrapMode.Loop);
		}

		DefaultStayStill();
	}

	public override bool IsFinished()
	{
		return !PlayerRest.Sitting && !PlayerRest.LayingDownOrLaying && !PlayerRest.Waking;
	}

}
