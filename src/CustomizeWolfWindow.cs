/*
 * Runs the wolf selection screen, an immediate-mode GUI window where the player builds a new wolf
 * or picks, modifies or deletes a saved one, then continues into single-player or multiplayer.
 * ToggleGUI opens and closes it, OnGUI draws the main window and any confirmation dialog, and
 * WindowFunction sends each pass to either the new-wolf panels or the saved-wolf panels. The
 * drawing methods read the wolf currently held in LoadSaveGame.wolfDataFacade and write the
 * player's choices into the pending "new" fields. When a control changes, UpdateNewWolfValues
 * copies those fields back into that wolf, rebalances the three stats and refreshes the 3D preview
 * through UpdateWolfPreview. The unsaved new wolf lives in newWolfDataFacade and is swapped back
 * in whenever the Create tab is chosen, so its edits survive browsing saved wolves.
 */
using UnityEngine;
using System.IO;

public class CustomizeWolfWindow : MonoBehaviour
{
	/// <summary>
	/// Found on the "Logo" object in Start. Go Back returns to this window or to splash, depending
	/// on isMultiplayer.
	/// </summary>
	private MultiplayerWindow multiplayer;
	private RulesGUI rulesGUI;
	
	private WolfPreview wolfPreview;
	/// <summary>
	/// Only one of wolfCamera and scarCamera is on while the window is open. UpdateNewWolfValues
	/// picks one from the chosen pelt's useScarCamera flag.
	/// </summary>
	public Camera wolfCamera;
	public Camera scarCamera;
	public Camera titleCamera;
	public GameObject wolfPreviewPlane;
	
	/// <summary>
	/// Visibility flag flipped by ToggleGUI. It gates all drawing, the blink countdown and touch
	/// scrolling.
	/// </summary>
	private bool doGUIStuff;
	/// <summary>
	/// Chooses the Go Back target and the step after Continue. It also forces name filtering and
	/// stops sex from changing the wolf's size.
	/// </summary>
	public bool isMultiplayer;
	
	/// <summary>
	/// Window size in GUI units. Start centres the window using half these values (980 / 2 = 490 is
	/// taken from half the GUI width) and then shifts it down by windowYOffset.
	/// </summary>
	public int windowWidth = 980;
	public int windowHeight = 750;
	public int windowYOffset = 3;
	/// <summary>
	/// Columns in the Body tab grid. For example, 7 extras at 3 per row are laid out as rows of 3,
	/// 3 and 1.
	/// </summary>
	public int bodyExtrasPerRow = 3;
	
	/// <summary>
	/// Indexed by bodyExtraIndex. The selected entry's three stat modifiers are copied onto the
	/// wolf when it is chosen.
	/// </summary>
	public BodyExtraEntry[] bodyExtras;
	
	public float totalBonus = 1.5f;
	public float spaceOnTop;
	
	public Vector2 mainTabSize;
	public float spaceBetweenTabs;
	
	public float leftPanelWidth;
	public float leftPanelHeadingHeight;
	public float spaceLeftOfLeftPanelHeading;
	public float spaceLeftOfLeftTabButtons;
	public Vector2 leftTabButtonSize;
	public float spaceBetweenLeftTabButtons;
	
	public float spaceLeftOfBrownBackground;
	public float spaceRightOfBrownBackground;
	public float spaceAboveBrownBackground;
	
	/// <summary>
	/// Assigned back from GUI.Window on every pass so a dragged window keeps its place. It is also
	/// handed to MobileScrolling as the frame of the saved-wolves list.
	/// </summary>
	private Rect aspectRatioAdjustedRect;
	
	public Vector2 nameFieldSize;
	public float spaceBetweenNameFieldAndSexButtons;
	public Vector2 sexButtonSize;
	public float spaceBetweenSexButtons;
	
	public Vector2 peltIconSize;
	public float horizontalSpaceBetweenPeltIcons;
	public float spaceAbovePeltIcons;
	public float spaceLeftOfPeltIcons;
	public float peltPackageLabelHeight;
	public float verticalSpaceBetweenPeltIcons;
	
	public float spaceBetweenPeltIconsAndSliders;
	public Vector2 tintSliderSize;
	public float spaceLeftOfTintSliders;
	public float spaceBetweenTintSliders;
	public float brownBackgroundBelowTint;
	
	public float spaceAboveStatSliders;
	public Vector2 statSliderSize;
	public float spaceBetweenStatSliders;
	public Vector2 resetStatsButtonSize;
	public float spaceAboveResetStatsButton;
	public float brownBackgroundBelowStats;
	public float gapInBrownBackgroundBelowStats;
	
	private string[] sexStrings = new string[] {"Male", "Female"};
	public float spaceAboveHowlButtons;
	public float spaceLeftOfHowlLabel;
	public float howlLabelWidth;
	public float howlLabelHeight;
	public float spaceBetweenHowlLabelAndButtons;
	public float howlButtonWidth;
	public float howlButtonHeight;
	public float verticalSpaceBetweenHowlButtons;
	public float horizontalSpaceBetweenHowlButtons;
	public float brownBackgroundBelowHowls;
	
	public float spaceAboveBodyExtras;
	public float spaceLeftOfBodyExtras;
	public float bodyExtraButtonWidth;
	public float bodyExtraButtonHeight;
	public float verticalSpaceBetweenBodyExtras;
	public float horizontalSpaceBetweenBodyExtras;
	public float spaceBetweenBodyExtraNameAndButton;
	public float brownBackgroundBelowBodyExtras;
	
	public float savedWolvesScrollViewWidth;
	public float savedWolvesScrollViewHeight;
	public Rect scrollViewTouchArea;
	public Vector2 savedButtonSize;
	public float spaceLeftOfSavedButtons;
	public float spaceBetweenSavedButtons;
	
	public float spaceBelowCancelAndOK;
	public float spaceBetweenCancelAndOK;
	public float spaceBelowDelete;
	public float spaceBetweenModifyAndOtherButtons;
	public float spaceBetweenModifyAndDelete;
	
	/// <summary>
	/// Applied through GUI.color to locked pelts and extras, then reset to white so later controls
	/// draw normally.
	/// </summary>
	public Color lockedPeltTint;
	public Texture2D lockImage;
	
	/// <summary>
	/// The in-progress new wolf. Comparing it by reference with LoadSaveGame.wolfDataFacade tells
	/// whether the new wolf or a saved one is the one being edited.
	/// </summary>
	private WolfDataFacade newWolfDataFacade;
	
	private Splash splash;
	
	/// <summary>
	/// 0 is the Create New Wolf tab and 1 is the saved-wolves list.
	/// </summary>
	private int mainTab;
	/// <summary>
	/// On tab 1, switches the saved wolf into the editing panels. Its name is then shown as a label
	/// instead of a text field.
	/// </summary>
	private bool modifyingSavedWolf;
	/// <summary>
	/// 0 selects Coat, 1 selects Abilities and 2 selects Body in the left editing panel.
	/// </summary>
	private int leftPanelTab;
	public float spinSpeedScale = 1f;
	public bool spin = true;
	/// <summary>
	/// Subtracted from the wolf's size in single-player only, chosen by the selected sex.
	/// </summary>
	public float maleScale;
	public float femaleScale = 0.1f;
	
