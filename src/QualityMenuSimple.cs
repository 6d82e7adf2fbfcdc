/*
 * Applies one of six graphics presets to the main camera, the scene's terrain, a WaterManager and
 * a sun light, and shows an in-game window for changing them. Each public array holds one value
 * per level and is indexed by casting Unity's QualityLevel enum (Fastest = 0 through Fantastic =
 * 5), so every array must keep six entries in that order. Start finds the terrain and water
 * manager, restores the saved shadow choice and applies the current level. The window then edits
 * the level, two distances and the shadow toggle, and applies changes only when GUI.changed is
 * set.
 */
using UnityEngine;

public class QualityMenuSimple : MonoBehaviour {

	/// <summary>
	/// Per-level camera far clip distance; the last entry is also the top of the draw distance
	/// slider. For example, at Good (index 3) the camera sees 1500, trees draw to 1500, billboards
	/// start at 50 and grass draws to 50.
	/// </summary>
	public float[] drawDistances = new float[] {500f, 800f, 1000f, 1500f, 2000f, 3000f};
	public float[] treeDrawDistances = new float[] {250f, 500f, 1000f, 1500f, 2000f, 2000f};
	public float[] treeFadeLengths = new float[] {0f, 2f, 5f, 10f, 15f, 20f};
	public float[] treeBillboardDistances = new float[] {0f, 20f, 35f, 50f, 75f, 100f};
	public float[] detailDrawDistances = new float[] {0f, 10f, 25f, 50f, 75f, 100f};
	public float[] splatDrawDistances = new float[] {2f, 10f, 20f, 50f, 150f, 300f};
	public int[] maxTreeCounts = new int[] {10, 25, 50, 75, 100, 200};
	public float[] pixelErrors = new float[] {80f, 60f, 40f, 20f, 10f, 5f};
	public int windowWidth = 500;
	public int windowHeight = 300;
	/// <summary>
	/// Start replaces this with a windowWidth by windowHeight rectangle centred on the screen; a
	/// 1280 by 720 screen gives x 390 and y 210.
	/// </summary>
	private Rect windowRect = new Rect(20, 20, 500, 300);
	public int buttonHeight = 26;
	public int buttonVSpace = 7;
	public bool[] waterAnimations = new bool[] {false, false, false, false, true, true};
	public bool[] waterAlwayRenders = new bool[] {false, false, false, true, true, true};
	public bool[] waterIsFlat = new bool[] {true, true, false, false, false, false};
	/// <summary>
	/// The four water arrays are passed together, in this argument order, to
	/// WaterManager.SetWaterMode for the chosen level.
	/// </summary>
	public int[] waterModes = new int[] {0, 0, 0, 0, 1, 2};
	public Texture2D lightMap;
	public Texture2D lightMapTreeShadows;
	private Terrain theTerrain;
	private WaterManager waterMgr;
	public MouseLook looker;
	public bool doGUIStuff;
	
	/// <summary>
	/// Toolbar labels must sit in QualityLevel order, so that the clicked button index can be cast
	/// straight back to a level.
	/// </summary>
	private string[] qualityStrings = new string[] { "Fastest" , "Fast" , "Simple", "Good" , "Beautiful" , "Fantastic"  };
	
	private int userQualitySetting = (int) QualitySettings.currentLevel;
	private float drawDist;
	private float detailDist;
	public bool shadowsEnabled;
	public GameObject sunLight;

	public void Start()
	{
		waterMgr = FindObjectOfType(typeof(WaterManager)) as WaterManager;
		theTerrain = FindObjectOfType(typeof(Terrain)) as Terrain;
		windowRect = new Rect( (Screen.width - windowWidth)/2, (Screen.height - windowHeight)/2, windowWidth, windowHeight );
		
		// The shadow choice is stored as the text of a bool ("True" or "False"), and anything
		// else, including a missing key, reads as off.
		string s = PlayerPrefs.GetString("Enable Shadows", "False");
		
		if(s == "True")
			shadowsEnabled = true;
		else
			shadowsEnabled = false;
		
		GameObject cam = GameObject.Find("Main Camera");
		
		// SetShadows runs after the preset, so the saved flag is what stays in effect at startup
		// at any level.
		SettingsByQualityLevel();
		SetShadows(shadowsEnabled);
	}
	
