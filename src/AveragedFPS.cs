using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the average of per-frame FPS over each updateInterval, scaled by timeScale.
/// </summary>
public class AveragedFPS : MonoBehaviour 
{
	public bool includeFixedDeltaTime = false;
	public float updateInterval = 0.5f;
	public int cornerOffset = 30;
	public GUISkin guiSkin;
	public GameObject fpsDisplayRoot;
	public Text fpsDisplay;

	float accum = 0f; // FPS accumulated over the interval
	int frames = 0; // Frames drawn over the interval
	float timeleft; // Left time for current interval
	string displayFPS;
	Rect textRect;
	
	public void Start()
	{
		timeleft = updateInterval;		
		textRect = new Rect(Screen.width-cornerOffset-50, Screen.height-cornerOffset-30, 100, 30);
	}	
	
	public void OnEnable()
	{
		fpsDisplayRoot.SetActive (true);
	}
	
	public void OnDisable()
	{
		if (fpsDisplayRoot != null)
		{
			fpsDisplayRoot.SetActive (false);
		}
	}
	
	public void Update()
	{
		timeleft -= Time.deltaTime;
		// Averages per-frame rates rather than frames over elapsed time; with timeScale 0 every
		// sample is 0.
		accum += Time.timeScale/Time.deltaTime;
		++frames;	
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// E.g. 30 frames summing to 1800 gives "60.0". Before the first interval ends,
			// displayFPS is still null.
			displayFPS = string.Empty + (accum/frames).ToString("f1");

			if (includeFixedDeltaTime)
			{
				displayFPS = displayFPS + " | " + Time.fixedDeltaTime.ToString(".000");
			}
			
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}

		fpsDisplay.text = displayFPS;
	}
}