	private float statScale = 1f;
	private float sexScale;
	/// <summary>
	/// The pending "new" values are written by the drawing methods each pass. UpdateNewWolfValues
	/// later compares them with the wolf and applies any that differ.
	/// </summary>
	private int newPeltPackageIndex;
	private int newPeltIndexInPackage;
	private int newHowlIndex;
	private int newBodyExtraIndex;
	private Sex newSex;
	private Color newGrayColor;
	private Color newTintColor;
	/// <summary>
	/// Starting coat and stats for a fresh wolf. The three stats start at 0.5 each, a total of 1.5.
	/// </summary>
	private float newGray = 25f;
	private float newTint = 50f;
	private float newStrength = 0.5f;
	private float newStamina = 0.5f;
	private float newSpeed = 0.5f;
	private float newScale = 1f;
	/// <summary>
	/// newWolfName keeps the name typed for the new wolf. wolfName is whatever name is currently
	/// shown, which may be a saved wolf's name.
	/// </summary>
	private string newWolfName;
	private string wolfName = string.Empty;
	private bool sexChanged;
	
	private string btnText;
	private string saveString = string.Empty;
	private string focusedControlName = string.Empty;
	
	/// <summary>
	/// Refreshed when the window opens and after a deletion.
	/// </summary>
	private string[] savedWolfNames;
	/// <summary>
	/// A value of -1 means nothing is picked yet. The saved list treats -1 as the first entry and
	/// loads that wolf on its first pass.
	/// </summary>
	private int selectedSavedWolf = -1;
	private Vector2 savedWolvesScrollPosition = Vector2.zero;
	
	public AudioClip blinkSound;
	/// <summary>
	/// A rejected name makes the name field blink. Each blink lasts nameBlinkDuration seconds, and
	/// nameBlinkRepeats is the number of times the field disappears.
	/// </summary>
	public float nameBlinkDuration = .5f;
	public int nameBlinkRepeats = 3;
	/// <summary>
	/// Longer typed names are cut to this many characters.
	/// </summary>
	public const int maxNameLength = 11;
	
	/// <summary>
	/// Counts down in Update using unscaled time. It is positive only while a blink is running.
	/// </summary>
	private float nameBlinkTimer;
	
	private int levelToLoad;
	
	/// <summary>
	/// When both the delete flag and a purchase flag are set, OnGUI shows only the delete dialog.
	/// </summary>
	private bool areYouSure;
	
	private bool areYouSurePeltPurchase;
	private bool areYouSureBodyPurchase;
	
	private Rect areYouSureRect;
	
	private IAPScreen iapScreen;
	
	/// <summary>
	/// Both preview cameras stay off until ToggleGUI opens the window.
	/// </summary>
	public void Start()
	{	
		wolfCamera.enabled = false;
		scarCamera.enabled = false;
		Time.timeScale = 1f;
		
		// Depends on scene objects named "Logo" and "rules" carrying these components.
		multiplayer = GameObject.Find("Logo").GetComponent(typeof(MultiplayerWindow)) as MultiplayerWindow;
		splash = GameObject.Find("Logo").GetComponent(typeof(Splash)) as Splash;
		rulesGUI = GameObject.Find("rules").GetComponent(typeof(RulesGUI)) as RulesGUI;
		
		// Centres the window in the scaled GUI space, using the same phone or tablet choice that
		// OnGUI uses for its matrix.
		aspectRatioAdjustedRect = new Rect(GUIScaleManager.GetGUIWidth(!GUIScaleManager.IsPhone()) / 2 - windowWidth / 2, GUIScaleManager.GetGUIHeight(!GUIScaleManager.IsPhone()) / 2 - windowHeight / 2 + windowYOffset, windowWidth, windowHeight);
		
		wolfPreview = FindObjectOfType(typeof(WolfPreview)) as WolfPreview;
		wolfPreview.CheckBodyExtraOrder(bodyExtras);
		
		// The preview plane is hidden until the window opens. Its x, y position and its scale are
		// multiplied by the GUI scale so it lines up with the scaled window, while z stays
		// unchanged.
		wolfPreviewPlane.SetActive(false);
		float scaleMultiplier = GUIScaleManager.GetScaleMultiplier(!GUIScaleManager.IsPhone());
		wolfPreviewPlane.transform.localPosition = new Vector3(wolfPreviewPlane.transform.localPosition.x * scaleMultiplier, wolfPreviewPlane.transform.localPosition.y * scaleMultiplier, wolfPreviewPlane.transform.localPosition.z);
		wolfPreviewPlane.transform.localScale *= scaleMultiplier;
		
		// Seeds the new wolf with the defaults above. The stat total is 1.5, the most that
		// ReadNewValuesFromWolfData accepts before it resets the stats.
		newWolfDataFacade = WolfDataFacade.NewWolf(string.Empty);
		newWolfDataFacade.graySelection = newGray;
		newWolfDataFacade.tintSelection = newTint;
		newWolfDataFacade.strength = newStrength;
		newWolfDataFacade.stamina = newStamina;
		newWolfDataFacade.speed = newSpeed;
		newWolfDataFacade.experience = 0;
		newWolfDataFacade.stats = new SaveGameFacade.WolfStats();
		
		newWolfName = "Wolf";
		// A 400 x 120 dialog placed around the centre of the GUI space. It is shared by the delete
		// and purchase prompts.
		areYouSureRect = new Rect(GUIScaleManager.GetGUIWidth(!GUIScaleManager.IsPhone()) / 2 - 200, GUIScaleManager.GetGUIHeight(!GUIScaleManager.IsPhone()) / 2 - 50, 400, 120);
		
		iapScreen = FindObjectOfType(typeof(IAPScreen)) as IAPScreen;
	}
	
	/// <summary>
	/// Opens or closes the window, the main camera and the preview plane together. On opening with
	/// saved wolves, it starts on the saved tab with no selection. Without saved wolves, it makes
	/// the new wolf current on the Create tab.
	/// </summary>
	public void ToggleGUI()
	{
		doGUIStuff = !doGUIStuff;
		wolfCamera.enabled = doGUIStuff;
		scarCamera.enabled = false;
		wolfPreviewPlane.SetActive(doGUIStuff);
		
		if (doGUIStuff)
		{
			// Reloaded on every opening so wolves saved or deleted elsewhere appear.
			savedWolfNames = LoadSaveGame.GetWolfNames();
			if (savedWolfNames.Length > 0)
			{
				mainTab = 1;
				selectedSavedWolf = -1;
			}
			else
			{
				mainTab = 0;
				wolfName = newWolfName;
				LoadSaveGame.wolfDataFacade = newWolfDataFacade;
				// ReadNewValuesFromWolfData must run first so the pending fields mirror the wolf.
				// Otherwise UpdateNewWolfValues would write stale pending values over it.
				ReadNewValuesFromWolfData();
				UpdateNewWolfValues();
				UpdateWolfPreview();
			}
		}
	}
	
	public void Update()
	{
		if (doGUIStuff)
		{
			// Unscaled time keeps the blink running even if the time scale changes.
			nameBlinkTimer -= Time.unscaledDeltaTime;
			savedWolvesScrollPosition = MobileScrolling.UpdateMobileScrolling(savedWolvesScrollPosition);
		}
	}
	
	/// <summary>
	/// Spins this object around its vertical axis by spinSpeedScale degrees per second. It runs
	/// whether or not the window is shown.
	/// </summary>
	public void FixedUpdate()
	{
		if (spin)
		{
			transform.Rotate(Vector3.up * Time.fixedDeltaTime * spinSpeedScale);
		}
	}
	
