/*
 * Sets a GUIText's text to the string configured for a WolfAction. Awake appends a Gallop entry
 * with empty text when no defaultGroup is set, and Swap scans actionTexts, falling back to
 * defaultGroup's text when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic; 

[System.Serializable]
public class ButtonTextGroup
{
	public WolfAction action = WolfAction.Gallop;
	public string text = string.Empty;
}

[RequireComponent (typeof(GUIText))] 
public class TextSwapper : MonoBehaviour {

	public List<ButtonTextGroup> actionTexts;
	public GUIText guiText;
	
	public ButtonTextGroup defaultGroup;
	
	// Use this for initialization
	void Awake () 
	{
		guiText = gameObject.GetComponent<GUIText>();
		if (guiText)
		{
			if (defaultGroup == null)
			{
				defaultGroup = new ButtonTextGroup();
				defaultGroup.action = WolfAction.Gallop;
				defaultGroup.text = string.Empty;
				actionTexts.Add(defaultGroup);
			}
		}
	}
	
	void Update( )
	{
	}
	
	//swaps the text to the one set for the given action
	public void Swap (WolfAction action)
	{
		bool noMatch = true;
		Debug.LogWarning("Action: " + action);
		// The loop does not stop at a match, so the last matching entry's text wins.
		foreach (ButtonTextGroup group in actionTexts) {
			Debug.LogWarning("Group: " + group.action +", Text: " + group.text);
			if (group.action == action)
			{
				Debug.LogWarning("This is the correct action");
				guiText.text = group.text;
				noMatch = false;
			}
		}
		
		// Skipped when defaultGroup is null, leaving the text unchanged.
		if (noMatch && defaultGroup != null)
		{
			guiText.text = defaultGroup.text;
		}
	}
}