	public void Update()
	{
		// The Options button toggles the window, and OnGUI draws it only while doGUIStuff is true.
		if(Input.GetButtonUp("Options"))
		{
			doGUIStuff = !doGUIStuff;
		}	
	}

	public void OnGUI(){
		if(doGUIStuff){
			// Window id 6 must match the check in WindowFunction, which ignores any other id;
			// focusing and raising it every frame keeps it in front.
			windowRect = GUI.Window (6, windowRect, WindowFunction, "Game Settings");
			GUI.FocusWindow(6);
			GUI.BringWindowToFront(6);
		}
	}
	public void WindowFunction(int windowID){
		if(windowID != 6)
			return;
		GUILayout.Space ( 30 );
				
		// Toolbar shows the live level and returns the clicked index, which is applied only in the
		// GUI.changed block after the rest of the window is laid out.
		userQualitySetting = GUILayout.Toolbar ((int) QualitySettings.currentLevel, qualityStrings);
		GUILayout.Space ( buttonVSpace );
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();

		GUILayout.Label("Terrain & Tree Draw Distance: " + Mathf.Round(Camera.main.farClipPlane) + "m");
		GUILayout.BeginHorizontal();
		GUILayout.Label("Near");
		// The slider runs from 100 to the Fantastic distance of 3000 and starts at the camera's
		// current far plane, so it shows whatever the last preset or slider set.
		drawDist = GUILayout.HorizontalSlider(Camera.main.farClipPlane, 100f, drawDistances[(int) QualityLevel.Fantastic], GUILayout.Width(225));
		GUILayout.Label("Far");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space (buttonVSpace);
		GUILayout.Label("Grass Draw Distance: " + Mathf.Round(theTerrain.detailObjectDistance) + "m");
		GUILayout.BeginHorizontal();
		GUILayout.Label("Near");
		detailDist = GUILayout.HorizontalSlider(theTerrain.detailObjectDistance, 0f, detailDrawDistances[(int) QualityLevel.Fantastic], GUILayout.Width(225));
		GUILayout.Label("Far");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();

		// The shadow toggle is offered only at Good, Beautiful and Fantastic. At lower levels the
		// flag is reset to false on every draw, so moving up from a low level starts with shadows
		// off, and Done saves "False".
		if(QualitySettings.currentLevel == QualityLevel.Good || QualitySettings.currentLevel == QualityLevel.Beautiful || QualitySettings.currentLevel == QualityLevel.Fantastic)
		{
			shadowsEnabled = GUILayout.Toggle(shadowsEnabled, "Enable Shadows");
		}else
		{
			shadowsEnabled = false;
		}

		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space ( buttonVSpace );
		
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		// Return also closes the window, but only on its key-up event; only the shadow flag is
		// stored in PlayerPrefs here.
		if( GUILayout.Button ("Done", GUILayout.Width( 60f )) || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))
		{
			PlayerPrefs.SetString("Enable Shadows", ""+shadowsEnabled);
			doGUIStuff = false;
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space ( 5 );
		
		
		// Any control edit sets GUI.changed, so every value is reapplied together, and each block
		// compares against the live value to skip settings that did not move.
		if(GUI.changed)
		{
			SetShadows(shadowsEnabled);
			
			// Unlike the presets, which take tree distance from treeDrawDistances, the slider puts
			// trees at the camera distance.
			if(drawDist != Camera.main.farClipPlane)
			{
				Camera.main.farClipPlane = drawDist;
				theTerrain.treeDistance = drawDist;
			}
			if(detailDist != theTerrain.detailObjectDistance)
			{
				theTerrain.detailObjectDistance = detailDist;
			}
			
			// Switching level runs SettingsByQualityLevel, which overwrites both slider distances
			// and the shadow state with that level's values.
			if(userQualitySetting != (int) QualitySettings.currentLevel)
			{
				QualitySettings.currentLevel = (QualityLevel)userQualitySetting;
				SettingsByQualityLevel();
			}	
		}
	}
	
