using UnityEngine;

public class ToSloughCreek : MonoBehaviour
{
	private GameObject mapMarker;
	private Collider coll;
	/// <summary>
	/// Starts true so the first Update hides the transition when no mate exists yet.
	/// </summary>
	private bool transitionEnabled;
	
	public void Awake()
	{
		mapMarker = transform.Find("MapMarker").gameObject;
		coll = transform.Find("Collider").collider;
		transitionEnabled = true;
	}
	
	private void DisableTransition()
	{
		transitionEnabled = false;
		mapMarker.active = false;
		coll.gameObject.active = false;
		
		CompassController compassController = (CompassController)FindObjectOfType(typeof(CompassController));
		compassController.HideLandmark(compassController.LandmarkForMission(this.gameObject));
	}
	
	private void EnableTransition()
	{
		transitionEnabled = true;
		mapMarker.active = true;
		coll.gameObject.active = true;
		
		CompassController compassController = (CompassController)FindObjectOfType(typeof(CompassController));
		compassController.ShowLandmark(compassController.LandmarkForMission(this.gameObject));		
	}
	
	public void Update()
	{
		// The transition is offered only while the player has a mate. Each branch fires once per
		// change, because transitionEnabled flips.
		if(transitionEnabled && WolfWalker.singleton != null && WolfWalker.singleton.mate == null)
		{
			DisableTransition();
		}
		if(transitionEnabled == false && WolfWalker.singleton != null && WolfWalker.singleton.mate != null)
		{
			EnableTransition();
		}
	}
}
