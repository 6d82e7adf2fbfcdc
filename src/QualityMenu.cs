/*
 * Runs the game-settings window. Awake picks and applies a quality level, SetWolf loads the saved
 * preferences, WindowFunction draws and edits the options, and the Done button writes them back to
 * PlayerPrefs. applySettings is true in any scene other than build index 0, and it decides whether
 * changes reach live game objects (player controls, joystick, MusicFSM, LandscapeQualityManager)
 * or only the title music and saved prefs. Start disables the component, so the window stays
 * hidden until it is enabled again, and Done disables it and hands control back to OptionsMenu or
 * Splash. Quality, volume, detail, shadow and water changes apply as soon as GUI.changed is seen;
 * sensitivities and most toggles are saved only on Done.
 */
using UnityEngine;
using System;

public class QualityMenu : Photon.MonoBehaviour
{
	/// <summary>
	/// When set and a saved "qualitySetting" exists, Awake uses the saved level instead of the
	/// computed default.
	/// </summary>
	public bool rememberSettings;
	public bool testLowMemory;
	
	public QualityLevelSet webplayerQualityLevels;
	public QualityLevelSet iOSQualityLevels;
	public QualityLevelSet androidQualityLevels;
	public QualityLevelSet standaloneQualityLevels;
	
	public OurQualityLevel webplayerDefaultQuality;
	public OurQualityLevel androidDefaultQuality;
	public OurQualityLevel standaloneDefaultQuality;
	public OurQualityLevel iPhoneDefaultQuality;
	public OurQualityLevel iPhone3GDefaultQuality;
	public OurQualityLevel iPhone3GSQDefaultQuality;
	public OurQualityLevel iPodTouch1GenDefaultQuality;
	public OurQualityLevel iPodTouch2GenDefaultQuality;
	public OurQualityLevel iPodTouch3GenDefaultQuality;
	public OurQualityLevel iPad1GenDefaultQuality;
	public OurQualityLevel iPhone4DefaultQuality;
	public OurQualityLevel iPodTouch4GenDefaultQuality;
	public OurQualityLevel iPad2GenDefaultQuality;
	public OurQualityLevel iPhone4SDefaultQuality;
	public OurQualityLevel iPad3GenDefaultQuality;
	public OurQualityLevel iPhone5DefaultQuality;
	public OurQualityLevel iPodTouch5GenDefaultQuality;
	public OurQualityLevel iPadMini1GenDefaultQuality;
	public OurQualityLevel iPad4GenDefaultQuality;
	public OurQualityLevel iPhone5CDefaultQuality;
	public OurQualityLevel iPhone5SDefaultQuality;
	public OurQualityLevel iPad5GenDefaultQuality;
	public OurQualityLevel iPadMini2GenDefaultQuality;
	public OurQualityLevel iPhone6DefaultQuality;
	public OurQualityLevel iPhone6PlusDefaultQuality;
	public OurQualityLevel iPadMini3GenDefaultQuality;
	public OurQualityLevel iPadAir2DefaultQuality;
	public OurQualityLevel iPhone6SDefaultQuality;
	public OurQualityLevel iPhone6SPlusDefaultQuality;
	public OurQualityLevel iPadPro1GenDefaultQuality;
	public OurQualityLevel iPadMini4GenDefaultQuality;
	public OurQualityLevel iPhoneUnknownDefaultQuality;
	public OurQualityLevel iPadUnknownDefaultQuality;
	public OurQualityLevel iPodTouchUnknownDefaultQuality;
	public OurQualityLevel iOSDefaultQualityIfNoneOfTheAboveMatch;
	
	/// <summary>
	/// Unity quality levels that switch shadows off when they are chosen in the window.
	/// </summary>
	public QualityLevel[] defaultToNoShadowsOn;
	
	/// <summary>
	/// Compared with SystemInfo.systemMemorySize, which is in megabytes; at or below this limit
	/// only the Fast quality can be picked.
	/// </summary>
	public float lowMemoryLimitInMB;
	public string lowMemoryText;
	public Rect lowMemoryTextRect;
	
	/// <summary>
	/// Ends of the mobile rotation speed range; the 0..1 mobile sensitivity is lerped between them.
	/// </summary>
	public float minMobileRotationSpeed;
	public float maxMobileRotationSpeed;

