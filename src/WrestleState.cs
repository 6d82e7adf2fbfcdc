/*
 * Runs a two-creature wrestle in which only the leader plans and moves. Enter puts both sides in
 * Approach with a timeout. The leader walks to the first planned ground point, turns to the align
 * target, and then starts the follower's animation. During PlayAnimation the leader is placed each
 * frame from alignment point offsets, chosen by the timeline node that covers its animation time.
 * When no node covers that time, the leader snaps to the exit pose. Exiting, or an obstacle
 * collision while running, also ends the playmate's state.
 */
using System;
using UnityEngine;

[Serializable]
public class TimelineNode {
  public float startTime;
  public int startPointIndex;
  public float endTime;
  public int endPointIndex;

  public TimelineNode() {
  }
}

public class WrestleState : CreatureStateBase {

  /// <summary>
  /// Plan overwrites each point's offsets on every leader entry. The first point sets the approach
  /// target and the last point sets the exit point.
  /// </summary>
  public AlignmentPoint[] alignmentPoints;
  public TimelineNode[] timelineNodes;
  public float approachPrecision;
  public float timeOutDuringApproach;
  public float alignFollowerWithGroundTime;
  /// <summary>
  /// Rotation of the exit point relative to the align target.
  /// </summary>
  public Vector3 exitEuler;
  public string leaderAnimationName;
  public string followerAnimationName;
  public string idleAnimationName;
  public AudioClip sound;

  private WrestleState playmateState;
  private bool isLeader;
  private WrestleStep step;
  private Transform approachTarget;
  private Transform alignTarget;
  private Transform exitPoint;
  private float approachTimer;

  public WrestleState() {
  }

  public void Awake() {
    Init();
    creatureAnimator.RegisterSoundFromState(sound);
  }

  /// <summary>
  /// Must be called on both creatures before Enter, with one of them as leader. The leader's Plan
  /// reads the playmate's transform.
  /// </summary>
  public void SetPlaymate(WrestleState playmateState, bool isSelfLeader) {
    this.playmateState = playmateState;
    this.isLeader = isSelfLeader;
  }

  public WrestleStep GetStep() {
    return step;
  }

  public override void Enter() {
    step = WrestleStep.Approach;
    approachTimer = timeOutDuringApproach;
    if (isLeader) {
      Plan();
    }
    else {
      creatureAnimator.PlayOverridingAnimation(idleAnimationName, WrapMode.Loop);
    }
  }

  /// <summary>
  /// For each alignment point, takes its animation offset from the follower's ground-aligned pose
  /// and finds the ground beneath it. Then it stores a rotation that tilts the frame's up onto that
  /// ground's normal, and a positionOffset chosen so that the align position plus positionOffset
  /// plus the rotated offset lands exactly on the ground point.
  /// </summary>
  private void Plan() {
    for (int i = 0; i < alignmentPoints.Length; ++i) {
      AlignmentPoint p = alignmentPoints[i];
      if (alignTarget == null) {
        alignTarget = new GameObject("Wrestle Align Target").transform;
      }
      alignTarget.position = playmateState.transform.position;
      alignTarget.rotation = playmateState.transform.rotation;
      Vector3 normal = GroundHeightManager.GetGroundNormal(alignTarget.position);
      // The align target copies the follower's pose. Its forward is flattened into the ground
      // plane and its up is set to the ground normal.
      alignTarget.rotation = Quaternion.LookRotation(RotateToPlane(alignTarget.forward, normal), normal);
      Vector3 offsetOffset = alignTarget.TransformDirection(p.offsetInAnimation);
      Vector3 offsetPos = alignTarget.position + offsetOffset;
      float dist;
      Vector3 groundPos;
      Vector3 groundNormal;
      Collider groundCollider;
      // Queries the ground from the offset point along the align frame's down direction, for the
      // point and normal used below.
      GroundHeightManager.GetGroundPointInfo(offsetPos, -alignTarget.up, out dist, out groundPos, out groundNormal, out groundCollider);

      HelperFunctions.MarkSpot(groundPos, Quaternion.FromToRotation(Vector3.up, groundNormal), "Ground point " + i); // For debug

      p.rotationOffset = Quaternion.FromToRotation(alignTarget.up, groundNormal);
      Vector3 rotatedOffsetOffset = p.rotationOffset * offsetOffset;
      Vector3 posOffset = groundPos - alignTarget.position;
      p.positionOffset = posOffset - rotatedOffsetOffset;

      if (i == 0) {
        if (approachTarget == null) {
          approachTarget = new GameObject("Wrestle Approach Target").transform;
        }
        approachTarget.position = groundPos;
      }
      if (i == alignmentPoints.Length - 1) {
        if (exitPoint == null) {
          exitPoint = new GameObject("Wrestle Exit Point").transform;
        }
        exitPoint.position = groundPos;
        // Parenting briefly lets localRotation express exitEuler relative to the align target.
        // Unparenting keeps the resulting world pose.
        exitPoint.parent = alignTarget;
        exitPoint.localRotation = Quaternion.Euler(exitEuler);
        exitPoint.parent = null;
      }
    }
  }

  /// <summary>
  /// OrthoNormalize normalizes the normal and makes the vector a unit vector perpendicular to it.
  /// Scaling back restores the vector's original length.
  /// </summary>
  private Vector3 RotateToPlane(Vector3 vectorToRotate, Vector3 planeNormal) {
    float magnitudeBackup = vectorToRotate.magnitude;
    Vector3.OrthoNormalize(ref planeNormal, ref vectorToRotate);
    vectorToRotate *= magnitudeBackup;
    return vectorToRotate;
  }

