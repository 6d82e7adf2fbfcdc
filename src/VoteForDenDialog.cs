/*
 * Shows a den-vote dialog. The static Instantiate creates it on a new game object, locks windows,
 * unlocks the cursor and suspends the mission. CleanupDialog undoes each of those steps and
 * destroys the object. It is reached through a vote button, OK, or VoteCompleted called from
 * elsewhere. OnGUI draws in a fixed layout area, not a movable window.
 */
using UnityEngine;

public class VoteForDenDialog : MonoBehaviour {
	private static VoteForDenDialog main;
	[HideInInspector]
	public Rect windowRect;
	[HideInInspector]
	public string den;
	[HideInInspector]
	public string header;
	[HideInInspector]
	public Texture2D icon;
	string explanation = string.Empty;

	public static Vector2 dimensions = new Vector2(450f, 350f);

	public static void Instantiate(string denName, string explanation){
		main = new GameObject("Vote For Den Dialog").AddComponent<VoteForDenDialog>();
		main.explanation = explanation;
		// Centred horizontally, with its top at a third of the height; a GUI width of 1024 gives x
		// = (1024 − 450) / 2 = 287.
		main.windowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1f) - dimensions.x)/2f, GUIScaleManager.GetGUIHeight(true, false, 1f)/3, dimensions.x, dimensions.y);
		main.den = denName;
		main.header = "Vote for Den";
		// The icon is borrowed from the QuestAlert in the scene.
		main.icon = (FindObjectOfType(typeof(QuestAlert)) as QuestAlert).icon;
		WindowManager.isLocked = true;
		WindowManager.UnlockCursor();
		MissionFSM.main.RegisterEvent(MissionEvent.SuspendMission);
	}

	public void CleanupDialog(){
		main = null;
		WindowManager.isLocked = false;
		WindowManager.RelockCursor();
		MissionFSM.main.RegisterEvent(MissionEvent.ResumeMission);
		Destroy(gameObject);
	}

	public static void VoteCompleted(){
		// With no dialog open, this does nothing.
		if (main != null) {
			main.CleanupDialog();
		}
	}

	public void OnGUI() {
		GUI.matrix = GUIScaleManager.GetMatrix(true, false, 1f);
		GUI.skin = GUIScaleManager.GetSkin();
		GUILayout.BeginArea(windowRect);
		// WindowFunction is called directly with 99, so its id check passes here.
		WindowFunction(99);
		GUILayout.EndArea();                             
	}
	
	public void WindowFunction(int windowID)
	{
		if (windowID != 99)
			return;
		
		GUILayout.BeginVertical("frame");
			GUILayout.Space(5f);
			GUILayout.BeginHorizontal();
				GUILayout.Space(50f);
				GUILayout.Box(icon, "blank_bg", GUILayout.Height(64f), GUILayout.Width(64f));
				GUILayout.FlexibleSpace();
				GUILayout.Label(header, "dialog_title");
				GUILayout.FlexibleSpace();
				GUILayout.Box(string.Empty, "blank_bg", GUILayout.Height(64f), GUILayout.Width(64f));
				GUILayout.Space(50f);
			GUILayout.EndHorizontal();
			GUILayout.Space(5f);
			GUILayout.Label(explanation, "label_upper_left_candara");
			GUILayout.Space(5f);
			GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				// For an "Unknown" den, only an OK button is shown, and no vote is sent.
				if (den != "Unknown"){
					// Return on key-up counts as a yes vote.
					if (GUILayout.Button("Vote yes") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp)){
						FindDenMission.DenQueryAnsweredByLocal(den, explanation, true);
						CleanupDialog();
					}
					GUILayout.Space(5f);
					if (GUILayout.Button("Vote no")){
						FindDenMission.DenQueryAnsweredByLocal(den, explanation, false);
						CleanupDialog();
					}
				} else {
					if (GUILayout.Button("OK") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp)){
						CleanupDialog();
					}
				}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(5f);
		GUILayout.EndVertical();
	}
}
