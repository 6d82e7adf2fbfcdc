/*
 * Reports each Player-tagged collider entering or leaving this trigger to the Rally on
 * RallyManager.
 */
using UnityEngine;

public class RallyTrigger : MonoBehaviour {
	public void OnTriggerEnter(Collider coll) {
		if(coll.tag == "Player") GameObject.Find("RallyManager").GetComponent<Rally>().RegisterPlayer();
	}
	
	public void OnTriggerExit(Collider coll) {
		if(coll.tag == "Player") GameObject.Find("RallyManager").GetComponent<Rally>().UnregisterPlayer();
	}
}
