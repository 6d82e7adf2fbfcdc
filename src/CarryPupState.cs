/*
 * Drives a creature through a fixed sequence of steps to pick up a pup and carry it to a
 * destination, advancing one step check per frame. The order is GoToPup, LowerHead, LiftPup,
 * MoveOnOwnBank, then MoveAcrossRiver if a far-bank target exists, then LowerPup, LiftHead and
 * Finished. Callers must set the target pup and one destination before Enter, because
 * ExecuteUpdate dereferences both from the first frame. The pickup delay and the drop delay share
 * one timer. Exit releases the pup whenever the state ends while IsCarryingPup is true.
 */
using UnityEngine;

public class CarryPupState : CreatureStateBase 
{
	public string animationName;
	public float delayBeforePickup;
	public float maxPickupDistance;
	/// <summary>
	/// Replaces both the urgent and the default speed whenever the final journey mission is active.
	/// </summary>
	public float journeySpeed = 12;
	public float maxDropDistanceFromDenCenter;
	public Transform attachPoint;
	public float urgentSpeed;
	public float waypointUpdateInterval;
	/// <summary>
	/// While approaching, the carry is abandoned if the pup's flat distance to destinationOnOwnBank
	/// is at or below this value.
	/// </summary>
	public float cancelIfPupThisCloseToDestination;
	
	private PupFSM targetPup;
	/// <summary>
	/// Counts down every frame in every step and may go negative; it is only tested after being
	/// reset to delayBeforePickup.
	/// </summary>
	private float pickupTimer;
	private Transform destinationOnOwnBank;
	private Transform destinationAcrossRiver;
	private bool destinationIsPlayer;
	private Transform currentWaypoint;
	private bool urgent;
	private CarryPupStep step;
	private float waypointUpdateTimer;
	
	public void SetTargetPup(PupFSM targetPup)
	{
		this.targetPup = targetPup;
	}
	
	/// <summary>
	/// The public setters only choose arguments here: den and player destinations leave
	/// destinationAcrossRiver null, so MoveOnOwnBank drops the pup on arrival instead of crossing.
	/// </summary>
	private void SetDestination(Transform destinationOnOwnBank, Transform destinationAcrossRiver, bool destinationIsPlayer)
	{
		this.destinationOnOwnBank = destinationOnOwnBank;
		this.destinationAcrossRiver = destinationAcrossRiver;
		this.destinationIsPlayer = destinationIsPlayer;
	}
	
	public void SetDestinationDen(Transform destination)
	{
		SetDestination(destination, null, false);
	}
	
	public void SetDestinationPlayer(Transform destination)
	{
		SetDestination(destination, null, true);
	}
	
	public void SetDestinationCrossRiver(Transform destinationOnOwnBank, Transform destinationAcrossRiver)
	{
		SetDestination(destinationOnOwnBank, destinationAcrossRiver, false);
	}
	
	public void SetUrgent(bool urgent)
	{
		this.urgent = urgent;
	}
	
	public override void Enter()
	{
		creatureAnimator.EnableAlternateAnimations(false);
		// Only the step is reset here; urgency and destinations keep whatever values were set
		// before entry.
		step = CarryPupStep.GoToPup;
	}

