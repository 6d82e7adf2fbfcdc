/*
 * Draws the networked text chat with immediate-mode GUI. Start turns the component off unless the
 * mode and the phone or desktop variant match. A coroutine waits for the player and then builds a
 * compact rect and a taller active rect. OnGUI draws the compact window, or the active one while
 * chat is active, and clicking the compact window activates chat only if the pointer was not
 * dragged. Update tracks that drag and feeds touch scrolling to the transcript. WindowFunction
 * shows the transcript and, when active, a text field with Cancel and Send; Send passes the text
 * through Lexicon and sends only if nothing was filtered.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class TextChatGUI : MonoBehaviour {
	public TextChatController controller;
	public bool debugMode = false;
	public bool isPhoneVariant;
	public int windowWidth = 200;
	public int windowHeight = 225;
	public int cornerOffset = 5;
	public int buttonWidth = 100;
	public int buttonVSpace = 7;
	Rect windowRect;
	public int windowStartV;
	public float maxMovementDuringClick = 4f;
	public bool doGUIStuff = false;
	CombuAccountRoot combuAccountRoot;
	WorldMap map;
	QualityMenu qualityMenu;
	KeyboardLegendWindow help;
	HelpWindow textHelp;
	Regex reWhiteSpace;
	public int activeHeight = 200;
	public float scaleDownRatio = 0.5f;
	public string chatText = string.Empty;
	string newChatText = string.Empty;
	GUIStyle windowStyle;
	Rect activeRect;
	bool hasSetUpRect;
	Vector2 mousePositionOnLastClickDown;
	bool mouseMovedSinceLastClickDown;
	Rect currentRect;
	int numTranscriptLines;

	// Use this for initialization
	public void Awake () {
		MobileScrolling.Reset();
		qualityMenu = FindObjectOfType<QualityMenu>();
		combuAccountRoot = FindObjectOfType<CombuAccountRoot>();
	}
	
	// Use this for initialization
	public void Start () 
	{
		bool debug = false;
		debug = true;
		// Because debug is true, the voice-chat clause always holds, so the component stays on
		// only when networking is on, lexicon chat is used and the phone setting matches
		// isPhoneVariant.
		if (!GlobalState.DoNetworking || (!ChatModes.UsesLexiconChat && (!ChatModes.UsesVoiceChat || debug)) || (GUIScaleManager.IsPhone() != isPhoneVariant))
		{
			enabled = false;
			return;
		}
		map = FindObjectOfType(typeof(WorldMap)) as WorldMap;
		help = FindObjectOfType(typeof(KeyboardLegendWindow)) as KeyboardLegendWindow;
		textHelp = FindObjectOfType(typeof(HelpWindow)) as HelpWindow;
		doGUIStuff = true;
		// Puts the window's bottom edge cornerOffset above the bottom of the scaled GUI; a height
		// of 768 gives 768 − 225 − 5 = 538.
		windowStartV = GUIScaleManager.GetGUIHeight(!isPhoneVariant, false, scaleDownRatio) - windowHeight - cornerOffset;
		windowStyle = new GUIStyle(GUIScaleManager.GetSkin().GetStyle(isPhoneVariant ? "window_lexicon_chat_phone" : "window_lexicon_chat"));
		windowStyle.padding.left = 10;
		windowStyle.padding.right = 10;
		windowStyle.padding.bottom = 5;
		reWhiteSpace = new Regex(@"^\s+$");
		StartCoroutine(SetupWindowRect());
	}

	IEnumerator SetupWindowRect()
	{
		while (WolfWalker.singleton == null){
			yield return null;
		}
		// With iOS controls, the compact window is centred horizontally instead of sitting at the
		// left corner.
		if (WolfWalker.singleton.UsingIOSControls()){
			windowRect = new Rect((GUIScaleManager.GetGUIWidth(!isPhoneVariant, false, scaleDownRatio)/2 - windowWidth/2), windowStartV, windowWidth, windowHeight);
		}else {
			windowRect = new Rect(cornerOffset, windowStartV, windowWidth, windowHeight);
		}
		// The active rect keeps the same bottom edge and grows upward by activeHeight, and it is
		// always placed at the left corner.
		activeRect = new Rect(cornerOffset, windowStartV - activeHeight, windowWidth, windowHeight + activeHeight);
		hasSetUpRect = true;
	}
	
	public void OnGUI () 
	{
		if (!doGUIStuff || !hasSetUpRect)
			return;
		// The chat is not drawn while the world map is showing.
		if (map != null && map.doGUIStuff)
			return;
		if (!qualityMenu.showHUD)
			return;
		if (GUIScaleManager.IsMobile() && combuAccountRoot.IsOpen()){
			return;
		}
		GUI.matrix = GUIScaleManager.GetMatrix(!isPhoneVariant, false, scaleDownRatio);
		GUI.skin = GUIScaleManager.GetSkin();

		if (TextChatController.chatActive)
		{
			// Both states use window id 10, which WindowFunction checks before drawing.
			currentRect = GUI.Window(10, activeRect, WindowFunction, controller.WindowName, windowStyle);
			GUI.FocusWindow(10);
			GUI.BringWindowToFront(10);
		}
		else
		{
			currentRect = GUI.Window(10, windowRect, WindowFunction, controller.WindowName, windowStyle);
			if (map && map.doGUIStuff)
			{
				GUI.FocusWindow(5);
			}
			else if (help && help.doGUIStuff)
			{
				GUI.FocusWindow(33);
			}
			else if (textHelp && textHelp.doGUIStuff)
			{
				GUI.FocusWindow(4);
			}
			// An invisible button over the whole window; the drag check keeps a scroll drag from
			// counting as a click that opens chat.
			if (GUI.Button(currentRect,"","black_bg") && !mouseMovedSinceLastClickDown)
				controller.Activate();
		}
			
	}

	public void Update(){
		// Touch scrolling is applied to the transcript position every frame, whether or not chat
		// is active.
		controller.ScrollPosition = (Vector2)MobileScrolling.UpdateMobileScrolling((Vector3)controller.ScrollPosition);
		if (Input.GetMouseButtonDown (0)) {
			mousePositionOnLastClickDown = Input.mousePosition;
			mouseMovedSinceLastClickDown = false;
		} else if (Input.GetMouseButton (0)) {
			if (Vector3.Distance (Input.mousePosition, mousePositionOnLastClickDown) > maxMovementDuringClick) {
				mouseMovedSinceLastClickDown = true;
			}
		}
	}

	public void WindowFunction(int windowID){
		if (windowID == 10){
			GUILayout.Space(25f);
			controller.ScrollPosition = GUILayout.BeginScrollView(controller.ScrollPosition);
			GUILayout.Label(controller.chatTranscript, isPhoneVariant ? "chat_text_transcript_phone" : "chat_text_transcript");
			GUILayout.EndScrollView();
			MobileScrolling.SetScrollViewRect(GUILayoutUtility.GetLastRect(), TextChatController.chatActive ? activeRect : windowRect);
			
			if (TextChatController.chatActive)
			{
				GUI.SetNextControlName("ChatText");
				// Input is capped at 100 characters.
				chatText = GUILayout.TextField(chatText, 100, isPhoneVariant ? "chat_text_field_phone" : "chat_text_field");
				if (controller.FocusChat)
				{
					GUI.FocusControl("ChatText");
					// A very large y scrolls the transcript to its end.
					controller.ScrollPosition = new Vector2(controller.ScrollPosition.x, 65535);
					controller.FocusChat = false;
				}
				GUILayout.BeginHorizontal();
				GUILayout.Space(-4);
				// Escape acts on key-up, and the event is consumed so it is not handled again.
				if (GUILayout.Button("Cancel") || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp))
				{
					Event.current.Use();
					chatText = string.Empty;
					controller.Deactivate();
				}
				GUILayout.FlexibleSpace();
				if (GUILayout.Button("Send") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))
				{
					Event.current.Use();
					newChatText = Lexicon.Filter(chatText, controller.endings);
					// If the filter inserted FilteredStr, the field is replaced by the filtered
					// text and the window stays open for editing.
					if (!newChatText.Contains(Lexicon.FilteredStr))
					{
						// Blank or whitespace-only text is not sent, but the field is still
						// cleared and chat is closed.
						if (!reWhiteSpace.IsMatch(chatText) && chatText.Trim() != string.Empty)
						{
							if (!debugMode)
								controller.photonView.RPC("SendChatMessage", PhotonTargets.All, NetworkController.localWolfName, chatText);
							else
								controller.SendChatMessage("debug", chatText);
						}
						chatText = string.Empty;
						controller.Deactivate();
					}
					else
					{
						chatText = newChatText;
					}
				}
				GUILayout.EndHorizontal();
			}
		}
	}
}
