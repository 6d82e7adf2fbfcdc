/*
 * Keeps a creature attached to a carrier's transform. Enter makes it kinematic, a trigger and free
 * of the ground constraint, and Exit reverses this. Setup must run first to record the hang point
 * and the carrier's mover and physiology. Each update can force drowning while a player carrier
 * swims and plays one whine at low energy. LateUpdate then snaps position and rotation to the hang
 * point.
 */
using UnityEngine;

public class HangState : CreatureStateBase
{
	public string animationName;
	public Vector3 eulerRelativeToHead = new Vector3(0f, 90f, 0f);
	public Vector3 pivotPositionRelativeToParentHead;
	public Vector3 transformPositionRelativeToPivot;
	
	public AudioClip whineSound;
	public float playWhineOnPlayerEnergy;
	
	private Transform hangFrom;
	private bool carriedByEagle;
	private bool carriedByPlayer;
	private float pickupDistance;
	private bool hasPlayedWhineSound;
	private CreatureMover carryingParentMover;
	private Physiology carryingParentPhysiology;

	public void Start()
	{
		creatureAnimator.RegisterSoundFromState(whineSound);
	}
	
	public void Setup(Transform hangFrom, bool carriedByEagle, bool carriedByPlayer)
	{
		this.hangFrom = hangFrom;
		this.carriedByEagle = carriedByEagle;
		this.carriedByPlayer = carriedByPlayer;
		// Both lookups are null when hangFrom is null, and the update checks then skip their work.
		carryingParentMover = hangFrom != null ? hangFrom.GetComponentInParent<CreatureMover>() : null;
		carryingParentPhysiology = hangFrom != null ? hangFrom.GetComponentInParent<Physiology>() : null;
	}
	
	public bool IsCarriedByEagle()
	{
		return carriedByEagle;
	}
	
	public bool IsCarriedByPlayer()
	{
		return carriedByPlayer;
	}
	
	public bool IsHangingFrom(Transform hangFrom)
	{
		return this.hangFrom == hangFrom;
	}
	
	public override void Enter()
	{
		rigidbody.isKinematic = true;
		collider.isTrigger = true;
		creatureMover.constrainToGround = false;
		creatureAnimator.PlayOverridingAnimation(animationName, 1f, WrapMode.Loop);
		hasPlayedWhineSound = false;
	}
	
	public override void Exit()
	{
		collider.isTrigger = false;
		rigidbody.isKinematic = false;
		creatureMover.constrainToGround = true;
		creatureAnimator.StopOverridingAnimation(animationName);
		creatureMover.SetForceDrowning(false);
	}
	
	public override void ExecuteUpdate()
	{
		if(carryingParentMover != null)
		{
			creatureMover.SetForceDrowning(carriedByPlayer && carryingParentMover.IsSwimming());
		}
		if(carriedByPlayer && !hasPlayedWhineSound && carryingParentPhysiology != null && carryingParentPhysiology.energy <= playWhineOnPlayerEnergy)
		{
			creatureAnimator.PlayMouthAudio(whineSound);
			hasPlayedWhineSound = true;
		}
	}
	
	public void LateUpdate()
	{
		if(fsm.IsInState(this) && hangFrom != null)
		{
			// This first offset uses the carrier's full axes, so it tilts with the head: a pivot
			// of (0, 0, 0.5) sits half a unit along hangFrom.forward.
			transform.position = hangFrom.position 
				+ hangFrom.right * pivotPositionRelativeToParentHead.x
				+ hangFrom.up * pivotPositionRelativeToParentHead.y
				+ hangFrom.forward * pivotPositionRelativeToParentHead.z;
			// The second offset uses flattened, normalized axes plus world up, so the body hangs
			// level below the pivot whatever the head pitch.
			transform.position = transform.position
				+ HelperFunctions.Flatten(hangFrom.right).normalized * transformPositionRelativeToPivot.x
				+ Vector3.up * transformPositionRelativeToPivot.y
				+ HelperFunctions.Flatten(hangFrom.forward).normalized * transformPositionRelativeToPivot.z;
			// The creature faces along the carrier's right axis, sideways to the head, and stays
			// upright.
			transform.rotation = Quaternion.LookRotation(hangFrom.right, Vector3.up);
		}
	}
	
	public override bool IsFinished()
	{
		return false;
	}
}
