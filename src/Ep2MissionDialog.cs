using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Episode 2 mission dialogs. A mission's intro text is a key into the texts below: when the
/// mission is set up it asks for its intro, the dialog waits for the opening fly-by, its delay and
/// any other window, shows it, and starts the mission once it is closed. The dialog also lets the
/// player name the newborn pups, fades the screen while winter turns to spring, and starts the
/// final journey from the map. Clients are shown the dialogs of the master's missions.
/// </summary>
public class Ep2MissionDialog : Photon.MonoBehaviour
{
	public const string FindDenKey = "findDen";
	public const string MarkTerritoryKey = "markTerritory";
	public const string TrainPupsKey = "trainPups";
	public const string DefendDenKey = "defendDen";
	public const string GrowPupsKey = "growPups";
	public const string FinalJourneyKey = "finalJourney";
	public const string JourneyStartedKey = "journeyStarted";
	public const string CattleRanchKey = "cattleRanch";
	public const string AllPupsDiedKey = "allPupsDied";
	public const string PupsHungryKey = "pupsHungry";
	// WolfCamera runs the closing spiral on this text and then asks for it without delay.
	public const string FinalTriumphKey = "finalTriumph";

	public Ep2DialogText findDen = new Ep2DialogText("Find a Den",
		"Spring is coming, and your mate will soon give birth. Explore the valley and find a den site. When you reach one, you can choose to make it your home, where you will raise your pups.");
	public Ep2DialogText markTerritory = new Ep2DialogText("Mark Your Territory",
		"Other wolves roam near your den. Scent-mark and howl around it to claim the land as your territory. Marks fade over time, so keep them fresh.");
	public Ep2DialogText trainPups = new Ep2DialogText("Your Pups Are Born",
		"Your pups have been born! Bring them food, and teach them to trust you: carry them, play with them, and howl together.");
	public Ep2DialogText defendDen = new Ep2DialogText("Defend Your Den",
		"Predators have found your pups. Stay close to the den and chase away any grizzly, coyote, cougar or eagle that comes for them.");
	public Ep2DialogText growPups = new Ep2DialogText("Grow Your Pups",
		"Your pups must grow big and strong before they can travel. Hunt, eat your fill and come back to feed them, until every pup reaches its full weight.");
	public Ep2DialogText finalJourney = new Ep2DialogText("The Final Journey",
		"Your pups are ready to leave the den. When your family is ready, open the map and choose Start Journey to lead them to the summer rendezvous site.");
	public Ep2DialogText journeyStarted = new Ep2DialogText("The Journey Begins",
		"Lead your family to the rendezvous site shown on your compass and map. Keep the pups close, carry them across rivers, and stay out of strangers' territories.");
	public Ep2DialogText cattleRanch = new Ep2DialogText("Cattle Ranch",
		"You have come to the cattle ranch. A calf is easy prey, but the cows will defend it. Sneak in, take the calf and get out.");
	public Ep2DialogText allPupsDied = new Ep2DialogText("Your Pups Have Died",
		"None of your pups survived. The den is empty this year.");
	public Ep2DialogText pupsHungry = new Ep2DialogText("Your Pups Are Hungry",
		"A pup is getting hungry. Hunt and eat, then come back to the den and feed the pups.");
	public Ep2DialogText finalTriumph = new Ep2DialogText("Journey's End",
		"Your family has reached the rendezvous site. Your pups have made it through their first summer. Congratulations!");

	public string namePupsLabel = "Name your pups:";
	public int maxPupNameLength = 11;

	/// <summary>
	/// Seconds of play between a mission's setup and its dialog.
	/// </summary>
	public float delayBeforeDialog = 2f;
	public Vector2 dimensions = new Vector2(500f, 420f);

	const int WindowID = 211;

	class PendingDialog
	{
		public string key;
		public float delay;
		// False for a dialog shown for the master's mission, which the master starts.
		public bool local;
	}

	static Ep2MissionDialog main;
	static CameraFade springFader;

	Dictionary<string, Ep2DialogText> texts;
	Dictionary<string, Ep2Mission> missionsToStart = new Dictionary<string, Ep2Mission>();
	List<PendingDialog> pending = new List<PendingDialog>();
	PendingDialog current;
	string[] pupNames;
	bool flyByFinished;
	MissionFSM missionFSM;

