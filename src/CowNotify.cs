/*
 * Forwards this object's trigger enter, stay and exit events, with its own transform, to a
 * CowController on the parent, or failing that to a CalfController there.
 */
using UnityEngine;

public class CowNotify : MonoBehaviour {

	private CowController sendTo;
	private CalfController calf;
	
	// Use this for initialization
	void Awake()
	{		
		 sendTo = (CowController)transform.parent.GetComponent(typeof(CowController));
		 if (sendTo == null)
		 {
		 	// The calf is looked up only when no cow controller exists; with neither, every
		 	// trigger event is dropped.
		 	calf = (CalfController)transform.parent.GetComponent(typeof(CalfController));
		 }
	}

	void OnTriggerEnter(Collider coll)
	{
		if (sendTo != null) sendTo.TriggerEnter(coll, transform);
		else if (calf != null) calf.TriggerEnter(coll, transform);
    }

    void OnTriggerExit(Collider coll)
    {
		if (sendTo != null) sendTo.TriggerExit(coll, transform);
		else if (calf != null) calf.TriggerExit(coll, transform);
	}
	void OnTriggerStay(Collider coll)
    {
		if (sendTo != null) sendTo.TriggerStay(coll, transform);
		else if (calf != null) calf.TriggerStay(coll, transform);
	}
}
