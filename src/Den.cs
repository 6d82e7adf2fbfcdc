/*
 * Represents one possible den location. On Start it builds a DenTerritory from its child
 * "Collider" sphere and its "Perimeter 1" and "Perimeter 2" children, then adds itself to a static
 * registry. Unlockable dens hide themselves and their compass landmark one frame after Start, and
 * ActivateDenSite shows both again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Den : MonoBehaviour {
	private DenTerritory territory;
	public DenTerritory Territory {
		get {
			return territory;
		}
		private set {}
	}
	public Transform denSite;
	public Transform DenSite {
		get {
			return denSite;
		}
		private set {}
	}
	public Transform dropCenter;
	public Transform DropCenter {
		get {
			return dropCenter;
		}
		private set {}
	}
	public Transform huntingGrounds;
	public Transform HuntingGrounds {
		get {
			return huntingGrounds;
		}
	}
	
	public void DeactivateDenSite() {
		gameObject.SetActiveRecursively(false);
		FinalJourneyMission.HideLandmark(FinalJourneyMission.LandmarkForMission(this.gameObject));
		
	}
	public void ActivateDenSite() {
		// Unity's overloaded equality makes this false once the component is destroyed, so a call
		// on a destroyed den does nothing. An already active den is also left alone.
		if(this != null && !gameObject.activeSelf) {
			gameObject.SetActiveRecursively(true);
			FinalJourneyMission.ShowLandmark(FinalJourneyMission.LandmarkForMission(this.gameObject));
		}
	}
	
	public GameObject nearestStrangerFlockPrefab;
	
	/// <summary>
	/// Static and shared by all dens. Each den adds itself in Start, and nothing in Den removes
	/// entries.
	/// </summary>
	private static List<Den> dens = new List<Den>();
	public static List<Den> DenRegistry {
		get {
			return dens;
		}
	}
	
	public string chooseDenExplanation = "This is a den located somewhere.  Its here, actually.";
	public bool unlockableDenSite;
	public float colliderRadiusIfChosen = 40;
	public float noStrangersDistanceAtAll = 15;
	public float noStrangersDistanceIfMarked = 30;
	
	System.Collections.IEnumerator LockDown () {
		// Yielding a plain value waits one frame, so this den's territory is already built and
		// registered when it is hidden.
		yield return 1;
		DeactivateDenSite();
	}
	
	public RiverBank riverBank;
	void Start ()
	{
		Collider myCollider = transform.Find("Collider").collider;
		// The as cast gives null for any collider that is not a SphereCollider. The raw radius,
		// not scaled by the transform, becomes the territory radius.
		float radius = (myCollider as SphereCollider).radius;
		Vector3 center = myCollider.transform.position;
		
		// register territory
		territory = new DenTerritory(this, center, radius, transform.Find("Perimeter 1"), transform.Find("Perimeter 2"));
		dens.Add(this);
		
		// hack so dens do not show up until after they are picked, invoking will not fire until 1 frame later
		if(unlockableDenSite) StartCoroutine(LockDown());
			
	}
}
