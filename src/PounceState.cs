/*
 * Plays a pounce as one-shot override animations while the creature stays still. On Enter a random
 * draw decides whether a pre-pounce comes first. With a pre-pounce, the jump animation and its
 * sound start on the first update after the pre-pounce stops playing. The state finishes once the
 * jump has played out. Exit stops both animations, whichever is running.
 */
using UnityEngine;

public class PounceState : CreatureStateBase {

  public float prePounceProbability;
  public string prePounceAnimationName;
  public string jumpPounceAnimationName;
  public AudioClip prePounceSound;
  public AudioClip jumpPounceSound;

  private bool playPrePounce;
  private bool prePouncePlayed;

  public PounceState() {

  }

  public void Awake() {
    Init();
    creatureAnimator.RegisterSoundFromState(prePounceSound);
    creatureAnimator.RegisterSoundFromState(jumpPounceSound);
  }

  public override void Enter() {
    // Random.value lies in [0, 1], so a probability of 0.3 picks the pre-pounce roughly three
    // entries in ten, and 0 never picks it.
    playPrePounce = Random.value < prePounceProbability;
    if (playPrePounce) {
      creatureAnimator.PlayOverridingAnimation(prePounceAnimationName, 1, WrapMode.Once);
      creatureAnimator.PlayMouthAudio(prePounceSound);
    }
    else {
      creatureAnimator.PlayOverridingAnimation(jumpPounceAnimationName, 1, WrapMode.Once);
      creatureAnimator.PlayMouthAudio(jumpPounceSound);
    }
    prePouncePlayed = false;
  }

  public override void Exit() {
    creatureAnimator.StopOverridingAnimation(prePounceAnimationName);
    creatureAnimator.StopOverridingAnimation(jumpPounceAnimationName);
  }

  public override void ExecuteUpdate() {
    if (playPrePounce && !prePouncePlayed && !creatureAnimator.IsPlayingAnimation(prePounceAnimationName)) {
      creatureAnimator.PlayOverridingAnimation(jumpPounceAnimationName, 1, WrapMode.Once);
      creatureAnimator.PlayMouthAudio(jumpPounceSound);
      prePouncePlayed = true;
    }
    DefaultStayStill();
  }

  public override bool IsFinished() {
    // done holds while the jump is still playing. With a pre-pounce, finishing also waits until
    // the jump has actually been started, so the gap between the two animations does not end the
    // state.
    bool done = creatureAnimator.IsPlayingAnimation(jumpPounceAnimationName);
    if (playPrePounce) {
      return prePouncePlayed && !done;
    }
    else {
      return !done;
    }
  }
}