	public void OnGUI()
	{
		// The matrix and skin are set on every GUI event, before any window is drawn.
		GUI.matrix = GUIScaleManager.GetMatrix(!GUIScaleManager.IsPhone());
		GUI.skin = GUIScaleManager.GetSkin();
		
		if (doGUIStuff)
		{
			// Window 3 is the main window. WindowFunction draws only when called with that id.
			aspectRatioAdjustedRect = GUI.Window(3, aspectRatioAdjustedRect, WindowFunction, "Choose Your Wolf", "window_customize");
			
			// The open dialog is focused and brought to the front on every pass so it stays above
			// the main window. With no dialog, the main window takes focus instead.
			if (areYouSure)
			{
				GUI.Window(786, areYouSureRect, AreYouSureWindow, "This wolf will be removed", "window_delete_game");
				GUI.FocusWindow(786);
				GUI.BringWindowToFront(786);
			}
			else if (areYouSurePeltPurchase || areYouSureBodyPurchase)
			{
				GUI.Window(1087, areYouSureRect, AreYouSurePurchaseWindow, "Go to Shop?", "window_delete_game");
				GUI.FocusWindow(1087);
				GUI.BringWindowToFront(1087);
			}
			else
			{
				GUI.FocusWindow(3);
				GUI.BringWindowToFront(3);
			}
		}
	}
	
	/// <summary>
	/// Lays out the tab strip, then a fixed-width left column and a right column whose contents
	/// depend on the tab and on modify mode.
	/// </summary>
	public void WindowFunction(int windowID)
	{
		if (windowID == 3)
		{
			// Cleared here so the check after the editing panels sees only changes made by this
			// window's controls during this pass.
			GUI.changed = false;
			
			GUILayout.BeginVertical();
				GUILayout.Space(spaceOnTop);
				
				GUILayout.BeginHorizontal();
					GUILayout.FlexibleSpace();
					// A toggle returns true on every pass while its tab is active. The reference
					// check keeps the new wolf from being reloaded each frame. It only swaps back
					// when a saved wolf was showing.
					if (GUILayout.Toggle(mainTab == 0, "Create New Wolf", "tab_stretchable", GUILayout.Width(mainTabSize.x), GUILayout.Height(mainTabSize.y)))
					{
						if (LoadSaveGame.wolfDataFacade != newWolfDataFacade)
						{
							wolfName = newWolfName;
							LoadSaveGame.wolfDataFacade = newWolfDataFacade;
							ReadNewValuesFromWolfData();
							UpdateWolfPreview();
						}
						mainTab = 0;
						modifyingSavedWolf = false;
					}
					GUILayout.Space(spaceBetweenTabs);
					// The saved tab can be clicked only when saved wolves exist. Otherwise a
					// disabled-style label takes its place.
					if (savedWolfNames.Length > 0)
					{
						if (GUILayout.Toggle(mainTab == 1, "Choose Saved Wolf", "tab_stretchable", GUILayout.Width(mainTabSize.x), GUILayout.Height(mainTabSize.y)))
						{
							// Resets the selection only on an actual switch, because the toggle
							// stays true while the tab is active.
							if (mainTab != 1)
							{
								mainTab = 1;
								selectedSavedWolf = -1;
							}
						}
					}
					else
					{
						GUILayout.Label("Choose Saved Wolf", "tab_stretchable_disabled", GUILayout.Width(mainTabSize.x), GUILayout.Height(mainTabSize.y));
					}
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal ();
					
					// This vertical group is closed inside each branch, which then opens the right
					// column. The EndVertical after the branch closes that right column, so both
					// branches must keep this pairing.
					GUILayout.BeginVertical(GUILayout.Width(leftPanelWidth));
					
						if (mainTab == 0 || modifyingSavedWolf)
						{
							DrawLeftNewWolfPanel();
							GUILayout.EndVertical();
							GUILayout.BeginVertical();
							DrawRightNewWolfPanel();
							
							// Only the editing path applies changes. Browsing saved wolves never
							// calls UpdateNewWolfValues.
							if (GUI.changed)
							{
								UpdateNewWolfValues();
							}
						}
						else
						{
							DrawLeftSavedWolvesPanel();
							GUILayout.EndVertical();
							GUILayout.BeginVertical();
							DrawRightSavedWolvesPanel();
						}
					
					GUILayout.EndVertical();
				
				GUILayout.EndHorizontal();
			
			GUILayout.EndVertical();
		}
	}
	
	private void DrawLeftNewWolfPanel()
	{
		GUILayout.BeginHorizontal ();
			GUILayout.Space(spaceLeftOfLeftPanelHeading);
			GUILayout.Label("Customize Your Wolf", "label_lower_left_verdana_italic", GUILayout.Height(leftPanelHeadingHeight));
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
			GUILayout.Space(spaceLeftOfLeftTabButtons);
			// Each tab toggle stays true while selected, so it simply reassigns the same index on
			// every pass.
			if (GUILayout.Toggle(leftPanelTab == 0, "Coat", "button_stretchable", GUILayout.Width(leftTabButtonSize.x), GUILayout.Height(leftTabButtonSize.y)))
			{
				leftPanelTab = 0;
			}
			GUILayout.Space(spaceBetweenLeftTabButtons);
			if (GUILayout.Toggle(leftPanelTab == 1, "Abilities", "button_stretchable", GUILayout.Width(leftTabButtonSize.x), GUILayout.Height(leftTabButtonSize.y)))
			{
				leftPanelTab = 1;
			}
			GUILayout.Space(spaceBetweenLeftTabButtons);
			if (GUILayout.Toggle(leftPanelTab == 2, "Body", "button_stretchable", GUILayout.Width(leftTabButtonSize.x), GUILayout.Height(leftTabButtonSize.y)))
			{
				leftPanelTab = 2;
			}
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal ();

		switch (leftPanelTab)
		{
		case 0:
			DrawCoatPanel();
			break;
		case 1:
			DrawStatsPanel();
			break;
		case 2:
			DrawBodyExtrasPanel();
			break;
		}
	}
	
