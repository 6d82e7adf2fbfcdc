/*
 * Drives the territory minimap and its quality readouts. Start registers Init with the territory
 * mission and hands the mission the Disable and Display callbacks. It then fits the map camera
 * inside the border texture, hides everything and disables the component. Init runs once a den is
 * chosen and calls InitMap, which the master client also sends to the other clients. The map
 * coroutine re-enables the component and frames the camera and wedge overlay on the territory.
 * While enabled, Update on the master (or offline) reads the den's qualities, pushes them to the
 * meters, wedges and text, and syncs them to the others by a throttled RPC.
 */
using UnityEngine;
using System.Collections;

public class TerritoryQuality : Photon.MonoBehaviour {
	public GameObject				mapPlane;
	public GUITexture				mapBorder;
	public int						frameBottomPaddingPixels = 10;
	public Texture2D				springMinimapTexture;
	WolfMeters						meters;
	TerritoryWedges					wedges;
	DenTerritory					denTerritory;
	float							totalTerritoryQualityPercentage;
	float[]							wedgeQualities;
	public Camera					mapCam;
	public GameObject				mapCamGO;
	public bool						isVisible;
	public GUIText					qualityDisplay;
	public Transform				mapMarker;
	public float					timeBetweenSynchs = 1f;
	Transform						player;
	float							synchTimer = 0f;
	public Vector2					positionOffsetOnPhones;
	
	// Use this for initialization
	public void Start() {
		MarkTerritoryMission.Main.RegisterBehaviour(this, "Init");
		MarkTerritoryMission.DisableFunction = Disable;
		MarkTerritoryMission.Display = Display;
		meters = FindObjectOfType(typeof(WolfMeters)) as WolfMeters;
		wedges = FindObjectOfType(typeof(TerritoryWedges)) as TerritoryWedges;
		// Four slots, matching the four wedge values carried by RemoteSetTerritoryQuality.
		wedgeQualities = new float[4];
		if (GUIScaleManager.IsPhone()){
			mapBorder.pixelInset = new Rect(mapBorder.pixelInset.x + positionOffsetOnPhones.x, mapBorder.pixelInset.y + positionOffsetOnPhones.y, mapBorder.pixelInset.width, mapBorder.pixelInset.height);
			// The border inset is in pixels, but a GUIText position is in screen fractions, so the
			// same offset is divided by the reference size; an x offset of 20 with a reference
			// width of 1024 moves the text by about 0.02.
			qualityDisplay.transform.position += new Vector3(positionOffsetOnPhones.x/GUIScaleManager.GetReferenceWidth(), positionOffsetOnPhones.y/GUIScaleManager.GetReferenceHeight(), 0f);
		}
		GUIScaleManager.RescaleGUITexture(mapBorder, true, false, true, false, true, true);
		GUIScaleManager.RescaleGUIText(qualityDisplay, true, false, true, false, true, true);
		Rect screenRect = mapBorder.GetScreenRect();
		// Shrinking the rect keeps the camera viewport inside the frame graphic, with padding at
		// the bottom and one pixel at the left.
		screenRect.yMin += frameBottomPaddingPixels;
		screenRect.xMin += 1;
		mapCam.pixelRect = screenRect;
		// Disable runs while the component is still enabled, so it takes the branch that records
		// isVisible as false; the component is then disabled so Update cannot read denTerritory
		// before InitMapCoroutine re-enables it.
		Disable();
		enabled = false;
	}

	public void Disable(){
		ShowHideMap(false);
	}

	public void Display(bool permanent){
		// Cancelling a pending timed hide first stops an earlier five-second display from closing
		// this one early; a permanent display stays until Disable is called.
		CancelInvoke("Disable");
		ShowHideMap(true);
		if (!permanent){
			Invoke("Disable", 5f);
		}
	}

	public void Init(){
		if (FindDenMission.DenSelected){
			denTerritory = PupManager.Den.Territory;
			InitMap(denTerritory.Center, denTerritory.LeftBorderVector, denTerritory.Radius);
			// Reapplies whatever visibility was last requested before the map was initialised.
			ShowHideMap(isVisible);
		} else {
			Debug.LogWarning("Den is not selected on mapCam Init");
		}
	}
	
