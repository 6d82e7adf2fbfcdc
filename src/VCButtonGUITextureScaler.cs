/*
 * At start, rescales the up-state and pressed-state textures of the sibling VCButtonGuiTexture,
 * and a child GUIText if there is one, using the same alignment flags and retina setting.
 */
using UnityEngine;

public class VCButtonGUITextureScaler : MonoBehaviour {
	public bool alignLeft;
	public bool alignRight;
	public bool alignTop;
	public bool alignBottom;
	public bool scaleDifferentlyForRetina = true;
	
	// Use this for initialization
	public void Start () {
		VCButtonGuiTexture buttonGuiTexture = GetComponent<VCButtonGuiTexture>();
		GUIScaleManager.RescaleGUITexture(buttonGuiTexture.upStateObject.GetComponent<GUITexture>(), alignLeft, alignRight, alignTop, alignBottom, scaleDifferentlyForRetina, false);
		GUIScaleManager.RescaleGUITexture(buttonGuiTexture.pressedStateObject.GetComponent<GUITexture>(), alignLeft, alignRight, alignTop, alignBottom, scaleDifferentlyForRetina, false);
		GUIText buttonText = GetComponentInChildren<GUIText>();
		// The label is optional, but both state objects must have a GUITexture.
		if (buttonText != null){
			GUIScaleManager.RescaleGUIText(buttonText, alignLeft, alignRight, alignTop, alignBottom, scaleDifferentlyForRetina, false);
		}
	}
}
