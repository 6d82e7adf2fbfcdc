/*
 * Provides an on-screen panel for switching time of day, rain and scene. Awake disables the
 * component, so Start, Update and OnGUI only run once something enables it. Start reads the
 * current state from TimeOfDayManager and fills the toolbar labels from the enums. OnGUI applies
 * any change to the manager and loads another scene when the location choice differs.
 */
using UnityEngine;

public class TimeOfDayDemo : MonoBehaviour
{
    Rect textRect;
    int timeChoice;
    bool isRaining;
    int locationChoice;
    TimeOfDayManager TODMgr;

    /// <summary>
    /// Labels are filled in Start; the arrays' sizes fix the number of toolbar buttons.
    /// </summary>
    string[] daytimes = new string[4] {"", "", "", ""};
    string[] locations = new string[3] {"", "", ""};
    public bool showUI = true;

    public void Awake()
    {
        enabled = false;
    }

    public void Start()
    {
        // Anchors a 410 by 55 box 10 units in from the right and bottom; on a 1920 by 1080 screen
        // its corner is at 1500, 1015.
        textRect = new Rect(Screen.width - 420, Screen.height - 65, 410, 55);

        TODMgr = FindObjectOfType(typeof(TimeOfDayManager)) as TimeOfDayManager;

        isRaining = TODMgr.precipitation;
        // The toolbar index is the enum's integer value of the current time.
        timeChoice = (int)TimeOfDayManager.currentDayTime;
        // The location toolbar starts at the loaded level's build index, and OnGUI compares its
        // choice with that index.
        locationChoice = Application.loadedLevel;

        for (int i = 0; i < 4; i++)
        {
            TimeOfDayManager.DayTime t = TODMgr.GetDayTimeByIndex(i);
            daytimes[i] = System.Enum.GetName(typeof(TimeOfDayManager.DayTime), t);
        }

        locations[0] = System.Enum.GetName(typeof(TimeOfDayManager.Location), TimeOfDayManager.Location.AmethystMtn);
        locations[1] = System.Enum.GetName(typeof(TimeOfDayManager.Location), TimeOfDayManager.Location.SloughCreek);
        locations[2] = System.Enum.GetName(typeof(TimeOfDayManager.Location), TimeOfDayManager.Location.SloughCreekSnow);
    }

    public void Update()
    {
        // The "Options" button hides or shows the panel.
        if (Input.GetButtonDown("Options"))
        {
            showUI = !showUI;
        }	
    }

    public void OnGUI()
    {
        if (!showUI)
            return;

        // Scaling is set before layout so the fixed rectangle follows the game's GUI scale.
        GUI.matrix = GUIScaleManager.GetMatrix(true, false, 1f);
        GUI.skin = GUIScaleManager.GetSkin();

        GUILayout.BeginArea(textRect);
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();

        isRaining = GUILayout.Toggle(isRaining, "Weather");
        timeChoice = GUILayout.Toolbar(timeChoice, daytimes);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();

        locationChoice = GUILayout.Toolbar(locationChoice, locations);

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndArea();

        // GUI.changed is set by any toggle or toolbar press this frame, so both time and weather
        // are reapplied together.
        if (GUI.changed)
        {
            // our setting changed, so do something
            // set our time and weather to the selected time of day
            TODMgr.SetTimeOfDayByIndex(timeChoice, isRaining);

            // see if we need to switch levels due to location change
            if (Application.loadedLevel != locationChoice)
            {
                // Each index loads a scene by name; an index not covered leaves the scene
                // unchanged.
                switch (locationChoice)
                {
                    case 0:
                        // amethyst mountain 
                        Application.LoadLevel("AmethystMtn_terrain_work");
                        break;
                    case 1:
                        // slough creek
                        Application.LoadLevel("SloughCreek_terrain_work");
                        break;
                    case 2:
                        // slough creek snow
                        Application.LoadLevel("SloughCreekSnow_terrain_work");
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
