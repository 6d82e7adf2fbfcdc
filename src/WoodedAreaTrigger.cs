/*
 * Reports the local player entering and leaving this trigger volume to the MissionManager's
 * MissionFSM as wooded-area events. Other colliders are ignored, and Start must run first so that
 * mission is set.
 */
using UnityEngine;

public class WoodedAreaTrigger : MonoBehaviour
{
    private MissionFSM mission;
    public WoodedAreaTrigger()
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
            mission.RegisterEvent(MissionEvent.WoodedAreaEntered);
        }
    }

    public void OnTriggerExit(Collider coll)
    {
        if (NetworkController.IsLocalPlayer(coll.transform))
        {
            mission.RegisterEvent(MissionEvent.WoodedAreaExited);
        }
    }
}
