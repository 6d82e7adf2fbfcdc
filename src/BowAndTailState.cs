/*
 * Plays a paired greeting in which two creatures approach each other, bow, then wag tails,
 * advancing one BowAndTailStep per update. SetPlaymate must link both sides before Enter. On
 * arrival the leader bows at once, while the follower waits secondPupAnimationDelay first. After
 * its tail wag the leader waits until the follower reaches Done. Either side exiting forces its
 * partner to Done.
 */
using UnityEngine;

public class BowAndTailState : CreatureStateBase
{
	public string bowAnimationName;
	public string tailAnimationName;
	public string waitAnimationName;
	
	public float bowAndTailMaxDistance;
	public float angleTolerance;
	
	public float secondPupAnimationDelay;
	
	public AudioClip sound;
	
	public void Awake()
	{
		Init();
		creatureAnimator.RegisterSoundFromState(sound);
	}
	
	private BowAndTailState playmateState;
	private	bool isLeader;
	private BowAndTailStep step;
	private float timer;
	
	public void SetPlaymate(BowAndTailState playmateState, bool isSelfLeader)
	{
		this.playmateState = playmateState;
		this.isLeader = isSelfLeader;
	}
	
	public BowAndTailStep GetStep()
	{
		return step;
	}
	
	public override void Enter()
	{
		step = BowAndTailStep.Approach;
	}
	
	public override void Exit()
	{
		if(playmateState != null) {
			playmateState.ForceExit();
		}
	}
	
	public void ForceExit()
	{
		step = BowAndTailStep.Done;
	}

	public override void ExecuteUpdate()
	{
		switch(step)
		{
		case BowAndTailStep.Approach:
			// Stays in Approach until DefaultMoveTowards returns true; until then the playmate is
			// only walked towards.
			bool didArrive = DefaultMoveTowards(playmateState.transform, bowAndTailMaxDistance, true, true, true);
			if(didArrive)
			{
				if(isLeader)
				{
					step = BowAndTailStep.Bow;
					creatureAnimator.PlayOverridingAnimation(bowAnimationName, 1f, WrapMode.Once);
					creatureAnimator.PlayMouthAudio(sound);
				}
				else
				{
					step = BowAndTailStep.WaitForLeader;
					creatureAnimator.PlayOverridingAnimation (waitAnimationName, 1f, WrapMode.Loop);
					// The follower's bow starts after this delay, so the two bows are staggered
					// rather than simultaneous.
					timer = secondPupAnimationDelay;
				}
			}
			break;
		case BowAndTailStep.WaitForLeader:
			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				step = BowAndTailStep.Bow;
				creatureAnimator.PlayOverridingAnimation(bowAnimationName, 1f, WrapMode.Once);
				creatureAnimator.PlayMouthAudio(sound);
			}
			break;
		case BowAndTailStep.Bow:
			if(!creatureAnimator.IsPlayingAnimation(bowAnimationName))
			{
				step = BowAndTailStep.Tail;
				creatureAnimator.PlayOverridingAnimation(tailAnimationName, 1f, WrapMode.Once);
			}
			break;
		case BowAndTailStep.Tail:
			if(!creatureAnimator.IsPlayingAnimation(tailAnimationName))
			{
				if(isLeader)
				{
					step = BowAndTailStep.WaitForFollower;
					creatureAnimator.PlayOverridingAnimation(waitAnimationName, 1f, WrapMode.Loop);
				}
				else
				{
					step = BowAndTailStep.Done;
				}
			}
			break;
		case BowAndTailStep.WaitForFollower:
			// The leader finishes only after the follower's Done, so neither leaves while the
			// other is still animating.
			if(playmateState.GetStep() == BowAndTailStep.Done)
			{
				step = BowAndTailStep.Done;
			}
			break;
		}
		
		// Outside Approach the creature is held in place every frame, including while waiting.
		if(step != BowAndTailStep.Approach)
		{
			DefaultStayStill();
		}
	}
	
	public override bool IsFinished()
	{
		return step == BowAndTailStep.Done;
	}
}