  public override void Exit() {
    if (playmateState != null) {
      // ForceExit only sets the playmate's step to Done, so its state then reports finished.
      playmateState.ForceExit();
    }
    // We may have been forced to exit before finishing align, so release this
    creatureMover.constrainToGround = true;
    creatureMover.alignSidewaysWithGround = false;
    // If we are a follower we may be forced to exit (aborted) and we should stop playing this animation then.
    creatureAnimator.StopOverridingAnimation();
    if (isLeader) {
      // This is crucial for having the wrestle animations work multiple times in a row.
      // Otherwise the creature animator will at some point decide that it's the same anim and the same position,
      // so there's no need to cross fade, but then that's when we're being forced exit so it does a different
      // cross fade instead and messes us up.
      creatureAnimator.IgnoreCrossFadeNextAnimation();
    }
  }

  public void ForceExit() {
    step = WrestleStep.Done;
  }

  private bool IsAlignedSidewaysWithGround() {
    return creatureMover.IsAlignedSidewaysWithGround();
  }

  /// <summary>
  /// Called by the leader on the follower once the leader is aligned. The follower skips Align and
  /// starts its one-shot animation.
  /// </summary>
  public void OnLeaderApproachDone() {
    step = WrestleStep.PlayAnimation;
    creatureAnimator.PlayOverridingAnimation(followerAnimationName, WrapMode.Once);
  }

  public override void ExecuteUpdate() {
    switch (step) {
      case WrestleStep.Approach:
        approachTimer -= Time.deltaTime;
        // A timeout aborts this side only.
        if (approachTimer <= 0) {
          Abort();
        }
        else if (isLeader) {
          bool done = DefaultMoveTowards(approachTarget, approachPrecision, true, false, false);
          if (done) {
            step = WrestleStep.Align;
          }
        }
        else {
          DefaultStayStill();
        }
        break;

      case WrestleStep.Align:
        if (isLeader) {
          // When the leader faces the align target, the follower is started, ground constraint is
          // released before the leader is placed directly, and the sound plays.
          bool done = DefaultRotateTowards(alignTarget, false);
          if (done) {
            step = WrestleStep.PlayAnimation;
            playmateState.OnLeaderApproachDone();
            creatureMover.constrainToGround = false;
            creatureAnimator.PlayMouthAudio(sound);
          }
        }
        else {
          DefaultStayStill();
        }
        break;

      case WrestleStep.PlayAnimation:
        if (isLeader) {
          float time = creatureAnimator.GetTime(leaderAnimationName);
          bool inAnyNode = false;
          foreach (TimelineNode node in timelineNodes) {
            if (time >= node.startTime && time < node.endTime) {
              inAnyNode = true;
              AlignmentPoint start = alignmentPoints[node.startPointIndex];
              AlignmentPoint end = alignmentPoints[node.endPointIndex];
              // For example, a node from 0.5 to 1.5 at time 1.0 gives frac 0.5, halfway between
              // the two points' offsets, applied relative to the align target.
              float frac = Mathf.InverseLerp(node.startTime, node.endTime, time);
              Vector3 pos = Vector3.Lerp(start.positionOffset, end.positionOffset, frac);
              Quaternion rot = Quaternion.Lerp(start.rotationOffset, end.rotationOffset, frac);
              transform.position = alignTarget.position + pos;
              transform.rotation = rot * alignTarget.rotation;
              // The leader animation is only started inside a covered node. The time read before
              // it first plays must fall in some node, otherwise the leader goes straight to Done.
              if (!creatureAnimator.IsPlayingAnimation(leaderAnimationName)) {
                creatureAnimator.PlayOverridingAnimation(leaderAnimationName, 1, WrapMode.Once, 0);
              }
            }
          }
          // Once past every node, the leader snaps to the planned exit pose and loops its idle
          // animation.
          if (!inAnyNode) {
            step = WrestleStep.Done;
            transform.position = exitPoint.position;
            transform.rotation = exitPoint.rotation;
            creatureAnimator.PlayOverridingAnimation(idleAnimationName, 1, WrapMode.Loop, 0);
          }
        }
        else {
          float time = creatureAnimator.GetTime(followerAnimationName);
          // From alignFollowerWithGroundTime onward, the follower tilts sideways with the ground;
          // Exit resets this.
          if (time >= alignFollowerWithGroundTime) {
            creatureMover.alignSidewaysWithGround = true;
          }
          if (!creatureAnimator.IsPlayingAnimation(followerAnimationName)) {
            step = WrestleStep.Done;
          }
        }
        DefaultStayStill();
        break;
    }
  }

  public override bool IsFinished() {
    return step == WrestleStep.Done;
  }

  /// <summary>
  /// Unlike ForceExit, this also stops the override animation immediately.
  /// </summary>
  public void Abort() {
    step = WrestleStep.Done;
    creatureAnimator.StopOverridingAnimation();
  }

  public void OnCollisionEnter(Collision collision) {
    // Hitting an obstacle while the state runs aborts both sides.
    if (IsStateRunning() && collision.collider.gameObject.layer == LayerMask.NameToLayer("Obstacles")) {
      Abort();
      playmateState.Abort();
    }
  }
}
