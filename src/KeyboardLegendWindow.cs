using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Help window listing the controls; it stays disabled (no OnGUI) until ToggleGUI opens it, and
/// while open it suspends the mission, hides the HUD and locks other windows out.
/// </summary>
public class KeyboardLegendWindow : MonoBehaviour {
	
	private HelpWindow help;
	private TextChatController chat;
	private QuestAlert dialogs;
	
	public float imageWidth;
	public float imageHeight;
	
	private Vector2 graphicDim;
	
	public int screenBorder = 10;
	private Rect windowRect = new Rect(20, 20, 500, 300);
	public int buttonHeight = 26;
	public int buttonVSpace = 7;
	public HelpHint hint;
	
	public float compassHintDelay = 90f;
	public float restHintDelay = 240f;
	private MissionFSM missionManager;
	
	private GameObject uiCam;
	private GameObject scentCam;
	private TerritoryQuality minimap;
	
	public DifficultyDialog difficultyDialog;
	private bool showDifficultyDialogAfter = false;
	
	public string standaloneFullManualName;
	public string standaloneLimitedManualName;
	public string mobileManualName;
	public string mobileManualUrl;
	
	private static bool showXBoxControls = false;
	
	private bool hudWasOn = false;
	private bool minimapWasOn = false;
	public bool doGUIStuff = false;
	
	public void Start() {
		minimap = FindObjectOfType(typeof(TerritoryQuality)) as TerritoryQuality;
		scentCam = GameObject.Find("Scent Camera");
		uiCam = GameObject.Find("UI Camera");

		chat = TextChatController.Main;
		hint = FindObjectOfType(typeof(HelpHint)) as HelpHint;
		missionManager = FindObjectOfType(typeof(MissionFSM)) as MissionFSM;
		help = GetComponent(typeof(HelpWindow)) as HelpWindow;
		dialogs = FindObjectOfType(typeof(QuestAlert)) as QuestAlert;
		
		// Image width is the GUI width less the border and window padding on both sides, capped at
		// imageWidth; height keeps the image aspect, e.g. a 1000x500 image capped to 800 wide
		// gives 400 high.
		graphicDim.x = GUIScaleManager.GetGUIWidth(!GUIScaleManager.IsPhone()) - (screenBorder + GUIScaleManager.GetSkin().GetStyle("window").padding.left) * 2;
		graphicDim.x = Mathf.Min (graphicDim.x, imageWidth);
		graphicDim.y = graphicDim.x * (imageHeight/imageWidth);

		int width = (int)graphicDim.x + GUIScaleManager.GetSkin().GetStyle("window").padding.left;
		// The extra 120 leaves room under the image for the hint label and the button row.
		int height = (int)graphicDim.y + 120;
		windowRect = new Rect((GUIScaleManager.GetGUIWidth (!GUIScaleManager.IsPhone()) - width) / 2, (GUIScaleManager.GetGUIHeight (!GUIScaleManager.IsPhone())- height) / 2, width, height);
		
		dialogs.RegisterListener(gameObject);
		StartCoroutine(ShowCompassHint());
		//if waiting for network game to start, don't show rest hint
		if (!GlobalState.DoNetworking) {
			StartCoroutine(ShowRestHint());
		}
		// Disabled right after setup so the window only draws once ToggleGUI enables it; the hint
		// coroutines keep running on a disabled component.
		this.enabled = false;
	}
	
	public IEnumerator ShowCompassHint() {
		yield return new WaitForSeconds(compassHintDelay);
		if (!missionManager.GetSocialActive()) {
			StartCoroutine(dialogs.ShowTutorial(8));
		}
	}
	
