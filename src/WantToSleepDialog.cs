/*
 * Shows a rest prompt offering sleep until dawn, day, dusk or night, then a centred progress bar
 * while the rest runs. PlayerRest drives the flow through three callbacks set in Awake. The dialog
 * waits for WindowManager's lock before opening, and its time buttons call PlayerRest.RestTo and
 * close it. Update fills the bar and calls EndCountdown when time runs out. The component stays
 * disabled between uses, so Update and OnGUI run only while something is shown.
 */
using UnityEngine;
using System.Collections;

public class WantToSleepDialog : MonoBehaviour {
	/// <summary>
	/// Selects what OnGUI draws; None draws nothing.
	/// </summary>
	public enum GUIState {
		None,
		Dialog,
		Countdown,
	}
	
	private GUIState state = GUIState.None;
	public Rect rect = new Rect(0, 0, 200, 100);
	public int timeOfDayButtonWidth = 40;
	private float totalTime = 0;
	
	private GUIStyle pStyle = null;
	private Rect cdRect = new Rect(0, 0, 250, 150);
	private Rect barRect, progressRect;
	private float barWPercent = 70;
	private float barHPercent = 20;
	
	public void Awake()
	{
		// Survives scene loads so the callbacks handed to PlayerRest keep pointing at a live
		// object; starting disabled means nothing draws until one of them fires.
		DontDestroyOnLoad(gameObject);
		PlayerRest.ActivateRestDialog = ActivateDialog;
		PlayerRest.ActivateCountdownTimer = ActivateCountdownTimer;
		PlayerRest.DeactivateDialog = EndDialog;
		enabled = false;
		
		// Places the dialog 30 units in from the right edge of the scaled GUI width and 30 down.
		rect.x = GUIScaleManager.GetGUIWidth(true) - rect.width - 30;
		rect.y = 30;
	}
	
	public void ActivateDialog()
	{
		StartCoroutine(ActivateDialogCoroutine());
	}
	
	/// <summary>
	/// Polls each frame until no other window holds the lock, then takes it and adds one cursor
	/// user, which the RelockCursor in EndDialog later removes.
	/// </summary>
	private IEnumerator ActivateDialogCoroutine()
	{
		while (WindowManager.isLocked) yield return null;
		state = GUIState.Dialog;
		enabled = true;
		WindowManager.UnlockCursor();
		WindowManager.isLocked = true;
		WindowManager.otherIsOpen = true;
	}
	
	public void EndDialog(bool resetCreatures)
	{
		// Returns early when nothing is open, so a repeat call does not release the lock or
		// decrement the cursor count again.
		if (state == GUIState.None) return;
		if (resetCreatures) {
			// On true, every CreatureTrigger in the scene is reset and has any pick-up cancelled.
			Object[] allTriggers = FindObjectsOfType(typeof(CreatureTrigger));
			CreatureTrigger[] realTriggers = new CreatureTrigger[allTriggers.Length];
			for (int i = 0; i < allTriggers.Length; i++) {
				realTriggers[i] = allTriggers[i] as CreatureTrigger;
			}
			
			foreach (CreatureTrigger trigger in realTriggers) {
				trigger.ResetTrigger();
				trigger.CancelPickUp();
			}
		}
		state = GUIState.None;
		enabled = false;
		WindowManager.isLocked = false;
		WindowManager.otherIsOpen = false;
		WindowManager.RelockCursor();
	}
	
