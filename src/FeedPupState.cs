/*
 * Walks to a target pup, then plays a regurgitate animation with a sound and a spawned particle
 * effect. While the animation plays, it transfers food in small per-frame amounts. The food given
 * to the pup is subtracted from this creature's ExtraFood. The state ends when the animation stops
 * or the pup is missing or dead, and Exit stops the animation and the effect.
 */
using UnityEngine;

public class FeedPupState : CreatureStateBase 
{
	public string animationName;
	public float amountFedAtOnce = 1f;
	public float maxFeedDistance;
	public FeedParticleEffect particleEffectPrefab;
	public Transform particleEffectHook;
	public AudioClip sound;
	private PupFSM targetPup;
	private FeedPupStep step;
	private FeedParticleEffect particleEffect;
	
	/// <summary>
	/// The sound is registered at load, before PlayMouthAudio can use it.
	/// </summary>
	public void Awake()
	{
		Init();
		this.creatureAnimator.RegisterSoundFromState(sound);
	}
	
	public void SetTargetPup(PupFSM targetPup)
	{
		this.targetPup = targetPup;
	}
	
	public override void Enter()
	{
		step = FeedPupStep.GoToPup;
	}

	public override void ExecuteUpdate()
	{
		// A missing or dead pup stops all updates, and IsFinished reports true in the same case.
		if (targetPup == null || targetPup.IsDead())
		{
			return;
		}
		switch (step)
		{
			case FeedPupStep.GoToPup:
				bool pupReached = creatureMover.MoveTowards(targetPup.transform, maxFeedDistance, false, true, true);
				if (pupReached)
				{
					step = FeedPupStep.Regurgitate;
					creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
					creatureAnimator.PlayMouthAudio(sound);
					// One effect is spawned for each feeding; Exit stops it, and its food position
					// is where the food is delivered.
					this.particleEffect = Instantiate(particleEffectPrefab) as FeedParticleEffect;
					this.particleEffect.SetHead(particleEffectHook);
				}
				break;

			case FeedPupStep.Regurgitate:
				DefaultStayStill();
				// Spreads amountFedAtOnce over the animation length. For example, with
				// amountFedAtOnce 1, a 2 s animation and 0.02 s frames, each frame feeds 0.01,
				// which totals about 1.
				float amount = amountFedAtOnce * Time.deltaTime / creatureAnimator.GetAnimationLength(animationName);
				targetPup.Feed(fsm as CreatureFSM, amount,  this.particleEffect.GetFoodPosition());
				physiology.ExtraFood -= amount;
				if (!creatureAnimator.IsPlayingAnimation(animationName))
				{
					step = FeedPupStep.Finished;
				}
				
				break;
		}
	}

	public override bool IsFinished()
	{
		return targetPup == null || targetPup.IsDead() || step == FeedPupStep.Finished;
	}

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(animationName);
		if (this.particleEffect != null)
		{
 			this.particleEffect.StopEffect();
		}
	}
}
