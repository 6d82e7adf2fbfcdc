/*
 * Builds the dialog for hosting a public or private multiplayer game, drawn with Unity's
 * immediate-mode GUI. Open() resets and configures the dialog, and OnGUI() then draws window 8
 * through WindowFunction every GUI event while doGUIStuff is true. WindowFunction edits the game
 * name, password and player count, and filters the names before calling
 * NetworkController.StartServer. Update() counts down nameBlinkTimer, which WindowFunction reads
 * to flash the name field after a rejected name.
 */
using UnityEngine;

public class StartMultiplayerWindow : Photon.MonoBehaviour
{
    public bool doGUIStuff;
    public MultiplayerWindow mainMenu;
    private bool privateFlag;
    private string windowName;
    private string privateLabelText;
    public string gameName;
    public string hostName;
    public string password;
    public string forumPassword;
    public string username;
    public int windowWidth = 200, windowHeight = 225;
    private Rect windowRect = new Rect(20, 20, 200, 500);
    public int playerCountLabelWidth;
    public AudioClip blinkSound;
    private float nameBlinkTimer;

	// The amount of system memory in MB to determine if the device is a tablet
    public float lowMemoryLimitInMB;
    /// <summary>
    /// Set once in Start by comparing SystemInfo.systemMemorySize, which is in MB, against
    /// lowMemoryLimitInMB; when true, only the 2-player option stays selectable.
    /// </summary>
    private bool hasLowMemory;

    public int maxPlayers = 2;
    /// <summary>
    /// Player-count choices drawn as toggle buttons, in order; the last entry caps the count
    /// restored from a save.
    /// </summary>
    private int[] playerCounts = new int[]
    {
        2, 4, 6, 8
    };

    private bool wasOpen;
    private string passwordMssg = "Log into your WolfQuest game account.";
    /// <summary>
    /// Holds either the asterisk string or the real password, depending on the GUI event being
    /// processed.
    /// </summary>
    private string strPasswordMask;
    private string strForumPasswordMask;
    /// <summary>
    /// Name of the control focused on the previous GUI pass, used to detect the moment the
    /// game-name field gains focus.
    /// </summary>
    private string focusedControlName = string.Empty;
    public float nameBlinkDuration = 0.5f;
    public int nameBlinkRepeats = 3;
    private Vector2 scrollPosition = Vector2.zero;
    private string passRemind = string.Empty;
    private string maskChar = "*";

    public void Start()
    {
        hasLowMemory = SystemInfo.systemMemorySize <= lowMemoryLimitInMB;

        mainMenu = GetComponent<MultiplayerWindow>();
        (FindObjectOfType(typeof(QuestAlert)) as QuestAlert).RegisterListener(gameObject);
        // Centres the window in the scaled GUI space; later GUI.Window calls keep whatever
        // position the user drags it to.
        windowRect = new Rect((GUIScaleManager.GetGUIWidth() - windowWidth) / 2, (GUIScaleManager.GetGUIHeight() - windowHeight) / 2, windowWidth, windowHeight);
    }

    public void Update()
    {
        // Uses unscaled time so the blink still runs when Time.timeScale is zero.
        nameBlinkTimer -= Time.unscaledDeltaTime;
    }

    public void Open()
    {
        Open(privateFlag);
    }

    public void Open(bool thePrivateFlag)
    {
        doGUIStuff = true;
        password = string.Empty;
        privateFlag = thePrivateFlag;
        NetworkController.privateFlag = thePrivateFlag;
        if (privateFlag)
        {
            windowName = "Start a Private Game";
            privateLabelText = "Give the pack password you enter here to other players to allow them to join this game.";
        }
        else
        {
            windowName = "Start a Public Game";
            privateLabelText = string.Empty;
        }

        gameName = PlayerPrefs.GetString("multiplayer_game_name", string.Empty);

        // Set the default: the number of players connected with the last save that was played.
        if (LoadSaveGame.saveGameFacade != null)
        {
            // Clamps the saved count to the largest entry, e.g. a saved value of 10 becomes 8.
            maxPlayers = Mathf.Min(LoadSaveGame.saveGameFacade.multiplayerMaxPlayers, playerCounts[playerCounts.Length - 1]);
        }
    }

