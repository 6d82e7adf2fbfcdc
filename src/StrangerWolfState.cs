/*
 * A mission state for a stranger-wolf encounter. Enter finds the MissionFSM on the same object and
 * registers StrangerWolfStarted. When SetTrigger has given a trigger object, Enter also sends it
 * DoInstantiate with true. Exit registers StrangerWolfEnded.
 */
using UnityEngine;

public class StrangerWolfState : StateBase
{
    public GameObject strangerWolfPrefab;

    private MissionFSM mission;
    private GameObject trigger;
    private Transform triggerCreature;
    private Transform flockEnemy;
    private Flock flock;
	
	public StrangerWolfState()
    {
		
    }

    public override string StateName()
    {
        return "StrangerWolf";
    }

    public void SetTrigger(GameObject go) { trigger = go; }
	
	public override void Enter() 
    {
        mission = (MissionFSM)GetComponent(typeof(MissionFSM));
        mission.RegisterEvent(MissionEvent.StrangerWolfStarted);

        if (trigger) { trigger.SendMessage("DoInstantiate", true); }
    }
	
	public override void Exit() 
    {
        // Relies on the mission that Enter looked up.
        mission.RegisterEvent(MissionEvent.StrangerWolfEnded);
    }
	
	public override void ExecuteUpdate() { }
}
