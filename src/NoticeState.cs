/*
 * Turns the creature toward a target while a one-shot notice animation plays, and remembers recent
 * targets so HasNoticed can recognise ones already seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoticeState : CreatureStateBase
{
	public int numberOfTargetsInMemory;
	public string animationName;

	private Transform target;

	private List<Transform> targetsInMemory;

	public void Awake()
	{
		Init();

		targetsInMemory = new List<Transform>();
	}

	public bool HasNoticed( Transform target )
	{
		return targetsInMemory.Contains( target );
	}

	public void SetTarget( Transform target )
	{
		this.target = target;

		// Memory is first-in first-out with capacity numberOfTargetsInMemory: with 2, setting A,
		// B, C leaves B and C, and a target set twice takes two slots.
		targetsInMemory.Add( target );
		if ( targetsInMemory.Count > numberOfTargetsInMemory )
		{
			targetsInMemory.RemoveAt( 0 );
		}
	}

	public override void Enter()
	{
		creatureAnimator.PlayOverridingAnimation( animationName, 1.0f, WrapMode.Once );
	}

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation( animationName );
	}

	public override void ExecuteUpdate()
	{
		if ( target == null )
		{
			return;
		}

		DefaultRotateTowards( target );
	}

	public override bool IsFinished()
	{
		// A destroyed target ends the state at once.
		return target == null || !creatureAnimator.IsPlayingAnimation( animationName );
	}
}
