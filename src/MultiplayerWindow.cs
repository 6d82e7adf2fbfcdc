/*
 * Draws an immediate-mode menu for starting, loading or joining a public or private multiplayer
 * game, and routes each choice to other windows. A button press records a MultiplayerSelection,
 * sets the save category and public flag in global state, then opens either the wolf customizer or
 * the Splash screen and hides this menu. AfterWolfSelection later reads the stored selection: New
 * and Load choices show Splash, and Join choices open and enable the join window. The start and
 * join windows are sibling components, kept disabled until StartWindow or AfterWolfSelection
 * enables one and disables the other.
 */
using UnityEngine;

public class MultiplayerWindow : MonoBehaviour
{
    public string headingText;

    [Multiline]
    public string descriptionText;

    [Multiline]
    public string openGameDescriptionText;

    [Multiline]
    public string privateGameDescriptionText;

    public bool doGUIStuff = false;

    public StartMultiplayerWindow startWindow;
    public JoinMultiplayerWindow joinWindow;
    public Splash splash;

    Rect windowRect = new Rect(20.0F, 20.0F, 200.0F, 500.0F);
    public int windowWidth = 450;
    public int windowHeight = 300;
    public int buttonVSpace = 2;
    public int buttonWidth = 270;
    public int buttonHeight = 52;
    public int labelAboveButtonHeight = 100;
    public int screenMargin = 30;
    public int spaceAtTop = 30;
    public int spaceBelowDescription = 50;
    private CustomizeWolfWindow customizeWolfWindow;
    /// <summary>
    /// Records which button was pressed so that AfterWolfSelection, called afterwards, knows where
    /// to continue.
    /// </summary>
    private MultiplayerWindow.MultiplayerSelection multiplayerSelection;

