/*
 * Switches between two modes on the static PhraseChatController.chatActive. One is a small
 * transcript window; the other is a taller window with category and phrase pickers, a text field
 * and buttons. Awake disables the component without a controller or networking, and a coroutine
 * sizes both rects once WolfWalker exists; OnGUI draws nothing before that. Update opens chat from
 * the toggle button, tracks drag distance so a drag isn't taken as a click, and feeds mobile
 * scrolling. Activate and Deactivate pair up to freeze and release the player's movement and
 * cursor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Draws the chat transcript window. When chat is opened (key or click), it shows
//phrase categories and phrases, a text field with the phrase to send and
//Cancel/Send buttons above the transcript.

//PhraseChatGUI UI should contain a reference to domain model PhraseChatController
public class PhraseChatGUI : MonoBehaviour
{
    // Unity message-driven methods: low abstraction level ////////////////////
    #region Unity Messages
    private Rect activeRect;
    private Rect windowRect;
    /// <summary>
    /// Top edge of the small window: GUI height minus window height and corner gap, e.g. 600 - 116
    /// - 5 = 479.
    /// </summary>
    private int windowStartV;
    private GUIStyle windowStyle;
    private GUIStyle btnStyle;
    private GUIStyle activeBtnStyle;
    /// <summary>
    /// Wolf name picked from the invite category. While it is set, Send invites instead of sending
    /// textToSend.
    /// </summary>
    private string invitingFriend = null;
    private Category pickedCategory = null;
    private bool hasSetUpRect = false;
    private QualityMenu qualityMenu;
    private WorldMap worldMap;
    private CombuAccountRoot combuAccountRoot;
    
    public int windowHeight = 116;
    public int windowWidth = 340;
    public int cornerOffset = 5;
    public int buttonWidth = 100;
    public int buttonVSpace = 7;
    public int activeHeight = 350;
    public int phrasesHeight = 300;
    public int marginTop = 35;
    public int rightPanelOffset = 10;
    
    public PhraseChatController controller;
    
    public bool isPhoneVariant;
    public string windowName = "Wolf Chat";

    Vector2 scrollPosition = Vector2.zero;
    Vector2 phrasesScrollPosition = Vector2.zero;
    string textToSend = string.Empty;
    string cachedChatTranscript = string.Empty;
    
    public float scaleDownRatio = .5f;
    public float maxMovementDuringClick = 4;
    private Vector2 mousePositionOnLastClickDown;
    private bool mouseMovedSinceLastClickDown;
    
    void Awake() {
        MobileScrolling.Reset();
        
        qualityMenu = FindObjectOfType<QualityMenu>();
        worldMap = FindObjectOfType<WorldMap>();
        combuAccountRoot = FindObjectOfType<CombuAccountRoot>();
        
        // Disabled here so OnGUI and Update never run without a controller; windowStartV and the
        // styles are set only in the other branch.
        if (!controller || !GlobalState.DoNetworking) {
            enabled = false;
        } else {
            windowStartV = GUIScaleManager.GetGUIHeight(!isPhoneVariant, false, scaleDownRatio) - windowHeight - cornerOffset;

            windowStyle = new GUIStyle(GUIScaleManager.GetSkin().GetStyle("window"));
            btnStyle = new GUIStyle(GUIScaleManager.GetSkin().GetStyle(isPhoneVariant ? "button_phrase_category_phone" : "button_phrase_category"));
            activeBtnStyle = new GUIStyle(btnStyle);
            // The active style shows the pressed look as its normal state, which marks the picked
            // category.
            activeBtnStyle.normal = btnStyle.active;
            windowStyle.padding.left = 10;
            windowStyle.padding.right = 10;
            windowStyle.padding.bottom = 5;
            
            StartCoroutine(SetupWindowRect());
        }
	}
    
    public void Start() {
        // Also disabled when phrase chat is off, or when isPhoneVariant doesn't match the current
        // device, so only the matching instance draws.
        if (!(ChatModes.UsesPhraseChat) ||
            (GUIScaleManager.IsPhone() != isPhoneVariant)
            ) {
            enabled = false;
        }
    }

    IEnumerator SetupWindowRect() {
        // Waits each frame because the layout depends on WolfWalker.singleton's control mode.
        while (WolfWalker.singleton == null) {
            yield return null;
        }
            
        if (WolfWalker.singleton.UsingIOSControls()) {
            // Centred for iOS controls, e.g. GUI width 800 gives 400 - 170 = 230; otherwise kept
            // at the left corner.
            windowRect = new Rect((GUIScaleManager.GetGUIWidth(!isPhoneVariant, false, scaleDownRatio) / 2) - (windowWidth / 2), windowStartV, windowWidth, windowHeight);
        } else {
            windowRect = new Rect(cornerOffset, windowStartV, windowWidth, windowHeight);
        }
            
        // Always at the left corner. It grows upward by activeHeight, so its bottom edge matches
        // the small window's bottom edge at windowStartV + windowHeight.
        activeRect = new Rect(cornerOffset, windowStartV - activeHeight, windowWidth, windowHeight + activeHeight);

        hasSetUpRect = true;
    }

	// OnGUI will be called for you every time you need to initialize or reinitialize GUI controls and layout for an event
	void OnGUI()
	{
        if (hasSetUpRect)
        {
            // Hidden while the world map is showing, while the HUD is off or, on mobile, while the
            // Combu account panel is open.
            if (((worldMap != null) && worldMap.doGUIStuff) ||
                !qualityMenu.showHUD ||
                (GUIScaleManager.IsMobile() && combuAccountRoot.IsOpen())
                ) {
                return;
            }

            // Nothing is drawn until the controller has loaded its phrases. Once they are loaded,
            // turning phrase chat off disables this component.
            if ((object)controller.PhraseList != null)
            {
                if (!(ChatModes.UsesPhraseChat))
                {
                    enabled = false;
                }
            }
            else
            {
                return;
            }

            GUI.matrix = GUIScaleManager.GetMatrix(!isPhoneVariant, false, scaleDownRatio);
            GUI.skin = GUIScaleManager.GetSkin();
            if (PhraseChatController.chatActive) {
                // Both windows use ID 22, which the render callbacks check before drawing.
                GUI.Window(22, activeRect, RenderActiveWindow, windowName, isPhoneVariant ? "window_phrase_chat_phone" : "window_phrase_chat");
            } else {
                GUI.Window(22, windowRect, RenderWindow, windowName, isPhoneVariant ? "window_phrase_chat_phone" : "window_phrase_chat");
                // An invisible button over the small window opens chat, but only if the pointer
                // didn't move past maxMovementDuringClick while pressed.
                if (GUI.Button(windowRect, string.Empty, "blank_bg")) {
                    if (!mouseMovedSinceLastClickDown) {
                        Activate();
                    }
                }
            }

            if (controller != null) {
                if (
                    (controller.ChatTranscript != null) &&
                    (!cachedChatTranscript.Equals(controller.ChatTranscript))
                    )
                {
                    // A changed transcript scrolls to the bottom; the scroll view clamps
                    // float.MaxValue to its last line.
                    scrollPosition.y = float.MaxValue;
                    cachedChatTranscript = controller.ChatTranscript;
                }
            }
        }
	}
	
	void RenderActiveWindow(int windowID) {
		if (windowID != 22) {
			return;
		}
		
		// The picker area is placed at marginTop, and the layout then skips marginTop plus its
		// height, so the transcript starts below it.
		float pickerHeight = RenderPhrases(marginTop);

		GUILayout.Space(marginTop+pickerHeight);
		
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		GUILayout.Label(controller.ChatTranscript, isPhoneVariant ? "chat_text_transcript_phone" : "chat_text_transcript");
        GUILayout.EndScrollView();
        MobileScrolling.SetScrollViewRect(GUILayoutUtility.GetLastRect(), activeRect);

		GUI.SetNextControlName("ChatText");
		// The returned text is discarded, so textToSend changes only through phrase buttons.
		GUILayout.TextField(textToSend, 128, isPhoneVariant ? "chat_text_field_phone" : "chat_text_field");
		
		GUILayout.BeginHorizontal();
        GUILayout.Space(-4);
		// Escape and Return count only on key-up, and Use() marks the event handled so later
		// controls ignore it.
		if (GUILayout.Button("Cancel") || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp))
        {
			Event.current.Use();
			Deactivate();
		}

		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Send") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))
        {
			Event.current.Use();
			
			// A pending invite takes priority over any text. Empty text sends nothing but still
			// closes chat.
			if (invitingFriend != null) {
				controller.InviteFriend(invitingFriend);
			} else if (!string.IsNullOrEmpty(textToSend)) {
				controller.SendPhrase(textToSend);
			}

			Deactivate();
		}

		GUILayout.EndHorizontal();
	}

	float RenderPhrases(float marginTop) {
		Rect outerPane = new Rect(0, marginTop, activeRect.width, phrasesHeight);
		GUILayout.BeginArea(outerPane);
		
		// The left pane takes width/2.2 for categories; with width 340 that is about 154.5. The
		// right pane starts rightPanelOffset past it and is 340 - 154.5 - 20, about 165.5, wide.
		Rect innerPane = new Rect(0, 0, activeRect.width/2.2f, phrasesHeight);
		GUILayout.BeginArea(innerPane);
		RenderPhraseCategories();
		GUILayout.EndArea();
		
		Rect rightRect = new Rect((activeRect.width/2.2f) + rightPanelOffset, 0, activeRect.width - innerPane.width - (rightPanelOffset * 2), phrasesHeight);
		GUILayout.BeginArea(rightRect, GUIContent.none, isPhoneVariant ? "chat_text_transcript_phone" : "chat_text_transcript");
		RenderPhrase(pickedCategory, rightRect);
		GUILayout.EndArea();
		
		GUILayout.EndArea();
		
		return outerPane.height;
	}
	
	void RenderPhraseCategories() {
		if(controller.PhraseList == null) {
			return;
		}

		foreach (Category category in controller.PhraseList) {
			// The picked category is matched by name, so categories with equal names all show as
			// active.
			if (GUILayout.Button(category.Name, (pickedCategory == null || !pickedCategory.Name.Equals(category.Name)) ? btnStyle : activeBtnStyle)) {
				pickedCategory = category;
			}
		}
	}
	
	void RenderPhrase(Category category, Rect rightRect) {
        if ((category != null) && (category.Phrases != null)) {
            phrasesScrollPosition = GUILayout.BeginScrollView(phrasesScrollPosition);
			foreach (string phrase in category.GetFirstEntries(100)) {
				// Phrases containing '[' are never shown as buttons.
				if (phrase.Contains("[")) {					
					continue;
				}
				
				string name = phrase;

				// For wolf@user phrases the button shows the whole phrase, but only the part
				// before '@' is inserted, e.g. wolf.
				if (name.Contains("@")) {
					name = name.Substring(0, name.IndexOf("@"));
				}
				
				if (GUILayout.Button(phrase.Trim(), isPhoneVariant ? "button_phrase_phone" : "button_phrase")) {
					if (controller.IsInviteCategory(category)) {
						// Picking an invite replaces the text with a bold preview and arms
						// invitingFriend for Send.
						invitingFriend = name;
						textToSend = "Add <b>" + name + "</b> to Friends List.";
					} else {
						// Any other phrase first drops a pending invite and its preview, then
						// appends. A friends entry is added as a bold name with a colon; other
						// phrases are added with a trailing space.
						if (invitingFriend != null) {
							textToSend = string.Empty;
							invitingFriend = null;
						}
						
						if (controller.IsFriendsCategory(category) && phrase.Contains("@")) {
							textToSend += "<b>" + name.Trim() + ":</b> ";
						} else {
							textToSend += name.Trim() + " ";
						}
					}
				}
			}
            GUILayout.EndScrollView();
            MobileScrolling.SetScrollViewRect(rightRect, activeRect, 1);
        }
    }
    
	void RenderWindow(int windowID) {
		if (windowID != 22) {
			return;
		}
		
		GUILayout.Space(25);
		
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		GUILayout.Label(controller.ChatTranscript, isPhoneVariant ? "chat_text_transcript_phone" : "chat_text_transcript");
        GUILayout.EndScrollView();
        MobileScrolling.SetScrollViewRect(GUILayoutUtility.GetLastRect(), windowRect);
	}
	
	void Update() {
        if (!PhraseChatController.chatActive) {
            if ((worldMap == null) || !worldMap.doGUIStuff) {
				if (!combuAccountRoot.IsOpen()) {
					// Opens only while chat is closed and neither the world map nor the Combu
					// account panel is showing. The on-screen chat button counts on the frame its
					// press ends.
					if (Input.GetButtonDown("Chat Toggle") || (VCButtonBase.GetInstance("chat") && VCButtonBase.GetInstance("chat").PressEndedThisFrame)) {
						Activate();
					}
				}
            }
        }

        scrollPosition = MobileScrolling.UpdateMobileScrolling(scrollPosition);
        
        // Records where a press began. Moving beyond maxMovementDuringClick while the button is
        // held marks a drag, which OnGUI checks before opening chat.
        if (Input.GetMouseButtonDown(0)) {
            mousePositionOnLastClickDown = Input.mousePosition;
            mouseMovedSinceLastClickDown = false;
        } else if (Input.GetMouseButton(0) && (Vector3.Distance(Input.mousePosition, mousePositionOnLastClickDown) > maxMovementDuringClick)) {
            mouseMovedSinceLastClickDown = true;
        }
        
        phrasesScrollPosition = MobileScrolling.UpdateMobileScrolling(phrasesScrollPosition, 1);
	}
    #endregion Unity Messages

    // Actions: low abstraction level //////////////////////////////////////////
    #region Actions
    private void Activate() {
		// Clears earlier text and any invite, then unlocks the cursor, drops input still held from
		// the opening key, and disables the joystick and the player's movement. Deactivate undoes
		// all of this except the input reset.
		textToSend = string.Empty;
		invitingFriend = null;
        PhraseChatController.chatActive = true;
        WindowManager.UnlockCursor();
        Input.ResetInputAxes();
        WolfWalker.singleton.joystick.enabled = false;
        WolfWalker.singleton.GetComponent<CreatureMover>().SetSuspended(true);
    }

    private void Deactivate() {
        PhraseChatController.chatActive = false;
        textToSend = string.Empty;
        WindowManager.RelockCursor();
        WolfWalker.singleton.joystick.enabled = true;
        WolfWalker.singleton.GetComponent<CreatureMover>().SetSuspended(false);
    }
	#endregion Actions
}
