/*
 * Shows a full-screen map with a legend window drawn through immediate-mode GUI. Start sizes the
 * window from the GUI scale and gathers scene objects. It then turns off both the map camera and
 * this component. ToggleGUI is the single switch that opens or closes the map: it hides or
 * restores the HUD camera, compass, minimap and hints, holds the WindowManager lock flags, and
 * suspends or resumes missions. While the component is enabled, OnGUI draws the border and the
 * window, and WindowFunction lays out the legend, an optional Start Journey button and Close Map.
 */
using UnityEngine;

public class WorldMap : MonoBehaviour 
{
	public GUISkin guiSkin;
	public int margin = 5;
	public int topOffset = 20;
	public int topOffsetPhones = 5;	
	/// <summary>
	/// Start always replaces this initial value.
	/// </summary>
	Rect windowRect = new Rect(20, 20, 200, 500);
	/// <summary>
	/// Uses the smaller top offset. OnGUI picks this rect whenever the Start Journey button
	/// applies, whether or not the device is a phone.
	/// </summary>
	Rect windowRectPhones;
	public int buttonHeight = 26;
	public int buttonVSpace = 2;
	public Texture[] markerTextures;
	public Texture[] markerIcons;
	public string mapTitle = "Amethyst\nMountain";
	public string locationName = "Yellowstone National Park";
	public string[] legendStrings;
	public Material[] legendColors;
	public Color[] colorsNoAlpha;
	public Texture locatorMapTexture;
	public Texture distanceTexture;	
	public bool doGUIStuff = false;
	public Texture2D springMap;
	public GameObject mapCam;
	public Camera mapCamera;
	public GUITexture mapBorder;	
	GameObject uiCam;
	WolfCamera wolfCam;	
	MissionFSM missionManager;
	TextChatController chat;
	TerritoryQuality minimap;
	int mapSize;
	WolfMeters wolfPointer;
	StatsWindow statsPanel;
	int windowWidth;
	public int minWindowWidth = 250;
	Rect borderRect;	//	a square in the upper-right corner
	public Texture borderSwatch;	//	just a colored square to fill in the empty space
	/// <summary>
	/// Snapshots of what was visible when the map opened, so closing restores only those. Both are
	/// cleared on close.
	/// </summary>
	bool hudWasOn = false;
	bool minimapWasOn = false;

	void Start() 
	{
		statsPanel = FindObjectOfType(typeof(StatsWindow)) as StatsWindow;
		chat = TextChatController.Main;
		wolfPointer = FindObjectOfType(typeof(WolfMeters)) as WolfMeters;
		minimap = (TerritoryQuality)FindObjectOfType(typeof(TerritoryQuality));
		uiCam = GameObject.Find("UI Camera");
		mapCam = GameObject.Find("Map Camera");
		mapCamera = mapCam.GetComponent<Camera>();
		if ( mapBorder )
		{
			// Builds a square as tall as the GUI area, pinned to the right edge with x = GUI width
			// − GUI height. For example, 1024 by 768 gives x 256 and a 768 square.
			borderRect.x = GUIScaleManager.GetGUIWidth( !GUIScaleManager.IsPhone(), false ) - GUIScaleManager.GetGUIHeight( !GUIScaleManager.IsPhone(), false );
			borderRect.y = 0;
			borderRect.width = GUIScaleManager.GetGUIHeight( !GUIScaleManager.IsPhone(), false );
			borderRect.height = GUIScaleManager.GetGUIHeight( !GUIScaleManager.IsPhone(), false );
			mapBorder.pixelInset = borderRect;
			mapBorder.enabled = false;
			// Makes the map camera render only inside the border's screen square.
			mapCamera.pixelRect = mapBorder.GetScreenRect();
			
			// Uses the space left of the square minus 10, clamped between minWindowWidth and 1.8
			// times it. With the default 250: x 256 gives 250, because 246 is below the minimum; x
			// 600 gives 450, because 590 is capped.
			windowWidth = (int)Mathf.Max( minWindowWidth, borderRect.x - 10 );
			windowWidth = (int)Mathf.Min( minWindowWidth * 1.8f, windowWidth );
		}
		else
		{
			// Without a border, the room comes from this object's screen x through the map camera,
			// converted to GUI units, minus half the GUI height. The same clamp then applies.
			windowWidth = (int)Mathf.Max( minWindowWidth, mapCam.camera.WorldToScreenPoint( transform.position ).x / GUIScaleManager.GetScale( !GUIScaleManager.IsPhone(), false ) - GUIScaleManager.GetGUIHeight( !GUIScaleManager.IsPhone(), false ) / 2 );
			windowWidth = (int)Mathf.Min( minWindowWidth * 1.8f, windowWidth );
		}
		mapCam.active = false;
		missionManager = GameObject.Find( "MissionManager" ).GetComponent<MissionFSM>();
		windowRect = new Rect( margin, topOffset, windowWidth, GUIScaleManager.GetGUIHeight( !GUIScaleManager.IsPhone(), false ) - topOffset );
		windowRectPhones = new Rect( margin, topOffsetPhones, windowWidth, GUIScaleManager.GetGUIHeight( false, false ) - topOffsetPhones );
		// The locator map box is the window width less 70 when networking, or less 40 otherwise.
		// For example, width 450 gives 380 or 410.
		mapSize = windowWidth - ( GlobalState.DoNetworking ? 70 : 40 );
		// colorsNoAlpha needs at least as many slots as legendColors. Alpha is forced to 1 so the
		// swatches draw opaque.
		for ( int i = 0; i < legendColors.Length; i++ )
		{
			colorsNoAlpha[i] = legendColors[i].color;
			colorsNoAlpha[i].a = 1;
		}
		// Keeps OnGUI from running until ToggleGUI opens the map.
		enabled = false;
	}

