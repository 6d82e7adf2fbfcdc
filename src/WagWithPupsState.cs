/*
 * Walks the creature to a target pup and, on arrival, plays a one-shot wag with sound and calls
 * WagWithParent on every pup in PupManager.Pups. The state finishes when the target pup is gone or
 * dead, or when the wag has ended.
 */
using UnityEngine;

public class WagWithPupsState : CreatureStateBase
{
	public string animationName;
	public float maxDistanceFromPup;
	public AudioClip sound;
	private PupFSM targetPup;
	private bool atPup;
    
	void Awake()
	{
		Init();

		creatureAnimator.RegisterSoundFromState(sound);
	}

	public void SetTargetPup(PupFSM targetPup)
	{
		this.targetPup = targetPup;
	}

	public override void Enter()
	{
		atPup = false;
	}

	public override void ExecuteUpdate()
	{
		// With no living target pup, the creature gets no movement call this frame and IsFinished
		// reports the state as done.
		if (targetPup == null || targetPup.IsDead())
			return;

		// move towards pup
		if (!atPup)
		{
			atPup = creatureMover.MoveTowards(targetPup.transform, maxDistanceFromPup, false, true, false);

			// when at pup, tell everything to wag
			if (atPup)
			{
				creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
				creatureAnimator.PlayMouthAudio(sound);
				foreach (PupFSM pup in PupManager.Pups)
				{
					pup.WagWithParent(fsm as CreatureFSM);
				}
			}
		}
	}

	public override bool IsFinished()
	{
		return targetPup == null || targetPup.IsDead() ||
			atPup && !creatureAnimator.IsPlayingAnimation(animationName);
	}

    public override void Exit()
    {
        creatureAnimator.StopOverridingAnimation(animationName);
    }
}
