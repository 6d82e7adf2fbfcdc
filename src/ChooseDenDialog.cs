/*
 * Shows a single static den dialog drawn with immediate-mode GUI. Instantiate asks about a
 * specific den, and InstantiateNearby only informs the player. Both lock the window, free the
 * cursor and suspend the mission. A button press reports the answer to FindDenMission when a real
 * den is shown. CleanupDialog then reverses the lock and suspension, destroys the object and
 * clears the static reference that IsOpen and DenName read.
 */
using UnityEngine;

public class ChooseDenDialog : MonoBehaviour
{
	[HideInInspector]
	public Rect windowRect;
	/// <summary>
	/// max 450,350.  Be careful of aspect ratio things.
	/// </summary>
	public static Vector2 dimensions = new Vector2(450, 350);

	[HideInInspector]
	public string den;
	[HideInInspector]
	public string header;
	[HideInInspector]
	public Texture2D icon;
	
	string explanation = string.Empty;
	
	static ChooseDenDialog main;

	public static void Instantiate(string msg, DenDescriptor den)
	{		
		main = new GameObject("Choose Den Dialog").AddComponent<ChooseDenDialog>();
		main.explanation = msg;
		// Centres the window horizontally in scaled GUI space and puts its top a third of the way
		// down. For example, with a GUI width of 1920, x is (1920 - 450) / 2 = 735.
		main.windowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1f) - dimensions.x) / 2, GUIScaleManager.GetGUIHeight(true, false, 1f) /3, dimensions.x, dimensions.y);
		main.den = den.name;
		main.header = "Choose Den";
		main.icon = (FindObjectOfType(typeof(QuestAlert)) as QuestAlert).icon;
		WindowManager.isLocked = true;
		WindowManager.UnlockCursor();
		MissionFSM.main.RegisterEvent(MissionEvent.SuspendMission);
	}

	public static void InstantiateNearby()
	{		
		main = new GameObject("Den Nearby Dialog").AddComponent<ChooseDenDialog>();
		main.explanation = "There is a den nearby. If you find it, you can choose to make it your home, where you will raise your pups.";
		main.windowRect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1f) - dimensions.x) / 2, GUIScaleManager.GetGUIHeight(true, false, 1f) /3, dimensions.x, dimensions.y);
		// The "Unknown" marker makes WindowFunction show the OK-only layout, which reports nothing
		// to FindDenMission.
		main.den = "Unknown";
		main.header = "Nearby Den";
		main.icon = (FindObjectOfType(typeof(QuestAlert)) as QuestAlert).icon;
		WindowManager.isLocked = true;
		WindowManager.UnlockCursor();
		MissionFSM.main.RegisterEvent(MissionEvent.SuspendMission);
	}

	public static bool IsOpen()
	{
		return main != null;
	}
	
	public static string DenName
	{
		get{ return main.den;}
	}


	public void CleanupDialog()
	{
		WindowManager.isLocked = false;
		WindowManager.RelockCursor();
		MissionFSM.main.RegisterEvent(MissionEvent.ResumeMission);
		Destroy(this.gameObject);
		// Clearing main makes IsOpen return false, so another dialog can be created.
		main = null;
	}

	public void OnGUI()
	{
		GUI.matrix = GUIScaleManager.GetMatrix(true, false, 1f);
		GUI.skin = GUIScaleManager.GetSkin();

		GUILayout.BeginArea(windowRect);
		WindowFunction(99);
		GUILayout.EndArea();
	}

	public void WindowFunction(int windowID)
	{
		// OnGUI always passes 99, so only that call draws the layout.
		if(windowID != 99) return;
		
		GUILayout.BeginVertical("frame");
		
		GUILayout.Space(5);
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(50);
		GUILayout.Box(icon, "blank_bg", GUILayout.Height(64), GUILayout.Width(64));

		GUILayout.FlexibleSpace();
		
		GUILayout.Label(header, "dialog_title");

		GUILayout.FlexibleSpace();

		// An empty box the same size as the icon balances the row, which keeps the title centred
		// between the two sides.
		GUILayout.Box("", "blank_bg", GUILayout.Height(64), GUILayout.Width(64));
		GUILayout.Space(50);
		GUILayout.EndHorizontal();
		
		GUILayout.Space(5);
		
		GUILayout.Label(explanation, "label_upper_left_candara");
		
		GUILayout.Space(5);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if(den != "Unknown")
		{
			// Pressing Return acts like the first button, which here accepts the den.
			if(GUILayout.Button("Make this my den") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyDown))
			{
				FindDenMission.DenQueryAnsweredByLocal(den, explanation, true);
				CleanupDialog();
			}
			GUILayout.Space(5);
			if(GUILayout.Button("Keep looking"))
			{
				FindDenMission.DenQueryAnsweredByLocal(den, explanation, false);
				CleanupDialog();
			}
		}
		else
		{
			if(GUILayout.Button("OK") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyDown))
			{
				CleanupDialog();
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(5);
		
		GUILayout.EndVertical();
	}
}