	public IEnumerator ShowRestHint() {
		yield return new WaitForSeconds (restHintDelay);
		if (!missionManager.GetSocialActive() && dialogs.showTutorials) {
			StartCoroutine(dialogs.ShowTutorial(18));
		}
	}
	public void AlertDone (int index) {
		// Only tutorial alerts 0 and 23 open the window and the difficulty choice; every other
		// index is ignored.
		if (index == 0 || index == 23) { //end of tutorial 1 || returning to tutorial 1 after failure
			if (dialogs.showTutorials) {
				ToggleGUI ();
			}
			if (difficultyDialog != null) {
				//if network game, host has to choose, otherwise, client will see
				//two difficulty dialogs - one from DifficultyDialog, which waits for host to choose,
				//and then one from host's NetworkRoomCoordinator after host chosen difficulty
				if (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient) {
					//if loading a save game, the next line will cause singlePlayerDifficulty
					//in savedProgress to be ignored in the code
					if (!LoadSaveGame.wasLoaded) {
						difficultyDialog.Open();
					}
				}
			}
		}
	}
	
	
	public void ShowHint(bool flag) {
		if (dialogs.TutorialsOn() && !Application.isMobilePlatform) {
			//if this is a mobile game, don't show this hint in the lower-left corner
			//since the hint buttons are what are key on mobile platforms - the user can
			//always tap the lower-left hint button if desperate for more assistance
			//they are all now (partially - just the things that we think are necessary)
			//consolidated into the upper-left help button
			//this fixed the problem mentioned in FlightCombatSupport.isJoystickActive() where the dx/dy method
			//of looking around was blocked in mobile ports
			hint.enabled = flag;
		} else {
			hint.enabled = false;
		}
	}

	
    public void ToggleGUI() {
		if (!doGUIStuff) {
			//don't do anything if the user is typing a chat line
			if (TextChatController.chatActive || PhraseChatController.chatActive) {
				return;
			}
		}
		//only allow keyboard input for this window if another window is not open - this
		//prevents two windows from being open at once
		//but in mobile games, it's necessary to be able to close the keyboard window
		if (!doGUIStuff) {
			if (WindowManager.isLocked || WindowManager.otherIsOpen) {
				return;
			}
		}
		
		// The HUD and minimap state is recorded only on opening, so closing restores exactly what
		// was visible before.
		if (!doGUIStuff && uiCam.active) {
			hudWasOn = true;
		}
		if (!doGUIStuff && minimap && minimap.isVisible) {
			minimapWasOn = true;
		}

		// Flipping the flag before the FSM and HUD steps lets the branches below act on the new
		// state.
		doGUIStuff = !doGUIStuff;
		WindowManager.isLocked = doGUIStuff;
		
		//manage FSM
		if (missionManager && !((OptionsMenu)FindObjectOfType(typeof(OptionsMenu))).doGUIStuff) {
			if (doGUIStuff) {
				missionManager.RegisterEvent (MissionEvent.SuspendMission);
			} else {
				missionManager.RegisterEvent (MissionEvent.ResumeMission);
			}
		}
		if (doGUIStuff) {
			//the control legend was being obscured by the
			//mouse reticle
			if (!WindowManager.otherIsOpen) {
				uiCam.active = false;
				(FindObjectOfType(typeof(CompassController)) as CompassController).ShowHideCompassCams(false);
				if (minimap) {
					minimap.Disable();
				}
			}
			WindowManager.UnlockCursor();
		} else {
			if (!WindowManager.otherIsOpen) {
				if (hudWasOn) {
					uiCam.active = true;
					(FindObjectOfType(typeof(CompassController)) as CompassController).ShowHideCompassCams(true);
				}
				//turn map back on, if it was on before
				if (minimap) {
					minimap.ShowHideMap(minimapWasOn);
				}
			}
			// Cleared on every close so a later open records the HUD state afresh.
			hudWasOn = false;
			minimapWasOn = false;
			WindowManager.RelockCursor();
		}
		// Enabling tracks the flag so OnGUI runs only while the window is open, and the hint shows
		// only while it is closed.
		this.enabled = doGUIStuff;
		ShowHint(!doGUIStuff);
	}
	
	public void OnGUI() {
		GUI.matrix = GUIScaleManager.GetMatrix(!GUIScaleManager.IsPhone());
		GUI.skin = GUIScaleManager.GetSkin();

		windowRect = GUI.Window(33, windowRect, WindowFunction,
			"Game Controls", "window_keyboard_legend");
		// Focused and raised each frame so this window stays on top and keeps the keyboard input.
		GUI.FocusWindow(33);
		GUI.BringWindowToFront(33);
	}
	
	
	public void WindowFunction(int windowID) {
				
		// Guards against being called for any window other than id 33, the one created in OnGUI.
		if (windowID != 33) {
			return;
		}
			
		string styleName;
		if (GUIScaleManager.IsMobile()) {
			styleName = "keyboard_legend_mobile";
		} else {
			styleName = showXBoxControls ? "keyboard_legend_xbox" : "keyboard_legend";
		}
		
		GUILayout.Box(string.Empty, styleName, GUILayout.Width(graphicDim.x), GUILayout.Height(graphicDim.y));
		if (!GUIScaleManager.IsMobile()) {
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label ("To hide the onscreen help hint, press ESC, \"Game Settings\", and uncheck \"Show Tutorials.\"", "label_upper_left_candara");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		} else {
			GUILayout.Space(30);
		}
		
		GUILayout.Space(buttonVSpace);
			
		GUILayout.BeginHorizontal();

		GUILayout.FlexibleSpace();
	
		if (GUILayout.Button("Close") || 
			Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp) {
			// With another window open only this one is hidden, without unlocking windows or
			// resuming the mission.
			if (WindowManager.otherIsOpen) {
				this.enabled = false;
			} else {
				ToggleGUI();
			}
			((OptionsMenu)FindObjectOfType(typeof(OptionsMenu))).childOpen = false;
		}
		GUILayout.Space(10);
		
		string manualName;
		if (GUIScaleManager.IsMobile()) {
			manualName = this.mobileManualName;
		} else if (GameVariantManager.IsLimitedVersion()) {
			manualName = this.standaloneLimitedManualName;
		} else {
 			manualName = this.standaloneFullManualName;
		}
		
		if (GUILayout.Button("Manual (PDF)")) {
			Application.OpenURL(this.mobileManualUrl);
		}
		
		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();
		
		GUILayout.Space(5);
	}
}
