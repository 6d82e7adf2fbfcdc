/*
 * A quit confirmation window that appears when the component is enabled; Start centres it in
 * scaled GUI space and then disables it. While it is drawn, it marks OptionsMenu.childOpen on
 * every frame. Keep Playing or an Escape key-up clears that flag, disables the window and gives
 * focus to window 0. The other two buttons quit, and one of them also opens webAddress.
 */
using UnityEngine;

public class QuitWindow : MonoBehaviour {
	public TextAsset bodyText;
	public string webAddress = "http://www.gameforum.example/bb/";

	private Rect windowRect;
	public Vector2 dimensions = new Vector2(500, 400);
	public Vector2 imageDim = new Vector2(128, 64);
	public Texture2D image;
	public bool doGUIStuff;


	// Use this for initialization
	public void Start () {
		windowRect = new Rect(GUIScaleManager.GetGUIWidth(true, false, 1) / 2 - dimensions.x/2, GUIScaleManager.GetGUIHeight(true, false, 1)/2 - dimensions.y/2, dimensions.x, dimensions.y);
		enabled = false;
	}
	
	public void OnGUI()	{
		GUI.matrix = GUIScaleManager.GetMatrix(true, false, 1);
		GUI.skin = GUIScaleManager.GetSkin();
		((OptionsMenu)FindObjectOfType(typeof(OptionsMenu))).childOpen = true;
		windowRect = GUI.Window(20, windowRect, WindowFunction, "Quit Game");
		GUI.FocusWindow(20);
		GUI.BringWindowToFront(20);
	}
	
	public void WindowFunction(int windowID){
		if(windowID != 20)
			return;
		GUILayout.Space ( 40 );
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Box(image, "blank_bg", GUILayout.Width(imageDim.x), GUILayout.Height(imageDim.y));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(10);
		// bodyText must be assigned, since its text fills the window body.
		GUILayout.Label(bodyText.text, "label_upper_left_candara");
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Keep Playing") || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp))
		{
			Event.current.Use();
			((OptionsMenu)FindObjectOfType(typeof(OptionsMenu))).childOpen = false;
			enabled = false;
			GUI.FocusWindow(0);
			GUI.BringWindowToFront(0);
		}
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Quit and Go to Website"))
		{
			Application.Quit();
			Application.OpenURL(webAddress);
		}
		GUILayout.FlexibleSpace();
		if(GUILayout.Button("Quit Game"))
		{
			Application.Quit();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(5);
	}
}
