/*
 * Runs the in-game pause menu. ToggleGUI opens or closes it: on open it freezes the wolf's
 * controls, HUD camera, compass and minimap, and on close it restores whichever of them were on
 * when it opened. The component is disabled after Start and enabled only while the menu is open,
 * so OnGUI draws either the options window or, when LoadSaveGame's select flags are set, the
 * load/save window with its delete confirmation. Buttons open child windows by enabling their
 * components, and the Pack Stats button sets childOpen, which blocks toggling. After each level
 * load it restores any pending save and starts a periodic autosave; it also autosaves on focus
 * loss, pause and quit.
 */
using UnityEngine;
using System.Collections;

public class OptionsMenu : Photon.MonoBehaviour {
	
	/// <summary>
	/// Start uses these to centre the options window.
	/// </summary>
	public int windowWidth = 250;
	public int windowHeight = 290;
	public int windowHeightIOS = 0; // Extra height added to the window for iOS's flattened buttons
	public int phoneYOffset = 0; // Extra offset from centre of window on phones
	
	/// <summary>
	/// Placeholder only; Start replaces it with the centred rectangle.
	/// </summary>
	private Rect windowRect = new Rect(20, 20, 200, 500);
	
	public int buttonHeight = 26;
	/// <summary>
	/// Vertical gap drawn between consecutive menu buttons.
	/// </summary>
	public int buttonVSpace = 2;
	
	/// <summary>
	/// After each level load, AutosaveCoroutine waits this long between saves, so 180 gives one
	/// autosave every three minutes.
	/// </summary>
	public float timeBetweenAutosaves = 180;// Time in seconds
	/// <summary>
	/// Compared against Time.timeSinceLevelLoad, so the allowance starts again with each new level.
	/// </summary>
	public float minTimeBeforeAutosave = 20; // On application features, prevent the save from occurring TOO early (which can also cause a crash)
	
	/// <summary>
	/// True while the menu is open; ToggleGUI flips it and mirrors it into WindowManager.isLocked
	/// and this component's enabled flag.
	/// </summary>
	public bool doGUIStuff;
	
	private GameObject uiCam;
	private WolfWalker walker;
	private MissionFSM missionManager;
	private WorldMap map;
	private Camera scentCam;
	public QualityMenu qualityMenu;
	public QuitWindow quitWindow;
	private QuestAlert dialogs;
	
	private int screenShotCounter = 0;
	
	private CompassController compass;
	
	public KeyboardLegendWindow help;
	public CreditsWindow credits;
	public TextChatController chat;
	public StatsWindow statsPanel;
	
	private HelpWindow textHelp;
	private TerritoryQuality minimap;//Minimap is disabled while in other menu's.
	
	/// <summary>
	/// Start copies this into LoadSaveGame's dimensions and uses it to centre that window.
	/// </summary>
	public Vector2 loadSaveWidthHeight = new Vector2(550, 350);
	public float loadSaveScrollableAreaStartY = 30;
	public float loadSaveScrollableAreaEndY = 400;
	public Vector2 loadSaveButtonSize;
	
	//All menus should call this bool while open
	public bool childOpen = false;
	
	private CombuLoginAndRegister loginAndRegister;
	private AgeCheqScreens ageCheqScreens;
	private CombuMessages combuMessages;
	private CombuNews combuNews;
	
	private bool resumeButtonPressed = false;
	
	/// <summary>
	/// These record, at the moment the menu opens, what was active, so that closing restores only
	/// those things; the close branch resets them to false.
	/// </summary>
	private bool controlsWereOn = false;
	public bool hudWasOn = false;
	public bool hintWasOn = false;
	private bool minimapWasOn = false;
    private string loadSaveTitle;
	
	/// <summary>
	/// Frame of the last accepted toggle; -1 means no toggle has happened yet.
	/// </summary>
	private int lastToggleFrame = -1;
	
	/// <summary>
	/// Start replaces this with a 400x120 box centred on the GUI.
	/// </summary>
	private Rect areYouSureRect = new Rect();
	
