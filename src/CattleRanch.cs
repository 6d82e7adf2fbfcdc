using UnityEngine;
using System.Collections;

/// <summary>
/// The cattle ranch mini-game (scene 4). The wolf comes in with the health fraction and extra food
/// that CattleRanchMission kept in savedWolfFood and savedExtraFood. It sneaks up on the calf, kills
/// and eats it, and each cow kick costs it health. When the visit ends the food is kept again and
/// the ranch autosave is loaded into the level it was made in, where LoadSaveGame gives the wolf
/// that food back, unless it died at the ranch.
/// </summary>
public class CattleRanch : MonoBehaviour
{
	// These statics outlive the level changes to and from the ranch.
	public static float savedWolfFood;
	public static float savedExtraFood;
	public static bool diedOnLastVisit;

	public static bool DebugVisualizations;
	// Copied to DebugVisualizations every frame, so the trigger areas show when it is ticked in the
	// editor.
	public bool debugVisualizations;

	/// <summary>
	/// The health fraction one kick takes.
	/// </summary>
	public float kickDamage = 0.25f;

	[Multiline]
	public string introText = "Sneak up on the calf and bite it. Stay clear of the cows: they kick.";
	[Multiline]
	public string calfEatenText = "You have eaten the calf. Time to head back home.";
	[Multiline]
	public string diedText = "The cows have kicked you too hard. You limp back home.";

	enum VisitState { Intro, Playing, Dying, Leaving }

	static int mooCount;
	static bool calfKilled;

	SimpleWolfController wolf;
	AInfoDialog infoDialog;
	VisitState state;

	public static void RegisterStartMoo()
	{
		mooCount++;
	}

	public static void RegisterStopMoo()
	{
		mooCount = Mathf.Max(0, mooCount - 1);
	}

	public static void ResetMoo()
	{
		mooCount = 0;
	}

	public static void RegisterCalfKilled()
	{
		calfKilled = true;
	}

	public static bool IsCalfKilled()
	{
		return calfKilled;
	}

	public static void PlayerKicked()
	{
		CattleRanch ranch = FindObjectOfType<CattleRanch>();
		if (ranch != null)
		{
			ranch.Kicked();
		}
	}

	public void Awake()
	{
		mooCount = 0;
		calfKilled = false;
		diedOnLastVisit = false;
		DebugVisualizations = debugVisualizations;
	}

	public void Start()
	{
		wolf = FindObjectOfType<SimpleWolfController>();
		wolf.WolfFood = savedWolfFood;
		wolf.ExtraFood = savedExtraFood;

		infoDialog = FindObjectOfType<AInfoDialog>();
		infoDialog.RegisterNotify(gameObject);
		state = VisitState.Intro;
		wolf.ControlSuspended = true;
		infoDialog.ShowDialog(introText);
	}

	public void Update()
	{
		DebugVisualizations = debugVisualizations;

		// The ranch's own sound is the herd's alarm, heard while any animal moos.
		if (audio != null)
		{
			if (mooCount > 0 && !audio.isPlaying)
			{
				audio.Play();
			}
			else if (mooCount == 0 && audio.isPlaying)
			{
				audio.Stop();
			}
		}

		// An eaten calf sinks into the ground and is destroyed.
		if (state == VisitState.Playing && calfKilled && FindObjectOfType<CalfController>() == null)
		{
			EndVisit(calfEatenText);
		}
	}

	void Kicked()
	{
		if (state != VisitState.Playing)
		{
			return;
		}
		wolf.WolfFood -= kickDamage;
		if (wolf.WolfFood <= 0f)
		{
			state = VisitState.Dying;
			diedOnLastVisit = true;
			StartCoroutine(ResetPlayer(true));
		}
	}

	/// <summary>
	/// After a kick: a wolf that died falls down and the visit ends; otherwise it gets its control
	/// back.
	/// </summary>
	public IEnumerator ResetPlayer(bool died)
	{
		if (died)
		{
			yield return StartCoroutine(wolf.FallDownDie());
			EndVisit(diedText);
		}
		else if (state == VisitState.Playing)
		{
			wolf.ControlSuspended = false;
		}
	}

	void EndVisit(string text)
	{
		state = VisitState.Leaving;
		wolf.ControlSuspended = true;
		infoDialog.ShowDialog(text);
	}

	// Sent by the info dialog when its OK button is pressed.
	public void DialogFinished(GameObject dialog)
	{
		if (state == VisitState.Intro)
		{
			state = VisitState.Playing;
			wolf.ControlSuspended = false;
		}
		else if (state == VisitState.Leaving)
		{
			ReturnToGame();
		}
	}

	void ReturnToGame()
	{
		savedWolfFood = wolf.WolfFood;
		savedExtraFood = wolf.ExtraFood;

		SaveUtil.UpdateCache();
		SaveDescriptor autosave = null;
		foreach (SaveDescriptor sd in SaveUtil.CachedDescriptors)
		{
			if (sd.isCattleRanchAutosave && sd.Category == GlobalStated.CurrentSaveCategory)
			{
				autosave = sd;
			}
		}
		Loader.InitEp2(autosave);
		// The save's location is the level the ranch was entered from.
		Loader.LoadLevel(LoadSaveGame.saveGameFacade);
	}
}
