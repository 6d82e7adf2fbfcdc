/*
 * Shows a modal difficulty picker with Unity's immediate-mode GUI. Open starts a coroutine that
 * waits until WindowManager's lock is free, then takes the lock, unlocks the cursor, registers
 * DrawGUI with InGameGuiHub and suspends the mission. Each frame DrawGUI applies the scaled matrix
 * and skin and draws window 210, whose function lays out the texts and one button per difficulty
 * name. Clicking a button stores the choice, then reverses the opening steps: it hides and
 * unregisters the GUI, relocks the cursor, releases the lock and resumes the mission.
 */
using System.Collections;
using UnityEngine;

public class DifficultyDialog : MonoBehaviour
{
	[Multiline]
	public string heading;

	[Multiline]
	public string bigText;

	[Multiline]
	public string smallText;

	public string[] difficultyNames;

	public int difficultyButtonWidth;

	public int difficultyButtonHeight;

	public int gapBetweenDifficultyButtons;

	private MissionFSM missionFSM;

	private bool display;

	public Vector2 dimensions = new Vector2(600f, 500f);

	public void Awake()
	{
		missionFSM = Object.FindObjectOfType<MissionFSM>();
	}

	public void Open()
	{
		Debug.Log("DD: Open");
		StartCoroutine(OpenCoroutine());
	}

	private IEnumerator OpenCoroutine()
	{
		// Polls once per frame so this dialog does not open while another window holds the lock.
		while (WindowManager.isLocked)
		{
			yield return null;
		}
		WindowManager.UnlockCursor();
		WindowManager.isLocked = true;
		display = true;
		InGameGuiHub.SetGuiEnabled(DrawGUI, true);
		missionFSM.RegisterEvent(MissionEvent.SuspendMission);
	}

	public bool IsDisplaying()
	{
		return display;
	}

	private void DrawGUI()
	{
		GUI.matrix = GUIScaleManager.GetMatrix();
		GUI.skin = GUIScaleManager.GetSkin();
		// Centred horizontally with its top edge at a third of the scaled height. For example, GUI
		// width 1200 and dialog width 600 give x = 300.
		Rect screenRect = new Rect((GUIScaleManager.GetGUIWidth() - dimensions.x) / 2f, GUIScaleManager.GetGUIHeight() / 3, dimensions.x, dimensions.y);
		GUI.Window(210, screenRect, WindowFunction, string.Empty, "blank_bg");
	}

	private void WindowFunction(int windowID)
	{
		if (windowID == 210)
		{
			Screen.lockCursor = false;
			GUILayout.BeginVertical("frame");
			GUILayout.Space(5f);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(heading, "dialog_title");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(10f);
			GUILayout.BeginHorizontal();
			GUILayout.Space(10f);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(bigText, "label_centered_trebuchet");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(10f);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Space(10f);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(smallText, "label_centered_cadara16");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(10f);
			GUILayout.EndHorizontal();
			GUILayout.Space(15f);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			for (int i = 0; i < difficultyNames.Length; i++)
			{
				if (GUILayout.Button(difficultyNames[i], "button_stretchable", GUILayout.Width(difficultyButtonWidth), GUILayout.Height(difficultyButtonHeight)))
				{
					GlobalStated.DifficultyLevel = i;
					// On scene index 1 the lowest level resets to the pick. Elsewhere it can only
					// fall: lowest 2 then pick 1 gives 1, while pick 3 keeps 2.
					if (Application.loadedLevel == 1)
					{
						GlobalStated.LowestDifficultyLevel = i;
					}
					else
					{
						GlobalStated.LowestDifficultyLevel = Mathf.Min(GlobalStated.LowestDifficultyLevel, i);
					}
					PlayerPrefs.SetInt("Difficulty Level", i);
					display = false;
					InGameGuiHub.SetGuiEnabled(DrawGUI, false);
					WindowManager.RelockCursor();
					WindowManager.isLocked = false;
					// The time scale is restored to 1 only when not networking.
					if (!GlobalState.DoNetworking)
					{
						Time.timeScale = 1f;
					}
					missionFSM.RegisterEvent(MissionEvent.ResumeMission);
				}
				// Gaps go between buttons only, never after the last one.
				if (i < difficultyNames.Length - 1)
				{
					GUILayout.Space(gapBetweenDifficultyButtons);
				}
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
		}
	}
}
