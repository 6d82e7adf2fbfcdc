/*
 * Shows a purchase panel. Its buy button opens GameVariantManager.StandaloneBuyUrl and then closes
 * the panel, and its close button only closes it. Open records whether the panel came from a menu.
 * Close uses that flag either to bring back the splash GUI or options menu, or to undo the window
 * lock, cursor unlock and mission suspension that Open applied during play.
 */
using UnityEngine;

public class BuyScreen : MonoBehaviour 
{
	public GameObject rootPanel;
	public UnityEngine.UI.Button buyButton;
	public UnityEngine.UI.Button closeButton;

	Splash splash;
	OptionsMenu options;
	MissionFSM missionFSM;
	bool openedFromMenu;

	public void Awake()
	{
		// Looks up the scene's Splash, OptionsMenu and MissionFSM right away, so the references
		// exist before any level-load message arrives.
		OnLevelWasLoaded (Application.loadedLevel);
		SetupEvents ();
	}

	public void OnLevelWasLoaded(int level)
	{
		splash = FindObjectOfType<Splash> ();
		options = FindObjectOfType<OptionsMenu> ();
		missionFSM = FindObjectOfType<MissionFSM> ();
	}

	public void Start()
	{
		rootPanel.SetActive (false);
	}

	void SetupEvents()
	{
		buyButton.onClick.AddListener (() => 
		{
			Application.OpenURL(GameVariantManager.StandaloneBuyUrl);

			Close ();
		});

		closeButton.onClick.AddListener (() => 
		{ 
			Close ();
		});
	}

	public void Open(bool fromMenu)
	{
		rootPanel.SetActive (true);

		// Close reads this flag to decide which of its two restore branches to run.
		openedFromMenu = fromMenu;

		if (!fromMenu)
		{
			WindowManager.isLocked = true;
			WindowManager.UnlockCursor();
		
			if (missionFSM != null)
			{
				missionFSM.RegisterEvent(MissionEvent.SuspendMission);
			}
		}
	}

	void Close()
	{
		rootPanel.SetActive (false);

		if (openedFromMenu)
		{
			if (splash != null)
			{
				splash.ToggleGUI(true);
			}
			else
			{
				options.enabled = true;
			}
		}

		if (!openedFromMenu)
		{
			WindowManager.isLocked = false;
			WindowManager.RelockCursor();
		
			if (missionFSM != null)
			{
				missionFSM.RegisterEvent(MissionEvent.ResumeMission);
			}
		}
	}
}