	/// <summary>
	/// Caches the login, age-check, message and news components that the account button reads on
	/// every draw.
	/// </summary>
	public void Awake() {
		MobileScrolling.Reset();
		
		loginAndRegister = GameObject.FindObjectOfType(typeof(CombuLoginAndRegister)) as CombuLoginAndRegister;
		
		ageCheqScreens = GameObject.FindObjectOfType(typeof(AgeCheqScreens)) as AgeCheqScreens;
		
		combuMessages = GameObject.FindObjectOfType(typeof(CombuMessages)) as CombuMessages;
		
		combuNews = GameObject.FindObjectOfType(typeof(CombuNews)) as CombuNews;
	}
	
	public void Start () {
		compass = FindObjectOfType(typeof(CompassController)) as CompassController;
		dialogs = FindObjectOfType(typeof(QuestAlert)) as QuestAlert;
		
		qualityMenu = GetComponent<QualityMenu>();
		quitWindow = GetComponent<QuitWindow>();
		
		// For example, a 1024x768 GUI places the 400x120 confirmation box at (312, 334).
		areYouSureRect = new Rect(GUIScaleManager.GetGUIWidth() / 2 - 200, GUIScaleManager.GetGUIHeight() / 2 - 50, 400, 120);
		
		minimap = FindObjectOfType(typeof(TerritoryQuality)) as TerritoryQuality;
		
		chat = TextChatController.Main;
		
		map = FindObjectOfType(typeof(WorldMap)) as WorldMap;
		
		credits = GetComponent<CreditsWindow>();
		
		help = GetComponent<KeyboardLegendWindow>();
		textHelp = GetComponent<HelpWindow>();
		
		statsPanel = GetComponent<StatsWindow>();
		
		uiCam = GameObject.Find("UI Camera");
		scentCam = GameObject.Find("Scent Camera").GetComponent<Camera>();
		missionManager = FindObjectOfType(typeof(MissionFSM)) as MissionFSM;
		
		// For example, a 1024x768 GUI that is not a phone, with the default 250x290 size, places
		// the window at (387, 239); phones shift it down by phoneYOffset.
		windowRect = new Rect((GUIScaleManager.GetGUIWidth() - windowWidth) / 2, (GUIScaleManager.GetGUIHeight() - windowHeight) / 2 + (GUIScaleManager.IsPhone() ? phoneYOffset : 0), windowWidth, windowHeight);    
		// With the default 550x350 size on a 1024x768 GUI, the load/save window sits at (237,
		// 209).
		LoadSaveGame.windowRect = new Rect(GUIScaleManager.GetGUIWidth() / 2 - loadSaveWidthHeight.x / 2, GUIScaleManager.GetGUIHeight() / 2 - loadSaveWidthHeight.y / 2, loadSaveWidthHeight.x, loadSaveWidthHeight.y);
		LoadSaveGame.dimensions = loadSaveWidthHeight;
		LoadSaveGame.buttonSize = loadSaveButtonSize;
		
		// Keeps OnGUI and Update idle until ToggleGUI opens the menu.
		enabled = false;
		
		LoadSaveGame.CacheLoadedLevel();
	}
	
	/// <summary>
	/// This is the only place walker is assigned; until it is set, ToggleGUI skips freezing and
	/// restoring the wolf's controls.
	/// </summary>
	public void SetWolfWalker(WolfWalker ww) {
		walker = ww;
	}
	
	/// <summary>
	/// Opens the menu first if needed, then sets the flag; the order matters because ToggleGUI
	/// clears both select flags.
	/// </summary>
	public void ForceSaveDialog() {
		if (!doGUIStuff) {
			ToggleGUI();
		}
		
		LoadSaveGame.selectSaveFile = true;
	}
	
	public void ForceLoadDialog() {
		if (!doGUIStuff) {
			ToggleGUI();
		}
		
		LoadSaveGame.selectLoadFile = true;
	}
    