	static Ep2MissionDialog Main
	{
		get
		{
			if (main == null)
			{
				main = FindObjectOfType<Ep2MissionDialog>();
			}
			return main;
		}
	}

	public void OnDisable()
	{
		main = null;
	}

	public void Awake()
	{
		texts = new Dictionary<string, Ep2DialogText>();
		texts[FindDenKey] = findDen;
		texts[MarkTerritoryKey] = markTerritory;
		texts[TrainPupsKey] = trainPups;
		texts[DefendDenKey] = defendDen;
		texts[GrowPupsKey] = growPups;
		texts[FinalJourneyKey] = finalJourney;
		texts[JourneyStartedKey] = journeyStarted;
		texts[CattleRanchKey] = cattleRanch;
		texts[AllPupsDiedKey] = allPupsDied;
		texts[PupsHungryKey] = pupsHungry;
		texts[FinalTriumphKey] = finalTriumph;
	}

	public void Start()
	{
		missionFSM = FindObjectOfType<MissionFSM>();
		// WolfCamera reports the end of the opening fly-by, which starts from "Cam Start Pos";
		// without one there is nothing to wait for.
		flyByFinished = GameObject.Find("Cam Start Pos") == null;
		SetupMissionInitFunctions();
	}

	/// <summary>
	/// Hands every mission and callback of Episode 2 its dialog key and this dialog.
	/// </summary>
	public void SetupMissionInitFunctions()
	{
		missionsToStart.Clear();
		SetIntro(FindDenMission.Main, FindDenKey, true);
		SetIntro(MarkTerritoryMission.Main, MarkTerritoryKey, true);
		SetIntro(TrainPupsMission.Main, TrainPupsKey, true);
		SetIntro(DefendDenMission.Main, DefendDenKey, true);
		SetIntro(GrowPupsMission.Main, GrowPupsKey, true);
		SetIntro(CattleRanchMission.Main, CattleRanchKey, true);
		// The journey itself is started from the map.
		SetIntro(FinalJourneyMission.Main, FinalJourneyKey, false);

		if (FinalJourneyMission.Main != null)
		{
			missionsToStart[JourneyStartedKey] = FinalJourneyMission.Main;
			FinalJourneyMission.Main.TriumphDialogText = FinalTriumphKey;
		}
		if (TrainPupsMission.Main != null)
		{
			TrainPupsMission.Main.PupsHungryText = PupsHungryKey;
			TrainPupsMission.Main.PupsHungryFunction = DialogSetup;
		}
		if (FindObjectOfType<PupManager>() != null)
		{
			PupManager.AllPupsDiedText = AllPupsDiedKey;
			PupManager.AllPupsDiedFunction = DialogSetup;
		}
	}

	void SetIntro(Ep2Mission mission, string key, bool startsMission)
	{
		if (mission == null)
		{
			return;
		}
		mission.IntroDialogText = key;
		mission.MissionInitFunction = DialogSetup;
		if (startsMission)
		{
			missionsToStart[key] = mission;
		}
	}

	public static void OpenRemoteDialog(string key)
	{
		Main.OpenRemoteDialogInst(key);
	}

	/// <summary>
	/// On the master this shows the dialog to the other players; a client shows it itself.
	/// </summary>
	void OpenRemoteDialogInst(string key)
	{
		if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
		{
			photonView.RPC("RemoteDialog", PhotonTargets.Others, key);
		}
		else
		{
			Enqueue(key, delayBeforeDialog, false);
		}
	}

	[RPC]
	public void RemoteDialog(string key)
	{
		Enqueue(key, delayBeforeDialog, false);
	}

	public static bool HasDialogsToDisplay()
	{
		return Main != null && (Main.current != null || Main.pending.Count > 0);
	}

	/// <summary>
	/// Fades the screen to black, holds it while the land turns to spring, then fades back in.
	/// </summary>
	public static void FadeToSpring()
	{
		springFader = Camera.main.gameObject.AddComponent<CameraFade>();
	}

	public static bool HasFadedToBlack()
	{
		return springFader != null && springFader.black;
	}

	public static void FinalJourneyStartedFromMap()
	{
		Main.Enqueue(JourneyStartedKey, 0f, true);
	}

	public void FlyByFinished(bool finished)
	{
		flyByFinished = finished;
	}

