/*
 * Moves a pup to a food position, plays an eating animation once, and holds still, finishing when
 * that animation stops. Movement ends on arrival within arrivalDistance, after maxMovementTime, or
 * on touching a Player or NPCCreatures layer object while this state is active. GetLastEatTime
 * reports the last frame spent eating.
 */
using UnityEngine;

public class EatFromParentState : CreatureStateBase
{
	public string animationName;
	public float arrivalDistance = .7f;
	public float maxMovementTime = 2f;

	private CreatureFSM parent;
	private Transform foodMarker;
	private float lastEatTime;
	private bool doneMoving;
	private bool hasStartedAnimation;
	private float timer;
	private int playerLayer;
	private int npcLayer;
	
	public void Awake()
	{
		Init ();

		playerLayer = LayerMask.NameToLayer("Player");
		npcLayer = LayerMask.NameToLayer("NPCCreatures");
	}
	
	public void SetParent(CreatureFSM parent)
	{
		this.parent = parent;
	}
	
	public void SetFoodPosition(Vector3 foodPosition)
	{
		// The marker object is created on the first call and reused after that; SetFoodPosition
		// must run before the first update.
		if(foodMarker == null)
		{
			foodMarker = new GameObject("Pup food marker").transform;
		}
		foodMarker.position = foodPosition;
	}
	
	public override void Enter()
	{
		doneMoving = false;
		hasStartedAnimation = false;
		timer = maxMovementTime;
	}
	
	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(animationName);
	}

	public override void ExecuteUpdate()
	{
		timer -= Time.deltaTime;
		if(!doneMoving)
		{
			// Once true, doneMoving stays true until the next Enter, so the timeout matters only
			// while still moving.
			doneMoving = DefaultMoveTowards(foodMarker, arrivalDistance, false, true, false) || timer <= 0;
		}
		if(doneMoving)
		{
			lastEatTime = Time.time;
			// lastEatTime keeps updating every frame while eating; the animation starts once.
			if(!hasStartedAnimation)
			{
				creatureAnimator.PlayOverridingAnimation(animationName, 1f, WrapMode.Once);
				hasStartedAnimation = true;
			}
			DefaultStayStill();
		}
	}
	
	public override bool IsFinished()
	{
		return doneMoving && hasStartedAnimation && !creatureAnimator.IsPlayingAnimation(animationName);
	}
	
	public float GetLastEatTime()
	{
		return lastEatTime;
	}
	
	public void OnCollisionEnter(Collision collision)
	{
		if(fsm.IsInState(this))
		{
			int layerHit = collision.collider.gameObject.layer;
			if(layerHit == playerLayer || layerHit == npcLayer)
			{
				doneMoving = true;
			}
		}
	}
}