	[RPC]
	public void InitMap(Vector3 territoryCenter, Vector3 territoryLeftBorderVector, float territoryRadius) {
		StartCoroutine(InitMapCoroutine(territoryCenter, territoryLeftBorderVector, territoryRadius));
		// Only the master forwards; OthersBuffered also delivers the call to clients who join
		// later, and on those clients the forwarding is skipped because they are not master.
		if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient) {
			photonView.RPC ("InitMap", PhotonTargets.OthersBuffered, territoryCenter, territoryLeftBorderVector, territoryRadius);
		}
	}
	public IEnumerator InitMapCoroutine(Vector3 territoryCenter, Vector3 territoryLeftBorderVector, float territoryRadius) {
		enabled = true;
		wedges.SetWedges(territoryCenter, territoryLeftBorderVector, territoryRadius);
		mapCam.transform.position = territoryCenter;
		// Puts the camera 500 units up and 10 units back in z; the orthographic size adds a
		// 10-unit margin, so a radius of 100 gives a size of 110.
		mapCam.transform.position = new Vector3(mapCam.transform.position.x, 500, mapCam.transform.position.z - 10f);
		mapCam.orthographicSize = territoryRadius + 10f;
		// This waits a single frame only, and only if the player is not there yet; it does not
		// loop.
		if (!WolfWalker.singleton){
			yield return null;
		}
		mapMarker = transform.Find("TerritoryMinimapMarker").transform;
		player = WolfWalker.singleton.gameObject.transform;
		if (mapMarker){
			// Lifts the marker 150 units above the player's height; later updates change only its
			// x and z.
			mapMarker.position = new Vector3(mapMarker.position.x, player.position.y + 150f, mapMarker.position.z);
		}
	}
	
	public void SwitchToSpring(){
		mapPlane.renderer.material.mainTexture = springMinimapTexture;
	}
	
	public void ShowHideMap(bool flag){
		isVisible = flag;
		// Before initialisation everything stays hidden whatever the flag is, though isVisible
		// still records the request.
		if (!enabled){
			mapCamGO.active = false;
			mapBorder.enabled = false;
			qualityDisplay.enabled = false;
			if (mapMarker){
				mapMarker.GetComponentInChildren<Renderer>().enabled = false;
			}
		}else {
			if (WolfWalker.singleton && flag){
				player = WolfWalker.singleton.gameObject.transform;
			}
			mapCamGO.active = flag;
			mapBorder.enabled = flag;
			qualityDisplay.enabled = flag;
			if (mapMarker){
				mapMarker.GetComponentInChildren<Renderer>().enabled = flag;
			}
		} 
	}
	
	public void ReconnectPlayerToWorldMap(Transform newPlayer){
		WindowManager.otherIsOpen = false;
		if (newPlayer) {
			player = newPlayer;
		}
	}
	
	public void Update () {
		// The master, or a game without networking, computes the qualities; other clients only
		// receive them through RemoteSetTerritoryQuality.
		if((GlobalState.DoNetworking == false) || (PhotonNetwork.isMasterClient == true)) {
			float oldTotalTerritoryQualityPercentage = totalTerritoryQualityPercentage;
			totalTerritoryQualityPercentage = denTerritory.TotalTerritoryQualityPercentage;
			wedgeQualities = denTerritory.WedgeQualities;
			if ((GlobalState.DoNetworking == true) && (PhotonNetwork.isMasterClient == true)) {
				synchTimer -= Time.deltaTime;
				// A rise in quality resets the timer so improvements are sent at once. Otherwise
				// at most one RPC goes out per timeBetweenSynchs; at 1 second with a steady value,
				// that is one per second.
				if (totalTerritoryQualityPercentage > oldTotalTerritoryQualityPercentage) {
					synchTimer = 0f;
				}
				if (synchTimer <= 0) {
					photonView.RPC ("RemoteSetTerritoryQuality", PhotonTargets.Others, totalTerritoryQualityPercentage, 
					                 wedgeQualities [0], wedgeQualities [1], wedgeQualities [2], wedgeQualities [3]);
					synchTimer = timeBetweenSynchs;
				}
			}
			DisplayTerritoryQuality();
		}
		// This runs on every client, so each one moves the marker to follow its own player.
		if ((mapMarker != null) && (player != null)){
			mapMarker.position = new Vector3(player.position.x, mapMarker.position.y, player.position.z);
			// Copies only the player's yaw, so the marker turns with the player but stays level.
			mapMarker.eulerAngles = new Vector3(mapMarker.eulerAngles.x, player.eulerAngles.y, mapMarker.eulerAngles.z);
		}
	}
	
	[RPC]
	public void RemoteSetTerritoryQuality(float totalTerritoryQualityPercentage, float wedge0Quality, float wedge1Quality, float wedge2Quality, float wedge3Quality) {
		// The parameter has the same name as the field, so this. is needed to write the field.
		this.totalTerritoryQualityPercentage = totalTerritoryQualityPercentage;
		wedgeQualities [0] = wedge0Quality;
		wedgeQualities [1] = wedge1Quality;
		wedgeQualities [2] = wedge2Quality;
		wedgeQualities [3] = wedge3Quality;	
		DisplayTerritoryQuality();
	}
	
	void DisplayTerritoryQuality(){
		// Meters take a 0–1 fraction, so a quality of 75 percent becomes 0.75.
		meters.SetTerritory(totalTerritoryQualityPercentage/100f);
		wedges.SetQualities(wedgeQualities);
		// The "0" format rounds to a whole number, so 74.6 shows as "75%".
		qualityDisplay.text = totalTerritoryQualityPercentage.ToString("0") + "%";
	}
	
}