	/// <summary>
	/// Pelt clicks and slider moves only update the pending fields. The wolf itself changes later
	/// in UpdateNewWolfValues.
	/// </summary>
	private void DrawCoatPanel()
	{
		WolfDataFacade wolfDataFacade = LoadSaveGame.wolfDataFacade;
		
		GUILayout.Space(spaceAboveBrownBackground);
		GUILayout.BeginHorizontal ();
			GUILayout.Space(spaceLeftOfBrownBackground);
			GUILayout.BeginVertical("customize_tab_background");
				GUILayout.Space(spaceAbovePeltIcons);
				// Each pelt package is one row of thumbnails. A heading appears only when the
				// package name is non-empty.
				for (int i = 0; i < wolfPreview.GetNumberOfPeltPackages(); i++)
				{
					if (wolfPreview.GetPeltPackage(i).name != string.Empty)
					{
						GUILayout.BeginHorizontal ();
							GUILayout.Space(spaceLeftOfPeltIcons);
							GUILayout.Label(wolfPreview.GetPeltPackage(i).name, "label_upper_left_trebuchet_bold", GUILayout.Height(peltPackageLabelHeight));
						GUILayout.EndHorizontal ();
					}
					GUILayout.BeginHorizontal ();
						GUILayout.Space(spaceLeftOfPeltIcons);
						Texture2D[] peltThumbs = wolfPreview.GetThumbs(i);
						for (int j = 0; j < peltThumbs.Length; j++)
						{
							// A pelt can be selected only when its package is marked purchased and
							// GameVariantManager also reports it. Otherwise the thumbnail is drawn
							// tinted as a plain label.
							if (wolfPreview.GetPeltPackage(i).purchased && GameVariantManager.HasPeltPackage(i))
							{
								if (GUILayout.Toggle(wolfDataFacade.peltPackageIndex == i && wolfDataFacade.peltIndexInPackage == j, peltThumbs[j], "pelt_icon", GUILayout.Width(peltIconSize.x), GUILayout.Height(peltIconSize.y)))
								{
									// Records a choice only when it differs from the wolf's
									// current pelt.
									if (wolfDataFacade.peltPackageIndex != i || wolfDataFacade.peltIndexInPackage != j)
									{
										newPeltPackageIndex = i;
										newPeltIndexInPackage = j;
									}
								}
							}
							else
							{
								GUI.color = lockedPeltTint;
								GUILayout.Label(peltThumbs[j], "pelt_icon", GUILayout.Width(peltIconSize.x), GUILayout.Height(peltIconSize.y));
								GUI.color = Color.white;
								// Only the middle thumbnail of a locked row gets the lock button,
								// laid over that icon's rect. For 5 thumbs that is index 2,
								// because 5 / 2 = 2. Because of short-circuiting, CanOpen is asked
								// only after that button is clicked.
								if (j == peltThumbs.Length / 2 && GUI.Button(GUILayoutUtility.GetLastRect(), lockImage, "blank_bg_centered") && iapScreen.CanOpen())
								{
									areYouSurePeltPurchase = true;
								}
							}
							if (j < peltThumbs.Length - 1)
							{
								GUILayout.Space(horizontalSpaceBetweenPeltIcons);
							}
						}
						GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal ();
					// Adds a vertical gap only after packages 0, 1 and 2.
					if (i < 3)
					{
						GUILayout.Space(verticalSpaceBetweenPeltIcons);
					}
				}
				
				GUILayout.Space(spaceBetweenPeltIconsAndSliders);
				GUILayout.BeginHorizontal ();
					GUILayout.Space(spaceLeftOfTintSliders);
					// The sliders run from 1 to 99. The value is truncated to a pixel column of
					// the ramp texture when the colour is computed, so 50.7 reads column 50.
					newGray = GUILayout.HorizontalSlider(wolfDataFacade.graySelection, 1f, 99f, "slider_ramp_gray", "slider_thumb_gray_or_tint", GUILayout.Width(tintSliderSize.x), GUILayout.Height(tintSliderSize.y));
					GUILayout.Space(spaceBetweenTintSliders);
					newTint = GUILayout.HorizontalSlider(wolfDataFacade.tintSelection, 1f, 99f, "slider_ramp_tint", "slider_thumb_gray_or_tint", GUILayout.Width(tintSliderSize.x), GUILayout.Height(tintSliderSize.y));
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal ();
				
				GUILayout.Space(brownBackgroundBelowTint);
				
			GUILayout.EndVertical ();
			GUILayout.Space(spaceRightOfBrownBackground);
		GUILayout.EndHorizontal ();
		
		GUILayout.FlexibleSpace();
	}
	
	/// <summary>
	/// Draws three stat sliders with their labels, a reset button and the howl picker. Like the
	/// coat panel, it writes only pending values.
	/// </summary>
	private void DrawStatsPanel()
	{
		WolfDataFacade wolfDataFacade = LoadSaveGame.wolfDataFacade;
		
		GUILayout.Space(spaceAboveBrownBackground);
		GUILayout.BeginHorizontal ();
			GUILayout.Space(spaceLeftOfBrownBackground);
			GUILayout.BeginVertical("customize_tab_background");
				GUILayout.Space(spaceAboveStatSliders);
				GUILayout.BeginHorizontal ();
					GUILayout.FlexibleSpace();
					
					GUILayout.BeginVertical(GUILayout.Width(statSliderSize.x), GUILayout.Height(statSliderSize.y));
						GUILayout.BeginHorizontal();
							GUILayout.FlexibleSpace();
							// A top value of 1 and a bottom value of 0 make dragging up raise the
							// stat.
							newStrength = GUILayout.VerticalSlider(wolfDataFacade.strength, 1f, 0f);
							GUILayout.FlexibleSpace();
						GUILayout.EndHorizontal ();
						GUILayout.Label("Strength\n" + GetStatString(wolfDataFacade.strength) + "\n" + GetModifierString(wolfDataFacade.strengthModifier), "label_upper_center_poppi");
					GUILayout.EndVertical();
					
					GUILayout.Space(spaceBetweenStatSliders);
					
					GUILayout.BeginVertical(GUILayout.Width(statSliderSize.x), GUILayout.Height(statSliderSize.y));
						GUILayout.BeginHorizontal();
							GUILayout.FlexibleSpace();
							newStamina = GUILayout.VerticalSlider(wolfDataFacade.stamina, 1f, 0f);
							GUILayout.FlexibleSpace();
						GUILayout.EndHorizontal ();
						GUILayout.Label("Stamina\n" + GetStatString(wolfDataFacade.stamina) + "\n" + GetModifierString(wolfDataFacade.staminaModifier), "label_upper_center_poppi");
					GUILayout.EndVertical();
					
					GUILayout.Space(spaceBetweenStatSliders);
					
					GUILayout.BeginVertical(GUILayout.Width(statSliderSize.x), GUILayout.Height(statSliderSize.y));
						GUILayout.BeginHorizontal();
							GUILayout.FlexibleSpace();
							newSpeed = GUILayout.VerticalSlider(wolfDataFacade.speed, 1f, 0f);
							GUILayout.FlexibleSpace();
						GUILayout.EndHorizontal ();
						GUILayout.Label("Speed\n" + GetStatString(wolfDataFacade.speed) + "\n" + GetModifierString(wolfDataFacade.speedModifier), "label_upper_center_poppi");
					GUILayout.EndVertical();
					
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal ();
				GUILayout.Space(spaceAboveResetStatsButton);
				
				GUILayout.BeginHorizontal ();
					GUILayout.FlexibleSpace();
					// Writes 0.5 into both the pending fields and the wolf so they match.
					// UpdateNewWolfValues then sees no stat change and leaves the reset values as
					// they are.
					if (GUILayout.Button("Reset Bonus", "button_stretchable", GUILayout.Width(resetStatsButtonSize.x), GUILayout.Height(resetStatsButtonSize.y)))
					{
						newStrength = 0.5f;
						wolfDataFacade.strength = 0.5f;
						newStamina = 0.5f;
						wolfDataFacade.stamina = 0.5f;
						newSpeed = 0.5f;
						wolfDataFacade.speed = 0.5f;
					}
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal ();
				GUILayout.Space(brownBackgroundBelowStats);
				
			GUILayout.EndVertical ();
			GUILayout.Space(spaceRightOfBrownBackground);
		GUILayout.EndHorizontal ();
		
		GUILayout.Space(gapInBrownBackgroundBelowStats);
		
		GUILayout.BeginHorizontal ();
			GUILayout.Space(spaceLeftOfBrownBackground);
			GUILayout.BeginVertical("customize_tab_background");
				GUILayout.Space(spaceAboveHowlButtons);
				GUILayout.BeginHorizontal ();
					GUILayout.Space(spaceLeftOfHowlLabel);
					GUILayout.Label("Howl Type", "label_lower_left_verdana_italic", GUILayout.Width(howlLabelWidth), GUILayout.Height(howlLabelHeight));
					GUILayout.Space(spaceBetweenHowlLabelAndButtons);
					GUILayout.BeginVertical ();
						// Two rows, each holding half the howls by integer division. With 6 howls,
						// row 0 holds indices 0 to 2 and row 1 holds indices 3 to 5, labelled 1 to
						// 6.
						for (int i = 0; i < 2; i++)
						{
							GUILayout.BeginHorizontal ();
							for (int j = 0; j < wolfPreview.GetNumberOfHowls() / 2; j++)
							{
								int howlIndex = i * wolfPreview.GetNumberOfHowls() / 2 + j;
								if (GUILayout.Toggle(wolfDataFacade.howlIndex == howlIndex, (howlIndex + 1).ToString(), "button_stretchable", GUILayout.Width(howlButtonWidth), GUILayout.Height(howlButtonHeight)))
								{
									if (wolfDataFacade.howlIndex != howlIndex)
									{
										newHowlIndex = howlIndex;
										// Plays the howl at the moment of selection. The wolf's
										// howlIndex is updated later, from newHowlIndex.
										wolfPreview.PreviewHowl(howlIndex);
									}
								}
								if (j < wolfPreview.GetNumberOfHowls() / 2 - 1)
								{
									GUILayout.Space(verticalSpaceBetweenHowlButtons);
								}
							}
							if (i == 0)
							{
								GUILayout.Space(horizontalSpaceBetweenHowlButtons);
							}
							GUILayout.EndHorizontal ();
						}
					GUILayout.EndVertical ();
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal ();
				GUILayout.Space(brownBackgroundBelowHowls);
				
			GUILayout.EndVertical ();
			GUILayout.Space(spaceRightOfBrownBackground);
		GUILayout.EndHorizontal ();
		
		GUILayout.FlexibleSpace();
	}
	
