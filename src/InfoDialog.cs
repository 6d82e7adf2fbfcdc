/*
 * Shows a message box with an OK button using the immediate-mode GUI. ShowDialog calls the base
 * Init and sets the flags. OnGUI then draws the box every frame until OK is pressed, which sets
 * isFinished and calls the base DialogIsFinished.
 */
using UnityEngine;

public class InfoDialog : AInfoDialog 
{
	public GUISkin skin;
	
	private bool isFinished = false;
	private bool isDisplaying = false;
	private string infoText;
	
	public override void ShowDialog(string infoText)
	{
		Init();
		
		// Display
		isDisplaying = true;
		isFinished = false;
		this.infoText = infoText;
	}
	
	public bool IsFinished() {
		return isFinished;
	}
	
	public void OnGUI() {
        if (isDisplaying)
		{
            GUI.matrix = GUIScaleManager.GetMatrix(true);
            GUI.skin = skin;

			// The box is centred with a 500 offset but drawn 450 wide. With a GUI width of 1920, x
			// = 960 − 250 = 710.
			Rect rect = new Rect( GUIScaleManager.GetGUIWidth(true) / 2 - 500 / 2, GUIScaleManager.GetGUIHeight(true) / 2 - 500 / 2, 450, 450);
			GUILayout.BeginArea(rect);
			GUILayout.BeginVertical("Box");
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(infoText);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("OK"))
			{
				isFinished = true;
				isDisplaying = false;
				DialogIsFinished();
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}
}
