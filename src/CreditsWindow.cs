/*
 * Scrollable credits window that opens when the component is enabled and closes itself from its
 * Done button or the Return key. Start centers the window and disables the component. While
 * enabled, OnGUI draws the window and sets the options menu's childOpen flag. Update and
 * WindowFunction pass the scroll position through MobileScrolling.
 */
using UnityEngine;
using System.Xml.Serialization;

public class CreditsWindow : MonoBehaviour
{
	public TextAsset creditRoll;
	
	public bool doGUIStuff = false;
	public OptionsMenu mainMenu;
	public int windowWidth = 200;
	public int windowHeight = 225;
	private Rect windowRect = new Rect( 20, 20, 200, 500 );
	public int buttonHeight = 26;
	public int buttonVSpace = 7;
	
	private Vector2 scrollPosition = Vector2.zero;
	
	public void Start()
	{
		mainMenu = GetComponent<OptionsMenu>();
		// Centering uses the scaled GUI size, so the window stays centered under the matrix OnGUI
		// applies.
		windowRect = new Rect((GUIScaleManager.GetGUIWidth( true ) - windowWidth)/2, (GUIScaleManager.GetGUIHeight( true ) - windowHeight)/2, windowWidth, windowHeight);
		
		// The window is hidden until some other code enables this component.
		enabled = false;
	}
	
	public void OnGUI()
	{
		//Scale the GUI
		GUI.matrix = GUIScaleManager.GetMatrix( true );
	
		GUI.skin = GUIScaleManager.GetSkin();
		
		windowRect = GUI.Window (2, windowRect, WindowFunction, "WolfQuest Credits");
		// Focusing and raising window 2 every frame keeps the credits above the menu's window 0.
		GUI.FocusWindow(2);
		GUI.BringWindowToFront(2);
		
		if( enabled )
		{
			mainMenu.childOpen = true;	
		}
	}
	
	public void WindowFunction (int windowID)
	{
		switch (windowID)
		{
			case 2:
			{
				GUILayout.Space( 30 );
				
				scrollPosition = GUILayout.BeginScrollView( scrollPosition );
				
				GUILayout.Label( creditRoll.text, "label_upper_left_candara" );

				
				GUILayout.EndScrollView();
				// Registers the scroll view's rect for touch dragging, which Update then applies
				// to scrollPosition.
				MobileScrolling.SetScrollViewRect( GUILayoutUtility.GetLastRect(), this.windowRect, 0 );
				
				GUILayout.Space( buttonVSpace );
				GUILayout.BeginHorizontal();
				
				GUILayout.FlexibleSpace();
				if( GUILayout.Button( "Done" ) || ( Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.keyUp ) )
				{
					// Consuming the event keeps the same click or Return key from reaching other
					// GUI controls.
					Event.current.Use();
					// Closing hands focus back to window 0 and clears childOpen so the options
					// menu responds again.
					enabled = !enabled;
					mainMenu.childOpen = false;
					GUI.FocusWindow(0);
					GUI.BringWindowToFront(0);
				}
				GUILayout.FlexibleSpace();
				
				GUILayout.EndHorizontal();
				break;
			}
		}
	}

    public void Update()
    {

        scrollPosition = MobileScrolling.UpdateMobileScrolling(scrollPosition, 0);
    }
}
