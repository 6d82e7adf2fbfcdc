using UnityEngine;

/*
* Script Name: Rendezvous
* Description: The script to trigger the "meet with the parents" moment in FinalJourneyMission (Episode 2).
*/
public class Rendezvous : MonoBehaviour
{
	private GameObject mapMarker;
	private Collider coll;
	
	private void DisableRendezvous()
	{
		// The marker and collider start hidden; FinalJourneyMission turns them on through the
		// reference registered here.
		mapMarker.active = false;
		coll.gameObject.active = false;
	}
	
	private void Awake()
	{
		// Registration happens before the children are looked up. Both "MapMarker" and "Collider"
		// children must exist.
		FinalJourneyMission.Rendezvous = this;
		mapMarker = transform.Find("MapMarker").gameObject;
		coll = transform.Find("Collider").collider;
		DisableRendezvous();
	}
	
	/// <summary>
	/// The player at the site (its Collider child, heard through this object's kinematic body) moves the final
	/// journey on.
	/// </summary>
	private void OnTriggerStay(Collider other)
	{
		if (NetworkController.IsLocalPlayer(other.transform))
		{
			FinalJourneyMission.RendezvousTriggered((SphereCollider)coll);
		}
	}
	
	public void EnableRendezvous()
	{
		mapMarker.active = true;
		coll.gameObject.active = true;
	}
}