	public void DialogGUI()
	{
		GUI.Box(rect, string.Empty);
		Rect complement = new Rect(rect.x + 20, rect.y + 20, rect.width - 40, rect.height - 40);
		GUILayout.BeginArea(complement);
		{
			GUILayout.Space(20);
			GUILayout.BeginHorizontal();
			{
				GUILayout.Space(40);
				GUILayout.Label("Do you want to rest?");
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			{
				GUILayout.FlexibleSpace();
				if (GUILayout.Button("Cancel")) {
					PlayerRest.CancelRest(false);
				}
				GUILayout.FlexibleSpace();
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			{
				GUILayout.Space(65);
				GUILayout.Label("Sleep Until:");
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			{
				GUILayout.FlexibleSpace();
				// A time button is greyed out when it names the current time of day; RestTo takes
				// Dawn 0, Day 1, Dusk 2, Night 3.
				GUI.enabled = PlayerRest.TODIndex != (int)ENV_TimeOfDay.DAWN ? true : false;
				if (GUILayout.Button("Dawn", "button_stretchable", 
					GUILayout.Width(timeOfDayButtonWidth), GUILayout.Height(GUI.skin.button.fixedHeight))) {
					PlayerRest.RestTo(0);
                    EndDialog(true);
				}
				GUI.enabled = PlayerRest.TODIndex != (int)ENV_TimeOfDay.DAY ? true : false;
				if (GUILayout.Button("Day", "button_stretchable",
					GUILayout.Width(timeOfDayButtonWidth), GUILayout.Height(GUI.skin.button.fixedHeight))) {
					PlayerRest.RestTo(1);
					EndDialog(true);
				}
				// Restored after each row so later controls are not left disabled.
				GUI.enabled = true;
				GUILayout.FlexibleSpace();
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			{
				GUILayout.FlexibleSpace();
				GUI.enabled = PlayerRest.TODIndex != (int)ENV_TimeOfDay.DUSK ? true : false;
				if (GUILayout.Button("Dusk", "button_stretchable",
					GUILayout.Width(timeOfDayButtonWidth), GUILayout.Height(GUI.skin.button.fixedHeight))) {
					PlayerRest.RestTo(2);
					EndDialog(true);
				}
				GUI.enabled = PlayerRest.TODIndex != (int)ENV_TimeOfDay.NIGHT ? true : false;
				if (GUILayout.Button("Night", "button_stretchable",
					GUILayout.Width(timeOfDayButtonWidth), GUILayout.Height(GUI.skin.button.fixedHeight))) {
					PlayerRest.RestTo(3);
					EndDialog(true);
				}
				GUI.enabled = true;
				GUILayout.FlexibleSpace();
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndArea();
	}
	
	public void ActivateCountdownTimer(int t)
	{
		timeLeft = t;
		totalTime = t;
		state = GUIState.Countdown;
		enabled = true;
		WindowManager.isLocked = true;
		WindowManager.otherIsOpen = true;
		
		// Centres the 250 by 150 panel; the bar is 70 by 20 percent of it, 175 by 30, centred
		// inside, and the fill starts at zero width.
		cdRect.x = GUIScaleManager.GetGUIWidth(true) / 2 - cdRect.width / 2.0f;
		cdRect.y = GUIScaleManager.GetGUIHeight(true) / 2 - cdRect.height / 2.0f;
		
		barRect = new Rect(0, 0, cdRect.width * barWPercent * 0.01f, cdRect.height * barHPercent * 0.01f);
		barRect.x = cdRect.x + cdRect.width / 2.0f - barRect.width / 2.0f;
		barRect.y = cdRect.y + cdRect.height / 2.0f - barRect.height / 2.0f;
		progressRect = barRect;
		progressRect.width = 0;
	}
	
	public void CountdownGUI()
	{
		GUI.Box(cdRect, string.Empty);
		
		GUILayout.BeginArea(cdRect);
		{
			GUILayout.Space(10);
			GUILayout.BeginHorizontal();
			{
				GUILayout.FlexibleSpace();
				GUILayout.Label("Resting...");
				GUILayout.FlexibleSpace();
			}
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndArea();
		
		// Draws the empty track with Unity's default skin, then restores the scaled skin.
		GUI.skin = null;
		GUI.Box(barRect, string.Empty);
		GUI.skin = GUIScaleManager.GetSkin();

		GUI.matrix = GUIScaleManager.GetMatrix(true);
		
		// Built once: a 1 by 1 blue texture stretched as the fill's background, with no fixed size
		// so it follows progressRect.
		if (pStyle == null) {
			pStyle = new GUIStyle();
			pStyle.fixedWidth = 0;
			pStyle.fixedHeight = 0;
			pStyle.padding.left = 10;
			pStyle.padding.right = 10;
			Texture2D pTexture = new Texture2D(1, 1);
			pTexture.SetPixels(new Color[]{Color.blue});
			pTexture.Apply(false);
			pStyle.normal.background = pTexture;
		}
		
		GUI.Box(progressRect, string.Empty, pStyle);
	}
	
	public void EndCountdown()
	{
		// State stays Countdown; disabling the component stops Update and OnGUI until the next
		// activation resets it.
		enabled = false;
		WindowManager.isLocked = false;
		WindowManager.otherIsOpen = false;
		PlayerRest.CountdownFinished();
	}
	
	private float timeLeft = 0;
	public void Update()
	{
		if (state == GUIState.Countdown) {
			// With totalTime 4 and timeLeft 1, prc is 0.75 and the fill is 131.25 of 175. A zero
			// or negative start skips this branch and ends on the first Update.
			if (timeLeft > 0)
			{
				timeLeft -= Time.deltaTime;
				if (timeLeft < 0) {
					timeLeft = 0;
				}
				float prc = (totalTime - timeLeft) / totalTime;
				progressRect.width = barRect.width;
				progressRect.width *= prc;
			}
			else
			{
				// Reached the frame after timeLeft hits zero, so the full bar is drawn once before
				// closing.
				EndCountdown();
			}
		}
	}
	
	public void OnGUI()
	{
		// Set on every OnGUI call so layout uses GUIScaleManager's scaled coordinates.
		GUI.matrix = GUIScaleManager.GetMatrix(true);
		GUI.skin = GUIScaleManager.GetSkin();

		switch(state)
		{
		case GUIState.Dialog:
			DialogGUI();
			break;
		case GUIState.Countdown:
			CountdownGUI();
			break;
		}
	}
}