	public void DialogSetupWithoutDelay(string key)
	{
		Enqueue(key, 0f, true);
	}

	void DialogSetup(string key)
	{
		Enqueue(key, delayBeforeDialog, true);
	}

	void Enqueue(string key, float delay, bool local)
	{
		PendingDialog dialog = new PendingDialog();
		dialog.key = key;
		dialog.delay = delay;
		dialog.local = local;
		pending.Add(dialog);
	}

	public void Update()
	{
		if (current != null || pending.Count == 0 || !flyByFinished)
		{
			return;
		}
		// The delay runs on game time, so it waits while another dialog pauses the game.
		PendingDialog next = pending[0];
		next.delay -= Time.deltaTime;
		if (next.delay > 0f || WindowManager.isLocked)
		{
			return;
		}
		pending.RemoveAt(0);
		Open(next);
	}

	void Open(PendingDialog dialog)
	{
		current = dialog;
		WindowManager.isLocked = true;
		WindowManager.UnlockCursor();
		if (missionFSM)
		{
			missionFSM.RegisterEvent(MissionEvent.SuspendMission);
		}

		// The pups are born as Train Pups begins; an experienced player names them.
		pupNames = null;
		if (dialog.key == TrainPupsKey && PupManager.Pups.Count > 0 && Ep2MissionManager.CanNamePups)
		{
			pupNames = PupManager.GetNames();
		}
		InGameGuiHub.SetGuiEnabled(DrawGUI, true);
	}

	void Close()
	{
		PendingDialog dialog = current;
		current = null;
		InGameGuiHub.SetGuiEnabled(DrawGUI, false);
		WindowManager.RelockCursor();
		WindowManager.isLocked = false;
		if (missionFSM)
		{
			missionFSM.RegisterEvent(MissionEvent.ResumeMission);
		}

		if (pupNames != null)
		{
			for (int i = 0; i < pupNames.Length && i < PupManager.Pups.Count; i++)
			{
				Physiology pup = PupManager.Pups[i].GetPhysiology();
				pupNames[i] = Lexicon.FilteredName(pupNames[i], false, pup.sex == Sex.Male, pup.sex == Sex.Female);
			}
			PupManager.SetNames(pupNames);
			pupNames = null;
		}

		if (!dialog.local)
		{
			return;
		}
		Ep2Mission mission;
		if (dialog.key == FinalTriumphKey)
		{
			Ep2MissionManager.GameCompleted();
		}
		else if (missionsToStart.TryGetValue(dialog.key, out mission))
		{
			mission.InitGUIFinished(true);
		}
	}

	void DrawGUI()
	{
		GUI.matrix = GUIScaleManager.GetMatrix(true, false, 1f);
		GUI.skin = GUIScaleManager.GetSkin();
		Rect rect = new Rect((GUIScaleManager.GetGUIWidth(true, false, 1f) - dimensions.x) / 2f, GUIScaleManager.GetGUIHeight(true, false, 1f) / 3f, dimensions.x, dimensions.y);
		GUI.Window(WindowID, rect, WindowFunction, string.Empty, "blank_bg");
	}

	void WindowFunction(int windowID)
	{
		if (windowID != WindowID || current == null)
		{
			return;
		}
		Ep2DialogText text;
		if (!texts.TryGetValue(current.key, out text))
		{
			text = new Ep2DialogText(string.Empty, current.key);
		}

		GUILayout.BeginVertical("frame");
		GUILayout.Space(5f);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(text.heading, "dialog_title");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(5f);
		GUILayout.Label(text.text, "label_upper_left_candara");

		if (pupNames != null)
		{
			GUILayout.Space(5f);
			GUILayout.Label(namePupsLabel);
			for (int i = 0; i < pupNames.Length; i++)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Space(10f);
				pupNames[i] = GUILayout.TextField(pupNames[i], "textfield_small", GUILayout.Width(221));
				if (pupNames[i].Length > maxPupNameLength)
				{
					pupNames[i] = pupNames[i].Substring(0, maxPupNameLength);
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			}
		}

		GUILayout.Space(5f);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(text.buttonText, "button_stretchable") ||
			(Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyDown))
		{
			Event.current.Use();
			Close();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(5f);
		GUILayout.EndVertical();
	}
}
