/*
 * A Brains subclass that only passes the creature FSM to its base.
 */
using UnityEngine;

public class StrangerBrains : Brains {
	private Transform player;	
	public StrangerBrains(CreatureFSM fsm) : base(fsm) {}
}
