/*
 * Runs a timed group rally that is kept in step across the network and, if it succeeds, gives a
 * temporary damage bonus. StartRally takes a snapshot of every Player-tagged object and attaches a
 * collider to the player who started the rally. It then opens a gather phase, in which
 * RegisterPlayer and UnregisterPlayer count the players present. When everyone has gathered,
 * DoRally switches to a rally phase that counts affiliative behaviours. Update runs both timers,
 * and EndRally lets only the master client, or a game without networking, decide the outcome and
 * send it to the others. gatherFlag, rallyFlag and doGUIStuff are the shared phase state that
 * Update, OnGUI and the RPC handlers all read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Rally : Photon.MonoBehaviour {
	public Vector2 dimensions = new Vector2(500, 400);
	public Vector2 tooltipDimensions = new Vector2(200,100);
	public Vector2 screenMarginStandalone, screenMarginMobile;
	/// <summary>
	/// All times are in seconds and grow by Time.deltaTime. rallyBonus is added to both bite damage
	/// and sustained damage per second while a bonus is active.
	/// </summary>
	public float rallyBonus = 2f, timeToGather = 10f, timeToRally = 10f, rallyEndDelay = 5f, bonusDuration = 120f;
	
	public Texture2D[] timerTextures, letterkeyTextures;
	public int behaviorsPerPlayer = 5;
	public Texture2D thermomTexGather;
	public Texture2D thermomTexRally;
	private float thermometerHeight = 120f;
	
	public AudioClip successSound, rallyStartSound, failureSound;
	public string rallyText;
	
	/// <summary>
	/// Stays true from StartRally until rallyEndDelay after the rally ends. It blocks a new rally
	/// from starting and gates the rally timers and OnGUI.
	/// </summary>
	private bool doGUIStuff;
	private int behaviorCount, successCount;
	private Rect windowRect;
	public GameObject colliderPrefab;
	private int totalPlayers, playerCount;
	private float currentTime;
	/// <summary>
	/// At most one of these is true at a time, and both are false while the result is showing.
	/// </summary>
	private bool gatherFlag, rallyFlag;
	private List<GameObject> players;
	/// <summary>
	/// Holds one entry per element of players, matched by index.
	/// </summary>
	private List<int> behaviorCounts;
	private bool isBonus;
	private float bonusTime;
	private GameObject rallyCollider;
	private Rect tooltipRect;
	private int clockSlice;
	private float thermometerLevel;
	
	public void Start() {
		if (!GlobalState.DoNetworking) {
			// Destroy only takes effect at the end of the frame, so the rest of Start still runs.
			Destroy (gameObject);
		}
		tooltipRect = new Rect(
			GUIScaleManager.GetGUIWidth(true, false) - screenMarginStandalone.x * 2f - dimensions.x - tooltipDimensions.x,
			GUIScaleManager.GetGUIHeight(true, false) - tooltipDimensions.y - screenMarginStandalone.y - 18f,
			tooltipDimensions.x,
			tooltipDimensions.y);
	}
	
	public void Update() {
		// The bonus timer runs whether or not a rally is open. With bonusDuration 120, the bonus
		// is removed after about 120 seconds.
		if(isBonus) bonusTime = bonusTime + Time.deltaTime;
		if(bonusTime >= bonusDuration && isBonus) EndBonus();
		
		if(!doGUIStuff) {
			return;
		}
		
		currentTime = currentTime + Time.deltaTime;
		// If the gather time runs out with everyone present, nothing ends here because DoRally is
		// already on its way.
		if(currentTime >= timeToGather && gatherFlag) {
			if(playerCount < totalPlayers) {
				EndRally(false);
			}
		}
		
		else if(currentTime >= timeToRally && rallyFlag) {
			// With 4 players and 5 behaviours per player, at least 20 counted behaviours are
			// needed for success.
			if(behaviorCount < successCount) {
				EndRally(false);
			}
			else {
				EndRally(true);
			}
		}
	}// end of Update()
	
	public void StartRally(GameObject playerGO) {
		// Only the owner of the starting player broadcasts the start. Remote calls arrive with a
		// view that is not theirs, so they are not sent on again.
		if (GlobalState.DoNetworking && playerGO.GetPhotonView().isMine) {
			photonView.RPC("RemoteStartRally", PhotonTargets.Others, playerGO.GetPhotonView().viewID);
		}
		if(WolfWalker.singleton.UsingIOSControls()) {
			windowRect = new Rect(
				GUIScaleManager.GetGUIWidth(true, false) - screenMarginMobile.x - dimensions.x,
				GUIScaleManager.GetGUIHeight(true, false) - dimensions.y - screenMarginMobile.y,						  
				dimensions.x, dimensions.y);
		} else {
			windowRect = new Rect(
				GUIScaleManager.GetGUIWidth(true, false) - screenMarginStandalone.x - dimensions.x,
				GUIScaleManager.GetGUIHeight(true, false) - dimensions.y - screenMarginStandalone.y,
				dimensions.x, dimensions.y);
		}
		// A call made while a rally or its result display is active changes only windowRect.
		if(!doGUIStuff) {
			rallyCollider = (GameObject)Instantiate(colliderPrefab, playerGO.transform.position, Quaternion.identity);
			rallyCollider.transform.parent = playerGO.transform;
			
			players = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
			behaviorCounts = new List<int>();
			for(int i = 0; i < players.Count; i++) behaviorCounts.Add(0);
			rallyText = "Join\n" + playerGO.GetComponent<PlayerNameDisplay>().GetDisplayName();
			totalPlayers = players.Count;
			// totalPlayers includes the starter, for example 3 players give 15 needed behaviours.
			successCount = totalPlayers * behaviorsPerPlayer;
			playerCount = 0;
			currentTime = 0;
			gatherFlag = true;
			rallyFlag = false;
			doGUIStuff = true;
			
			// Counts the starter, so a player alone goes straight to DoRally.
			RegisterPlayer();
		}
	}
	
	
	[RPC]
	public void RemoteStartRally(int viewID) {
		PhotonView pv = PhotonView.Find(viewID);
		StartRally(pv.gameObject);
	}
	
	public void RegisterPlayer() {
		playerCount = playerCount + 1;
		
		// Fires when the last player arrives, for example the third of 3. A player who leaves and
		// returns can start a second coroutine.
		if(playerCount == totalPlayers && gatherFlag) {
			StartCoroutine(DoRally());
		}
	}
	
	public void UnregisterPlayer() {
		playerCount = playerCount - 1;
	}
	
	public void RegisterAffiliativeBehavior(GameObject playerGO) {
		if (GlobalState.DoNetworking && playerGO.GetPhotonView().isMine) {
			photonView.RPC("RemoteRegisterAffiliativeBehavior", PhotonTargets.Others, playerGO.GetPhotonView().viewID);
		}

		// Only counts during the rally phase, but the RPC above is sent in every phase.
		if(gatherFlag || !rallyFlag || !doGUIStuff) return;
		
		for(int i = 0; i < players.Count; i++) {
			if(playerGO == players[i]) {
				behaviorCounts[i] = Convert.ToInt32(behaviorCounts[i]) + 1;
				// Each player adds at most behaviorsPerPlayer to the total. With 5, a sixth bow
				// raises that player's entry to 6 but leaves behaviorCount unchanged.
				if(Convert.ToInt32(behaviorCounts[i]) > 0 && Convert.ToInt32(behaviorCounts[i]) <= behaviorsPerPlayer) behaviorCount++;
				break;
			}
		}
	}
	
	[RPC]
	public void RemoteRegisterAffiliativeBehavior (int viewID) {
		PhotonView pv = PhotonView.Find(viewID);
		RegisterAffiliativeBehavior (pv.gameObject);
	}

	public void EndBonus() {
		if(!isBonus) return;
		// Undoes SetBonus on the local player's wolf. The isBonus guard stops the bonus being
		// subtracted twice.
		Cursor3D.singleton.playerWolf.GetComponent<WolfWalker>().initialBiteDamage = Cursor3D.singleton.playerWolf.GetComponent<WolfWalker>().initialBiteDamage - rallyBonus;
		Cursor3D.singleton.playerWolf.GetComponent<WolfWalker>().sustainedDamagePerSecond = Cursor3D.singleton.playerWolf.GetComponent<WolfWalker>().sustainedDamagePerSecond - rallyBonus;
		
		bonusTime = 0;
		isBonus = false;
		GameObject.Find("Wolf Displays").GetComponent<WolfMeters>().SetMateStatus(isBonus);
	}
	
	public bool GetBonusStatus() { return isBonus; }
	
	public void SetBonus(float theBonus) {
		// Prevents the bonus from stacking.
		if(isBonus) return;
		Cursor3D.singleton.playerWolf.GetComponent<WolfWalker>().initialBiteDamage = Cursor3D.singleton.playerWolf.GetComponent<WolfWalker>().initialBiteDamage + rallyBonus;
		Cursor3D.singleton.playerWolf.GetComponent<WolfWalker>().sustainedDamagePerSecond = Cursor3D.singleton.playerWolf.GetComponent<WolfWalker>().sustainedDamagePerSecond + rallyBonus;
		
		isBonus = true;
		GameObject.Find("Wolf Displays").GetComponent<WolfMeters>().SetMateStatus(isBonus);
	}
	
	public IEnumerator DoRally() {
		// gatherFlag stays true during this second, so the gather timer keeps running.
		yield return new WaitForSeconds(1);
		audio.PlayOneShot(rallyStartSound);
		rallyText = "Rally!";
		behaviorCount = 0;
		currentTime = 0;
		gatherFlag = false;
		rallyFlag = true;
	}
	
	private void EndRally(bool success) {
		// Other clients call EndRally from their own Update each frame but do nothing until
		// RemoteEndRally arrives.
		if(!GlobalState.DoNetworking || PhotonNetwork.isMasterClient) {
			StartCoroutine(EndRallyCoroutine(success));
			if (GlobalState.DoNetworking) {
				photonView.RPC("RemoteEndRally", PhotonTargets.Others, success);
			}
		}
	}
	
	[RPC]
	public void RemoteEndRally(bool success) {
		// Skips the call when this client has already ended the rally.
		if(gatherFlag || rallyFlag) {
			StartCoroutine(EndRallyCoroutine(success));
		}
	}
		
	private IEnumerator EndRallyCoroutine(bool success) {
		// StartCoroutine runs this up to the first yield at once, so the flags clear before the
		// next Update check.
		playerCount = 0;
		currentTime = 0;
		gatherFlag = false;
		rallyFlag = false;
		if(rallyCollider != null) {
			Destroy(rallyCollider.gameObject);
		}
		if(success) {
			// An existing bonus is not extended, because bonusTime keeps running.
			if(!isBonus) {
				SetBonus(rallyBonus);
				rallyText = "Strength\nBonus!";
			}
			else rallyText = "Great\nRally!";
			audio.clip = successSound;
		}
		else {
			if(isBonus) {
				EndBonus();
			}
			rallyText = "Rally\nFizzled!";
			audio.clip = failureSound;
		}
		audio.Play();
		yield return new WaitForSeconds(rallyEndDelay);
		// Hides the window and allows StartRally to begin a new rally.
		doGUIStuff = false;
	}
	
	public void OnGUI() {
		if(!doGUIStuff) {
			return;
		}
		
		GUI.matrix = GUIScaleManager.GetMatrix(true, false);
		GUI.skin = GUIScaleManager.GetSkin();
		// ID 30 is what WindowFunction checks.
		windowRect = GUI.Window(30, windowRect, WindowFunction, rallyText, "box_bottom_ear");
		
		
		// draw GUI tooltips instead of standard tooltips if not using iOS controls.
		if(rallyFlag && !WolfWalker.singleton.UsingIOSControls()) {
			GUILayout.BeginArea(tooltipRect, string.Empty, "box");
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			// letterkeyTextures needs at least three entries.
			GUILayout.Box (letterkeyTextures[0], "blank_bg");
			GUILayout.Label("Howl", "label_upper_left_candara");
			GUILayout.EndVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginVertical();
			GUILayout.Box (letterkeyTextures[1], "blank_bg");
			GUILayout.Label("Wag", "label_upper_left_candara");
			GUILayout.EndVertical();
			GUILayout.FlexibleSpace();
			GUILayout.BeginVertical();
			GUILayout.Box (letterkeyTextures[2], "blank_bg");
			GUILayout.Label("Bow", "label_upper_left_candara");
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
	}
	
	public void WindowFunction (int windowID) {
		if(windowID == 30) {
			GUILayout.BeginVertical();
			GUILayout.Space(40);
			
			if(gatherFlag) {
				// With timeToGather 10 and currentTime 2.5, the result is (1 − 0.25) × 12 = 9.
				clockSlice = Mathf.RoundToInt((1 - (currentTime/timeToGather)) * 12f);
				thermometerLevel = IntegerPercent((float)playerCount, (float)totalPlayers);
				GUIScaleManager.GetSkin().GetStyle("thermometer").normal.background = thermomTexGather;
			}
			if(rallyFlag) {
				clockSlice = Mathf.RoundToInt((1 - (currentTime/timeToRally)) * 12f);
				thermometerLevel = IntegerPercent((float)behaviorCount, (float)successCount);
				GUIScaleManager.GetSkin().GetStyle("thermometer").normal.background = thermomTexRally;
			}
			if(clockSlice < 0) {
				Debug.LogError("Error in Rally window function: clockSlice < 0");
			}
			if(clockSlice >= timerTextures.Length) {
				Debug.LogError("Error in Rally window function: clockSlice >= timerTextures.Length");
			}
			// Time past the limit, such as during DoRally's one-second wait, gives a negative
			// value that is clamped to 0. While the result shows, neither flag is set, so the last
			// values are drawn.
			clockSlice = Mathf.Clamp(clockSlice, 0, timerTextures.Length-1);
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Box(timerTextures[clockSlice], "timer");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.BeginVertical("thermometer_bg");
			GUILayout.FlexibleSpace();
			// With 3 of 4 players gathered, the height is 16 + 120 × 0.75 = 106.
			GUILayout.Box(string.Empty, "thermometer", GUILayout.Height(16 + thermometerHeight * thermometerLevel));
			GUILayout.EndVertical();
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
		}
	}
	
	public float IntegerPercent (float float1, float float2) {
		// Returns the ratio clamped to the range 0 to 1.
		float tmpFloat = Mathf.Clamp( float1 / float2, 0.0f, 1.0f );
		return tmpFloat;
	}
}
