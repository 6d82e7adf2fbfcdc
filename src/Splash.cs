/*
 * Runs the title screen: a timed main menu that branches into single-player start or load, a
 * load/save browser, and a multiplayer setup window, all drawn with immediate-mode GUI calls in
 * OnGUI. Which screen is drawn depends on the doGUIStuff, startup, chooseSP and chooseMP flags.
 * ToggleGUI, ToggleGUIExtended and the button handlers flip those flags, and OnGUI checks them in
 * a fixed order each frame. The multiplayer path starts the FetchOnlineWords coroutine, which
 * loads word lists and rules from a downloaded asset bundle and sets lexiconInit and
 * downloadStarted. MPWindowFunction polls those two flags to choose between a wait message, a
 * failure message or the setup controls. Selections are kept in static fields so they carry over
 * between scenes and instances, and the Create Game button pushes them into the networking,
 * time-of-day and chat systems.
 */
using UnityEngine;
using System.Collections;
using System;

public class Splash : MonoBehaviour
{
	/// <summary>
	/// Static and shared by every instance; MPWindowFunction shows the setup controls only once
	/// this is true and downloadStarted is false.
	/// </summary>
	public static bool lexiconInit = false;
	/// <summary>
	/// The index matches the game-type mapping used on Create Game: 0 is PackLife and 1 is
	/// RaisePups.
	/// </summary>
	public static string[] gameTypeNames = new string[] {
		"Pack Life",
		"Raise Pups",
	};
	/// <summary>
	/// The order must match the location switch in MPWindowFunction: 0 maps to level 1, 1 and 2 to
	/// level 2, and 3 to level 3.
	/// </summary>
	public static string[] locationNames = new string[] {
		"Amethyst Mountain",
		"Slough Creek: Winter",		// Must match DEN_WINTER_LOC
		"Slough Creek: Spring",		// Must match DEN_SPRING_LOC
		"Lost River",
	};
	public static string raisePupsLocationName = "Slough Creek";
	public static string[] timeOfDayNames = new string[] {
		"Dawn",
		"Afternoon",
		"Dusk",
		"Midnight",
	};
	/// <summary>
	/// Index 0 is renamed in Awake, and the index is cast straight to ChatMode when a game is
	/// created.
	/// </summary>
	public static string[] chatTypeNames = new string[] {
		"Text & Voice Chat",
		"Text Chat",
		"Phrase Chat",
	};
	/// <summary>
	/// Static, so the choices survive scene reloads; ToggleGUIExtended can overwrite them from a
	/// save.
	/// </summary>
	public static int gameTypeSelection = 0;
	public static int locationSelection = 0;
	public static int timeOfDaySelection = 0;
	public static int chatTypeSelection = 2;		// PhraseChat

	#region Public Members
		public string publicVersionString;
		public string copyrightNotice = "Copyright © 2007-2016 Brimemex and Riverbend Wildlife Park";
		public string buildDate;
		public Texture2D logoGraphic;
		/// <summary>
		/// Size and spacing of the bottom-anchored main-menu button block, used as layout inputs in
		/// OnGUI.
		/// </summary>
		public int buttonAreaHeight = 178;
		public int buttonAreaWidth;  // values initialized from .unity file
		public int spaceBetweenBigButtons;
		public int spaceBetweenButtonRows; //space between the locations, and the help, more games, etc...
		public int spaceBetweenSmallButtons; //space between the help, more games, etc...
		public int spaceBetweenButtonsAndVersion;
		/// <summary>
		/// Used only in Awake to centre the single-player window.
		/// </summary>
		public int spWindowWidth = 450;
		public int spWindowHeight = 250;
		public int spSpaceOnTop = 30;
		public int spSpaceBetweenAmethystAndHappy = 60;
		public int spSpaceBetweenColumns = 50;
		/// <summary>
		/// mpLocationRowHeight also sets the height of the location grid and its label.
		/// </summary>
		public int mpWindowWidth = 450;
		public int mpWindowHeight = 400;
		public int mpLocationRowHeight = 80;

        public MultiplayerWindow multiplayer;
		public CustomizeWolfWindow customize;
		/// <summary>
		/// Master switch for everything OnGUI draws except the tooltip.
		/// </summary>
		public bool doGUIStuff;
		private Rect spWindowRect = new Rect(20, 20, 200, 600);
		private Rect mpWindowRect = new Rect(20, 20, 200, 400);
		private int buttonVSpace = 4;
		
		public float delayBeforeGUI = 2.5f;
		/// <summary>
		/// While true and no load window is open, OnGUI draws the main menu in preference to the SP
		/// and MP windows.
		/// </summary>
		private bool startup = true; //used for splash
		
