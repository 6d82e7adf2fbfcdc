// Stand-in for the uGUI_Popup dropdown widget: a list of items and the one selected.
using System.Collections.Generic;
using UnityEngine;

public class uGUI_Popup : MonoBehaviour
{
	public List<string> allItems = new List<string>();

	int selectedIndex;

	public void SelectItem(int index)
	{
		selectedIndex = index;
	}

	public int GetSelectedIndex()
	{
		return selectedIndex;
	}
}