	public string[] difficultyNames;
	public int difficultyButtonWidth;
	public int difficultyButtonHeight;
	public int difficultyLabelShiftDown;
	public int spaceLeftOfDifficultyButtons;
	public int gapBetweenDifficultyButtons;
	/// <summary>
	/// Receives the volume on the title scene (applySettings false), where MusicFSM is not driven.
	/// </summary>
	public MusicStateBase titleMusicSource;
	
	// User Choices
	public int[] waterModes = new int[] {0, 0, 0, 0, 1, 2};
	public int windowWidth = 500;
	public int windowHeight = 300;
	/// <summary>
	/// Start replaces this with a windowWidth by windowHeight rect centred in the scaled GUI area.
	/// </summary>
	private Rect windowRect = new Rect(20, 20, 500, 300);
	   
	// Tweak these to get the right style
	public int buttonHeight = 26;
	public int buttonVSpace = 7;
	
	public float disabledButtonBrightness = 0.25f;
	
	private OptionsMenu mainMenu;
	private Splash splash;
	private AveragedFPS fpsCounter;
	private Terrain theTerrain;
	private MusicFSM volumeControl;
	
	/// <summary>
	/// Slider value in 0..1. newVol holds the slider output for the current pass, and
	/// volumeModified records that the user moved it, which Done checks before saving.
	/// </summary>
	private float volumeSetting = .5f;
	private float newVol;
	private bool volumeModified = false;
	public bool showHUD = true;
	/// <summary>
	/// Written only by the HUD toggle; the GUI.changed block copies it into showHUD when the two
	/// differ.
	/// </summary>
	private bool newShowHUD = true;
	
	private QuestAlert dialogs;
	/// <summary>
	/// Set once in Awake and used to lock the quality row to Fast.
	/// </summary>
	private bool hasLowMemory = false;
	private bool flipSuimonoUvReversal = false;
	private bool useMouseSteering = true;
	
	/// <summary>
	/// When false, only title music and PlayerPrefs are touched, never the player, joystick or
	/// landscape objects.
	/// </summary>
	private bool applySettings;
	
	private float keyboardTurningSensitivity;
	/// <summary>
	/// Normalised 0..1; 0 gives the widest joystick drag range and the slowest mobile rotation.
	/// </summary>
	private float mobileSteeringSensitivity;
	
	// Responsive steering
	public float minJoystickRange = 50f;
	/// <summary>
	/// Pixel bounds for the joystick drag range, mapped in reverse so sensitivity 0 gives
	/// maxJoystickRange. The default of 100 becomes sensitivity 0.5: InverseLerp(150, 50, 100) =
	/// (100-150)/(50-150) = 0.5.
	/// </summary>
	public float maxJoystickRange = 150f;
	public float defaultJoystickRange = 100f;
	public float minKeyboardTurningSensitivity = 50f;
	public float maxKeyboardTurningSensitivity = 200f;
	public float defaultKeyboardTurningSensitivity = 150f;
	
	/// <summary>
	/// 0 is Low, 1 Medium, 2 High, matching the vegetation toggles and the saved "Detail Distance
	/// Level".
	/// </summary>
	private int detailDistanceLevel;

	private PlayerControlState playerControl;
	private VCAnalogJoystickGuiTexture joystick;
	
	/// <summary>
	/// Index i equals the int value of OurQualityLevel, since WindowFunction compares
	/// (int)ourQualitySetting with i.
	/// </summary>
	string[] qualityStrings = new string[] {"Fast", "Good", "Beautiful", "Fantastic"};
	
	/// <summary>
	/// Raised after a new Unity quality level has been applied from the window.
	/// </summary>
	public static event Action QualityLevelChanged;
	
	public bool doGUIStuff;
	
	private float drawDist;
	private float detailDist;
	
	/// <summary>
	/// ourQualitySetting is what the window shows and saves; unityQualitySetting is its mapping
	/// through the QualityLevelSet and is the value passed to QualitySettings.
	/// </summary>
	private OurQualityLevel ourQualitySetting;
	private QualityLevel unityQualitySetting;
	public bool shadowsEnabled;
	public bool waterEnabled;
	private LandscapeQualityManager lqm;
	
