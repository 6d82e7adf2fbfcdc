/*
 * Shows a centered, scrollable help window that displays a text asset and closes with a button or
 * Escape. It starts disabled. While enabled, OnGUI draws it each frame, and MobileScrolling gets
 * the scroll view's rect and, from Update, the scroll position. Closing disables the window and
 * re-enables the KeyboardLegendWindow on the same object.
 */
using UnityEngine;

public class HelpWindow : MonoBehaviour
{
    public TextAsset creditRoll;

    public bool doGUIStuff = false;
    public KeyboardLegendWindow legend;

    public int windowWidth = 200;
    public int windowHeight = 225;
    private Rect windowRect = new Rect( 20, 20, 200, 500);
    public int buttonHeight = 26;
    public int buttonVSpace = 7;

	private Vector2 scrollPosition = Vector2.zero;

    public void Start() {
        legend = GetComponent<KeyboardLegendWindow>();
        // Centers the window in the GUI size; for example, a width of 1024 with windowWidth 200
        // gives x = (1024 - 200) / 2 = 412.
        windowRect = new Rect( (GUIScaleManager.GetGUIWidth(true) -
                                windowWidth) / 2,
                               (GUIScaleManager.GetGUIHeight(true) -
                                windowHeight) / 2,
                               windowWidth, windowHeight);
        enabled = false;
    }
    
    public void OnGUI () {
        GUI.matrix = GUIScaleManager.GetMatrix(true);
        GUI.skin = GUIScaleManager.GetSkin();
		windowRect = GUI.Window(4, windowRect, WindowFunction, "Controls & Interface Help");
        // Focusing and raising window 4 every frame keeps it above other windows and receiving
        // keyboard input.
        GUI.FocusWindow(4);
        GUI.BringWindowToFront(4);
	}
    
    public void WindowFunction(int windowID) {

        if (windowID != 4) {
            return;
        }
        
        GUILayout.Space(30);
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);
        GUILayout.Label(creditRoll.text, "label_upper_left_candara");
        GUILayout.EndScrollView();
        MobileScrolling.SetScrollViewRect(GUILayoutUtility.GetLastRect(), windowRect);
        GUILayout.Space(buttonVSpace);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();      
        if (GUILayout.Button("Close") || 
            Event.current.keyCode == KeyCode.Escape &&
            Event.current.type == EventType.KeyUp) {
            // Consuming the event stops the same click or Escape from reaching other GUI handlers.
            Event.current.Use();
            enabled = false;
            legend.enabled = true;
        }    
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();    
    }

    public void Update() {
        MobileScrolling.UpdateMobileScrolling(scrollPosition);
    }
}