	public void ToggleGUI() {
		// Cache ourselves, because our Element Dialogue Controller will (stupidly) prevent us from ToggleGUI'ing twice on the same keypress (because ESC closes our menu, and ESC back steps it... stupid but necessary)
		
		if (Time.frameCount == lastToggleFrame)
		{
			return; // Sanity check: Was this method called twice in the same frame?
		}
		
		
		// While a child window such as Pack Stats has set childOpen, the menu can be neither
		// opened nor closed from here.
		if(childOpen) {
			return;
		}
		
		// Only opening is refused while another window holds the lock; closing passes this check.
		if(!doGUIStuff && WindowManager.isLocked)
			return;
		
		// Recorded only after the guards above pass, so rejected calls do not block a later call
		// in the same frame.
		lastToggleFrame = Time.frameCount;
		
		resumeButtonPressed = false;
		
		// This flips before the load/save check below, so a toggle made while a load or save
		// dialog is showing changes otherIsOpen but leaves the menu and the dialog as they are.
		WindowManager.otherIsOpen = !WindowManager.otherIsOpen;
		
		if(LoadSaveGame.selectLoadFile || LoadSaveGame.selectSaveFile)
			return;
		
		// These snapshots are taken only while opening, when doGUIStuff is still false.
		if(!doGUIStuff && walker && walker.enabled) {
			controlsWereOn = true;
		}
		
		if(!doGUIStuff) {
			if(uiCam.active || help.doGUIStuff) {
				hudWasOn = true;
			}
		}
		
		if(!doGUIStuff && minimap && minimap.isVisible) {
			minimapWasOn = true;
		}
		
		doGUIStuff = !doGUIStuff;
		WindowManager.isLocked = doGUIStuff;	
		
		
		// Every child window is shut on both open and close, so none survives the menu's state
		// change.
		qualityMenu.enabled = false;
		credits.enabled = false;
		help.enabled = false;
		textHelp.doGUIStuff = false;
		statsPanel.doGUIStuff = false;
		
		LoadSaveGame.selectLoadFile = false;
		LoadSaveGame.selectSaveFile = false;
		
		// The mission is suspended while the menu is open and resumed when it closes.
		if(missionManager)
		{
			if(doGUIStuff)
				missionManager.RegisterEvent(MissionEvent.SuspendMission);
			else
				missionManager.RegisterEvent(MissionEvent.ResumeMission);
		}
		
		// Close branch.
		if(!doGUIStuff) {
			LoadSaveGame.selectLoadFile = false;
			
			// The HUD returns only if it was on when the menu opened and the quality menu still
			// allows it.
			if(hudWasOn && qualityMenu.showHUD) {
				uiCam.active = true;
				compass.ShowHideCompassCams(true);
			}	
				
			if( controlsWereOn ) {
				walker.enabled = true;
				walker.GetComponent<WolfFSM>().enabled = true;
				walker.GetComponent<CreatureMover>().SetSuspended(false);
			}
						
			if( minimap ) {
				minimap.ShowHideMap(minimapWasOn);
			}
			
			hudWasOn = false;
			minimapWasOn = false;
			controlsWereOn = false;
			
			WindowManager.RelockCursor();
		}
		else {
			// Open branch.
			WindowManager.UnlockCursor();
			
			// The wolf is frozen unless a social action is active, in which case its controls stay
			// live.
			if(walker && !missionManager.GetSocialActive()) {
				walker.enabled = false;
				walker.ResetLocalMovement();
				walker.GetComponent<WolfFSM>().enabled = false;
				walker.GetComponent<CreatureMover>().SetSuspended(true);
			}
			
			// The UI camera is left running if the world map is showing.
			if(!map.doGUIStuff) uiCam.active = false;
			compass.ShowHideCompassCams(false);
			
			if( minimap ) {
				minimap.Disable();
			}
		}
		
		// Keeps OnGUI drawing only while the menu is open.
		this.enabled = doGUIStuff;
		
		// The hint shows only while the menu is closed.
		help.ShowHint(!doGUIStuff);
	}
	