		// The text online lexicon:
		public string lexiconURL = "http://www.lexicon.example/assets/wq/";
		public string loadFailMssg = "Lexicon not loaded. Can't start multiplayer game.";
		public string lexiconLoadMssg = "Looking for online lexicon. Please wait...";
		
		
		/// <summary>
		/// Cleared for good by SetLocalNameFiltering when no builtin word list is assigned.
		/// </summary>
		public bool filterSinglePlayerNames = true;

		// IAP stuff:
		private CombuLoginAndRegister loginAndRegister;
		private CombuMessages combuMessages;
		private AgeCheqScreens ageCheqScreens;
		private IAPScreen iapScreen;
		private BuyScreen buyScreen;
		private MoreGamesScreen moreGamesScreen;
		private QualityMenu qualityMenu;
		/// <summary>
		/// These two flags pick the SP or MP window only after startup has been cleared.
		/// </summary>
		private bool chooseSP;
		private bool chooseMP;
		/// <summary>
		/// Source of the bad-word list for the "single player" lexicon bank.
		/// </summary>
		public TextAsset builtinBadWords;
		
		// Load & save game stuff
		public GUIStyle buttonStyle;
		/// <summary>
		/// In Awake this becomes a copy of buttonStyle whose normal state uses the pressed look.
		/// </summary>
		public GUIStyle activeButtonStyle;
		public Vector2 loadSaveButtonSize;
		public Vector2 loadSaveWidthHeight = new Vector2(550, 350);
		public float loadSaveScrollableAreaStartY = 30f;
		public float loadSaveScrollableAreaEndY = 400f;
		
		private bool backToPrivate = false;			// For newly founded parties that want to bail out to private lobby.
		private bool forceChatType = false;			// PhraseChat-only for limited version
		/// <summary>
		/// Optional: only this finder result is null-checked before use in ToggleGUIOn.
		/// </summary>
		private OldDeviceDetector oldDeviceDetector = null;
		private RulesGUI rulesGUI;
		
	#endregion
	
