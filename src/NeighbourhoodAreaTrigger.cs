/*
 * Reports the local player entering and leaving this trigger volume to the MissionManager's
 * MissionFSM as neighbourhood-area events. Other colliders are ignored. Start must run before any
 * trigger event, because mission is looked up there.
 */
using UnityEngine;

public class NeighbourhoodAreaTrigger : MonoBehaviour
{
    private MissionFSM mission;
    public NeighbourhoodAreaTrigger()
    {
    }

    public void Start()
    {
        mission = GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM)) as MissionFSM;
    }

    public void OnTriggerEnter(Collider coll)
    {
        if (NetworkController.IsLocalPlayer(coll.transform))
        {
            mission.RegisterEvent(MissionEvent.NeighbourhoodAreaEntered);
        }
    }

    public void OnTriggerExit(Collider coll)
    {
        if (NetworkController.IsLocalPlayer(coll.transform))
        {
            mission.RegisterEvent(MissionEvent.NeighbourhoodAreaExited);
        }
    }
}