	/// <summary>
	/// Maps a 0 to 1 stat to a whole-number percentage. Lerp clamps its input, so 0.5 gives "50%"
	/// and any value above 1 shows "100%".
	/// </summary>
	private string GetStatString(float stat)
	{
		return (Mathf.Lerp(0, 100, stat)).ToString("n0") + "%";
	}
	
	/// <summary>
	/// An empty string for zero, "- 10%" for -0.1 and "+25%" for 0.25. Magnitudes above 1 show as
	/// 100% because Lerp clamps.
	/// </summary>
	private string GetModifierString(float modifier)
	{
		if (modifier == 0)
		{
			return string.Empty;
		}
		if (modifier < 0)
		{
			return "- " + (Mathf.Lerp(0, 100, Mathf.Abs(modifier))).ToString("n0") + "%";
		}
		return "+" + (Mathf.Lerp(0, 100, modifier)).ToString("n0") + "%";
	}
	
	private void DrawBodyExtrasPanel()
	{
		WolfDataFacade wolfDataFacade = LoadSaveGame.wolfDataFacade;
		GUILayout.Space(spaceAboveBrownBackground);
		GUILayout.BeginHorizontal ();
			GUILayout.Space(spaceLeftOfBrownBackground);
			GUILayout.BeginVertical("customize_tab_background");
			
				GUILayout.Space(spaceAboveBodyExtras);
				// Rows continue while the row's first index is still in range. The inner loop
				// stops at the row width or at the remaining count. With 7 extras at 3 per row,
				// the third row draws only index 6.
				for (int i = 0; i * bodyExtrasPerRow < bodyExtras.Length; i++)
				{
					GUILayout.BeginHorizontal ();
						
						GUILayout.Space(spaceLeftOfBodyExtras);
						for (int j = 0; j < bodyExtrasPerRow && j < bodyExtras.Length - i * bodyExtrasPerRow; j++)
						{
							int bodyExtraIndex = i * bodyExtrasPerRow + j;
							BodyExtraEntry bodyExtra = bodyExtras[bodyExtraIndex];
							
							GUILayout.BeginVertical ();
								// The name label is widened by the column gap so names can run
								// over the space beside the icon.
								GUILayout.Label(bodyExtra.name, "label_upper_left_trebuchet_bold", GUILayout.Width(bodyExtraButtonWidth + horizontalSpaceBetweenBodyExtras));
								GUILayout.Space(spaceBetweenBodyExtraNameAndButton);
							
								// Same purchase rule as pelts, except every locked extra gets its
								// own lock button, not just one per row.
								if (bodyExtra.purchased && GameVariantManager.HasBodyExtra(bodyExtraIndex))
								{
									if (GUILayout.Toggle(wolfDataFacade.bodyExtraIndex == bodyExtraIndex, bodyExtra.icon, "pelt_icon", GUILayout.Width(bodyExtraButtonWidth), GUILayout.Height(bodyExtraButtonHeight)))
									{
										if (wolfDataFacade.bodyExtraIndex != bodyExtraIndex)
										{
											newBodyExtraIndex = bodyExtraIndex;
										}
									}
								}
								else
								{
									GUI.color = lockedPeltTint;
									GUILayout.Label(bodyExtra.icon, "pelt_icon", GUILayout.Width(bodyExtraButtonWidth), GUILayout.Height(bodyExtraButtonHeight));
									GUI.color = Color.white;
									if (GUI.Button(GUILayoutUtility.GetLastRect(), lockImage, "blank_bg_centered") && iapScreen.CanOpen())
									{
										areYouSureBodyPurchase = true;
									}
								}
							GUILayout.EndVertical ();
							
							// The last column is followed by flexible space instead of a gap,
							// which pushes the row to the left.
							if (j < bodyExtrasPerRow - 1)
							{
								GUILayout.Space(horizontalSpaceBetweenBodyExtras);
							}
							else
							{
								GUILayout.FlexibleSpace();
							}
						}
					GUILayout.EndHorizontal ();
					// Skips the gap after the final row. With 7 extras at 3 per row, the row
					// starting at 6 fails the check because 6 < 6 is false.
					if (i * bodyExtrasPerRow < bodyExtras.Length - 1)
					{
						GUILayout.Space(verticalSpaceBetweenBodyExtras);
					}
				}

				GUILayout.Space(brownBackgroundBelowBodyExtras);
				
			GUILayout.EndVertical ();
			GUILayout.Space(spaceRightOfBrownBackground);
		GUILayout.EndHorizontal ();
		
		GUILayout.FlexibleSpace();
	}
	