	/// <summary>
	/// Each case reads the arrays at its own level index and pushes the values to the camera,
	/// terrain and water manager. Fastest and Fast use heightmap LOD 1, while the higher levels use
	/// 0. The three lowest levels turn shadows off, and the three highest apply shadowsEnabled. A
	/// Terrain, a WaterManager and Camera.main must exist.
	/// </summary>
	public void SettingsByQualityLevel(){
		switch( QualitySettings.currentLevel )
		{
			
		case QualityLevel.Fastest:
			Camera.main.farClipPlane = drawDistances[ (int) QualityLevel.Fastest ];
			theTerrain.treeDistance = treeDrawDistances[ (int) QualityLevel.Fastest ];
			theTerrain.treeBillboardDistance = treeBillboardDistances[ (int) QualityLevel.Fastest ];
			theTerrain.treeCrossFadeLength = treeFadeLengths[ (int) QualityLevel.Fastest ];
			theTerrain.detailObjectDistance = detailDrawDistances[(int) QualityLevel.Fastest];
			theTerrain.basemapDistance = splatDrawDistances[(int) QualityLevel.Fastest];
			theTerrain.heightmapMaximumLOD = 1;
			theTerrain.heightmapPixelError = pixelErrors[(int) QualityLevel.Fastest];
			theTerrain.treeMaximumFullLODCount = maxTreeCounts[(int) QualityLevel.Fastest];
			SetShadows(false);
			waterMgr.SetWaterMode(waterModes[(int) QualityLevel.Fastest], waterAnimations[(int) QualityLevel.Fastest], waterAlwayRenders[(int) QualityLevel.Fastest], waterIsFlat[(int) QualityLevel.Fastest]);
			break;
		case QualityLevel.Fast:
			Camera.main.farClipPlane = drawDistances[ (int) QualityLevel.Fast ];
			theTerrain.treeDistance = treeDrawDistances[ (int) QualityLevel.Fast ];
			theTerrain.treeBillboardDistance = treeBillboardDistances[ (int) QualityLevel.Fast ];
			theTerrain.treeCrossFadeLength = treeFadeLengths[ (int) QualityLevel.Fast ];
			theTerrain.detailObjectDistance = detailDrawDistances[(int) QualityLevel.Fast];
			theTerrain.basemapDistance = splatDrawDistances[(int) QualityLevel.Fast];
			theTerrain.heightmapMaximumLOD = 1;
			theTerrain.heightmapPixelError = pixelErrors[(int) QualityLevel.Fast];
			theTerrain.treeMaximumFullLODCount = maxTreeCounts[(int) QualityLevel.Fast];
			SetShadows(false);
			waterMgr.SetWaterMode(waterModes[(int) QualityLevel.Fast], waterAnimations[(int) QualityLevel.Fast], waterAlwayRenders[(int) QualityLevel.Fast], waterIsFlat[(int) QualityLevel.Fast]);
			break;
		case QualityLevel.Simple:
			Camera.main.farClipPlane = drawDistances[ (int) QualityLevel.Simple ];
			theTerrain.treeDistance = treeDrawDistances[ (int) QualityLevel.Simple ];
			theTerrain.treeBillboardDistance = treeBillboardDistances[ (int) QualityLevel.Simple ];
			theTerrain.treeCrossFadeLength = treeFadeLengths[ (int) QualityLevel.Simple ];
			theTerrain.detailObjectDistance = detailDrawDistances[(int) QualityLevel.Simple];
			theTerrain.basemapDistance = splatDrawDistances[(int) QualityLevel.Simple];
			theTerrain.heightmapMaximumLOD = 0;
			theTerrain.heightmapPixelError = pixelErrors[(int) QualityLevel.Simple];
			theTerrain.treeMaximumFullLODCount = maxTreeCounts[(int) QualityLevel.Simple];
			waterMgr.SetWaterMode(waterModes[(int) QualityLevel.Simple], waterAnimations[(int) QualityLevel.Simple], waterAlwayRenders[(int) QualityLevel.Simple], waterIsFlat[(int) QualityLevel.Simple]);
			SetShadows(false);
			break;
		case QualityLevel.Good:
			Camera.main.farClipPlane = drawDistances[ (int) QualityLevel.Good ];
			theTerrain.treeDistance = treeDrawDistances[ (int) QualityLevel.Good ];
			theTerrain.treeBillboardDistance = treeBillboardDistances[ (int) QualityLevel.Good ];
			theTerrain.treeCrossFadeLength = treeFadeLengths[ (int) QualityLevel.Good ];
			theTerrain.detailObjectDistance = detailDrawDistances[(int) QualityLevel.Good];
			theTerrain.basemapDistance = splatDrawDistances[(int) QualityLevel.Good];
			theTerrain.heightmapPixelError = pixelErrors[(int) QualityLevel.Good];
			theTerrain.treeMaximumFullLODCount = maxTreeCounts[(int) QualityLevel.Good];
			theTerrain.heightmapMaximumLOD = 0;
			waterMgr.SetWaterMode(waterModes[(int) QualityLevel.Good], waterAnimations[(int) QualityLevel.Good], waterAlwayRenders[(int) QualityLevel.Good], waterIsFlat[(int) QualityLevel.Good]);
			SetShadows(shadowsEnabled);
			break;
		case QualityLevel.Beautiful:
			Camera.main.farClipPlane = drawDistances[ (int) QualityLevel.Beautiful ];
			theTerrain.treeDistance = treeDrawDistances[ (int) QualityLevel.Beautiful ];
			theTerrain.treeBillboardDistance = treeBillboardDistances[ (int) QualityLevel.Beautiful ];
			theTerrain.treeCrossFadeLength = treeFadeLengths[ (int) QualityLevel.Beautiful ];
			theTerrain.detailObjectDistance = detailDrawDistances[(int) QualityLevel.Beautiful];
			theTerrain.basemapDistance = splatDrawDistances[(int) QualityLevel.Beautiful];
			theTerrain.heightmapPixelError = pixelErrors[(int) QualityLevel.Beautiful];
			theTerrain.treeMaximumFullLODCount = maxTreeCounts[(int) QualityLevel.Beautiful];
			theTerrain.heightmapMaximumLOD = 0;
			waterMgr.SetWaterMode(waterModes[(int) QualityLevel.Beautiful], waterAnimations[(int) QualityLevel.Beautiful], waterAlwayRenders[(int) QualityLevel.Beautiful], waterIsFlat[(int) QualityLevel.Beautiful]);
			SetShadows(shadowsEnabled);
			break;
		case QualityLevel.Fantastic:
			Camera.main.farClipPlane = drawDistances[ (int) QualityLevel.Fantastic ];
			theTerrain.treeDistance = treeDrawDistances[ (int) QualityLevel.Fantastic ];
			theTerrain.treeBillboardDistance = treeBillboardDistances[ (int) QualityLevel.Fantastic ];
			theTerrain.treeCrossFadeLength = treeFadeLengths[ (int) QualityLevel.Fantastic ];
			theTerrain.detailObjectDistance = detailDrawDistances[(int) QualityLevel.Fantastic];
			theTerrain.basemapDistance = splatDrawDistances[(int) QualityLevel.Fantastic];
			theTerrain.heightmapPixelError = pixelErrors[(int) QualityLevel.Fantastic];
			theTerrain.treeMaximumFullLODCount = maxTreeCounts[(int) QualityLevel.Fantastic];
			theTerrain.heightmapMaximumLOD = 0;
			waterMgr.SetWaterMode(waterModes[(int) QualityLevel.Fantastic], waterAnimations[(int) QualityLevel.Fantastic], waterAlwayRenders[(int) QualityLevel.Fantastic], waterIsFlat[(int) QualityLevel.Fantastic]);
			SetShadows(shadowsEnabled);
			break;
		}
	}
	/// <summary>
	/// Switches terrain shadow casting and the sun's shadows together: on means soft shadows with
	/// per-pixel lighting, off means no shadows with per-vertex lighting. sunLight must carry a
	/// Light component.
	/// </summary>
	public void SetShadows(bool flag){
		Light mLight = sunLight.GetComponent<Light>();
		if(flag){
			theTerrain.castShadows = true;
			mLight.shadows = LightShadows.Soft;
			mLight.renderMode = LightRenderMode.ForcePixel;
		}
		else {
			theTerrain.castShadows = false;
			mLight.shadows = LightShadows.None;
			mLight.renderMode = LightRenderMode.ForceVertex;
		}
	}
}