    static public int popupListHash = "PopupList".GetHashCode();

    public void OnGUI()
    {
        if (doGUIStuff)
        {
            GUI.matrix = GUIScaleManager.GetMatrix();
            GUI.skin = GUIScaleManager.GetSkin();

            // GUI.Window returns the possibly dragged rect, so storing it keeps the window where
            // the user moved it.
            windowRect = GUI.Window(8, windowRect, WindowFunction, windowName);
            GUI.FocusWindow(8);
            GUI.BringWindowToFront(8);

            WindowManager.otherIsOpen = true;
        }
        else{
            // While hidden, gameName and hostName are refreshed each pass; Open() then replaces
            // gameName with the value stored under a different key.
            gameName = PlayerPrefs.GetString("PhotonNetwork Game Name", "Your pack name");
            hostName = NetworkController.localWolfName;
            WindowManager.otherIsOpen = false;
        }
    }

    public void AlertDone(int index)
    {
        Screen.lockCursor = false;

        // wasOpen is cleared whether or not the window is reopened.
        if (wasOpen)
        {
            doGUIStuff = true;
        }
        wasOpen = false;
    }

    public void WindowFunction(int windowID)
    {
        // The space is laid out before the ID check, so it is added for any window ID.
        GUILayout.Space(84);

        if (windowID != 8)
        {
            return;
        }

        if (privateFlag)
        {
            GUILayout.Label("Create a game name and a password for your private game, then give that information to other players. The game name and password will not be displayed to others; they must type both to enter your game. You will be the pack leader of this game.", "label_upper_left_candara_18");
        }
        else
        {
            GUILayout.Label("Create a game name for your public game. This name will be displayed to all new players in the Public Game lobby. You will be the pack leader of this game.", "label_upper_left_candara_18");
        }

        // Game name
        GUILayout.BeginHorizontal();
        GUILayout.Label("Game Name:", "label_left_of_button_18");
        GUILayout.Space(10);

        if (privateFlag)
        {
            // Clears the name only on the pass where the field first gains focus, since
            // focusedControlName still holds the previous pass's focus.
            if (focusedControlName != "GameNamePrivate" && GUI.GetNameOfFocusedControl() == "GameNamePrivate")
            {
                gameName = string.Empty;
            }

            focusedControlName = GUI.GetNameOfFocusedControl();
            GUI.SetNextControlName("GameNamePrivate");
        }
        else
        {
            if (focusedControlName != "GameNameOpen" && GUI.GetNameOfFocusedControl() == "GameNameOpen")
            {
                gameName = string.Empty;
            }

            focusedControlName = GUI.GetNameOfFocusedControl();
            GUI.SetNextControlName("GameNameOpen");
        }

        // Worked example with duration 0.5 and 3 repeats: the timer starts at 1.25, and the field
        // is blanked while timer % 0.5 < 0.25, that is in (1.0,1.25), (0.5,0.75) and (0,0.25),
        // giving three blinks.
        bool blinking = nameBlinkTimer > 0f && nameBlinkTimer % nameBlinkDuration < (nameBlinkDuration / 2f);

        if (!blinking)
        {
            gameName = GUILayout.TextField(gameName);

            if (gameName.Length > 22)
            {
                gameName = gameName.Substring(0, 22);
            }
        }
        else
        {
            // An empty field is drawn in the name's place so the row layout keeps its size while
            // the name is hidden.
            GUILayout.TextField(string.Empty);
        }

        GUILayout.Label("(No spaces.)", "label_left_of_button");
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        // Password
        if (privateFlag)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Password:", "label_left_of_button_18");
            GUILayout.Space(10);

            // Repaint and mouse-down passes show one asterisk per character; other passes, such as
            // key presses, give the TextField the real password so typing edits the actual text.
            if (Event.current.type == EventType.Repaint || Event.current.type == EventType.MouseDown)
            {
                strPasswordMask = string.Empty;
                for (int iPasswordIndex = 0; iPasswordIndex < password.Length; iPasswordIndex++)
                {
                    strPasswordMask += maskChar;
                }
            }
            else
            {
                strPasswordMask = password;
            }

            // GUI.changed is reset here so that only an edit to this field copies the text back
            // into password.
            GUI.changed = false;
            strPasswordMask = GUILayout.TextField(strPasswordMask);

            // Caps the password at 8 characters before it is stored.
            if (strPasswordMask.Length > 8)
            {
                strPasswordMask = strPasswordMask.Substring(0, 8);
            }

            if (GUI.changed)
            {
                password = strPasswordMask;
            }

            GUILayout.Space(10);
            GUILayout.Label(passRemind);
            GUILayout.EndHorizontal();
        }