	/// <summary>
	/// Lists saved wolves as toggles in a scroll view. Clicking one loads it into
	/// LoadSaveGame.wolfDataFacade and refreshes the pending fields and preview.
	/// </summary>
	private void DrawLeftSavedWolvesPanel()
	{
		GUILayout.BeginHorizontal();
			GUILayout.Space(spaceLeftOfLeftPanelHeading);
			GUILayout.Label("Select Wolf", "label_lower_left_verdana_italic", GUILayout.Height(leftPanelHeadingHeight));
		GUILayout.EndHorizontal ();
		GUILayout.BeginHorizontal ();
			GUILayout.Space(spaceLeftOfSavedButtons);
			savedWolvesScrollPosition = GUILayout.BeginScrollView(savedWolvesScrollPosition, GUILayout.Width(savedWolvesScrollViewWidth), GUILayout.Height(savedWolvesScrollViewHeight));
				GUILayout.BeginVertical ();
					// The original value is kept so that a -1 selection, shown as entry 0, still
					// counts as a change. Wolf 0 is then loaded automatically on the first pass.
					int oldSelectedSavedWolf = selectedSavedWolf;
					if (selectedSavedWolf == -1)
					{
						selectedSavedWolf = 0;
					}
					for (int i = 0; i < savedWolfNames.Length; i++)
					{
						if (GUILayout.Toggle(selectedSavedWolf == i, savedWolfNames[i], "button_stretchable", GUILayout.Width(savedButtonSize.x), GUILayout.Height(savedButtonSize.y)))
						{
							// The selected toggle returns true on every pass, so loading happens
							// only when a different entry is clicked.
							if (i != oldSelectedSavedWolf)
							{
								selectedSavedWolf = i;
								LoadSaveGame.LoadWolfData(savedWolfNames[i], null, null);
								wolfName = savedWolfNames[i];
								ReadNewValuesFromWolfData();
								UpdateWolfPreview();
							}
						}
						if (i < savedWolfNames.Length - 1)
						{
							GUILayout.Space(spaceBetweenSavedButtons);
						}
					}
					GUILayout.FlexibleSpace();
				GUILayout.EndVertical ();
			GUILayout.EndScrollView();
			// Registers the list's rect for touch scrolling, which Update then applies to the
			// scroll position.
			MobileScrolling.SetScrollViewRect(GUILayoutUtility.GetLastRect(), aspectRatioAdjustedRect);
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal ();
	}
	
	/// <summary>
	/// Copies the current wolf into the pending fields. It first rebuilds the wolf's colour and
	/// repairs an out-of-range size or stat total.
	/// </summary>
	private void ReadNewValuesFromWolfData()
	{
		WolfDataFacade wolfDataFacade = LoadSaveGame.wolfDataFacade;
		
		newPeltPackageIndex = wolfDataFacade.peltPackageIndex;
		newPeltIndexInPackage = wolfDataFacade.peltIndexInPackage;
		newBodyExtraIndex = wolfDataFacade.bodyExtraIndex;
		
		newTint = wolfDataFacade.tintSelection;
		newGray = wolfDataFacade.graySelection;
		
		// The colour is the tint ramp pixel at the tint column multiplied by the gray ramp pixel
		// at the gray column, both read from row 1. UpdateNewWolfValues uses the same rule.
		Color tex2D = (GUIScaleManager.GetSkin().GetStyle("slider_ramp_tint").normal.background as Texture2D).GetPixel((int)wolfDataFacade.tintSelection, 1);
		Color tex2D2 = (GUIScaleManager.GetSkin().GetStyle("slider_ramp_gray").normal.background as Texture2D).GetPixel((int)wolfDataFacade.graySelection, 1);
		wolfDataFacade.color = tex2D * tex2D2;
		
		// Strength alone gives sizes from 0.9 to 1.1 in UpdateNewWolfValues. A size outside
		// roughly 0.8 to 1.1 is reset to 1.
		if (wolfDataFacade.size > 1.101f || wolfDataFacade.size < .798f)
		{
			wolfDataFacade.size = 1f;
		}
		
		// A total above 1.5 resets all three stats to 0.5. This happens before they are copied
		// into the pending fields.
		if (wolfDataFacade.strength + wolfDataFacade.stamina + wolfDataFacade.speed > 1.5f)
		{
			wolfDataFacade.strength = 0.5f;
			wolfDataFacade.stamina = 0.5f;
			wolfDataFacade.speed = 0.5f;
		}
		
		newScale = wolfDataFacade.size;
		newSex = wolfDataFacade.sex;
		newHowlIndex = wolfDataFacade.howlIndex;
		
		newStrength = wolfDataFacade.strength;
		newStamina = wolfDataFacade.stamina;
		newSpeed = wolfDataFacade.speed;
	}
	
	private void DrawRightNewWolfPanel()
	{
		WolfDataFacade wolfDataFacade = LoadSaveGame.wolfDataFacade;
		GUILayout.BeginHorizontal ();
			// While a saved wolf is being modified, its name is shown but cannot be edited.
			if (mainTab == 1 && modifyingSavedWolf)
			{
				GUILayout.Label(wolfName, "label_lower_left_verdana_italic_30", GUILayout.Width(nameFieldSize.x), GUILayout.Height(nameFieldSize.y));
			}
			else
			{
				// Hides the field during the first half of each blink period. With a 0.5 s
				// duration the timer starts at 1.25, so the field is hidden from 1.25 to 1.0, from
				// 0.75 to 0.5 and from 0.25 to 0.
				bool hideNameField = nameBlinkTimer > 0 && nameBlinkTimer % nameBlinkDuration < nameBlinkDuration / 2f;
				if (!hideNameField)
				{
					// Editing the name also marks the GUI changed, so UpdateNewWolfValues rebuilds
					// the file path from the new name.
					wolfName = GUILayout.TextField(wolfName, "textfield_small", GUILayout.Width(nameFieldSize.x), GUILayout.Height(nameFieldSize.y));
					if (wolfName.Length > maxNameLength)
					{
						wolfName = wolfName.Substring(0, maxNameLength);
					}
					// Kept up to date on every pass so the typed name comes back after visiting
					// the saved tab.
					newWolfName = wolfName;
				}
				else
				{
					// An empty field is drawn in place of the hidden one so the layout does not
					// shift.
					GUILayout.TextField(string.Empty, "textfield_small", GUILayout.Width(nameFieldSize.x), GUILayout.Height(nameFieldSize.y));
				}
			}
			GUILayout.Space(spaceBetweenNameFieldAndSexButtons);
			// Toggles record the other sex only when it differs from the wolf's current sex. The
			// size change follows in UpdateNewWolfValues.
			if (GUILayout.Toggle(wolfDataFacade.sex == Sex.Male, "Male", "button_stretchable", GUILayout.Width(sexButtonSize.x), GUILayout.Height(sexButtonSize.y)))
			{
				if (wolfDataFacade.sex != Sex.Male)
				{
					newSex = Sex.Male;
				}
			}
			GUILayout.Space(spaceBetweenSexButtons);
			if (GUILayout.Toggle(wolfDataFacade.sex == Sex.Female, "Female", "button_stretchable", GUILayout.Width(sexButtonSize.x), GUILayout.Height(sexButtonSize.y)))
			{
				if (wolfDataFacade.sex != Sex.Female)
				{
					newSex = Sex.Female;
				}
			}
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal ();
		
		GUILayout.FlexibleSpace();
		DrawCancelModifyAndOK(false);
		GUILayout.Space(spaceBelowCancelAndOK);
	}
	
	private void DrawRightSavedWolvesPanel()
	{
		if (savedWolfNames.Length > 0)
		{
			// The left panel is drawn first in the same pass and turns -1 into 0, so the index is
			// valid here whenever the list is non-empty.
			GUILayout.Label(savedWolfNames[selectedSavedWolf], "label_lower_left_verdana_italic_30");
		}
		
		GUILayout.FlexibleSpace();
		DrawCancelModifyAndOK(true);
		GUILayout.Space(spaceBelowDelete);
	}
	
