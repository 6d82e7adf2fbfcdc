using UnityEngine;

public class ToSloughCreek : MonoBehaviour
{
	private GameObject mapMarker;
	private Collider coll;
	/// <summary>
	/// Starts true so the first Update hides the transition when no mate exists yet.
	/// </summary>
	private bool transitionEnabled;
	/// <summary>
	/// The dialog that asks whether to travel on to Slough Creek.
	/// </summary>
	private const int TravelDialog = 6;
	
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
	
	/// <summary>
	/// The collider is active only while the wolf has a mate, so entering it is the wolf leading its mate away.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if (NetworkController.IsLocalPlayer(other.transform))
		{
			QuestAlert dialogs = (QuestAlert)FindObjectOfType(typeof(QuestAlert));
			dialogs.RegisterListener(gameObject);
			StartCoroutine(dialogs.ShowDialog(TravelDialog));
		}
	}
	
	/// <summary>
	/// On yes the game is saved for the journey, and that save is loaded at Slough Creek's spawn.
	/// </summary>
	public void AlertDone(int index)
	{
		if (index == TravelDialog)
		{
			string save = "Autosave-slough-" + WolfWalker.singleton.GetComponent<Physiology>().ProperName + ".wolfquest";
			LoadSaveGame.Save(save, true, false);
			StartCoroutine(SaveUtil.LoadSaveWithName(save));
		}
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
