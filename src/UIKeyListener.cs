/*
 * In LateUpdate, routes key and on-screen button presses to the world map, the options menu, the
 * keyboard legend and the expanded button palette, and saves on Shift+S.
 */
using UnityEngine;

public class UIKeyListener : MonoBehaviour {
	WorldMap map;
	OptionsMenu options;
	KeyboardLegendWindow legend;
	public VCButtonBase showMoreButton;
	public VCButtonBase showLessButton;
	public GameObject expandedPallete;

	// Use this for initialization
	public void Start () 
	{
		map = FindObjectOfType(typeof(WorldMap)) as WorldMap;
		options = FindObjectOfType(typeof(OptionsMenu)) as OptionsMenu;
		legend = FindObjectOfType(typeof(KeyboardLegendWindow)) as KeyboardLegendWindow;
		// If either button is active at start, one toggle flips the palette and then sets the two
		// buttons' visibility from the palette's state.
		if (showMoreButton.gameObject.activeSelf || showLessButton.gameObject.activeSelf){
			ToggleExpandedUI();
		}
	}
	
	// Update is called once per frame
	public void LateUpdate () 
	{
		if (Input.GetButtonDown("Map Toggle") || (VCButtonBase.GetInstance("map") && VCButtonBase.GetInstance("map").PressEndedThisFrame))
		{
			map.ToggleGUI();
		}
		if (Input.GetButtonDown("Options") || (VCButtonBase.GetInstance("pause") && VCButtonBase.GetInstance("pause").PressEndedThisFrame))
		{
			// Closes the map before toggling options so both are not open together.
			if (map.doGUIStuff)
				map.ToggleGUI();
			options.ToggleGUI();
		}
		if (Input.GetButtonDown("Help"))
		{
			legend.ToggleGUI();
		}
		// "Show more" acts only while the palette is hidden and "show less" only while it is
		// shown, so a press cannot flip the palette the wrong way.
		if (showMoreButton && showMoreButton.PressEndedThisFrame && !expandedPallete.activeSelf){
			ToggleExpandedUI();
		}
		if (showLessButton && showLessButton.PressEndedThisFrame && expandedPallete.activeSelf){
			ToggleExpandedUI();
		}
		if (Input.GetKeyDown(KeyCode.S) && Input.GetKey(KeyCode.LeftShift)){
			LoadSaveGame.Autosave(false, true); //For developers ease
		}
	}

	public void ToggleExpandedUI(){
		if (expandedPallete != null){
			// The old state is read first: collapsing the palette shows "show more", and expanding
			// it shows "show less".
			bool isExpanded = expandedPallete.active;
			expandedPallete.SetActive(!isExpanded);
			showMoreButton.gameObject.SetActive(isExpanded);
			showLessButton.gameObject.SetActive(!isExpanded);
			showMoreButton.ResetState();
			showLessButton.ResetState();
		}
	}
}
