/*
 * Swaps the up and pressed GUITexture images of a VCButtonWithBehaviours on the same object
 * between named texture sets. Awake records the button's current images as a set named
 * defaultGroupName and appends it to buttonGroups, and Swap later looks sets up by name.
 */
using UnityEngine;
using System.Collections.Generic; 

public class ButtonTextureSwapper : MonoBehaviour {
	ButtonTextureGroup defaultGroup;
	VCButtonWithBehaviours buttonToSwap;
	public List<ButtonTextureGroup> buttonGroups;
	public string defaultGroupName = "default";
	
	// Use this for initialization
	void Awake () 
	{
		buttonToSwap = gameObject.GetComponent<VCButtonWithBehaviours>();
		// Without a button no default set is built, and Swap only logs a warning.
		if (buttonToSwap)
		{
			if (defaultGroup == null)
			{
				defaultGroup = new ButtonTextureGroup();
				defaultGroup.textureName = defaultGroupName;
				defaultGroup.up = buttonToSwap.upStateObject.GetComponent<GUITexture>().texture;
				defaultGroup.pressed = buttonToSwap.pressedStateObject.GetComponent<GUITexture>().texture;
				buttonGroups.Add(defaultGroup);
			}
		}
		else
		{
			Debug.LogWarning("Can find no VCButton on this Swapper's object!");
		}
	}
	
	//swaps the texture the button uses to the one specfied by name
	public void Swap (string textureName)
	{
		if (buttonToSwap == null)
		{
			Debug.LogWarning("There is no VCButton to swap the textures of on this object: " + gameObject.name);
			return;
		}
		
		foreach (ButtonTextureGroup group in buttonGroups) {
			if (group.textureName == textureName)
			{
				buttonToSwap.upStateObject.GetComponent<GUITexture>().texture = group.up;
				buttonToSwap.pressedStateObject.GetComponent<GUITexture>().texture = group.pressed;
				return;
			}
		}
		
		// No set matched, so retry with the default set's name.
		Swap(defaultGroupName);
	}
}