	/// <summary>
	/// hasLowMemory is decided first because InitializeQualitySetting reads it through
	/// GetDefaultOurQualityLevel. The saved detail level (default 1) reaches the landscape only if
	/// a LandscapeQualityManager is already in the scene.
	/// </summary>
	public void Awake()
	{
		int memory = SystemInfo.systemMemorySize;
		if (memory <= lowMemoryLimitInMB) {
			hasLowMemory = true;
		} else {
			hasLowMemory = false;
		}

		applySettings = Application.loadedLevel != 0;

		InitializeQualitySetting();
		detailDistanceLevel = PlayerPrefs.GetInt("Detail Distance Level", 1);
		CheckForLQM();
		if (lqm != null) {
			lqm.SetDetailDistanceLevel(detailDistanceLevel);
		}
	}
	
	/// <summary>
	/// A saved value is cast straight to OurQualityLevel; one outside 0..3 maps to
	/// QualityLevel.Fastest in GetUnityQualityLevel.
	/// </summary>
	private void InitializeQualitySetting()
	{
		if (rememberSettings && PlayerPrefs.HasKey("qualitySetting")) {
			ourQualitySetting = (OurQualityLevel) PlayerPrefs.GetInt("qualitySetting");
		} else {
			ourQualitySetting = GetDefaultOurQualityLevel();
		}
		unityQualitySetting = GetUnityQualityLevel(ourQualitySetting);
		QualitySettings.SetQualityLevel((int)unityQualitySetting);
	}
	
	/// <summary>
	/// Low-memory devices get Fast; otherwise androidDefaultQuality is returned on every platform.
	/// </summary>
	private OurQualityLevel GetDefaultOurQualityLevel()
	{        
		if (hasLowMemory) {
			return OurQualityLevel.Fast;
		}
		return androidDefaultQuality;
	}
	
	/// <summary>
	/// Caches scene objects, sets the starting music volume, then disables the component so OnGUI
	/// stops running until it is enabled again.
	/// </summary>
	public void Start () 
	{
		theTerrain = FindObjectOfType(typeof(Terrain)) as Terrain;
		mainMenu = GetComponent<OptionsMenu>();
		splash = FindObjectOfType<Splash>();
		fpsCounter = GetComponent<AveragedFPS>();
		volumeControl = FindObjectOfType(typeof(MusicFSM)) as MusicFSM;
		// With networking on and primary chat disabled the music starts muted; Done does not save
		// this 0 unless the slider was moved (see volumeModified).
		if (GlobalState.DoNetworking && ChatModes.GetPrimaryChat() == ChatMode.Disabled) {
			volumeSetting = 0;
		} else if (applySettings) {
			// In a game scene the current MusicFSM volume takes priority over the saved one.
			volumeSetting = volumeControl.GetVolume();
		} else {
			volumeSetting = PlayerPrefs.GetFloat("Music Volume", 0.8f);
		}

		if (applySettings) {
			volumeControl.SetVolume(volumeSetting);
		} else {
			titleMusicSource.SetVolume(volumeSetting);
		}

		newVol = volumeSetting;
		volumeModified = false;
		dialogs = FindObjectOfType(typeof(QuestAlert)) as QuestAlert;
		// Centres the window, e.g. a 1024-wide GUI with windowWidth 500 gives x = (1024 - 500) / 2
		// = 262.
		windowRect = new Rect((GUIScaleManager.GetGUIWidth(true) - windowWidth) / 2, (GUIScaleManager.GetGUIHeight(true) - windowHeight) / 2, windowWidth, windowHeight);

		// On the title scene no wolf is needed, so SetWolf(null) just loads the prefs; in game
		// scenes SetWolf is not called from here.
		if (!applySettings) {
			SetWolf(null);
		}
		enabled = false;
	}
	