	/// <summary>
	/// Runs before Start: resets scrolling, starts the theme music, centres the windows for the
	/// current GUI scale and sets up the load/save browser.
	/// </summary>
	public void Awake()
	{
		MobileScrolling.Reset();

		iapScreen = FindObjectOfType(typeof(IAPScreen)) as IAPScreen;

		GameObject music = GameObject.Find("Theme-Music");
		// The default is 0.8 until the player saves a volume. A scene object named exactly
		// "Theme-Music" with an audio source must exist, or this line throws.
		music.audio.volume = PlayerPrefs.GetFloat("Music Volume", 0.8f);  // Get the user's volume if they've touched the options.
		music.audio.Play();
		
		// Centres each window in scaled GUI space, e.g. a GUI width of 1024 and a window width of
		// 450 give x = (1024-450)/2 = 287.
		spWindowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1f)-spWindowWidth)/ 2, (GUIScaleManager.GetGUIHeight(true, false, 1f)-spWindowHeight) / 2, spWindowWidth, spWindowHeight);
		mpWindowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1f)-mpWindowWidth)/ 2, (GUIScaleManager.GetGUIHeight(true, false, 1f)-mpWindowHeight) / 2, mpWindowWidth, mpWindowHeight);
		areYouSureRect = new Rect(GUIScaleManager.GetGUIWidth(true, false, 1f) / 2 - 200, GUIScaleManager.GetGUIHeight(true, false, 1f) / 2 - 50, 400, 120);
		
		multiplayer = GetComponent<MultiplayerWindow>();
		customize = GameObject.Find("Wolf Customization Window").GetComponent<CustomizeWolfWindow>();
		
		// The load/save browser reads its size, button size and centred rectangle from these
		// statics, so they must be set before it is drawn.
		LoadSaveGame.Init(true);
		LoadSaveGame.dimensions = loadSaveWidthHeight;
		LoadSaveGame.buttonSize = loadSaveButtonSize;
		LoadSaveGame.windowRect = new Rect(GUIScaleManager.GetGUIWidth(true, false, 1f) / 2 - loadSaveWidthHeight.x / 2.0f, GUIScaleManager.GetGUIHeight(true, false, 1f) / 2 - loadSaveWidthHeight.y / 2.0f,
				loadSaveWidthHeight.x, loadSaveWidthHeight.y);
		
		buttonStyle = new GUIStyle(GUIScaleManager.GetSkin().GetStyle("button"));
		activeButtonStyle = new GUIStyle(buttonStyle);
		activeButtonStyle.normal = buttonStyle.active;
		
		rulesGUI = FindObjectOfType (typeof(RulesGUI)) as RulesGUI;

		qualityMenu = FindObjectOfType (typeof(QualityMenu)) as QualityMenu;
		oldDeviceDetector = FindObjectOfType (typeof(OldDeviceDetector)) as OldDeviceDetector;

		// This writes into the shared static array, so every later reader sees this label for chat
		// type 0.
		chatTypeNames[0] = "Voice Chat";
	}
	
	/* Non-blocking webpage fetch of the online lexicon and profanity list */
	public IEnumerator FetchOnlineWords()
	{
		// Selects the bank first, so an already-loaded online bank ends the coroutine at once and
		// repeated button presses do not download again.
		Lexicon.SetBank("online");
		if (Lexicon.BankLoaded("online"))
			yield break;
		
		// While true, the MP window shows the wait message. It is cleared on every exit path
		// below.
		downloadStarted = true;
		lexiconInit = false;
        string fullLexiconUrl = string.Empty;
        fullLexiconUrl = lexiconURL + Lexicon.Basename + NetworkController.lexiconBundleNameAndroid + ".unity3d";
		WWW download = new WWW( fullLexiconUrl );
		
		// High priority only for the download; it is lowered again once the bytes arrive.
		download.threadPriority = ThreadPriority.High;
		yield return download;
		// Only a non-empty error string aborts. A null or empty error carries on to read the
		// bundle.
		if (download.error != null)
		{
			if (download.error != string.Empty)
			{
				lexiconInit = false;
				downloadStarted = false;
				print("Can't start MP game: " + download.error);
				yield break;
			}
		}
		
		download.threadPriority = ThreadPriority.Normal;
		
		// A missing or unreadable bundle stops here with lexiconInit false, so the MP window shows
		// loadFailMssg.
		AssetBundle resourceFile = download.assetBundle;
		if (!resourceFile)
		{
			print("Couldn't find the lexicon file. Can't start MP game.");
			lexiconInit = false;
			downloadStarted = false;
			yield break;
		}

		Application.backgroundLoadingPriority = ThreadPriority.High;
		
		// Each of the four text assets is loaded in turn, and each one sets lexiconInit true if
		// found or false if not.
		TextAsset onlineLexicon = resourceFile.Load("badwords", typeof(TextAsset)) as TextAsset;
		if (onlineLexicon)
		{
			Lexicon.PopulateBadWords(onlineLexicon.text);
			lexiconInit = true;
		}
		else 
		{
			print ("Bad words not found. Can't start mp game");
			lexiconInit = false;
		}
		
		onlineLexicon = resourceFile.Load("lexicon", typeof(TextAsset)) as TextAsset;
		if (onlineLexicon)
		{
			Lexicon.Populate(onlineLexicon.text);
			lexiconInit = true;
		}
		else 
		{
			print ("Lexicon not found. Can't start mp game");
			lexiconInit = false;
		}
		
		onlineLexicon = resourceFile.Load("phraseChat", typeof(TextAsset)) as TextAsset;
		Debug.Log("PC: onlineLexicon: " + (onlineLexicon == null ? "null" : "not null"));
		if (onlineLexicon)
		{
			ChatModes.PopulatePhraseChat(onlineLexicon.text);
			lexiconInit = true;
		}
		else 
		{
			print ("Lexicon not found. Can't start mp game");
			lexiconInit = false;
		}

		// The rules text is stored in a static on RulesGUI, which the multiplayer button shows
		// through rulesGUI.ShowRules.
		onlineLexicon = resourceFile.Load("MP Rules", typeof(TextAsset)) as TextAsset;
		if (onlineLexicon)
		{
			RulesGUI.TextToShow = onlineLexicon.text;
			lexiconInit = true;
		}
		else 
		{
			print ("Lexicon not found. Can't start mp game");
			lexiconInit = false;
		}


		// If there's a lexicon component, print its build date.
        GameObject lexiconObj = resourceFile.Load("RemoteLexicon") as GameObject;
		// The prefab is optional: when it is missing, nothing is printed and the chat type is not
		// forced.
		if (lexiconObj)
		{
			print ("Lexicon last updated: " + lexiconObj.GetComponent<LexiconContents>().buildDate);
        }

		// A missing prefab gives an empty name, which leaves the chat type free to choose.
		string forcedChatTypeName = lexiconObj ? lexiconObj.GetComponent<LexiconContents>().chatType : string.Empty;
	
		// This runs after the download finishes, so it replaces whatever chat selection was held
		// before.
		if (forcedChatTypeName == string.Empty)
		{
			forceChatType = false;
			chatTypeSelection = 2;		// default to phraseChat
    	}
		else
		{
			forceChatType = true;
			// "phrase" gives 2 and "lexicon" gives 1; any other non-empty value, such as "voice",
			// gives 0. MPWindowFunction then offers only this one option.
			chatTypeSelection = forcedChatTypeName == "phrase" ? 2		// phraseChat
				: forcedChatTypeName == "lexicon" ? 1		// text chat
				: 0;		// text & voice chat
		}
		
		Application.backgroundLoadingPriority = ThreadPriority.Normal;
		
		// Clearing this last lets the MP window switch from the wait message to either the setup
		// controls or the failure message.
		downloadStarted = false;
	}
	
	/// <summary>
	/// Called when Single Player is chosen: switches to the "single player" bank and, on first use,
	/// loads the builtin bad words.
	/// </summary>
	public void SetLocalNameFiltering()
	{
		Lexicon.SetBank("single player");
		// An already-loaded bank returns early without touching FilterNamesInSP, so the value set
		// on first use stays in force.
		if (Lexicon.BankLoaded("single player"))
			return;
		
		if (filterSinglePlayerNames)
		{
			if (builtinBadWords)
			{
				Lexicon.PopulateBadWords(builtinBadWords.text);
			}
			else filterSinglePlayerNames = false;
		}
		// Ends up false when filtering was off or no builtin list was assigned.
		Lexicon.FilterNamesInSP = filterSinglePlayerNames;
	}
	
	/// <summary>
	/// Caches the login, messages, age-check, buy and more-games components, logs the build, then
	/// delays showing the menu by delayBeforeGUI seconds (2.5 by default).
	/// </summary>
	public void Start () 
	{
		// Cache frequently touched components.
		loginAndRegister = (CombuLoginAndRegister) FindObjectOfType(typeof(CombuLoginAndRegister));
		combuMessages = (CombuMessages) FindObjectOfType(typeof(CombuMessages));
		ageCheqScreens = (AgeCheqScreens) FindObjectOfType(typeof(AgeCheqScreens));
		buyScreen = (BuyScreen) FindObjectOfType(typeof(BuyScreen));
		moreGamesScreen = (MoreGamesScreen) FindObjectOfType(typeof(MoreGamesScreen));
				
		// Build version and date for verification.
		print ("Build version: " + publicVersionString);
		print ("Build date: " + buildDate);
		
		// This must run before the title GUI is shown, since the load browser and the Single
		// Player flow read save data.
		SaveUtil.Init(true);
		
		// Delay the beginning of the GUI renderer.
		Invoke("ToggleGUIOn", delayBeforeGUI);

	}
	
	/// <summary>
	/// Also true while the load browser is open, because "Load Saved Game" sets startup back to
	/// true.
	/// </summary>
	public bool IsShowingMainMenu()
	{
		return this.doGUIStuff && this.startup;
	}
	
	/// <summary>
	/// Invoked once by name from Start. loginAndRegister and moreGamesScreen must have been found,
	/// since they are used without a null check.
	/// </summary>
	private void ToggleGUIOn()
	{
		ToggleGUI(true);
		loginAndRegister.OnTitleGUIShown();
		moreGamesScreen.OnTitleGUIShown();

		if (oldDeviceDetector != null)
		{
			oldDeviceDetector.OnTitleGUIShown();
		}
	}
	
	/// <summary>
	/// Passing true sets all four flags, so startup takes priority and the main menu shows. Passing
	/// false hides everything.
	/// </summary>
	public void ToggleGUI(bool flag) 
	{
		Debug.Log ("SP: ToggleGUI: " + flag);
		// Returning to the menu clears the multiplayer flag, so the hand-off check in OnGUI does
		// not fire at once.
		if (flag == true)
			Loader.IsMultiplayer = false;
	
		doGUIStuff = flag;
		startup = flag;
		chooseMP = flag;
		chooseSP = flag;
	}
	
	/// <summary>
	/// The only shown way to reach the MP window: it needs doGUIStuff and chooseMP true, startup
	/// false and chooseSP false, because OnGUI checks startup and chooseSP first.
	/// </summary>
	public void ToggleGUIExtended(bool _doGUIStuff, bool _logoGraphic, bool _startup, bool _chooseMP, bool _chooseSP, bool _backToPrivate)
	{
		doGUIStuff = _doGUIStuff;
		startup = _startup;
		chooseMP = _chooseMP;
		chooseSP = _chooseSP;
		backToPrivate = _backToPrivate;
		
		// Choosing single player drops any loaded save, so the next start is fresh.
		if (doGUIStuff && chooseSP)
		{
			LoadSaveGame.saveDescriptor = null;
			LoadSaveGame.saveGameFacade = null;
		}
		
		// Reopening MP setup with a loaded save restores its choices; MPWindowFunction then locks
		// the game type and location grids because saveDescriptor is set.
		if (doGUIStuff && chooseMP && LoadSaveGame.saveGameFacade != null)
		{
            gameTypeSelection = LoadSaveGame.saveGameFacade.multiplayerGameType; // Cast from int to MultiplayerGameType
            locationSelection = LoadSaveGame.saveGameFacade.locationIndex;
            timeOfDaySelection = LoadSaveGame.saveGameFacade.timeOfDay;
			chatTypeSelection = LoadSaveGame.saveGameFacade.multiplayerChatMode;
		}
	}
	
	public void SetSkybox(int index) 
	{	
	}

	private bool downloadStarted = false;
    private string loadSaveTitle;
    private Rect areYouSureRect;

	/// <summary>
	/// Draws one screen per frame in priority order: the load browser, then the main menu, then the
	/// SP window, then the MP window. A tooltip is drawn afterwards in every case.
	/// </summary>
	public void OnGUI()
	{		
		if (doGUIStuff == true)
		{
			// Every rectangle below is in scaled GUI space, not screen pixels.
			GUI.matrix = GUIScaleManager.GetMatrix(true, false, 1f);
			GUI.skin = GUIScaleManager.GetSkin();
			
			if (LoadSaveGame.selectLoadFile)
			{
				loadSaveTitle = (LoadSaveGame.selectLoadFile == true) ? "Load Game" : "Save Game";
				LoadSaveGame.windowRect = GUI.Window(1, LoadSaveGame.windowRect, LoadSaveGame.WindowFunction, loadSaveTitle, "window_load_save_game");
			
				// The delete-confirm window (id 786) takes the front place while it is open;
				// otherwise the browser (id 1) is kept in front.
				if (!LoadSaveGame.areYouSure)
				{
					// Keep this window on top
					GUI.BringWindowToFront(1);
				}
				
				if (LoadSaveGame.areYouSure)
				{
					areYouSureRect = GUI.Window(786, areYouSureRect, LoadSaveGame.AreYouSureWindow, "This game will be removed", "window_delete_game");
					GUI.BringWindowToFront(786);
				}
			}
				
			else if (startup == true)
			{
				float logoAspectRatio = (float) logoGraphic.width / logoGraphic.height;
				float logoHeight = GUIScaleManager.GetGUIHeight(true, false, 1f);
				float logoWidth = logoHeight * logoAspectRatio;
				// The button block is centred horizontally and anchored to the bottom edge,
				// buttonAreaHeight tall.
				GUILayout.BeginArea(new Rect(GUIScaleManager.GetGUIWidth(true, false, 1f)/2 - buttonAreaWidth/2, GUIScaleManager.GetGUIHeight(true, false, 1f) - buttonAreaHeight, buttonAreaWidth, buttonAreaHeight));
				GUILayout.BeginVertical();
				
				GUILayout.FlexibleSpace();
				
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();

				// The player goes to the SP window: startup is cleared and chooseSP set. The
				// avatar screen is put into single-player mode.
				if(GUILayout.Button("Single Player")) 
				{
					GlobalStated.CurrentSaveCategory = SaveGameCategory.SinglePlayer;
					SetLocalNameFiltering();
					startup = false;
					chooseSP = true;
					chooseMP = false;
					customize.isMultiplayer = false;
				}
				
				GUILayout.Space(spaceBetweenBigButtons);
				// Multiplayer is offered only outside the limited variant, and only when the
				// player is logged in or the variant does not require login.
				if (!GameVariantManager.IsLimitedVersion() && (loginAndRegister.IsLoggedIn() || !GameVariantManager.MultiplayerRequiresLogin()))
				{
					if (GUILayout.Button("Multiplayer"))
					{
						// The download starts before the GUI is hidden, so downloadStarted is
						// usually already true when the MP window first draws.
						StartCoroutine(FetchOnlineWords());
						ToggleGUI (false);
						
						customize.isMultiplayer = true;			// Temporary hack to set avatar mode. Really need to merge the screens sometime.
						rulesGUI.ShowRules();
					}
				}
				else	// limited version, or not logged in when multiplayer requires login
				{
					// Drawn as a disabled-style label; its tooltip text appears through the
					// tooltip block at the end of OnGUI.
					GUILayout.Label(new GUIContent("Multiplayer", "You need to register or log into \nyour account for Multiplayer games."), "button_disabled");
				}
				
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				
				GUILayout.Space(spaceBetweenButtonRows);
				
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				

				
				if (!GameVariantManager.IsSteamVersion())
				{
					if (GUILayout.Button("More Games", "button_candara_20"))
					{
						moreGamesScreen.Open();
						ToggleGUI (false);
					}
					GUILayout.Space(spaceBetweenSmallButtons);
				}
				
				// While an automatic login is in progress, a disabled "Connecting" label replaces
				// the account button.
				if (!loginAndRegister.IsLoggingInAutomatically())	// but request to sign in failed or not logged in at all
				{
					string buttonStyle = (combuMessages.HasNewReceivedMessages() ? "button_candara_20_with_alert" : "button_candara_20");
										 
					if (GUILayout.Button((loginAndRegister.IsLoggedIn() ? "Account" : "Log In"), buttonStyle))
					{
						StartCoroutine(FetchOnlineWords());

						// The full variant opens the age-check screens first; the limited variant
						// goes straight to login and register.
						if(!GameVariantManager.IsLimitedVersion()) 
							// Attempt to log in, if no name/password locally - show ageCheq
							ageCheqScreens.Open();
						else
							// Jump directly to login and register screen 
							loginAndRegister.Open();
						
						ToggleGUI(false);
					}
				}
				else
				{
					GUILayout.Label("Connecting", "button_candara_20_disabled");
				}

				GUILayout.Space(spaceBetweenSmallButtons);
				if (GUILayout.Button("Settings", "button_candara_20"))
				{
					ToggleGUI(false);
					qualityMenu.enabled = true;
				}

				GUILayout.Space(spaceBetweenSmallButtons);
				// The shop button works only when the IAP screen reports it can open; otherwise a
				// disabled label is drawn.
				if (iapScreen.CanOpen())
				{
					if (GUILayout.Button("Shop", "button_candara_20"))
					{
						ToggleGUI(false);
						iapScreen.Open();
					}
				}
				else
				{
					GUILayout.Label("Shop", "button_candara_20_disabled");
				}
				
				GUILayout.Space(spaceBetweenSmallButtons);
				if (GUILayout.Button("Quit", "button_candara_20"))
				{
						Application.Quit();
				}
				
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();

				GUILayout.Space(spaceBetweenButtonsAndVersion);

				

				// The footer joins the version and build date from inspector fields, e.g. "v1.2,
				// released on " followed by buildDate.
				GUILayout.Label("v" + publicVersionString + ", released on " + buildDate, "TItle footer");
				GUILayout.Label(copyrightNotice, "TItle footer");
				
				GUILayout.FlexibleSpace();
				
				GUILayout.EndVertical();
				GUILayout.EndArea();
				
				// If another component sets Loader.IsMultiplayer while the menu is up, control
				// passes straight to the multiplayer window.
				if (Loader.IsMultiplayer)
				{
					ToggleGUI (false);
					customize.isMultiplayer = true;
					multiplayer.ToggleGUI();
				}
			}	
			
			else if (chooseSP)
			{
				// The window is refocused and raised every frame, so it stays modal over other
				// windows.
				spWindowRect = GUI.Window(98, spWindowRect, SPWindowFunction, "Single Player Games", "window_start_or_load_sp");
				GUI.FocusWindow(98);
				// Keep this window on top
				GUI.BringWindowToFront(98);
			}
			
			else if (chooseMP)
			{
				mpWindowRect = GUI.Window(95, mpWindowRect, MPWindowFunction, (backToPrivate ? "Start a New Private Game" : "Start a New Public Game"));
				GUI.FocusWindow(95);
				// Keep this window on top
				GUI.BringWindowToFront(95);
			}
		}
		// A control's tooltip is drawn 10 units right of and below the mouse, converted from
		// screen to GUI space.
		if (!string.IsNullOrEmpty(GUI.tooltip)) {
			Vector3 p=GUIScaleManager.ScreenToGUIPoint(Input.mousePosition);
			GUI.Label (new Rect(p.x+10,p.y+10,400,30), GUI.tooltip, "tooltip");
		}
	}
	
	/// <summary>
	/// The window function for id 98. It ignores other ids, so it draws only inside its own window.
	/// </summary>
	public void SPWindowFunction(int windowID)
	{
		if (windowID != 98)
			return;

		GUILayout.Space (spSpaceOnTop);
		GUILayout.BeginHorizontal ();
		GUILayout.FlexibleSpace ();
		GUILayout.BeginVertical ();
		GUILayout.Label ("Start at the beginning.", "label_above_stretchable_button_16");
		GUILayout.BeginHorizontal ();
		GUILayout.FlexibleSpace ();
		// Starts a new game at level 1, resets mission stats, opens wolf customization and sets
		// the time-of-day index to 1.
		if (GUILayout.Button("Amethyst Mountain")) 
		{
			SetSkybox(0);
			ToggleGUI(false);
			GlobalStated.CurrentEpisode = WQEpisode.Ep1;
			MissionFSM.ResetStats();
			NetworkController.mainGameLevel = 1;
			
			customize.ToggleGUI();
			PlayerRest.TodIndexInit(1);
		}
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
		GUILayout.EndVertical ();
		GUILayout.Space (spSpaceBetweenColumns);
		GUILayout.BeginVertical ();
		GUILayout.Label ("Continue playing a saved game.", "label_above_stretchable_button_16");
		// Hands over to the load browser; startup is set back so that "Go Back" paths land on the
		// main menu.
		if (GUILayout.Button("Load Saved Game")) 
		{
			LoadSaveGame.selectLoadFile = true;
			chooseSP = false;
			startup = true;
		}
		GUILayout.EndVertical ();
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
		
		GUILayout.Space (spSpaceBetweenAmethystAndHappy);
		
		GUILayout.BeginHorizontal ();
		GUILayout.FlexibleSpace ();
		GUILayout.BeginVertical ();
		GUILayout.Label ("Explore and hunt in a mysterious valley beyond Yellowstone.", "label_above_stretchable_button_16");
		GUILayout.BeginHorizontal ();
		GUILayout.FlexibleSpace ();

		// The limited variant shows Lost River as a disabled label instead of a level-3 start
		// button.
		if (!GameVariantManager.IsLimitedVersion())
		{
			if(GUILayout.Button("Lost River")) 
			{
				SetSkybox(0);
				ToggleGUI(false);
				GlobalStated.CurrentEpisode = WQEpisode.Ep1;
				MissionFSM.ResetStats();
				NetworkController.mainGameLevel = 3;
				
				customize.ToggleGUI();
				PlayerRest.TodIndexInit(1);
			}
		}
		else
		{
			GUILayout.Label("Lost River", "button_disabled");
		}
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical ();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal ();

		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Escape on key-down acts like the button. Use() consumes the event so no other control
		// also reacts to it.
		if (GUILayout.Button("Go Back") || (Event.current.keyCode==KeyCode.Escape && Event.current.type==EventType.KeyDown))
		{
			Event.current.Use();
			chooseSP = false;
			startup = true;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.Space(10);
	}

	/// <summary>
	/// Draws a one-row selection grid over a subset of indices into valueNames and returns the
	/// chosen value, not its grid position. When controlEnabled is false, the grid is drawn but the
	/// result is ignored.
	/// </summary>
	public int IndexSelectionGrid(int currentValue, int defaultValue, int[] possibleValues, string[] valueNames, bool useLocationRowHeight, bool controlEnabled)
	{
		// Deal with possibly-changed array of values.  E.g., when change from easy to advanced mode,
		// need to go from 4 locations to 2.
		int index = -1;
		// A match on currentValue always wins; defaultValue is used only if no current match has
		// been seen yet. For example, values {1,2} with current 0 and default 2 give index 1 and
		// return 2, while values {0,1,2} with current 2 and default 0 end at index 2.
		for (int i = 0; i < possibleValues.Length; i++)
		{
			if (possibleValues[i] == currentValue)
				index = i;
			else if (index == -1 && possibleValues[i] == defaultValue)
				index = i;
		}
		
		// Get array of value names that corresponds to array of possible values.
		String[] possibleValueNames = new String[possibleValues.Length];
		// Each grid label is valueNames at the value, e.g. values {1,2} with chatTypeNames give
		// the labels for chat types 1 and 2.
		for (int i = 0; i < possibleValueNames.Length; i++)
			possibleValueNames[i] = valueNames[possibleValues[i]];
	
		// Prepare parameters for SelectionGrid.
		int selectionResult;
		if (useLocationRowHeight)
		{
			// Width equals n fixed-width buttons plus n-1 left margins, e.g. four buttons 120 wide
			// with a margin of 4 give 492.
			GUILayoutOption gridWidth = GUILayout.Width(GUI.skin.button.fixedWidth * possibleValueNames.Length + GUI.skin.button.margin.left * (possibleValueNames.Length - 1));
			selectionResult = GUILayout.SelectionGrid(index, possibleValueNames,  possibleValueNames.Length, (controlEnabled ? "button_stretchable" : "button_stretchable_disabled"), gridWidth, GUILayout.Height(mpLocationRowHeight));
		}
		else
			selectionResult = GUILayout.SelectionGrid(index, possibleValueNames,  possibleValueNames.Length, (controlEnabled ? "Button" : "button_disabled"));
		
		// Update relevant setting.		
		if (controlEnabled)
			index = selectionResult;
		
		return possibleValues[index];
	}	
	
	/// <summary>
	/// The window function for id 95. It shows a wait message while downloading, a failure message
	/// if the lexicon did not load, or otherwise the game setup controls.
	/// </summary>
	public void MPWindowFunction(int windowID)
	{
		if (windowID != 95)
			return;
		
		GUILayout.Space(30);
		
		if (downloadStarted)
		{
			GUILayout.Space(20);
			GUILayout.Label(lexiconLoadMssg, "label_centered_trebuchet");
			GUILayout.Space(20);
			MPWaitGoBack();
		}
		else if (!lexiconInit)
		{
			GUILayout.Space(20);
			GUILayout.Label(loadFailMssg, "label_centered_trebuchet");
			GUILayout.Space(20);
			MPWaitGoBack();
		}
		else
		{
			GUILayout.Label(backToPrivate ? "Set up your game, then invite friends to join." : "Set up your game:", "label_centered_trebuchet_20");
	
			GUILayout.BeginHorizontal();
			GUILayout.Label("Game Type:", "label_left_of_button");
			// The game type and location are locked while a saved game is loaded.
			gameTypeSelection = IndexSelectionGrid(gameTypeSelection, 0, new int[]{0, 1}, gameTypeNames, false, (LoadSaveGame.saveDescriptor == null));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			GUILayout.Label("Location:", "label_left_of_button", GUILayout.Height(mpLocationRowHeight));
			GUILayout.EndVertical();

			// Raise Pups always uses location 1. The single grid only displays the den name, and
			// its result is discarded.
			if (gameTypeSelection == 1)  // "Raise Pups"
			{
				locationSelection = 1;
				IndexSelectionGrid(locationSelection, 0, new int[]{ 0 }, new string[]{ raisePupsLocationName }, true, (LoadSaveGame.saveDescriptor == null));
			}
			else
				locationSelection = IndexSelectionGrid(locationSelection, 0, new int[]{0, 1, 2, 3}, locationNames, true, (LoadSaveGame.saveDescriptor == null));

			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Time of day:", "label_left_of_button");
			timeOfDaySelection = IndexSelectionGrid(timeOfDaySelection, 0, new int[]{0, 1, 2, 3}, timeOfDayNames, false, true);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Chat type:", "label_left_of_button");
			// A chat type forced by the lexicon bundle is the only option offered.
			if (forceChatType)
				chatTypeSelection = IndexSelectionGrid(chatTypeSelection, chatTypeSelection, new int[]{ chatTypeSelection }, chatTypeNames, false, true);
			else
			{
				// Private games allow all three types. Public games allow phrase chat only for
				// underage players without an override or for banned players, and text or phrase
				// chat for everyone else.
				if (backToPrivate)
					chatTypeSelection = IndexSelectionGrid(chatTypeSelection, 2, new int[]{0, 1, 2}, chatTypeNames, false, true);
				else if (ageCheqScreens.IsUnderage() && !loginAndRegister.IsPublicTextChatAgeLimitOverridden())
					chatTypeSelection = IndexSelectionGrid(chatTypeSelection, 2, new int[]{2}, chatTypeNames, false, true);	// phrase chat only unless got parental consent
				else if (loginAndRegister.IsBannedFromPublicTextChat())
					chatTypeSelection = IndexSelectionGrid(chatTypeSelection, 2, new int[]{2}, chatTypeNames, false, true);		// banned from text chat
				else
					chatTypeSelection = IndexSelectionGrid(chatTypeSelection, 2, new int[]{1, 2}, chatTypeNames, false, true);	// text & voice chat not allowed
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// Returning hides this window and reopens the multiplayer window instead of the main
			// menu.
			if (GUILayout.Button("Go Back") || (Event.current.keyCode==KeyCode.Escape && Event.current.type==EventType.KeyDown))
			{
				Event.current.Use();
				ToggleGUI(false);
				chooseSP = false;
				multiplayer.ToggleGUI();
			}
			
			// Commits every selection to the static setup used by the game scene and opens the
			// multiplayer window in private or public mode.
			if (GUILayout.Button(backToPrivate ? "Set Up Game" : "Create Game"))
			{
				SetSkybox(locationSelection == 0 ? 0 : 1);
				ToggleGUI(false);
				// Both Slough Creek seasons load level 2; the season is carried separately in
				// NetworkController.location.
				switch (locationSelection)
				{
				case 0:
					NetworkController.mainGameLevel = 1;
					break;
				case 1:
				case 2:
					NetworkController.mainGameLevel = 2;
					break;
				case 3:
					NetworkController.mainGameLevel = 3;
					break;
				}
				NetworkController.location = locationSelection;
                NetworkController.multiplayerGameType = (gameTypeSelection == 0 ? MultiplayerGameType.PackLife : (gameTypeSelection == 1 ? MultiplayerGameType.RaisePups : (MultiplayerGameType) 2));  // 2 is invalid, but just in case!
				// The time-of-day index is cast straight to DayTime, so timeOfDayNames must keep
				// the same order.
				TimeOfDayManager.SetTimeOnNextLoad((TimeOfDayManager.DayTime) timeOfDaySelection);
				ChatModes.SetPrimaryChat((ChatMode) chatTypeSelection);
				multiplayer.StartWindow(backToPrivate);
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.FlexibleSpace();
		}
	}
	
	/// <summary>
	/// The shared "Go Back" row for the wait and failure states, with the same effect as the setup
	/// window's "Go Back".
	/// </summary>
	private void MPWaitGoBack()
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("Go Back") || (Event.current.keyCode==KeyCode.Escape && Event.current.type==EventType.KeyDown))
		{
			Event.current.Use();
			ToggleGUI(false);
			chooseSP = false;
			multiplayer.ToggleGUI();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Mobile scrolling is driven only while the load browser is open.
	/// </summary>
	public void Update()
	{
		if (LoadSaveGame.selectLoadFile)
		{
			LoadSaveGame.DoMobileScrolling ();
		}
	}
}
