/*
 * Plays a one-shot rest animation on Enter and keeps the pup still. The state finishes as soon as
 * that animation stops playing, and Exit stops the override if it is still running.
 */
using UnityEngine;

public class PupRestState : CreatureStateBase {

  public string animationName;

  public PupRestState() {

  }

  public override void Enter() {
    creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
  }

  public override void Exit() {
    creatureAnimator.StopOverridingAnimation(animationName);
  }

  public override void ExecuteUpdate() {
    DefaultStayStill();
  }

  public override bool IsFinished() {
    return !creatureAnimator.IsPlayingAnimation(animationName);
  }
}