	/// <summary>
	/// Reads saved preferences into fields and live components; fpsCounter and dialogs must already
	/// be set by Start. Booleans are stored as the strings "True"/"False" because Done writes them
	/// with "" + bool, and the comparison with "True" is case-sensitive.
	/// </summary>
	private void LoadPlayerPrefs()
	{
		string fps = PlayerPrefs.GetString("Show FPS", "False");
		if (fps == "True") {
			fpsCounter.enabled = true;
		} else {
			fpsCounter.enabled = false;
		}
		
		
		fps = PlayerPrefs.GetString("Show Tutorials", "True");
		if (fps == "True") {
			dialogs.ShowTutorials(true);
		} else {
			dialogs.ShowTutorials(false);
		}

		fps = PlayerPrefs.GetString("Enable Shadows", "False");
		if (fps == "True") {
			shadowsEnabled = true;
		} else {
			shadowsEnabled = false;
		}
		CheckForLQM();

		flipSuimonoUvReversal = PlayerPrefs.GetString("Flip Suimono UV Reversal", "False") == "True";
		useMouseSteering = PlayerPrefs.GetString("Use Mouse Steering", "True") == "True";
		fps = PlayerPrefs.GetString("Enable Fancy Water", "False");
		if (fps == "True") {
			waterEnabled = true;
		} else {
			waterEnabled = false;
		}
		// Applied at once; the window's 30/60 fps toggles also set Application.targetFrameRate
		// directly.
		Application.targetFrameRate = PlayerPrefs.GetInt("Target Frame Rate", 30);
		ChatModes.EnableSound = PlayerPrefs.GetInt("Enable Chat Sound", 1) == 1;

		if (applySettings) {
			LevelData.SetGrayscaleCapable(true);
		}
		// Level 1 is Medium. Awake reads the same saved value and pushes it to lqm.
		detailDistanceLevel = PlayerPrefs.GetInt("Detail Distance Level", 1);
	}
	
	/// <summary>
	/// Loads steering and difficulty prefs, then the rest through LoadPlayerPrefs. In game scenes
	/// theWolf must carry a PlayerControlState, and the loaded values are pushed into it, the
	/// joystick and the landscape; when applySettings is false theWolf is not touched.
	/// </summary>
	public void SetWolf(GameObject theWolf)
	{
		keyboardTurningSensitivity = PlayerPrefs.GetFloat("Keyboard Turning Sensitivity", defaultKeyboardTurningSensitivity);
		// The default is derived from defaultJoystickRange, giving 0.5 with the default fields.
		mobileSteeringSensitivity = PlayerPrefs.GetFloat("Mobile Steering Sensitivity", Mathf.InverseLerp(maxJoystickRange, minJoystickRange, defaultJoystickRange));

		if (applySettings) {
			playerControl = theWolf.GetComponent<PlayerControlState>();
			joystick = FindObjectOfType<VCAnalogJoystickGuiTexture>();
			playerControl.SetKeyboardRotationSensitivity(keyboardTurningSensitivity);
			if (joystick != null) {
				// Reverse lerp: sensitivity 0.25 gives 150 - 0.25 * 100 = 125 pixels, so a higher
				// sensitivity means a shorter drag range.
				joystick.dragDeltaMagnitudeMaxPixels = Mathf.Lerp(maxJoystickRange, minJoystickRange, mobileSteeringSensitivity);
			}
			// Forward lerp, so a higher sensitivity means faster mobile rotation.
			playerControl.MobileRotationSpeed = Mathf.Lerp(minMobileRotationSpeed, maxMobileRotationSpeed, mobileSteeringSensitivity);
		}
		// A missing key gives difficulty 0.
		GlobalStated.DifficultyLevel = PlayerPrefs.GetInt("Difficulty Level");
		LoadPlayerPrefs();

		if (applySettings) {
			// Runs after LoadPlayerPrefs so that shadowsEnabled and waterEnabled already hold the
			// saved values when quality, water and shadows are applied.
			SettingsByQualityLevel();
			CheckForLQM();
			lqm.EnableShadows(shadowsEnabled);
		}
	}
	
	/// <summary>
	/// Called only while the component is enabled; draws the settings as window 6 and keeps it
	/// focused and in front every frame so it stays above other windows.
	/// </summary>
	public void OnGUI()
	{	
		GUI.matrix = GUIScaleManager.GetMatrix();
		GUI.skin = GUIScaleManager.GetSkin();
		
		if (enabled && applySettings) {
			// Marks OptionsMenu as having a child open while this window shows in a game scene;
			// Done clears the flag.
			mainMenu.childOpen = true;
		}

		windowRect = GUI.Window (6, windowRect, WindowFunction, "Game Settings");
		// Always focus and on top
		GUI.FocusWindow(6);
		GUI.BringWindowToFront( 6 );
	}

	private QualityLevelSet GetCurrentQualityLevelSet()
	{
		// The same set is used on every platform, so platform never changes the quality mapping
		// here.
		return androidQualityLevels;
	}