	/// <summary>
	/// Unity calls this after each level load and runs it as a coroutine. If a save descriptor is
	/// pending, it waits frame by frame until the wolf's WolfWalker singleton exists, then applies
	/// the save and clears the descriptor, so the next load starts a new game unless another save
	/// is chosen.
	/// </summary>
	public IEnumerator OnLevelWasLoaded(int lvl) {
		if(lvl >= 0 && LoadSaveGame.saveDescriptor != null) {
			LoadSaveGame.PreLoad();
			while(!WolfWalker.singleton) {
				yield return 1;
			}
			
			print("Loading game: " + LoadSaveGame.saveDescriptor.SaveName);
			
			LoadSaveGame.Load();
			LoadSaveGame.saveDescriptor = null;
			LoadSaveGame.wasLoaded = true;
		}
		else {
            print("New game started with level " + lvl);
			LoadSaveGame.wasLoaded = false;
		}
		
		GlobalStated.IgnoreNextDifficultyChangeIfLoaded = false;
		
		// A fresh autosave loop starts after every level load.
		StartCoroutine(AutosaveCoroutine());
	}
	
	
	/// <summary>
	/// Loops until stopped; the first save comes one full interval after the loop starts, not
	/// immediately.
	/// </summary>
	IEnumerator AutosaveCoroutine()
	{
		while(true)
		{
			yield return new WaitForSeconds(timeBetweenAutosaves);
			LoadSaveGame.Autosave(false, true);
		}
	}
	
	
	/// <summary>
	/// Losing focus autosaves only after minTimeBeforeAutosave seconds into the level; pause and
	/// quit save without that check.
	/// </summary>
	public void OnApplicationFocus(bool focused)
	{
		if(!focused && Time.timeSinceLevelLoad >= minTimeBeforeAutosave)
		{
			LoadSaveGame.Autosave(false, false);
		}
	}
	
	
	public void OnApplicationPause(bool paused)
	{
		if(paused)
			LoadSaveGame.Autosave(false, false);
	}
	
	public void OnApplicationQuit()
	{
		LoadSaveGame.Autosave(false, false);
	}
	
	public void OnGUI() {
		GUI.matrix = GUIScaleManager.GetMatrix();
		GUI.skin = GUIScaleManager.GetSkin();
		
		// The load/save window replaces the options window, and its title comes from whichever
		// flag is set.
		if(LoadSaveGame.selectLoadFile || LoadSaveGame.selectSaveFile) {
			loadSaveTitle = LoadSaveGame.selectLoadFile ? "Load Game" : "Save Game";
			LoadSaveGame.windowRect = GUI.Window(1, LoadSaveGame.windowRect, LoadSaveGame.WindowFunction, loadSaveTitle, "window_load_save_game");
			
			// Focus is forced onto the load/save window only while no confirmation is up, so the
			// confirmation can take input.
			if(!LoadSaveGame.areYouSure) {
				GUI.FocusWindow(1);
				GUI.BringWindowToFront(1);
			}
		}
		else {
			windowRect = GUI.Window(0, windowRect, WindowFunction, "Options", "window_options");	
			GUI.FocusWindow(0);
		}
		
		if(LoadSaveGame.areYouSure) {
			// The delete confirmation uses window id 786 and is raised above both other windows.
			areYouSureRect = GUI.Window(786, areYouSureRect, LoadSaveGame.AreYouSureWindow, "This game will be removed", "window_delete_game");
			GUI.BringWindowToFront(786);
		}
	}
	
