/*
 * Runs the cattle ranch mission. Setting it up writes an autosave. Starting it removes the theme
 * music, tells the network controller to skip the coming level load, stores the player wolf's
 * health fraction and extra food in static CattleRanch fields, shuts down the mission manager and
 * loads level 4. Static properties reach per-instance state through Main, and static helpers hide
 * or show the compass landmark tied to the "Cattle Entry Sphere" object.
 */
using UnityEngine;

public class CattleRanchMission : Ep2Mission {
	private static CattleRanchMission main;
	public static CattleRanchMission Main {
		get {
			// The lookup runs on every access, not only when the cached field is empty, so each
			// static property read costs a full scene search.
			main = FindObjectOfType(typeof(CattleRanchMission)) as CattleRanchMission;
			return main;
		}
	}
	public void OnDisable() {
		main = null;
	}
	
	private string sceneName;
	public static string SceneName {
		get {
			return Main.sceneName;
		}
		set {
			Main.sceneName = value;
		}
	}
	
	public override void SetupMission()
	{
		SaveUtil.SaveEpisode2 ("Autosave cattle ranch.wolfquest", true);
	}

	private bool loadedCattleScene = false;
	public static bool LoadedFromCattleScene {
		get {
			return Main.loadedCattleScene;
		}
		set {
			Main.loadedCattleScene = value;
		}
	}
	public override void MissionStarting() {
		// destroy theme music
		GameObject themeMusic = GameObject.Find("Theme-Music");
		Destroy(themeMusic);
		
		// ignore next load level for network controller
		GameObject nc = GameObject.Find("NetworkController");
		// The handler is found by name at runtime. The message must go out before Loader.LoadLevel
		// below, so that the level change started there is the one skipped.
		nc.SendMessage("IgnoreNextLoadedLevel");
		
		// remembering values
		GameObject player = PupManager.Players[0].gameObject;
		Physiology physiology = player.GetComponent<Physiology>();
		// Static fields outlive the level load below, which is why these values are stored there
		// before the mission manager shuts down and the level changes.
		CattleRanch.savedWolfFood = physiology.getHealthFraction();
		CreatureFSM animatController = player.GetComponent<CreatureFSM>();
		CattleRanch.savedExtraFood = animatController.GetPhysiology().ExtraFood;
		// no more timer, swtich to cattle scene, and load from there
		Ep2MissionManager.Shutdown();
		// Set on this instance just before the load. LoadedFromCattleScene reads it back through
		// Main.
		loadedCattleScene = true;
		Loader.LoadLevel(4);
	}
	
	public static void DisableCompassMarker() {
		GameObject entrance = GameObject.Find("Cattle Entry Sphere");
		if (entrance) {
			FinalJourneyMission.HideLandmark(FinalJourneyMission.LandmarkForMission(entrance));
		}
	}
	
	public void ShowCompassMarker() {
		GameObject entrance = GameObject.Find("Cattle Entry Sphere");
		if (entrance) {
			FinalJourneyMission.ShowLandmark(FinalJourneyMission.LandmarkForMission(entrance));
		}
	}
	public override void MissionUpdate()
	{
	}
	public override void MissionCleanup()
	{		
	}
	
	public override string ToString ()
	{
		return "Cattle Ranch";
	}
}
