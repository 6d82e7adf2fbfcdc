/*
 * Holds a creature still and turns it toward its initiator, then after a random delay plays a
 * one-shot bow with its sound and credits bow affinity once per entry. SetInitiator must run
 * before the first update, because every update reads the initiator's transform. The state
 * finishes once the bow has started and is no longer playing.
 */
using UnityEngine;

public class PlayBowWithParentState : CreatureStateBase {

  public string animationName;
  public float minDelay;
  public float maxDelay;
  public AudioClip sound;

  private CreatureFSM initiator;
  private float timer;
  private bool facingInitiator;
  private bool animationStarted;

  public PlayBowWithParentState() {

  }

  public void Awake() {
    Init();
    creatureAnimator.RegisterSoundFromState(sound);
  }

  public void SetInitiator(CreatureFSM initiator) {
    this.initiator = initiator;
  }

  public override void Enter() {
    timer = Random.Range(minDelay, maxDelay);
    facingInitiator = false;
    animationStarted = false;
  }

  public override void Exit() {
    creatureAnimator.StopOverridingAnimation(animationName);
  }

  public override void ExecuteUpdate() {
    DefaultStayStill();
    timer -= Time.deltaTime;
    // The creature keeps rotating while the delay is still running or it is not yet facing the
    // initiator. The bow starts on the first frame where both conditions are met.
    if (timer > 0 || !facingInitiator) {
      facingInitiator = DefaultRotateTowards(initiator.transform, true);
    }
    else if (!animationStarted) {
      creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
      creatureAnimator.PlayMouthAudio(sound);
      animationStarted = true;

			float amount = PupManager.CreditAffinityForPlayBow(!(initiator is MateFSM));
			if (NetworkController.GetPlayers().Contains(initiator))
			{
				// Affinity is scaled and rounded to whole XP, so 0.237 gives 24. Only initiators
				// in the network player list receive it: directly when not networking, or by RPC
				// to the initiator's owning client.
				int score = Mathf.RoundToInt(amount * 100);
			
				if (!GlobalState.DoNetworking)
				{
					WolfWalker.singleton.GainXP(score,this.transform.position);
				}
				else
				{
					initiator.photonView.RPC("GainXP", initiator.photonView.owner, score, this.transform.position);
				}

			}
    }
  }

  public override bool IsFinished() {
    return animationStarted && !creatureAnimator.IsPlayingAnimation(animationName);
  }
}