	public void WindowFunction(int windowID) {
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginVertical();
		
		// Only the options window, id 0, draws buttons.
		if(windowID != 0)
			return;
		
		GUILayout.Space(30);
		if(GUILayout.Button("Resume Game", "button_flattened")){
			// Consumes the click before the menu closes.
			Event.current.Use();
			
			ToggleGUI();
		}
		
		GUILayout.Space(buttonVSpace);	
		// Load works only offline, while the mission manager allows loading and saving and no
		// respawn is pending; otherwise a disabled-style button with no action keeps the layout
		// unchanged.
		if(!GlobalState.DoNetworking && missionManager.GetLoadSaveLock()  && !missionManager.GetRespawnStatus()) {
			if(GUILayout.Button("Load Game", "button_flattened")) {
				LoadSaveGame.selectLoadFile = true;
			}
		}
		else {
			GUILayout.Button("Load Game", "button_flattened_disabled");
		}
		
		GUILayout.Space(buttonVSpace);
		// Save also works for the master client in a networked game, and is blocked once the final
		// journey is complete.
		if((!GlobalState.DoNetworking || PhotonNetwork.isMasterClient) && missionManager.GetLoadSaveLock() && !missionManager.GetRespawnStatus() && !FinalJourneyMission.Main.JourneyComplete) {
			if(GUILayout.Button("Save Game", "button_flattened")) {
				LoadSaveGame.selectSaveFile = true;
				LoadSaveGame.Init(false);
			}
		}
		else {
			GUILayout.Button("Save Game", "button_flattened_disabled");
		}
		
		GUILayout.Space(buttonVSpace);
		// Hides this menu and sets childOpen so ToggleGUI refuses to run, disables the wolf's
		// WolfWalker, and keeps the window lock on while the stats panel is open.
		if(GUILayout.Button("Pack Stats", "button_flattened")) {
			this.enabled = false;
			childOpen = true;
			statsPanel.ToggleGUI();
			
			((FindObjectOfType(typeof(WolfWalker)) as WolfWalker)).enabled = false;
			
			WindowManager.isLocked = true;
		}
		
		GUILayout.Space(buttonVSpace);	
		// Hides this window by disabling it while the quality menu is showing.
		if(GUILayout.Button("Game Settings", "button_flattened")) {
			this.enabled = false;
			qualityMenu.enabled = true;				
		}

		GUILayout.Space(buttonVSpace);
		// The label follows the login state, and the alert style is used when there are unread
		// messages or news.
		if(GUILayout.Button( ( loginAndRegister.IsLoggedIn() ? "Account" : "Log In" ) , ( combuMessages.HasNewReceivedMessages() || combuNews.HasNewNews() ? "button_flattened_with_alert" : "button_flattened" ) ) ) {
			ageCheqScreens.Open();
			this.enabled = false;
		}
		
		GUILayout.Space(buttonVSpace);	
		// The help, credits and quit windows are shown alongside this one; the menu stays enabled.
		if(GUILayout.Button( "Interface Help", "button_flattened" ) ) {
			help.enabled = true;
		}
		
		GUILayout.Space(buttonVSpace);
		if(GUILayout.Button("Credits", "button_flattened")) {
			credits.enabled = true;
		}
		
		GUILayout.Space(buttonVSpace);
		if(GUILayout.Button("Quit Game", "button_flattened")) {
			quitWindow.enabled = true;
		}
		
		GUILayout.Space(buttonVSpace);
		// In a networked game the master client first disconnects on purpose. The menu then
		// closes, an alert is shown, the music object is destroyed, the mission manager shuts down
		// and the splash screen loads.
		if(GUILayout.Button("Main Menu", "button_flattened")) {
			if(GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
			{
				NetworkController.NextDisconnectOnPurpose();
				PhotonNetwork.Disconnect();
				MasterServer.UnregisterHost();			
			}
			
			ToggleGUI();
			StartCoroutine((FindObjectOfType(typeof(QuestAlert)) as QuestAlert).ShowAlert(4));
			
			Destroy(GameObject.Find("Theme-Music"));
			
			Ep2MissionManager.Shutdown();
			
			Loader.LoadSplash(true, false);
		}
		
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		
	}
	
	/// <summary>
	/// Runs only while the menu is open and drives touch scrolling of the load/save list.
	/// </summary>
	public void Update() {
		if((LoadSaveGame.selectLoadFile || LoadSaveGame.selectSaveFile)) {
			LoadSaveGame.DoMobileScrolling();
		}
	}
}
