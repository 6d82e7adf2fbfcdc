/*
 * Shows a centred IMGUI window of rules text that the player must accept before entering
 * multiplayer. Awake disables the component so nothing draws until ShowRules enables it. OnGUI
 * fits the window to the text up to its configured height, and WindowFunction lays out the lines,
 * turns words containing "www" into clickable links and offers either agree/disagree or Back.
 * Agreeing sets the static IsAccepted and opens the multiplayer window; declining returns to the
 * splash screen.
 */
using UnityEngine;

public class RulesGUI : MonoBehaviour {

    #region Vars (6)

    /// <summary>
    /// The configured height becomes the cap stored in maxHeight; the position is recomputed to
    /// centre the window.
    /// </summary>
    public Rect windowRect = new Rect(20, 20, 200, 500);
    /// <summary>
    /// Extra height added to the measured text height to leave room for the title, spacing and
    /// buttons.
    /// </summary>
    public float gapHeight = 140f;

    Splash splash;
    MultiplayerWindow multiplayerWindow;
    float maxHeight = 0f;
    Vector2 scrollPosition = Vector2.zero;

    #endregion

    #region Properties (2)

    /// <summary>
    /// Static so it can be set before this component exists; Awake puts placeholder text here only
    /// when it is empty.
    /// </summary>
    public static string TextToShow { get; set; }
    public static bool IsAccepted { get; private set; }

    #endregion

    #region Methods (6)

    // Private Methods (4) 

    void Awake() {
        // Disabling the component stops Update and OnGUI until ShowRules turns them back on.
        enabled = false;
        windowRect = new Rect((GUIScaleManager.GetGUIWidth() / 2) - (windowRect.width / 2f), (GUIScaleManager.GetGUIHeight() / 2) - (windowRect.height / 2f), windowRect.width, windowRect.height);
        if (string.IsNullOrEmpty(TextToShow))
            TextToShow = "Loading the rules... Internet connection required";
        maxHeight = windowRect.height;
        splash = FindObjectOfType<Splash>();
        multiplayerWindow = FindObjectOfType<MultiplayerWindow>();
    }

    public void ShowRules() {
        enabled = true;
        // IsAccepted stays false while the window is open. It only becomes true when the
        // player agrees.
        IsAccepted = false;
    }

    public void Update() {
        scrollPosition = MobileScrolling.UpdateMobileScrolling(scrollPosition);
    }

    void OnGUI() {
        GUI.matrix = GUIScaleManager.GetMatrix();
        GUI.skin = GUIScaleManager.GetSkin();
        // Measures the text height at the window width to decide whether the window can shrink.
        float height = GUI.skin.label.CalcHeight(new GUIContent(TextToShow), windowRect.width);

        // With gapHeight 140 and maxHeight 500, text 200 high yields a 340-high window. Text 400
        // high would need 540, so the window is capped at 500 and the text scrolls.
        if (height + gapHeight < maxHeight) {
            windowRect.height = height + gapHeight;
            windowRect = new Rect((GUIScaleManager.GetGUIWidth() / 2) - (windowRect.width / 2f), (GUIScaleManager.GetGUIHeight() / 2) - (windowRect.height / 2f), windowRect.width, windowRect.height);
        }
        else {
            windowRect = new Rect((GUIScaleManager.GetGUIWidth() / 2) - (windowRect.width / 2f), (GUIScaleManager.GetGUIHeight() / 2) - (maxHeight / 2f), windowRect.width, maxHeight);
        }

        // Focusing window id 11 and bringing it to the front every frame keeps it on top and
        // receiving input.
        windowRect = GUI.Window(11, windowRect, WindowFunction, "Multiplayer Games");
        GUI.FocusWindow(11);
        GUI.BringWindowToFront(11);
    }

    void WindowFunction(int windowID) {
        string[] lines = TextToShow.Split('\n');
        GUILayout.Space(30);

        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        GUILayout.BeginVertical();
        // Single-line text, such as the loading placeholder, is centred horizontally. It also gets
        // only a Back button, so the rules cannot be accepted until multi-line text has arrived.
        if (lines.Length == 1) {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical();
        }
        foreach (string ln in lines) {
            // Lines containing "www" in any case are split on spaces. Each word is laid out at its
            // measured width, and words containing "www" become buttons that open the link.
            if (!ln.ToLower().Contains("www")) {
                GUILayout.Label(ln, ln.Contains("not allowed")? GUI.skin.GetStyle("mp_rules_text") : GUI.skin.GetStyle("mp_rules_text"));
            }
            else { //urls
                GUILayout.BeginHorizontal();
                string[] words = ln.Split(' ');
                foreach (string wrd in words) {
                    if (!wrd.ToLower().Contains("www")) {
                        GUILayout.Label(wrd, GUILayout.Width(GUI.skin.GetStyle("label").CalcSize(new GUIContent(wrd)).x));
                    }
                    else if (GUILayout.Button(wrd, GUI.skin.GetStyle("url label"), GUILayout.Width(GUI.skin.GetStyle("url label").CalcSize(new GUIContent(wrd)).x))) {
                        string wrdToUse = wrd.Contains("http") ? wrd : "http://" + wrd;
                        wrdToUse = NormalizeURL(wrdToUse);
                        Application.OpenURL(wrdToUse);
                    }
                    GUILayout.Space(GUI.skin.GetStyle("label").CalcSize(new GUIContent(string.Empty)).x);
                }
                GUILayout.EndHorizontal();
            }
        }
        if (lines.Length == 1) {
            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        // The scroll view's rect is recorded right after EndScrollView so MobileScrolling can map
        // touch drags onto it.
        MobileScrolling.SetScrollViewRect(GUILayoutUtility.GetLastRect(), windowRect);
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.Space(15);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (lines.Length > 1) {
            if (GUILayout.Button("I agree")) {
                enabled = false;
                IsAccepted = true;
                multiplayerWindow.ToggleGUI();
            }
            if (GUILayout.Button("I don't agree")) {
                enabled = false;
                IsAccepted = false;
                splash.ToggleGUI(true);
            }
        }
        else {
            if (GUILayout.Button("Back")) {
                enabled = false;
                IsAccepted = false;
                splash.ToggleGUI(true);
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Removes every parenthesis and trims surrounding whitespace, so a link written inside
    /// parentheses opens without them.
    /// </summary>
    private string NormalizeURL(string url)
    {
        string normedURL = url;
        normedURL= normedURL.Replace("(", string.Empty);
        normedURL = normedURL.Replace(")", string.Empty);
        normedURL = normedURL.Trim();
        return normedURL;
    }

    #endregion Methods
}