	/// <summary>
	/// Draws Go Back and Continue, plus Modify and Delete for saved wolves. Escape and Return
	/// key-downs act as Go Back and Continue.
	/// </summary>
	private void DrawCancelModifyAndOK(bool drawModifyAndDeleteButtons)
	{
		GUILayout.BeginHorizontal ();
			GUILayout.FlexibleSpace();
			if (GUILayout.Button("Go Back") || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown))
			{
				// Consumes the event so the click or Escape press is not handled again by other
				// GUI code in this pass.
				Event.current.Use();
				// Leaving modify mode comes first. Otherwise the window closes and control returns
				// to the multiplayer window or the splash screen.
				if (mainTab == 1 && modifyingSavedWolf)
				{
					modifyingSavedWolf = false;
				}
				else if (isMultiplayer)
				{
					ToggleGUI();
					multiplayer.ToggleGUI();
				}
				else
				{
					ToggleGUI();
					splash.ToggleGUI(true);
				}
			}
			if (drawModifyAndDeleteButtons)
			{
				GUILayout.Space(spaceBetweenModifyAndOtherButtons);
				if (GUILayout.Button("Modify"))
				{
					modifyingSavedWolf = true;
				}
				GUILayout.Space(spaceBetweenModifyAndOtherButtons);
			}
			else
			{
				GUILayout.Space(spaceBetweenCancelAndOK);
			}
			if (GUILayout.Button("Continue") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyDown))
			{
				OnOKPressed();
			}
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal ();
		GUILayout.Space(spaceBetweenModifyAndDelete);
		GUILayout.BeginHorizontal ();
			GUILayout.FlexibleSpace();
			// The Delete button only raises the confirmation flag. The file is removed in
			// AreYouSureWindow.
			if (drawModifyAndDeleteButtons && GUILayout.Button("Delete"))
			{
				areYouSure = true;
			}
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal ();
	}
	
	/// <summary>
	/// For the new wolf, the name is checked before continuing. A saved wolf continues under its
	/// stored name.
	/// </summary>
	private void OnOKPressed()
	{
		Event.current.Use();
		if (mainTab == 0)
		{
			bool allowNameToBeUsed = true;
			// The checks run only when the new wolf is current. If either check alters the name,
			// the field shows the corrected name and blinks, and the player must press Continue
			// again to accept it.
			if (LoadSaveGame.wolfDataFacade == newWolfDataFacade)
			{
				//fix a name that is not allowed
				if (isMultiplayer || Lexicon.FilterNamesInSP)
				{
					if (wolfName != Lexicon.FilteredName(wolfName))
					{
						wolfName = Lexicon.FilteredName(wolfName);
						allowNameToBeUsed = false;
					}
				}
				
				//fix a name that is used already
				string noDuplicateName = SaveUtil.GetUniqueWolfName(wolfName);
				if (noDuplicateName != wolfName)
				{
					wolfName = noDuplicateName;
					allowNameToBeUsed = false;
				}
			}
			
			if (allowNameToBeUsed)
			{
				NetworkController.localWolfName = wolfName;
				MoveToNextScreen();
			}
			else
			{
				// With 3 repeats of 0.5 s, the timer starts at (3 - 0.5) * 0.5 = 1.25 seconds,
				// which gives three hidden spans.
				nameBlinkTimer = (nameBlinkRepeats - .5f) * nameBlinkDuration;
				audio.PlayOneShot(blinkSound);
			}
		}
		else
		{
			// Covers tab 1, including modify mode, so a modified saved wolf keeps its listed name.
			NetworkController.localWolfName = savedWolfNames[selectedSavedWolf];
			MoveToNextScreen();
		}
	}
	
	/// <summary>
	/// Saves the current wolf before pushing the sync and closing the window. Single-player then
	/// starts the quest alert on this behaviour and loads the main level, while multiplayer hands
	/// over to the multiplayer window.
	/// </summary>
	private void MoveToNextScreen()
	{
		LoadSaveGame.SaveWolfData();
		
		FindObjectOfType<CombuFileSynchronization>().PushNew(isMultiplayer);
		
		ToggleGUI();
		if (!isMultiplayer)
		{
			StartCoroutine((FindObjectOfType(typeof(QuestAlert)) as QuestAlert).ShowAlert(MissionID.CustomizeWolf));
			Loader.LoadLevel(NetworkController.mainGameLevel);
		}
		else
		{
			multiplayer.AfterWolfSelection();
		}
	}
	
	/// <summary>
	/// Confirms deleting the selected saved wolf. When the index is -1, the prompt shows an empty
	/// name.
	/// </summary>
	public void AreYouSureWindow(int windowID)
	{
		GUILayout.Space(30);
		GUILayout.Label("Do you want to remove the wolf '" + (selectedSavedWolf != -1 ? savedWolfNames[selectedSavedWolf] : string.Empty) + "'?");
		GUILayout.BeginHorizontal();
			if (GUILayout.Button("Yes"))
			{
				// Builds the save path from the saved-wolf folder, the name and ".wolf". The
				// cache, list, selection and dialog flag change only when that file exists.
				string removePath = SaveUtil.GetSavePath(SaveGameCategory.WolfData) + savedWolfNames[selectedSavedWolf] + ".wolf";
				if (File.Exists(removePath))
				{
					File.Delete(removePath);
					
					SaveUtil.UpdateCache();
					savedWolfNames = LoadSaveGame.GetWolfNames();
					selectedSavedWolf = -1;
					// With no saved wolves left, the saved tab cannot be used, so the window
					// returns to Create.
					if (savedWolfNames.Length == 0)
					{
						mainTab = 0;
					}
					
					FindObjectOfType<CombuFileSynchronization>().PushNew(false);
					areYouSure = false;
				}
			}
			GUILayout.Space(20);
			if (GUILayout.Button("No"))
			{
				areYouSure = false;
			}
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Yes opens the shop's extras page and closes this window. No only clears both purchase flags.
	/// </summary>
	public void AreYouSurePurchaseWindow(int windowID)
	{
		GUILayout.Space(30);
		GUILayout.Label("Do you want to buy this customization pack?");
		GUILayout.BeginHorizontal();
			if (GUILayout.Button("Yes"))
			{
				iapScreen.OpenExtras();
				areYouSurePeltPurchase = false;
				areYouSureBodyPurchase = false;
				ToggleGUI();
			}
			GUILayout.Space(20);
			if (GUILayout.Button("No"))
			{
				areYouSurePeltPurchase = false;
				areYouSureBodyPurchase = false;
			}
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Applies the pending values to the current wolf. It sets the file path, pelt, camera, colour,
	/// howl, body extra, sex, size and stats, rebalances the stats, then refreshes the preview.
	/// </summary>
	public void UpdateNewWolfValues()
	{
		WolfDataFacade wolfDataFacade = LoadSaveGame.wolfDataFacade;
		
		wolfDataFacade.wolfFilePath = SaveUtil.GetSavePath(SaveGameCategory.WolfData) + wolfName + ".wolf";
		
		if (wolfDataFacade.peltPackageIndex != newPeltPackageIndex)
		{
			wolfDataFacade.peltPackageIndex = newPeltPackageIndex;
		}
		if (wolfDataFacade.peltIndexInPackage != newPeltIndexInPackage)
		{
			wolfDataFacade.peltIndexInPackage = newPeltIndexInPackage;
		}
		
		// The pelt chosen here decides which preview camera renders the wolf.
		bool useScarCamera = wolfPreview.GetPeltPackage(newPeltPackageIndex).useScarCamera[newPeltIndexInPackage];
		wolfCamera.enabled = !useScarCamera;
		scarCamera.enabled = useScarCamera;
		
		if (wolfDataFacade.graySelection != newGray)
		{
			wolfDataFacade.graySelection = newGray;
		}
		
		if (wolfDataFacade.tintSelection != newTint)
		{
			wolfDataFacade.tintSelection = newTint;
		}
		
		newTintColor = (GUIScaleManager.GetSkin().GetStyle("slider_ramp_tint").normal.background as Texture2D).GetPixel((int)wolfDataFacade.tintSelection, 1);
		newGrayColor = (GUIScaleManager.GetSkin().GetStyle("slider_ramp_gray").normal.background as Texture2D).GetPixel((int)wolfDataFacade.graySelection, 1);
		newTintColor = newTintColor * newGrayColor;
		wolfDataFacade.color = newTintColor;
		
		if (wolfDataFacade.howlIndex != newHowlIndex)
		{
			wolfDataFacade.howlIndex = newHowlIndex;
		}
		
		// Picking a body extra copies its three stat modifiers onto the wolf. These shift the
		// limits ClampStat allows below.
		if (wolfDataFacade.bodyExtraIndex != newBodyExtraIndex)
		{
			wolfDataFacade.bodyExtraIndex = newBodyExtraIndex;
			wolfDataFacade.strengthModifier = bodyExtras[newBodyExtraIndex].strengthModifier;
			wolfDataFacade.staminaModifier = bodyExtras[newBodyExtraIndex].staminaModifier;
			wolfDataFacade.speedModifier = bodyExtras[newBodyExtraIndex].speedModifier;
			
			wolfPreview.PreviewBodyModel(newBodyExtraIndex);
		}
			
		// sexScale is set from the selected sex on every pass, so it always matches the wolf.
		switch (newSex)
		{
			case Sex.Male:
				sexScale = maleScale;
				break;
			case Sex.Female:
				sexScale = femaleScale;
				break;
		}
		if (wolfDataFacade.sex != newSex)
		{
			wolfDataFacade.sex = newSex;
			sexChanged = true;
		}
		else
		{
			sexChanged = false;
		}
		
		
		// Size follows the pending strength. A strength of 0.5 gives 1.0, 1 gives 1.1 and 0 gives
		// 0.9, and single-player then subtracts the sex offset.
		newScale = (newStrength - 0.5f) * .2f + 1f;
		if (!isMultiplayer)
		{
			newScale -= sexScale;
		}
		LoadSaveGame.wolfDataFacade.size = newScale;
		
		// Only one stat is rebalanced per call, with strength checked first, then stamina, then
		// speed. Each branch keeps the total of the three constant.
		if (wolfDataFacade.strength != newStrength)
		{
			newStrength = ClampStat(newStrength, wolfDataFacade.strengthModifier, 0f, 1f);
			
			// Half of the strength change is taken from stamina and half from speed. Raising
			// strength from 0.5 to 0.7 lowers both to 0.4, keeping the total at 1.5.
			float halfStrengthDifference = (newStrength - wolfDataFacade.strength) / 2f;
			float unclampedStamina = newStamina - halfStrengthDifference;
			float clampedNewStamina = ClampStat(unclampedStamina, wolfDataFacade.staminaModifier, 0f, 1f);
			float unclampedSpeed = newSpeed - halfStrengthDifference;
			float clampedNewSpeed = ClampStat(unclampedSpeed, wolfDataFacade.speedModifier, 0f, 1f);
			// When stamina hits its limit, the overflow goes to speed. For example, with stamina
			// 0.05, speed 0.75 and strength rising from 0.7 to 0.9, stamina would fall to -0.05,
			// is clamped to 0, and speed ends at 0.6.
			if (clampedNewStamina != unclampedStamina)
			{
				newStamina = clampedNewStamina;
				newSpeed = unclampedSpeed + (unclampedStamina - clampedNewStamina);
			}
			else if (clampedNewSpeed != unclampedSpeed)
			{
				newStamina = unclampedStamina + (unclampedSpeed - clampedNewSpeed);
				newSpeed = clampedNewSpeed;
			}
			else
			{
				newStamina = unclampedStamina;
				newSpeed = unclampedSpeed;
			}
			
			wolfDataFacade.strength = newStrength;
			wolfDataFacade.stamina = newStamina;
			wolfDataFacade.speed = newSpeed;
		}
		else if (wolfDataFacade.stamina != newStamina)
		{
			newStamina = ClampStat(newStamina, wolfDataFacade.staminaModifier, 0f, 1f);
			
			// A stamina change is balanced against speed alone. Raising stamina from 0.5 to 0.6
			// lowers speed from 0.5 to 0.4.
			float staminaDifference = newStamina - wolfDataFacade.stamina;
			float unclampedSpeed = newSpeed - staminaDifference;
			float clampedNewSpeed = ClampStat(unclampedSpeed, wolfDataFacade.speedModifier, 0f, 1f);
			// When speed clamps, the part it could not absorb is taken back from stamina. With
			// speed at 0.05 and stamina rising from 0.5 to 0.6, speed stops at 0 and stamina ends
			// at 0.55.
			if (clampedNewSpeed != unclampedSpeed)
			{
				newStamina = newStamina + (unclampedSpeed - clampedNewSpeed);
				newSpeed = clampedNewSpeed;
			}
			else
			{
				newSpeed = unclampedSpeed;
			}
			
			wolfDataFacade.stamina = newStamina;
			wolfDataFacade.speed = newSpeed;
		}
		else if (wolfDataFacade.speed != newSpeed)
		{
			newSpeed = ClampStat(newSpeed, wolfDataFacade.speedModifier, 0f, 1f);
			
			// Mirrors the stamina branch, with stamina absorbing the change in speed.
			float speedDifference = newSpeed - wolfDataFacade.speed;
			float unclampedStamina = newStamina - speedDifference;
			float clampedNewStamina = ClampStat(unclampedStamina, wolfDataFacade.staminaModifier, 0f, 1f);
			if (clampedNewStamina != unclampedStamina)
			{
				newSpeed = newSpeed + (unclampedStamina - clampedNewStamina);
				newStamina = clampedNewStamina;
			}
			else
			{
				newStamina = unclampedStamina;
			}
			
			wolfDataFacade.stamina = newStamina;
			wolfDataFacade.speed = newSpeed;
		}
		
		UpdateWolfPreview();
	}
	
	/// <summary>
	/// Narrows the range so that the stat plus its modifier stays within 0 to 1. A modifier of 0.2
	/// allows 0 to 0.8, and a modifier of -0.1 allows 0.1 to 1.
	/// </summary>
	private float ClampStat(float stat, float modifier, float minWithoutModifier, float maxWithoutModifier)
	{
		float minWithModifier = Mathf.Max(minWithoutModifier, -modifier);
		float maxWithModifier = Mathf.Min(maxWithoutModifier, 1f - modifier);
		return Mathf.Clamp(stat, minWithModifier, maxWithModifier);
	}
	
	/// <summary>
	/// Pushes the current wolf's colour, pelt, body model and uniform size to the preview object.
	/// </summary>
	private void UpdateWolfPreview()
	{
		wolfPreview.SetPeltColor(LoadSaveGame.wolfDataFacade.color);
		wolfPreview.SetPeltTexture(LoadSaveGame.wolfDataFacade.peltPackageIndex, LoadSaveGame.wolfDataFacade.peltIndexInPackage);
		wolfPreview.PreviewBodyModel(LoadSaveGame.wolfDataFacade.bodyExtraIndex);
		wolfPreview.transform.localScale = new Vector3(LoadSaveGame.wolfDataFacade.size, LoadSaveGame.wolfDataFacade.size, LoadSaveGame.wolfDataFacade.size);
	}
}