	/// <summary>
	/// Transforms the quality level to a Unity quality level 
	/// </summary>
	private QualityLevel GetUnityQualityLevel(OurQualityLevel ourQualityLevel)
	{
		QualityLevelSet set = GetCurrentQualityLevelSet();

		switch (ourQualityLevel) {
			case OurQualityLevel.Fast: 
				return set.fastQuality;
			case OurQualityLevel.Good:
				return set.goodQuality;
			case OurQualityLevel.Beautiful:
				return set.beautifulQuality;
			case OurQualityLevel.Fantastic:
				return set.fantasticQuality;
			default:
				// Any value outside the four named levels, such as a bad saved int, falls back to
				// Fastest.
				return QualityLevel.Fastest;
		}
	}
	
	/// <summary>
	/// Converts the unityQualityLevel into the appropriate OurQualityLevel
	/// </summary>
	private OurQualityLevel GetOurQualityLevel(int unityQualityLevel)
	{
		// Follows the qualityStrings order; any other index gives Fast.
		switch (unityQualityLevel) {
			case 0: return OurQualityLevel.Fast;
			case 1: return OurQualityLevel.Good;
			case 2: return OurQualityLevel.Beautiful;
			case 3: return OurQualityLevel.Fantastic;
			default: return OurQualityLevel.Fast;
		}
	}

