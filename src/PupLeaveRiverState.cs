/*
 * Each frame, moves a pup in the direction away from the river that the water body manager
 * reports. The state finishes as soon as the pup touches a river trigger.
 */
using UnityEngine;

public class PupLeaveRiverState : CreatureStateBase {
  public PupLeaveRiverState() {
  }

  public override void Enter() {
  }

  public override void Exit() {
  }

  public override void ExecuteUpdate() {
    DefaultExecuteUpdate(WaterBodyManager.GetDirectionAwayFromRiver(fsm as CreatureFSM), boidDefaults.moveInDirection);
  }

  public override bool IsFinished() {
    return WaterBodyManager.IsTouchingRiverTrigger(fsm as CreatureFSM);
  }
}