        // Player count
        GUI.color = Color.white;
        GUILayout.BeginHorizontal();

        // Set the width of the label in code. This way, we can change it in code if we need to
        // compensate for languages other than US-English.
        GUILayout.Label("How Many Players (including you):", "label_left_of_button", GUILayout.Width(playerCountLabelWidth));

        for (int i = 0; i < playerCounts.Length; ++i)
        {
            bool enabled = true;

            // Ignore large games for small screens
            if (GUIScaleManager.IsMobile() && playerCounts[i] >= 8)
            {
                enabled = false;
            }

            // Ignore large games for low-memory devices
            if (hasLowMemory && playerCounts[i] >= 3)
            {
                // With low memory this disables every entry of 3 or more, so only 2 stays
                // selectable.
                enabled = false;
            }

            if (!enabled)
            {
                GUILayout.Label(playerCounts[i].ToString(), "button_player_count_disabled");
            }
            else if (GUILayout.Toggle(maxPlayers == playerCounts[i], playerCounts[i].ToString(), "button_player_count"))
            {
                maxPlayers = playerCounts[i];
            }
        }
        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        // Low-memory warning
        if (hasLowMemory)
        {
            GUILayout.Label("Only two players supported on this tablet.", "label_upper_left_candara");
        }

        GUILayout.FlexibleSpace();

        // Go back button
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        // Escape counts only on KeyUp; Use() consumes the event so other GUI code does not also
        // act on it.
        if (GUILayout.Button("Go Back") || Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp)
        {
            Event.current.Use();

            doGUIStuff = false;
            mainMenu.ToggleGUI();
        }

        // Start Game button
        if (gameName == string.Empty || (privateFlag && password == string.Empty))
        {
            GUILayout.Button("Start Game", "button_disabled");
        }
        else if (GUILayout.Button("Start Game") || Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp)
        {
            // A name rejected by the lexicon is replaced with the sentinel, which the field then
            // shows to the user.
            gameName = Lexicon.ValidWolfOrGameName(gameName) ? gameName : "FILTERED NAME";

            if (gameName.ToLower().Contains("mate") || gameName.ToLower().Contains("mating"))
            {
                gameName = "FILTERED NAME";
            }

            // Starting the timer at (repeats - 0.5) * duration makes the field blink
            // nameBlinkRepeats times.
            if (gameName == "FILTERED NAME")
            {
                nameBlinkTimer = (nameBlinkRepeats - 0.5f) * nameBlinkDuration;
                audio.PlayOneShot(blinkSound);
            }

            hostName = NetworkController.localWolfName;
            hostName = Lexicon.ValidPlayerName(hostName) ? hostName : "FILTERED NAME";

            // The server starts only when both the game name and the host name passed the filters;
            // on success the name is saved for the next Open() and the window closes.
            if (!privateFlag || password != string.Empty)
            {
                if (gameName != "FILTERED NAME" && hostName != "FILTERED NAME")
                {
                    PlayerPrefs.SetString("multiplayer_game_name", gameName);

                    wasOpen = false;
                    doGUIStuff = false;
                    NetworkController.StartServer(gameName, maxPlayers, privateFlag ? password : string.Empty);
                }
            }
        }

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
    }
}