	// Our GUI
	public void WindowFunction (int windowID) 
	{
		// Ignores every window id except 6, the one OnGUI opens.
		if (windowID != 6) {
			return;
		}
		
		// Rebuilt on every GUI pass. Controls only edit fields; the GUI.changed block at the end
		// applies them live, and the Done button saves them.
		GUILayout.Space(30);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUILayout.Space(17);
		GUILayout.Label("Quality:");
		GUILayout.EndVertical();
		GUILayout.Space(10);
		
		for (int i = 0; i < qualityStrings.Length; i++) {
			// With low memory only index 0 (Fast) is a working button; the rest are drawn as
			// dimmed labels.
			if (!hasLowMemory || i == 0) {
				// Toggle returns true while its button is the selected one, so the inner check
				// remaps only when a different level is clicked; QualitySettings is updated later,
				// in the GUI.changed block.
				if (GUILayout.Toggle((int)ourQualitySetting == i, qualityStrings[i], "button_quality_level")) {
					if ((int)ourQualitySetting != i) {
						ourQualitySetting = (OurQualityLevel)i;
						unityQualitySetting = GetUnityQualityLevel(ourQualitySetting);
					}
				}
			} else {
				// GUI.color is reset to white straight after, so later controls are not tinted.
				GUI.color = new Color(disabledButtonBrightness, disabledButtonBrightness, disabledButtonBrightness);
				GUILayout.Label(qualityStrings[i], "button_quality_level_disabled");
				GUI.color = Color.white;
			}
		}
		
		if (hasLowMemory) {
			GUI.Label(lowMemoryTextRect, lowMemoryText, "label_low_memory");
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);
		
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		
		// Snapshot taken before the toggles, so the end of the pass can tell whether vegetation
		// density changed.
		int startingDistanceLevel = detailDistanceLevel;
		GUILayout.BeginHorizontal();
		GUILayout.Label("Vegetation Density: ");
		if (GUILayout.Toggle(detailDistanceLevel == 0, "Low", GUILayout.Width(35))) {
			detailDistanceLevel = 0;
		}
		// Negative spacing pulls the next 35-wide toggle left, so the three options sit close
		// together.
		GUILayout.Space(-35);
		if (GUILayout.Toggle(detailDistanceLevel == 1, "Medium", GUILayout.Width(35))) {
			detailDistanceLevel = 1;
		}
		GUILayout.Space(-35);
		if (GUILayout.Toggle(detailDistanceLevel == 2, "High", GUILayout.Width(35))) {
			detailDistanceLevel = 2;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		
		GUILayout.Space(30);
		
		GUILayout.BeginHorizontal();
		shadowsEnabled = GUILayout.Toggle(shadowsEnabled,"Shadows");
		GUILayout.Space(-25);
		if (!GUIScaleManager.IsMobile()) {
			flipSuimonoUvReversal = GUILayout.Toggle(flipSuimonoUvReversal, "Alternate Water Reflection", GUILayout.Width(80));
			GUILayout.Space(50);
		} else {
			GUILayout.Space(-10);
		}
		GUILayout.Label("Frame Rate: ", "quality_menu_frame_rate_label");
		// These toggles change the frame rate at once, not on Done; a rate other than 30 or 60
		// leaves neither selected.
		if (GUILayout.Toggle (Application.targetFrameRate == 30, "30 fps", GUILayout.Width (35))) {
			Application.targetFrameRate = 30;
		}
		GUILayout.Space(-45);
		if (GUILayout.Toggle (Application.targetFrameRate == 60, "60 fps", GUILayout.Width (35))) {
			Application.targetFrameRate = 60;
		}
		GUILayout.Space(-15);
		GUILayout.EndHorizontal();
		GUILayout.Space(buttonVSpace);
		
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		string sliderStyle = GUIScaleManager.IsMobile() ? "horizontal_slider_mobile" : "horizontalslider";
		string sliderThumbStyle = GUIScaleManager.IsMobile() ? "horizontal_slider_thumb_mobile" : "horizontalsliderthumb";
		
		GUILayout.Label("Music Volume:");
		GUILayout.BeginHorizontal();
		GUILayout.Label("Off", GUILayout.Width(40));
		// The slider result goes to newVol and is compared with volumeSetting in the GUI.changed
		// block.
		newVol = GUILayout.HorizontalSlider(volumeSetting, 0f,1f, sliderStyle, sliderThumbStyle, GUILayout.Width(300));
		GUILayout.Label("Full");
		GUILayout.FlexibleSpace();
		if (!Application.isMobilePlatform) {
			useMouseSteering = GUILayout.Toggle (useMouseSteering, "Enable Mouse Steering", GUILayout.Width (90));
			GUILayout.Space(25);
		}
		GUILayout.EndHorizontal();
		GUILayout.Space(buttonVSpace);

		// Game scenes ask WolfWalker whether UsingIOSControls is true; the title scene goes by
		// platform alone.
		if ((applySettings && WolfWalker.singleton.UsingIOSControls()) || (!applySettings && Application.isMobilePlatform)) {
			// IOS uses a joystick, talks about turn SCALE
			GUILayout.Label("Joystick Turning Sensitivity:");
			GUILayout.BeginHorizontal();
			GUILayout.Label("Low", GUILayout.Width(40));
			mobileSteeringSensitivity = GUILayout.HorizontalSlider(mobileSteeringSensitivity, 0f, 1f, sliderStyle, sliderThumbStyle, GUILayout.Width(300));
			GUILayout.Label("High");
		} else {
			GUILayout.Label("Wolf Steering Speed Sensitivity:");
			GUILayout.BeginHorizontal();
			GUILayout.Label("Slow", GUILayout.Width(40));
			// Raw value between minKeyboardTurningSensitivity and maxKeyboardTurningSensitivity,
			// unlike the 0..1 mobile value.
			keyboardTurningSensitivity = GUILayout.HorizontalSlider(keyboardTurningSensitivity, minKeyboardTurningSensitivity, maxKeyboardTurningSensitivity, sliderStyle, sliderThumbStyle, GUILayout.Width(300));
			GUILayout.Label("Fast");
		}
		
		GUILayout.FlexibleSpace(); 
	
		// Resets both sensitivities, whichever slider is visible; nothing is applied or saved
		// until Done.
		if (GUILayout.Button("Reset")) {
			keyboardTurningSensitivity = defaultKeyboardTurningSensitivity;
			mobileSteeringSensitivity = Mathf.InverseLerp(maxJoystickRange, minJoystickRange, defaultJoystickRange);
		}
		GUILayout.EndHorizontal();
		GUILayout.Space(buttonVSpace);
		
		GUILayout.BeginHorizontal();
		// Enables or disables the counter component directly, so the change shows at once.
		fpsCounter.enabled = GUILayout.Toggle (fpsCounter.enabled, "Show FPS");
		GUILayout.Space(15);
		dialogs.showTutorials = GUILayout.Toggle(dialogs.showTutorials, "Show Tutorials");
		if (Application.loadedLevel != 0 && !WolfWalker.singleton.UsingIOSControls()) {
			GUILayout.Space(15);
			// Only offered in game scenes without UsingIOSControls; newShowHUD is copied into
			// showHUD in the GUI.changed block.
			newShowHUD = GUILayout.Toggle(showHUD, "Show HUD");
		}

		if(GlobalState.DoNetworking) {
			GUILayout.Space(15);
			ChatModes.EnableSound = GUILayout.Toggle(ChatModes.EnableSound, "Chat sound");	
		}

		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.Space(buttonVSpace);
		GUILayout.Space(5);

		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		GUILayout.Space(difficultyLabelShiftDown);
		GUILayout.Label("Difficulty Level:");
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.Space(spaceLeftOfDifficultyButtons);
		for (int difficulty = 0; difficulty < difficultyNames.Length; difficulty++) {
			// The lowest difficulty reached gets its own style, which the label below explains as
			// a white outline.
			if (GUILayout.Toggle(GlobalStated.DifficultyLevel == difficulty,
			                     difficultyNames[difficulty],
			                     difficulty == GlobalStated.LowestDifficultyLevel ? "button_difficulty_level_lowest" : "button_quality_level",
			                     GUILayout.Width(difficultyButtonWidth),
								 GUILayout.Height(difficultyButtonHeight))) {
				GlobalStated.DifficultyLevel = difficulty;
			}
			// Adds a gap only after the first two buttons.
			if (difficulty < 2) {
				GUILayout.Space(gapBetweenDifficultyButtons);
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.Space(-25);
		GUILayout.BeginHorizontal();
		GUILayout.Space(104);
		GUILayout.Label("White outline indicates the lowest difficulty you have selected in this game.", "label_upper_left_trebuchet_14");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Return on key-up also confirms; Use() consumes the event so nothing else handles it this
		// frame.
		if (GUILayout.Button("Done") || Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp) {
			Event.current.Use();

			// Pushes the sensitivities into the live controls with the same mappings as SetWolf.
			if (applySettings) {
				playerControl.SetKeyboardRotationSensitivity(keyboardTurningSensitivity);
				if (joystick != null) {
					joystick.dragDeltaMagnitudeMaxPixels = Mathf.Lerp(maxJoystickRange, minJoystickRange, mobileSteeringSensitivity);
				}
				playerControl.MobileRotationSpeed = Mathf.Lerp(minMobileRotationSpeed, maxMobileRotationSpeed, mobileSteeringSensitivity);
			}
			PlayerPrefs.SetFloat("Keyboard Turning Sensitivity", keyboardTurningSensitivity);
			PlayerPrefs.SetFloat("Mobile Steering Sensitivity", mobileSteeringSensitivity);
			// Skips saving when music was forced to 0 for disabled chat and the slider was never
			// moved, so the stored volume is kept.
			if (!GlobalState.DoNetworking || ChatModes.GetPrimaryChat() != ChatMode.Disabled || volumeModified) {
				PlayerPrefs.SetFloat("Music Volume", volumeSetting);
			}
			// "" + bool yields "True"/"False", the form LoadPlayerPrefs compares against.
			PlayerPrefs.SetString("Show FPS", "" + fpsCounter.enabled);

			PlayerPrefs.SetString("Enable Shadows", "" + shadowsEnabled);
			PlayerPrefs.SetString("Flip Suimono UV Reversal", "" + flipSuimonoUvReversal);
			PlayerPrefs.SetString("Use Mouse Steering", "" + useMouseSteering);
			PlayerPrefs.SetInt("Target Frame Rate", Application.targetFrameRate);
			PlayerPrefs.SetString("Enable Fancy Water", "" + waterEnabled);
			PlayerPrefs.SetString("Show Tutorials", "" + dialogs.TutorialsOn());
			PlayerPrefs.SetInt("Enable Chat Sound", ChatModes.EnableSound ? 1 : 0);

			// Saved only when it changed. In a game, LowestDifficultyLevel can only go down; on
			// the title a flag is set instead.
			if (PlayerPrefs.GetInt("Difficulty Level") != GlobalStated.DifficultyLevel) {
				PlayerPrefs.SetInt("Difficulty Level", GlobalStated.DifficultyLevel);
				if (applySettings) {
					GlobalStated.LowestDifficultyLevel = Mathf.Min(GlobalStated.LowestDifficultyLevel, GlobalStated.DifficultyLevel);
				} else {
					GlobalStated.IgnoreNextDifficultyChangeIfLoaded = true;
				}
			}

			PlayerPrefs.SetInt("Detail Distance Level", detailDistanceLevel);
			// Reapplies the tutorial setting through ShowTutorials after the toggle wrote
			// showTutorials directly.
			dialogs.ShowTutorials(dialogs.TutorialsOn());
			// Disabling hides the window; control returns to OptionsMenu in a game or to the
			// Splash GUI on the title.
			enabled = false;
			if (applySettings) {
				mainMenu.childOpen = false;
				mainMenu.enabled = true;
			} else {
				splash.ToggleGUI(true);
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(5);
		
		// GUI.changed is set by any control edited this pass, so the checks below run after every
		// edit.
		if (GUI.changed) {
			if (newShowHUD != showHUD) 
			{
				if (applySettings && newShowHUD) 
				{
					// Sets hudWasOn on OptionsMenu when the HUD is switched on in a game.
					mainMenu.hudWasOn = true;
				}
				showHUD = newShowHUD;
			}
		
			// Volume applies live while dragging, to MusicFSM in a game or to titleMusicSource on
			// the title.
			if (newVol != volumeSetting)
			{
				volumeModified = true;
				if (applySettings) {
					volumeControl.SetVolume(newVol);
				} else {
					titleMusicSource.SetVolume(newVol);
				}
				volumeSetting = newVol;
			}
			
			// landscape detail changed
			if (detailDistanceLevel != startingDistanceLevel && applySettings) {
				lqm.SetDetailDistanceLevel(detailDistanceLevel);
			}
			
			// Reapplies quality when the mapped Unity level differs from the active one or density
			// changed, and saves ourQualitySetting right away rather than on Done.
			if ((int)unityQualitySetting != QualitySettings.GetQualityLevel() ||
				detailDistanceLevel != startingDistanceLevel) {
				
				QualitySettings.SetQualityLevel((int)unityQualitySetting);
				PlayerPrefs.SetInt("qualitySetting", (int)ourQualitySetting);
				// Forces shadows off when the new level is listed in defaultToNoShadowsOn; the
				// Shadows toggle can turn them back on.
				if (Array.IndexOf(defaultToNoShadowsOn, unityQualitySetting) != -1)
				{
					shadowsEnabled = false;
				}
				
				if (applySettings) {
					SettingsByQualityLevel();
				}
				// Subscribers are notified after QualitySettings and, in a game, the landscape
				// have been updated.
				if (QualityLevelChanged != null) { QualityLevelChanged(); }
			}
			// Water modes changed? Can't check, but user may have changed fancy water so always check.
			if (applySettings) {
				// The water index comes from the landscape manager's currentQualityLevel.
				SetWaterByIndex(GetIndexByQualityLevel());
				lqm.EnableShadows(shadowsEnabled);
				// Flip changed
				if (lqm.FlipSuimonoUvReversal != flipSuimonoUvReversal) {
					lqm.FlipSuimonoUvReversal = flipSuimonoUvReversal;
				}
			}
 		}
	}

	/// <summary>
	/// Indicates to scripts attached to the game object the choice about using mouse steering
	/// </summary>
	public bool UseMouseSteering
	{
		get { return useMouseSteering; }
	}
	
	public void SettingsByQualityLevel()
	{
		// Uses Unity's active quality index as the landscape index, and the same index then picks
		// the water mode.
		SetLandscapeQualityByIndex(QualitySettings.GetQualityLevel());
	}

	public int GetIndexByQualityLevel()
	{
		// Looks up the manager first; lqm is dereferenced straight after the lookup.
		CheckForLQM();
		return (int)lqm.currentQualityLevel;
	}
	
	public void SetLandscapeQualityByIndex(int index)
	{
		CheckForLQM();
		lqm.SetQualityByIndex(index);
		
		SetWaterByIndex(index);
	}

	public void CheckForLQM() 
	{
		// Caches the first LandscapeQualityManager found; if none exists lqm stays null and the
		// search is repeated on the next call.
		if (lqm == null) {
			lqm = FindObjectOfType(typeof(LandscapeQualityManager)) as LandscapeQualityManager;
		}
	}
	
	public void SetWaterByIndex(int index)
	{
		// With waterEnabled, the index picks from waterModes (default array: 0 to 3 give 0, 4
		// gives 1, 5 gives 2); otherwise the result is 0. index must be below waterModes.Length.
		int waterIndex = waterEnabled ? waterModes[index] : 0;
	}
}