    public void Start()
    {
        startWindow = GetComponent<StartMultiplayerWindow>();
        joinWindow = GetComponent<JoinMultiplayerWindow>();
        customizeWolfWindow = FindObjectOfType<CustomizeWolfWindow>();
        startWindow.enabled = false;
        joinWindow.enabled = false;
        // Replaces any inspector value with the Splash component on this same object.
        splash = GetComponent<Splash>();
        // Centres the window in scaled GUI space. For example, a GUI width of 1280 and a
        // windowWidth of 450 put the left edge at 415.
        windowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false) - windowWidth) / 2, (GUIScaleManager.GetGUIHeight(true, false) - windowHeight) / 2, windowWidth, windowHeight);
    }

    public void ToggleGUI()
    {
        doGUIStuff = !doGUIStuff;
        // Only opening the menu, not closing it, clears the save descriptor and facade held in
        // LoadSaveGame.
        if (doGUIStuff)
        {
            LoadSaveGame.saveDescriptor = null;
            LoadSaveGame.saveGameFacade = null;
        }
    }
    
    public void OnGUI()
    {
        if (doGUIStuff)
        {
            GUI.matrix = GUIScaleManager.GetMatrix(true, false);
            GUI.skin = GUIScaleManager.GetSkin();
            // GUI.Window returns the possibly dragged rect, so storing it keeps the window's
            // position between frames. Id 9 must match the check in WindowFunction.
            windowRect = GUI.Window(9, windowRect, WindowFunction, headingText, "window_start_or_join_mp");
        }
    }

    public void AfterWolfSelection()
    {
        switch (multiplayerSelection)
        {
            case MultiplayerWindow.MultiplayerSelection.NewOpenGame:
                // New and Load choices call the same Splash mode. Only the last argument differs,
                // and it is true for the private choices.
                splash.ToggleGUIExtended(true, false, false, true, false, false);
                break;
            case MultiplayerWindow.MultiplayerSelection.LoadOpenGame:
                splash.ToggleGUIExtended(true, false, false, true, false, false);
                break;
            case MultiplayerWindow.MultiplayerSelection.JoinOpenGame:
                // Join skips Splash and swaps which sibling window is enabled, passing whether the
                // game is private.
                joinWindow.Open(false);
                startWindow.enabled = false;
                joinWindow.enabled = true;
                break;
            case MultiplayerWindow.MultiplayerSelection.NewPrivateGame:
                splash.ToggleGUIExtended(true, false, false, true, false, true);
                break;
            case MultiplayerWindow.MultiplayerSelection.LoadPrivateGame:
                splash.ToggleGUIExtended(true, false, false, true, false, true);
                break;
            case MultiplayerWindow.MultiplayerSelection.JoinPrivateGame:
                joinWindow.Open(true);
                startWindow.enabled = false;
                joinWindow.enabled = true;
                break;
        }
    }
    
    public void WindowFunction (int windowID)
    {
        // Calls for any other window id draw nothing.
        if (windowID != 9)
        {
            return;
        }
        GUILayout.BeginVertical();

        GUILayout.Space(spaceAtTop);

        GUILayout.Label(descriptionText, "label_upper_left_candara");


        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();

        GUILayout.Label("Public Game", "label_upper_center_poppi");
        GUILayout.Label(openGameDescriptionText, "label_above_stretchable_button", GUILayout.Width(buttonWidth), GUILayout.Height(labelAboveButtonHeight));

        // Without the "online" bank loaded, the three actions are drawn as labels in a disabled
        // button style, so none of them can be clicked.
        if (Lexicon.BankLoaded("online"))
        {
            if (GUILayout.Button("Start New Game", "button_stretchable", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
            {
                multiplayerSelection = MultiplayerWindow.MultiplayerSelection.NewOpenGame;
                // The save category and the public flag are set before the hand-off to the next
                // window.
                GlobalStated.CurrentSaveCategory = SaveGameCategory.MultiplayerOpen;
                GlobalState.IsMultiplayerGamePublic = true;
                // New and Join go through the wolf customizer, while Load skips it and shows
                // Splash with selectLoadFile set.
                customizeWolfWindow.ToggleGUI();
                // Hides this menu; since it is open here, the toggle closes it without clearing
                // the save fields.
                ToggleGUI();
            }

            if (GUILayout.Button("Load Saved Game", "button_stretchable", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
            {
                multiplayerSelection = MultiplayerWindow.MultiplayerSelection.LoadOpenGame;
                GlobalStated.CurrentSaveCategory = SaveGameCategory.MultiplayerOpen;
                GlobalState.IsMultiplayerGamePublic = true;
                // selectLoadFile is set before Splash is shown.
                LoadSaveGame.selectLoadFile = true;
                splash.ToggleGUI(true);
                ToggleGUI();
            }

            if (GUILayout.Button("Join Game", "button_stretchable", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
            {
                multiplayerSelection = MultiplayerWindow.MultiplayerSelection.JoinOpenGame;
                GlobalStated.CurrentSaveCategory = SaveGameCategory.MultiplayerOpen;
                GlobalState.IsMultiplayerGamePublic = true;
                customizeWolfWindow.ToggleGUI();
                ToggleGUI();
            }
        }
        else
        {
            GUILayout.Label("Start New Game", "button_stretchable_disabled", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight));
            GUILayout.Label("Load Saved Game", "button_stretchable_disabled", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight));
            GUILayout.Label("Join Game", "button_stretchable_disabled", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight));
        }
        GUILayout.EndVertical();

        GUILayout.BeginVertical();

        GUILayout.Label("Private Game", "label_upper_center_poppi");
        GUILayout.Label(privateGameDescriptionText, "label_above_stretchable_button", GUILayout.Width(buttonWidth), GUILayout.Height(labelAboveButtonHeight));

        // The private column mirrors the public one and differs only in the save category, the
        // public flag and the selection values.
        if (Lexicon.BankLoaded("online"))
        {
            if (GUILayout.Button("Start New Game", "button_stretchable", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
            {
                multiplayerSelection = MultiplayerWindow.MultiplayerSelection.NewPrivateGame;
                GlobalStated.CurrentSaveCategory = SaveGameCategory.MultiplayerPrivate;
                GlobalState.IsMultiplayerGamePublic = false;
                customizeWolfWindow.ToggleGUI();
                ToggleGUI();
            }

            if (GUILayout.Button("Load Saved Game", "button_stretchable", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
            {
                multiplayerSelection = MultiplayerWindow.MultiplayerSelection.LoadPrivateGame;
                GlobalStated.CurrentSaveCategory = SaveGameCategory.MultiplayerPrivate;
                GlobalState.IsMultiplayerGamePublic = false;
                LoadSaveGame.selectLoadFile = true;
                splash.ToggleGUI(true);
                ToggleGUI();
            }

            if (GUILayout.Button("Join Game", "button_stretchable", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)))
            {
                multiplayerSelection = MultiplayerWindow.MultiplayerSelection.JoinPrivateGame;
                GlobalStated.CurrentSaveCategory = SaveGameCategory.MultiplayerPrivate;
                GlobalState.IsMultiplayerGamePublic = false;
                customizeWolfWindow.ToggleGUI();
                ToggleGUI();
            }
        }
        else
        {
            GUILayout.Label("Start New Game", "button_stretchable_disabled", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight));
            GUILayout.Label("Load Saved Game", "button_stretchable_disabled", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight));
            GUILayout.Label("Join Game", "button_stretchable_disabled", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight));
        }
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();

        GUILayout.FlexibleSpace();
        // Releasing Escape does the same as the Back button. The event is used up so that other
        // GUI code does not also react to it.
        if (GUILayout.Button("Back to Start Menu", "button_stretchable", GUILayout.Width(buttonWidth), GUILayout.Height(buttonHeight)) || ((Event.current.keyCode == KeyCode.Escape) && (Event.current.type == EventType.KeyUp)))
        {
            Event.current.Use();
            ToggleGUI();
            splash.ToggleGUI(true);
        }
        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
        
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Opens the start window with the privacy flag and disables the join window, so only one of
    /// the two is active.
    /// </summary>
    public void StartWindow(bool isPrivate)
    {
        startWindow.Open(isPrivate);
        joinWindow.enabled = false;
        startWindow.enabled = true;
    }
    
    public enum MultiplayerSelection
    {
        NewOpenGame,
        LoadOpenGame,
        JoinOpenGame,
        NewPrivateGame,
        LoadPrivateGame,
        JoinPrivateGame
    }
}