	public void SwitchToSpring() 
	{
		renderer.material.mainTexture = springMap;
	}
	
	public void ToggleGUI() 
	{
		// Opening needs WindowManager unlocked and chat inactive. Closing always passes through
		// the doGUIStuff clause, because the map itself holds the lock while open.
		if ( !WindowManager.isLocked && !TextChatController.chatActive || doGUIStuff )
		{
			// Refuses to open over another window. This check is skipped when closing.
			if ( !doGUIStuff && WindowManager.otherIsOpen )
			{
				return;
			}
			
			// Visibility is recorded only on the opening call.
			if ( !doGUIStuff && uiCam.active ) 
			{
				hudWasOn = true;
			}
			if ( !doGUIStuff && minimap && minimap.isVisible )
			{
				minimapWasOn = true;
			}

			doGUIStuff = !doGUIStuff;
			WindowManager.otherIsOpen = doGUIStuff;
			WindowManager.isLocked = doGUIStuff;

			if ( doGUIStuff )
			{
				WindowManager.UnlockCursor();
			}
			else
			{
				WindowManager.RelockCursor();
			}
			

			mapCam.active = doGUIStuff;
			
			if (doGUIStuff) 
			{
				if ( minimap ) 
				{
					minimap.Disable();
				}
				((CompassController)FindObjectOfType(typeof(CompassController))).ShowHideCompassCams( false );
				uiCam.active = false;
				if ( ( (QuestAlert)FindObjectOfType( typeof( QuestAlert ) ) ).showTutorials )
					( (KeyboardLegendWindow)FindObjectOfType(typeof(KeyboardLegendWindow))).ShowHint( false );
			}
			else 
			{
				if ( minimap ) 
				{
					// Passing minimapWasOn reshows the minimap only if it was visible before.
					minimap.ShowHideMap( minimapWasOn );
				}
				// The compass, UI camera and tutorial hint return only if the UI camera was active
				// when the map opened.
				if ( hudWasOn ) 
				{
					((CompassController)FindObjectOfType(typeof(CompassController))).ShowHideCompassCams( true );
					uiCam.active = true;
					if ( ( ( QuestAlert )FindObjectOfType( typeof( QuestAlert ) ) ).showTutorials )
						( ( KeyboardLegendWindow )FindObjectOfType( typeof( KeyboardLegendWindow ) ) ).ShowHint( true );
				}
				hudWasOn = false;
				minimapWasOn = false;
			}
			if ( missionManager )
			{
				if (doGUIStuff)
					missionManager.RegisterEvent( MissionEvent.SuspendMission );
				else                          
					missionManager.RegisterEvent( MissionEvent.ResumeMission );
			}
			// Ties OnGUI to the open state.
			enabled = doGUIStuff;
		}
	}
	
	
	public void OnGUI() 
	{
		GUI.skin = GUIScaleManager.GetSkin();
		GUI.matrix = GUIScaleManager.GetMatrix( !GUIScaleManager.IsPhone(), false );

		if ( mapBorder )
		{
			GUI.DrawTexture( borderRect, mapBorder.texture );
			GUI.DrawTexture( new Rect( 0.0f, 0.0f, 1 + GUIScaleManager.GetGUIWidth( !GUIScaleManager.IsPhone(), false ) - borderRect.width, GUIScaleManager.GetGUIHeight( !GUIScaleManager.IsPhone(), false ) ), borderSwatch );
		}
		
		// Uses the same condition that shows the Start Journey button in WindowFunction.
		bool savedPoint = FinalJourneyMission.Main.MissionIsUnlocked && !FinalJourneyMission.Main.MissionIsActive && ( !GlobalState.DoNetworking || PhotonNetwork.isMasterClient );
        // Window id 5 must match the check at the top of WindowFunction.
        GUI.Window ( 5, savedPoint ? windowRectPhones : windowRect, WindowFunction, string.Empty, "blank_bg" );
	}
	
	
	public void WindowFunction( int windowID )
	{
		if ( windowID != 5 )
		{
			return;
		}
		GUILayout.BeginVertical( "frame" );	//	Style for this window's contents are defined in our GUISkin
		
		
		GUILayout.Label( mapTitle, "map_title" );
		GUILayout.BeginHorizontal();
		GUILayout.Label( wolfPointer.GetName() + ":", "map_legend" );
		GUILayout.FlexibleSpace();
		GUI.color = colorsNoAlpha[0];
		GUILayout.Box( markerTextures[0], "map_marker", GUILayout.Height(24), GUILayout.Width(24) );
		GUI.color = Color.white;
		GUILayout.EndHorizontal();
		GUILayout.Space( buttonVSpace * 2 );
		
		// Entry 0 is the player row drawn above, so the list starts at 1. Offline with
		// GetMaritalStatus false, entry 1 is skipped; when networked, the last entry is dropped.
		// With 6 strings: offline unmarried shows 2–5, offline married shows 1–5, networked shows
		// 1–4. markerIcons, markerTextures and colorsNoAlpha must cover every index shown.
		int i = 1;
		int iLength = legendStrings.Length;

		if ( !GlobalState.DoNetworking && !missionManager.GetMaritalStatus() )
		{
			i++;
		}
		else if ( GlobalState.DoNetworking )
		{
			iLength--;
		}

		for ( ; i < iLength; i++ )
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label( legendStrings[i] + ":", "map_legend" );
			GUILayout.FlexibleSpace();
			GUILayout.Box( markerIcons[i], "map_marker", GUILayout.Height(24), GUILayout.Width(24) );
			GUILayout.Space( 10 );
			GUI.color = colorsNoAlpha[i];
			GUILayout.Box( markerTextures[i], "map_marker", GUILayout.Height(16), GUILayout.Width(16) );
			GUI.color = Color.white;
			GUILayout.EndHorizontal();
			GUILayout.Space( buttonVSpace );
		}
		GUILayout.Space( buttonVSpace );
		
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        if ( FinalJourneyMission.Main.MissionIsUnlocked && !FinalJourneyMission.Main.MissionIsActive )
        {
            if (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient)
            {
                if (GUILayout.Button("Start Journey"))
                {
                    // Closes the map and restores the HUD before the journey starts.
                    ToggleGUI();
                    Ep2MissionDialog.FinalJourneyStartedFromMap();
                }
            }
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Box( distanceTexture, "map_marker", GUILayout.Height(21), GUILayout.Width(106) );
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space( buttonVSpace * 2 );
		
		GUILayout.Label( locationName, "map_locale", GUILayout.MaxHeight(20) );
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Box( locatorMapTexture, "map_marker", GUILayout.MaxHeight(mapSize), GUILayout.Width(mapSize) );
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space( buttonVSpace * 2 );
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if ( GUILayout.Button( "Close Map" ) ) 
		{
			((WolfWalker)FindObjectOfType(typeof(WolfWalker))).enabled = true;
			ToggleGUI();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
	}
}
