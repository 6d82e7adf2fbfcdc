/*
 * Floats a player's name tag over an anchor point. Each LateUpdate projects the anchor through the
 * world-map camera when the map is open, or else through the main camera, applies the matching
 * offset, and moves a separately instantiated GUIText there. The tag shows only when it is turned
 * on, when the map is open or the point is in view, and never for the local player.
 * ForceDisplayStatusAtStart makes Awake use the status passed to it instead of the global nametag
 * toggle.
 */
using UnityEngine;

public class PlayerNameDisplay : MonoBehaviour {
	public Transform anchor;

	public GUIText nameTextPrefab;
	private GUIText nameText;

	public Vector3 offsetFromAnchor;
	public Vector3 offsetOnMap;

	public float minDistanceFromScreenSides;
	
	private WorldMap worldMap;
	
	Vector3[] wolfBoundsWorldPointsCached;
		
    int windowWidth = 125;
    int windowHeight = 35;
	
	private Vector3 guiPoint;
	
	private bool turnedOn;
	private bool inView;
	
	private bool startDisplayStatusForced = false;
	
	private bool startDisplayStatus = false;
	
	public void Awake() {
		worldMap = FindObjectOfType(typeof(WorldMap)) as WorldMap;
		// The tag is its own instance. Disabling this component hides it, and OnDestroy
		// destroys it.
		nameText = Instantiate(nameTextPrefab) as GUIText;
		// The tag's on state comes from the global TogglePlayerName setting unless
		// ForceDisplayStatusAtStart has supplied a status.
		GUIScaleManager.RescaleGUIText(nameText, false, false, false, false, true, false);	
		wolfBoundsWorldPointsCached = new Vector3[8];
		
		if(!startDisplayStatusForced) {
			ShowHideName((FindObjectOfType(typeof(TogglePlayerName)) as TogglePlayerName).GetNametagStatus());
		}
		else {
			ShowHideName(startDisplayStatus);
		}
	}

	public void ShowHideName(bool flag) {
		turnedOn = flag;
	}
	
	public void Death () {
		ShowHideName(false);
	}
	
	public void ForceDisplayStatusAtStart (bool status) {
		startDisplayStatusForced = true;	
		startDisplayStatus = status;
		ShowHideName(status);
	}
	
	public void SetDisplayName(string nm) {
		nameText.text = nm;
	}
	
	public string GetDisplayName() {
		return nameText.text;	
	}

	
	public void LateUpdate() {
		Camera cam = worldMap.doGUIStuff ? worldMap.mapCamera : Camera.main;
		Vector3 offset = worldMap.doGUIStuff ? offsetOnMap : offsetFromAnchor;

		Vector3 projected = GUIScaleManager.ScreenToGUIPoint(cam.WorldToScreenPoint(anchor.position));
		SetPosition(new Vector3(projected.x + offset.x, projected.y - offset.y, projected.z));

		// The GUIText is re-enabled or hidden every frame, so turnedOn alone does not show it.
		nameText.enabled = turnedOn && (worldMap.doGUIStuff || inView) && !NetworkController.IsLocalPlayer(transform);
	}
	
	private void SetPosition(Vector3 guiPoint)
	{
		this.guiPoint = guiPoint;
		// GUIText is placed in viewport coordinates, so the GUI point is converted to screen
		// coordinates and then to viewport coordinates.
		nameText.transform.position = Camera.main.ScreenToViewportPoint(GUIScaleManager.GUIToScreenPoint(guiPoint));

		// The tag is kept inside the side margins; for example, a 1024-wide GUI with a margin of
		// 50 accepts x from 50 to 974.
		inView = guiPoint.x >= minDistanceFromScreenSides && guiPoint.x <= GUIScaleManager.GetGUIWidth() - minDistanceFromScreenSides;
		// A positive dot product means the player is in front of the camera; this hides players
		// behind it, whose projected points would otherwise land on screen.
		inView = inView && Vector3.Dot(Camera.main.transform.forward, transform.position - Camera.main.transform.position) > 0;
	}
	
	public void OnDisable() {
		nameText.enabled = false;
	}
	
	public void OnDestroy() {
		Destroy(nameText);
	}
}
