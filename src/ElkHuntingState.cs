/*
 * A mission state around an elk hunt. Enter finds the MissionFSM on the same object and registers
 * ElkHuntStarted. If SetTrigger supplied a trigger object, Enter sends it DoInstantiate with true.
 * Exit registers ElkHuntEnded.
 */
using UnityEngine;

public class ElkHuntingState : StateBase
{
    private MissionFSM mission;
    private GameObject trigger;
    private Transform triggerCreature;
    private Transform flockEnemy;
    private Flock flock;
	
	public ElkHuntingState()
    {
		
    }

    public override string StateName()
    {
        return "ElkHunting";
    }

    public void SetTrigger(GameObject go) { trigger = go; }
	
	public override void Enter() 
    {
        mission = (MissionFSM)GetComponent(typeof(MissionFSM));
        mission.RegisterEvent(MissionEvent.ElkHuntStarted);

        if (trigger) { trigger.SendMessage("DoInstantiate", true); }
	}
	
	public override void Exit() 
    {
        // Uses the mission looked up in Enter, so Enter must have run first.
        mission.RegisterEvent(MissionEvent.ElkHuntEnded);
    }
	
	public override void ExecuteUpdate() 
    { 
	}
}
