using UnityEngine;

/// <summary>
/// The "you are full" notice. WolfMeters.ShowFullMessage enables it for a few seconds.
/// </summary>
public class FullFoodAlert : MonoBehaviour
{
	public string message = "You are full!";
	public int width = 300;
	public int height = 50;

	public void Awake()
	{
		enabled = false;
	}

	public void OnGUI()
	{
		GUI.matrix = GUIScaleManager.GetMatrix();
		GUI.skin = GUIScaleManager.GetSkin();
		// Centred, a third of the way down the screen.
		GUI.Box(new Rect((GUIScaleManager.GetGUIWidth() - width) / 2, GUIScaleManager.GetGUIHeight() / 3, width, height), message, "label_centered_trebuchet");
	}
}