	public override void ExecuteUpdate()
	{
		this.pickupTimer -= Time.deltaTime;
		switch (step)
		{
			case CarryPupStep.GoToPup:
                // Any of these conditions ends the state at once, without playing the pickup
                // animation.
                if (targetPup.IsBeingCarried() || 
                    targetPup.IsBeingPickedUpByPlayer(true, true) ||
                    targetPup.IsDead() ||
                    HelperFunctions.FlatDistance(targetPup.transform.position, destinationOnOwnBank.position) <= cancelIfPupThisCloseToDestination)
                {
                    step = CarryPupStep.Finished;
                    break;
                }
			    // Speed priority is mission speed, then urgentSpeed, then the mover default;
			    // urgency affects only this approach leg.
			    bool targetPupReached = creatureMover.MoveTowards(FinalJourneyMission.Main.MissionIsActive ? journeySpeed : urgent ? urgentSpeed : creatureMover.defaultMaxSpeed, targetPup.transform, maxPickupDistance, false, true, true);
                if (targetPupReached)
				{
					step = CarryPupStep.LowerHead;
					creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
					this.pickupTimer = this.delayBeforePickup;
					targetPup.PauseForPickup(false);
				}
				break;
				
			case CarryPupStep.LowerHead:
				DefaultStayStill();
				if (this.pickupTimer <= 0f)
				{
					// The pup is checked again after the delay because it may have been taken or
					// killed during the animation; if so, the pickup is skipped and LiftHead just
					// waits for the animation to end.
					if (!targetPup.IsBeingCarried() && !targetPup.IsDead() && !targetPup.IsBeingPickedUpByPlayer(true, false))
					{
						targetPup.MatePickup(this.attachPoint);
						step = CarryPupStep.LiftPup;
					}
					else
					{
						step = CarryPupStep.LiftHead;
					}
				}
				break;
			
			case CarryPupStep.LiftPup:
				DefaultStayStill();
				if (targetPup.IsDead())
				{
					DropPup();
				}
				else if (!creatureAnimator.IsPlayingAnimation(animationName))
				{
					step = CarryPupStep.MoveOnOwnBank;
					currentWaypoint = WaterBodyManager.GetPartwayWaypointTo(fsm as CreatureFSM, destinationOnOwnBank, this.targetPup);
					waypointUpdateTimer = waypointUpdateInterval;
				}
				break;
			
			case CarryPupStep.MoveOnOwnBank:
				if (targetPup.IsDead())
				{
					DropPup();
					break;
				}
				// The waypoint is refreshed every waypointUpdateInterval seconds even if it has
				// not been reached.
				waypointUpdateTimer -= Time.deltaTime;
				if (waypointUpdateTimer <= 0f)
				{
					currentWaypoint = WaterBodyManager.GetPartwayWaypointTo(fsm as CreatureFSM, destinationOnOwnBank, this.targetPup);
					waypointUpdateTimer = waypointUpdateInterval;
				}
				Transform moveTarget = currentWaypoint;
				// When carrying to the player, and the player is not in river water and is on the
				// same bank, the creature heads straight for the player instead of the waypoint.
				if (destinationIsPlayer && !WaterBodyManager.IsPlayerInRiverWater() && WaterBodyManager.IsOnSameBankAsPlayer(fsm as CreatureFSM))
				{
					moveTarget = PupManager.SinglePlayer.transform;
				}
				bool reachedCurrentWaypoint = DefaultMoveTowards(FinalJourneyMission.Main.MissionIsActive ? journeySpeed : creatureMover.defaultMaxSpeed, moveTarget, maxDropDistanceFromDenCenter, true && !destinationIsPlayer, false, true);
				if (reachedCurrentWaypoint)
				{
					// This leg ends only when the reached waypoint is the bank destination itself;
					// any intermediate waypoint just requests the next one and restarts the
					// refresh timer.
					if (currentWaypoint == destinationOnOwnBank)
					{
						if (destinationAcrossRiver != null)
						{
							step = CarryPupStep.MoveAcrossRiver;
						}
						else
						{
							DropPup();
						}
					}
					else
					{
						currentWaypoint = WaterBodyManager.GetPartwayWaypointTo(fsm as CreatureFSM, destinationOnOwnBank, this.targetPup);
						waypointUpdateTimer = waypointUpdateInterval;
					}
				}
				break;
			
			case CarryPupStep.MoveAcrossRiver:
				if (targetPup.IsDead())
				{
					DropPup();
					break;
				}
				// The far-bank leg heads straight for its target, with no waypoints.
				bool destinationReached = DefaultMoveTowards(FinalJourneyMission.Main.MissionIsActive ? journeySpeed : creatureMover.defaultMaxSpeed, destinationAcrossRiver, maxDropDistanceFromDenCenter, true, false, false);
				if (destinationReached)
				{
					DropPup();
				}
				break;

			case CarryPupStep.LowerPup:
				DefaultStayStill();
				if (this.pickupTimer <= 0f)
				{
					step = CarryPupStep.LiftHead;
					// The pup is released only after the lowering delay, and LiftHead then waits
					// for the animation to end.
					targetPup.MateDrop();
				}
				break;

			case CarryPupStep.LiftHead:
				DefaultStayStill();
				if (!creatureAnimator.IsPlayingAnimation(animationName))
				{
					step = CarryPupStep.Finished;
				}
				break;
		}
	}
	
	/// <summary>
	/// Used both for normal arrival and for a pup that dies in transit; it replays the same
	/// animation to lower the pup.
	/// </summary>
	public void DropPup()
	{
		step = CarryPupStep.LowerPup;
		creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
		this.pickupTimer = this.delayBeforePickup;
	}

	public override bool IsFinished()
	{
		return step == CarryPupStep.Finished;
	}
	
	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(animationName);
		creatureAnimator.EnableAlternateAnimations(true);
		if (IsCarryingPup())
		{
			targetPup.MateDrop();
		}
	}
	
	/// <summary>
	/// LowerHead returns false because MatePickup has not been called yet, and LiftHead returns
	/// false because MateDrop has already run or the pickup was skipped.
	/// </summary>
	public bool IsCarryingPup()
	{
		switch (step)
		{
			case CarryPupStep.LiftPup:
			case CarryPupStep.MoveOnOwnBank:
			case CarryPupStep.MoveAcrossRiver:
			case CarryPupStep.LowerPup:
				return true;
			default:
				return false;
		}
	}
}
