/*
 * Moves the creature toward the pup drop target, which is read once on Enter. The state finishes
 * when the move reports arrival within arrivalDistance.
 */
using UnityEngine;

public class ReturnToDenState : CreatureStateBase {

  public float arrivalDistance;

  private Transform target;
  private bool arrived;

  public ReturnToDenState() {

  }

  public override void Enter() {
    target = PupManager.PupDropTarget;
    arrived = false;
  }

  public override void Exit() {

  }

  public override void ExecuteUpdate() {
    arrived = DefaultMoveTowards(target, arrivalDistance, false, false, false);
  }

  public override bool IsFinished() {
    return arrived;
  }
}
