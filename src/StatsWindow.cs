/*
 * Shows the player's stat counters in a centered, scaled IMGUI window with a scroll view and a
 * Done button that Escape also triggers. ToggleGUI flips doGUIStuff and the component's enabled
 * flag together, so OnGUI and Update run only while the window is shown. OnGUI also switches the
 * component off once something else clears doGUIStuff. Closing hands control back to the
 * OptionsMenu on the same GameObject.
 */
using UnityEngine;

/// <summary>
/// The "Pack Stats" window of the options menu: the player's counters from GlobalStated.PlayerStats.
/// </summary>
public class StatsWindow : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so if there are several instances, the last one to wake is the one stored
	/// here.
	/// </summary>
	public static StatsWindow main;

	public bool doGUIStuff = false;
	public OptionsMenu mainMenu;
	public int windowWidth = 360;
	public int windowHeight = 480;
	private Rect windowRect = new Rect(20, 20, 360, 480);
	public int buttonVSpace = 7;

	private Vector2 scrollPosition = Vector2.zero;

	public void Awake()
	{
		main = this;
	}

	public void Start()
	{
		mainMenu = GetComponent<OptionsMenu>();
		// Centers the window in scaled GUI space. For example, a GUI width of 1280 gives x = (1280
		// - 360) / 2 = 460.
		windowRect = new Rect((GUIScaleManager.GetGUIWidth(true) - windowWidth) / 2, (GUIScaleManager.GetGUIHeight(true) - windowHeight) / 2, windowWidth, windowHeight);
		// Hidden until ToggleGUI opens it; enabled tells other scripts that it is open.
		enabled = doGUIStuff;
	}

	public void ToggleGUI()
	{
		doGUIStuff = !doGUIStuff;
		enabled = doGUIStuff;
	}

	public void OnGUI()
	{
		// The options menu closes this window by clearing doGUIStuff.
		if (!doGUIStuff)
		{
			enabled = false;
			return;
		}

		GUI.matrix = GUIScaleManager.GetMatrix(true);
		GUI.skin = GUIScaleManager.GetSkin();

		// Storing the rect that GUI.Window returns keeps any dragging between frames. The id 12
		// must match the check in WindowFunction.
		windowRect = GUI.Window(12, windowRect, WindowFunction, "Pack Stats");
		GUI.FocusWindow(12);
		GUI.BringWindowToFront(12);
	}

	public void WindowFunction(int windowID)
	{
		if (windowID != 12)
		{
			return;
		}

		RuntimeWolfStats stats = GlobalStated.PlayerStats;

		GUILayout.Space(30);
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		StatLine("Time in game", FormatTime(stats.timeInGame));
		StatLine("Elk hunts", stats.elkHunts);
		StatLine("Cow elk killed", stats.cowElkKilled);
		StatLine("Bull elk killed", stats.bullElkKilled);
		StatLine("Coyotes killed", stats.coyotesKilled);
		StatLine("Hares killed", stats.haresKilled);
		StatLine("Carcasses fed", stats.carcassesFed);
		StatLine("Grizzlies chased away", stats.grizzliesChasedAway);
		StatLine("Grizzlies killed", stats.grizzliesKilled);
		StatLine("Cougars chased away", stats.cougarsChasedAway);
		StatLine("Cougars killed", stats.cougarsKilled);
		StatLine("Pup killers defeated", stats.pupKillersDefeated);
		StatLine("Stranger wolves survived", stats.strangerWolfSurvivals);
		StatLine("Dispersal mates met", stats.dispersalMateEncounters);
		StatLine("Deaths", stats.deaths);
		GUILayout.EndScrollView();
		// GetLastRect is read right after EndScrollView, so it is the scroll view's rect. It is
		// passed with index 0, the same index Update uses.
		MobileScrolling.SetScrollViewRect(GUILayoutUtility.GetLastRect(), windowRect, 0);

		GUILayout.Space(buttonVSpace);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Escape counts only on KeyUp. Event.Use marks the event consumed, so later GUI code in
		// the same frame ignores it.
		if (GUILayout.Button("Done") || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp))
		{
			Event.current.Use();
			ToggleGUI();
			// Back to the options menu, which opened this window and is still up.
			if (mainMenu != null)
			{
				mainMenu.childOpen = false;
				mainMenu.enabled = true;
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	void StatLine(string label, int value)
	{
		StatLine(label, value.ToString());
	}

	void StatLine(string label, string value)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(label, "label_upper_left_candara");
		GUILayout.FlexibleSpace();
		GUILayout.Label(value, "label_upper_left_candara");
		GUILayout.EndHorizontal();
	}

	static string FormatTime(float seconds)
	{
		int total = (int)seconds;
		// Truncates to whole seconds, and hours never wrap. For example, 3725.9 gives "1:02:05"
		// and 100000 gives "27:46:40".
		return string.Format("{0}:{1:00}:{2:00}", total / 3600, total / 60 % 60, total % 60);
	}

	public void Update()
	{
		scrollPosition = MobileScrolling.UpdateMobileScrolling(scrollPosition, 0);
	}
}
