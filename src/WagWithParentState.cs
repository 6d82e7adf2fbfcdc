/*
 * Holds a creature still and turns it toward its initiator, then after a random delay plays a
 * one-shot wag with its sound and credits wag affinity once per entry. SetInitiator must run
 * before the first update, because every update reads the initiator's transform. The state
 * finishes once the wag has started and stopped.
 */
using UnityEngine;

public class WagWithParentState : CreatureStateBase {

  public string animationName;
  public float minDelay;
  public float maxDelay;
  public AudioClip sound;

  private CreatureFSM initiator;
  private float timer;
  private bool facingInitiator;
  private bool animationStarted;

  public WagWithParentState() {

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
    // The wag waits until the delay has run out and the creature faces the initiator. Facing is
    // rechecked every frame until both conditions hold.
    if (timer > 0 || !facingInitiator) {
      facingInitiator = DefaultRotateTowards(initiator.transform, true);
    }
    else if (!animationStarted) {
      creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
      creatureAnimator.PlayMouthAudio(sound);
      animationStarted = true;

			float amount = PupManager.CreditAffinityForWag(!(initiator is MateFSM));
			if (NetworkController.GetPlayers().Contains(initiator))
			{
				// Affinity times 100 is rounded to whole XP, so 0.318 gives 32. Only initiators in
				// the network player list receive it: directly offline, or by RPC to their owner
				// when networking.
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
