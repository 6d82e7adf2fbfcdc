/*
 * Shows a Unity immediate-mode GUI window where the player picks a public Photon room from the
 * lobby list, or types the name and password of a private one, and then hands the chosen RoomInfo
 * to NetworkController.StartClientConnection. Open starts a Photon connection if needed and sets
 * connecting. OnJoinedLobby then sets doGUIStuff and the window texts for the mode in privateFlag.
 * While doGUIStuff is set, OnGUI draws WindowFunction every frame and, in public mode, an
 * abuse-report dialog above it. Go Back disconnects and hands control back to the
 * MultiplayerWindow on the same GameObject.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class JoinMultiplayerWindow : Photon.MonoBehaviour
{
	//Window parameters:
	public int windowWidthOpen = 400;
	public int windowHeightOpen = 225;
	public int windowHeightOpenPhones = 520;
	/// <summary>
	/// Start replaces this placeholder with a rect centred in the scaled GUI space, and GUI.Window
	/// writes back each frame so the window can be dragged.
	/// </summary>
	private Rect windowRectOpen = new Rect( 20, 20, 200, 500 );
	
	public int windowWidthPrivate = 200;
	public int windowHeightPrivate = 225;
	private Rect windowRectPrivate = new Rect( 20, 20, 200, 500 );

	public int spaceOnTop = 30;
	
	/// <summary>
	/// Gates drawing in OnGUI and touch scrolling in Update. While it is false, OnGUI resets
	/// selectedGame to -1 and clears WindowManager.otherIsOpen every frame.
	/// </summary>
	public bool doGUIStuff = false;
	
	/// <summary>
	/// Cleared only by the Photon connection-failure callback below, which turns WindowFunction
	/// into an error page with just a Go Back button.
	/// </summary>
	private bool connected = true;
	
	private Hashtable roleIndexForHost = new Hashtable() ;
	private int roleIndexForGame;
	
	/// <summary>
	/// Name of the control focused during the previous GUI pass, compared with the current one so
	/// the private game name field can be cleared on the pass where it first gains focus.
	/// </summary>
	private string focusedControlName = string.Empty;
	
	private Vector2 scrollPosition = Vector2.zero;
	
	private int tab = 30;
	
	public int buttonWidth = 160;
	public int buttonHeight = 52;
	public int playerCountWidth = 80;
	public int locationWidth = 80;
	public int gameTypeWidth = 80;
	public int chatTypeWidth = 80;
	
	public MultiplayerWindow mainMenu;
	
	private bool privateFlag;
	private string selectedGameName;
	private string windowName;
	public string password;
	/// <summary>
	/// Index into the array returned by PhotonNetwork.GetRoomList(), or -1 when nothing is
	/// selected; selectedGameName keeps the same room's name so the index can be found again.
	/// </summary>
	public int selectedGame;
	private string instruxText;
	private string passwordMssg;
	
	string maskChar = "*";
	/// <summary>
	/// Holds either the masked text or the real password, depending on the GUI event being handled;
	/// see the password field in WindowFunction.
	/// </summary>
	private string strPasswordMask;
	private string strForumPasswordMask;
	
	/// <summary>
	/// Set only when Open itself starts a connection, so OnJoinedLobby opens this window only for a
	/// connection that began here.
	/// </summary>
	private bool connecting;
	
	private string passRemind = string.Empty;
	
	public string username;
	public string gameName;
	private string gameNameRemind = string.Empty;
	
	/// <summary>
	/// Maps each room name to the text shown for it, so the Lexicon check runs once per name
	/// instead of every frame.
	/// </summary>
	private Hashtable filtered;
	private Hashtable filteredPlayers;

	CombuLoginAndRegister combuLoginAndRegister;
	AgeCheqScreens ageCheqScreens;
	
	public void OnFailedToConnectToPhoton(NetworkConnectionError info)
	{
		connected = false;
	}
	
	//Abuse report stuff.
	public string							abuseReportAreYouSure;
	public string							abuseReportSent;
	public Vector2							abuseReportSize;
	public float							abuseReportSpaceAtTop;
	public float							abuseReportSpaceAboveButtons;
	public float							abuseReportSpaceBetweenButtons;
	/// <summary>
	/// NotReporting hides the report dialog; AreYouSure and Confirmed pick its text and buttons in
	/// AbuseReportWindowFunction.
	/// </summary>
	private AbuseReportState				abuseReportState;
	private string							abuserCombuUsername;
	private string							abusiveGameName;

	public void Start()
	{
		// Both are looked up once here and later used without a null check in the public room
		// filter.
		combuLoginAndRegister = UnityEngine.Object.FindObjectOfType<CombuLoginAndRegister>();
		ageCheqScreens = UnityEngine.Object.FindObjectOfType<AgeCheqScreens>();

		mainMenu = this.GetComponent<MultiplayerWindow>();
		if( GUIScaleManager.IsPhone() )
		{
			windowHeightOpen = windowHeightOpenPhones;
		}
		// Centres the window, for example a GUI width of 1024 and windowWidthOpen 400 give x =
		// (1024 - 400) / 2 = 312.
		windowRectOpen = new Rect( ( GUIScaleManager.GetGUIWidth(true,false,1.0f) - windowWidthOpen ) / 2, ( GUIScaleManager.GetGUIHeight(true,false,1.0f) - windowHeightOpen ) / 2, windowWidthOpen, windowHeightOpen );
		windowRectPrivate = new Rect( ( GUIScaleManager.GetGUIWidth(true,false,1.0f) - windowWidthPrivate ) / 2, ( GUIScaleManager.GetGUIHeight(true,false,1.0f) - windowHeightPrivate ) / 2, windowWidthPrivate, windowHeightPrivate );
	}

	public void Update()
	{
		if( doGUIStuff )
		{
			// Lets touch drags move the room list; the rect it drags in is set by the
			// SetScrollViewRect call after the scroll view.
			this.scrollPosition = (Vector2)MobileScrolling.UpdateMobileScrolling( this.scrollPosition, 0 );
		}
	}
	
	public void OpenAndDisplay()
	{
		// Reuses the mode already in privateFlag and shows the window at once instead of waiting
		// for OnJoinedLobby.
		Open(privateFlag);
		doGUIStuff = true;
	}
	
	public void Open(bool thePrivateFlag)
	{
		privateFlag = thePrivateFlag;
		// Copied into NetworkController's static field so its code sees the same mode.
		NetworkController.privateFlag = thePrivateFlag;
		
		if (!PhotonNetwork.connected)
		{
			// Connects only when not already connected; the lobby callback then finishes opening
			// the window.
			PhotonNetwork.ConnectUsingSettings("v3.0");
			connecting = true;
		}
	}
	
	public void OnJoinedLobby()
	{
		if (!connecting)
		{
			return;
		}
		
		connecting = false;
		
		doGUIStuff = true;
		
		if (privateFlag)
	     {
	         windowName = "Join a Private Game";
	         instruxText = "Type in the game name and password of the game you wish to join, then click 'Join Game' button.";
			 passwordMssg = "Enter your WolfQuest Community login. If you don't have a user account, sign up at www.gamecommunity.example/bb.";
	     } else
	     {
	         windowName = "Join a Public Game";
	         instruxText = "Select the game you want to join.";
			 passwordMssg = "Enter your WolfQuest Community login. If you don't have a user account, sign up at www.gamecommunity.example/bb.";
	     }
   }
	
	public void OnGUI()
    {
		if( doGUIStuff )
     	{
			// The scaling matrix and skin must be set before any window is drawn in this pass.
			GUI.matrix = GUIScaleManager.GetMatrix(true,false,1.0f);
			GUI.skin = GUIScaleManager.GetSkin();
			
	         if (!privateFlag)
	         {
		         // ID 7 must match the check at the top of WindowFunction, or the window body
		         // draws nothing.
		         windowRectOpen = GUI.Window(7, windowRectOpen, WindowFunction, windowName);
	             if(abuseReportState != AbuseReportState.NotReporting)
	             {
	             	// Drawn after the main window and then focused and raised, so the dialog sits
	             	// on top and takes input while a report is in progress.
	             	GUI.Window( 0x20C,
		             	new Rect(
		             		GUIScaleManager.GetGUIWidth(true,false,1.0f)  / 2 - abuseReportSize.x / 2f,
		             		GUIScaleManager.GetGUIHeight(true,false,1.0f) / 2 - abuseReportSize.y / 2f,
		             		abuseReportSize.x,
		             		abuseReportSize.y),
                        AbuseReportWindowFunction,
                        string.Empty );
		             GUI.FocusWindow( 0x20C );
	             	GUI.BringWindowToFront( 0x20C );
	             }
	         } else
	         {
	             windowRectPrivate = GUI.Window(7, windowRectPrivate, WindowFunction, windowName);
	         }
	         
	         // Only when no report is open does window 7 take focus; otherwise it would take focus
	         // back from the dialog every frame.
	         if(abuseReportState == AbuseReportState.NotReporting)
	         {
	 	 		GUI.FocusWindow(7);
	         	GUI.BringWindowToFront( 7 );
	         }
	         
	         WindowManager.otherIsOpen = true;
     	}
     	else
     	{
			selectedGame = -1;
     		WindowManager.otherIsOpen = false;
     	}
    }
    
    public bool GoBack()
    {
    	// True on a click of the button or on release of the Escape key.
    	return GUILayout.Button("Go Back") || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp);
    }
    
    //called from OnGUI, every frame.  ID is the arbitrary ID given to the window in the GUI.Window.
    public void WindowFunction(int windowID)
    {     
		if (windowID != 7)
			return;
		
		GUILayout.BeginVertical();
		GUILayout.Space( spaceOnTop );
		
		if (!connected)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label( "\n\nNETWORK CONNECTION ERROR!\n\nSorry, but your computer cannot get the list of available games. You may not be connected to the Internet or you may need to open UDP ports 23456 and 50001 on your router or firewall. Try quitting the game and changing your Internet connection settings.\n", "label_upper_left_candara" );
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if (this.GoBack())
			{
				// Called just before Disconnect so that it applies to this disconnect.
				NetworkController.NextDisconnectOnPurpose();
       			PhotonNetwork.Disconnect();
				// Consumes the event so the Escape key release is not handled again by other GUI
				// code in the same pass.
				Event.current.Use();
				doGUIStuff = false;
				mainMenu.ToggleGUI();
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			
			GUILayout.EndVertical();
			return;
		}
		
		
		if (!privateFlag)
		{
			GUILayout.Label(instruxText, "label_upper_left_candara");
			
			GUILayout.BeginHorizontal();
				GUILayout.Label("Game Pack Name", GUILayout.Width(buttonWidth));
				GUILayout.Label("Players", GUILayout.Width(playerCountWidth));
				GUILayout.Label("Location", GUILayout.Width(locationWidth));
				GUILayout.Label("Game Type", GUILayout.Width(gameTypeWidth));
				GUILayout.Label("Chat Type", GUILayout.Width(chatTypeWidth));
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			this.scrollPosition = GUILayout.BeginScrollView( this.scrollPosition );
			
			GUILayout.BeginHorizontal();
			
			GUILayout.BeginVertical();
			
			
			RoomInfo[] rooms = PhotonNetwork.GetRoomList();
			
			// Created lazily and kept for the object's lifetime, so names already checked are
			// never checked again.
			if (filtered == null)
				filtered = new Hashtable();
			
			if (filteredPlayers == null)
				filteredPlayers = new Hashtable();
			
			for(int i = 0; i < rooms.Length; i++)
			{
				RoomInfo room = rooms[i];
				
				// Full rooms are never listed.
				if (room.playerCount >= room.maxPlayers)
                			continue;
				
				//Filter profanity, cache it, and don't do it again!
        			if (!filtered.ContainsKey(room.name))
        					filtered[room.name] = (Lexicon.ValidWolfOrGameName(room.name) ? room.name : "FILTERED");
				
				ExitGames.Client.Photon.Hashtable roomProps = room.customProperties;
				
				// Room settings are stored as strings and parsed here; int.Parse throws if a key
				// is missing, which would abort drawing this window.
				int theChatType = int.Parse(roomProps["chat_type"] as string);
				int theGameType = int.Parse(roomProps["game_type"] as string);
				int theLoc = int.Parse(roomProps["location"] as string);
				string theKickedPlayers = roomProps.ContainsKey("kicked_players") ? roomProps["kicked_players"] as string : string.Empty;
				if( theKickedPlayers == null ) // Attempt to fix them being able to remove only one person from list of available games list and crash the game.
				{
					theKickedPlayers = string.Empty;
				}
				// Rooms with chat type 1 are shown only to players who are not underage, or whose
				// age limit is overridden, and who are not banned from public text chat; all other
				// chat types pass.
				bool showForAgeAndServiceBan = theChatType != 1 || ((!ageCheqScreens.IsUnderage() || combuLoginAndRegister.IsPublicTextChatAgeLimitOverridden()) && !combuLoginAndRegister.IsBannedFromPublicTextChat());
				bool isKidSafe = theChatType == 0;
				bool isHostMobile = roomProps.ContainsKey("is_host_mobile") ? bool.Parse(roomProps["is_host_mobile"] as string) : false;
				// The kicked list is pipe-delimited; matching with both pipes stops a partial name
				// from matching. For example "|Alan|Bea|" contains "|Bea|", while "|Al|" is not
				// found.
				bool isHostKicked = theKickedPlayers.Contains( "|" + Combu.CombuManager.localUser.userName + "|" );
				// Rooms with chat type 0 are listed only when their host is flagged as mobile.
				bool isGameVisible = !isKidSafe || isHostMobile;
				// An empty password marks a public room, and privateFlag is false in this branch,
				// so only rooms without a password are listed.
				if (privateFlag == (room.customProperties["password"] != string.Empty) &&
				    isGameVisible &&
				    showForAgeAndServiceBan &&
				    !isHostKicked)
				{	
					GUILayout.BeginHorizontal();
					
					string demp = "label_upper_left_candara_bold_18";
					
					// Compared with i, the room's index in the full room list, not its row among
					// the visible entries.
					if (selectedGame == i)
					{
						demp = "label_upper_left_candara_bold_18_yellow";
						if (GUILayout.Button(filtered[room.name] as string, "button_stretchable_selected", GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
						{
							
						}
					}
					else
					{
						if (GUILayout.Button(filtered[room.name] as string, "button_stretchable", GUILayout.Height(buttonHeight), GUILayout.Width(buttonWidth)))
						{
							selectedGame = i;
							selectedGameName = room.name;
						}
					}
					
					GUILayout.Label(room.playerCount + "/" + room.maxPlayers, demp, GUILayout.Width(playerCountWidth));
					// Game type 1 always shows the single raise-pups location; other types index
					// locationNames with the room's location value.
					GUILayout.Label(theGameType == 1 ? Splash.raisePupsLocationName : Splash.locationNames[theLoc], demp, GUILayout.Width(locationWidth));
					GUILayout.Label(Splash.gameTypeNames[theGameType], demp, GUILayout.Width(gameTypeWidth));
					GUILayout.Label(Splash.chatTypeNames[theChatType], demp, GUILayout.Width(chatTypeWidth));
					GUILayout.FlexibleSpace();
					
					GUILayout.EndHorizontal();
				}
			}
			
			GUILayout.EndVertical();
			
			GUILayout.EndHorizontal();
			
			
			GUILayout.EndScrollView();
			
			// Tells the touch scroller where the list is on screen, using the rect of the scroll
			// view just ended.
			MobileScrolling.SetScrollViewRect( GUILayoutUtility.GetLastRect(), privateFlag ? this.windowRectPrivate : this.windowRectOpen, 0 );
		}
		else
		{
			GUILayout.Label(instruxText, "label_upper_left_candara_18");
			
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Game Name:", "label_left_of_button_18");
			GUILayout.Space(10);
			// Clears the field only on the pass where focus moves into it.
			if (this.focusedControlName != "GameNameJoin" && GUI.GetNameOfFocusedControl() == "GameNameJoin")
				gameName = string.Empty;
				
			focusedControlName = GUI.GetNameOfFocusedControl();
			
			GUI.SetNextControlName("GameNameJoin");
			gameName = GUILayout.TextField(gameName);
			
			// Caps game names at 22 characters.
			if(gameName.Length > 22)
			{
				gameName = gameName.Substring(0,22);
			}
			GUILayout.Label(gameNameRemind);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Password:", "label_left_of_button_18");
			GUILayout.Space(10);
			
			
			// 'strPasswordMask' is used for masking the password input.

			if ((Event.current.type == EventType.Repaint) || (Event.current.type == EventType.mouseDown))
			{
				strPasswordMask = "";

				for(int i = 0; i < password.Length; i++) {
					strPasswordMask = strPasswordMask + maskChar;
				}
			}
			else
			{
				strPasswordMask = password;
			}

			// Reset just before the field, so the check below sees only an edit made in this
			// field.
			GUI.changed = false;

			// Masking password input.

			strPasswordMask = GUILayout.TextField(strPasswordMask);

			// Caps passwords at 8 characters.
			if(strPasswordMask.Length > 8)
			{
				strPasswordMask = strPasswordMask.Substring(0,8);
			}

			// Updating the actual password string if the input has changed.

			if (GUI.changed)
			{
				password = strPasswordMask;
			}

			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
		
		
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (this.GoBack())
		{
			NetworkController.NextDisconnectOnPurpose();
   			PhotonNetwork.Disconnect();
			Event.current.Use();
			doGUIStuff = false;
			mainMenu.ToggleGUI();
		}

		
		if (!privateFlag)
		{
			// Looks the selection up again by name each frame, because the room list can change
			// order or lose the room; FindIndex gives -1 when the room is gone, which disables
			// both buttons.
			if (selectedGame != -1)
				selectedGame = Array.FindIndex(PhotonNetwork.GetRoomList(), r => r.name == selectedGameName);
			if (selectedGame == -1)
			{
				GUILayout.Button("Join Selected Game", "button_disabled");
				GUILayout.Button("Report Game", "button_disabled");
			}
			else
			{

				RoomInfo[] rooms = PhotonNetwork.GetRoomList();
				// Return key release also joins.
				if (GUILayout.Button("Join Selected Game") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))
				{
					Event.current.Use();
					doGUIStuff = false;
					NetworkController.gameName = rooms[selectedGame].name;
					// privateFlag is false on this path, so an empty password is passed.
					NetworkController.StartClientConnection(rooms[selectedGame], privateFlag ? password : string.Empty);
					doGUIStuff = false;
				}
				
				if( GUILayout.Button( "Report Game" ) )
				{
					abuseReportState = AbuseReportState.AreYouSure;
					// Rooms without host_combu_username get a placeholder text in the report
					// instead.
					abuserCombuUsername = ((Dictionary<object,object>)rooms[selectedGame].customProperties).ContainsKey("host_combu_username") ? rooms[selectedGame].customProperties["host_combu_username"] as string : "HOST VERSION TOO OLD";
					abusiveGameName     = rooms[ selectedGame ].name;
				}
			}
		}
		else
		{
			if (privateFlag)
			{
				// Join stays disabled until both fields are filled.
				if (gameName == string.Empty || password == string.Empty)
				{
					GUILayout.Button("Join Game", "button_disabled");
				}
				else if (GUILayout.Button("Join Game") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))
				{
					if (gameName != string.Empty)
					{	
						selectedGame = -1;
	     				// Linear search for a room whose name matches the typed name exactly.
	     				RoomInfo[] rooms = PhotonNetwork.GetRoomList();
		     			for (int i = 0; i < rooms.Length; i++) 
		     			{
		         				if (rooms[i].name == gameName)
						    	{
									selectedGame = i;
									break;
								}
		     			}
						
						string theKickedPlayers = selectedGame != -1 && ((Dictionary<object,object>)rooms[selectedGame].customProperties).ContainsKey("kicked_players") ? rooms[selectedGame].customProperties["kicked_players"] as string : string.Empty;
						if( theKickedPlayers == null ) // Attempt to fix them being able to remove only one person from list of available games list and crash the game.
						{
							theKickedPlayers = string.Empty;
						}
						bool isHostKicked = theKickedPlayers.Contains( "|" + Combu.CombuManager.localUser.userName + "|" );

						// No matching room, a wrong password and being on the kicked list all show
						// the same dialog.
						if( selectedGame == -1 || password != ( (object)rooms[ selectedGame ].customProperties[ "password" ] ).ToString() || isHostKicked )
	     				{
	     					doGUIStuff = false;
	     					
		         			StartCoroutine(UnityEngine.Object.FindObjectOfType<QuestAlert>().ShowDialog(28));
	     				}
	     				else
	     				{
							// A full room shows its own dialog instead of connecting.
							if(rooms[selectedGame].playerCount == rooms[selectedGame].maxPlayers)
							{
								doGUIStuff = false;
								StartCoroutine(UnityEngine.Object.FindObjectOfType<QuestAlert>().ShowDialog(41));
							}
							else
							{
								// Same chat-type rule as the public list: chat type 0 rooms are
								// joinable only when the host is mobile.
								bool theGameIsKidSafe = int.Parse(rooms[selectedGame].customProperties["chat_type"] as string) == 0;
								bool theHostIsMobile = ((Dictionary<object,object>)rooms[selectedGame].customProperties).ContainsKey("is_host_mobile") ? bool.Parse(rooms[selectedGame].customProperties["is_host_mobile"] as string) : false;
								bool theGameIsAccessible = !theGameIsKidSafe || theHostIsMobile;
								if(!theGameIsAccessible)
								{
					     			doGUIStuff = false;
									StartCoroutine(UnityEngine.Object.FindObjectOfType<QuestAlert>().ShowDialog(38));
								}
								else
								{
									Event.current.Use();
									doGUIStuff = false;
									// The typed name is stored; it equals
									// rooms[selectedGame].name, since the search above required an
									// exact match.
									NetworkController.gameName = gameName;
									NetworkController.StartClientConnection(rooms[selectedGame], privateFlag ? password : string.Empty);
									doGUIStuff = false;
								}
							}
	     				}
					}
				}
			}
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

 		GUILayout.EndVertical();
		
	}
	/// <summary>
	/// Draws the two-step report dialog: AreYouSure asks for confirmation with Yes and No, and
	/// Confirmed shows the sent message with Close. Both No and Close return to NotReporting, which
	/// hides the dialog on the next OnGUI pass.
	/// </summary>
	private void AbuseReportWindowFunction( int windowIndex )
	{
		GUILayout.BeginVertical();
		GUILayout.Space( this.abuseReportSpaceAtTop );
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		switch( this.abuseReportState )
		{
			case AbuseReportState.AreYouSure:
				GUILayout.Label( this.abuseReportAreYouSure, "label_centered_candara_18" );
				break;
				
			case AbuseReportState.Confirmed:
				GUILayout.Label( this.abuseReportSent, "label_centered_candara_18" );
				break;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space( this.abuseReportSpaceAboveButtons );
		GUILayout.BeginHorizontal();
		switch( this.abuseReportState )
		{
			case AbuseReportState.AreYouSure:
				GUILayout.FlexibleSpace();
				if( GUILayout.Button( "Yes" ) )
				{
					this.abuseReportState = AbuseReportState.Confirmed;
					// Runs once, on the click that moves the state to Confirmed. The message holds
					// the host's username and game name saved when Report Game was pressed, plus
					// the reporter's name or a placeholder if no user is logged in.
					HelperFunctions.SendEmail(
						"abuse@gamecommunity.example",
						"Abuse report (game name)",
						"Report about: " + this.abuserCombuUsername + "\n" +
						"Reported by: " + ( Combu.CombuManager.localUser != null ? Combu.CombuManager.localUser.userName : "NO COMBU USERNAME" ) + "\n" +
						"Game name: " + this.abusiveGameName
					);
				}
				GUILayout.Space( this.abuseReportSpaceBetweenButtons );
				if( GUILayout.Button( "No" ) )
				{
					this.abuseReportState = AbuseReportState.NotReporting;
				}
				GUILayout.FlexibleSpace();
				break;
	
			case AbuseReportState.Confirmed:
				GUILayout.FlexibleSpace();
				if( GUILayout.Button( "Close" ) )
				{
					this.abuseReportState = AbuseReportState.NotReporting;
				}
				GUILayout.FlexibleSpace();
				break;
		}
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
	}
}
