/*
 * Plays a new game at Amethyst Mountain, as LevelTests.NewGameAtAmethyst sets it up, through the
 * input map. It covers movement, camera, scent view, emotes, rest and sleep, the map, the HUD,
 * screenshots, weather and music, the options windows and saving. Keys and axes are held for a
 * number of frames and Frames then moves time on. At the 60 frames a second the FPS display shows,
 * 3600 frames are a minute.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The wolf's own jobs in a level as the start program builds it, played on the keys and axes of the input map.
public class WolfJobTests : EngineTest
{
	/// <summary>
	/// Holds the button for one frame only, then runs frames, 30 by default, so the action can play
	/// out.
	/// </summary>
	static void Press(string button, int frames = 30)
	{
		Engine.HoldKey(button, 1);
		Engine.Frames(frames);
	}

	static void Click(string text, int frames = 2)
	{
		// Fails with the control's name if no control has that text. It then runs frames, two by
		// default, so the click takes effect.
		Assert.True(Engine.Click(text), "No control named " + text);
		Engine.Frames(frames);
	}

	static bool Shows(string line)
	{
		// Matches on the start of a line, because lines may end with their window's name in
		// brackets.
		return Engine.ScreenLines().Any(l => l.StartsWith(line));
	}

	[Fact]
	public void TheWolfTrotsTurnsStalksGallopsAndLeaps()
	{
		WolfWalker wolf = LevelTests.NewGameAtAmethyst();
		Vector3 start = wolf.transform.position;
		// Vertical is held for 60 frames. It is still held when the trot is checked after 30, and
		// after 70 the wolf has gone more than two units forward.
		Engine.HoldAxis("Vertical", 1f, 60);
		Engine.Frames(30);
		Assert.Equal(WolfAction.Trot, wolf.currentAction);
		Engine.Frames(40);
		Assert.True(wolf.transform.position.z > start.z + 2f);
		Engine.HoldAxis("Horizontal", 1f, 30);
		Engine.Frames(40);
		Assert.NotEqual(0f, wolf.transform.eulerAngles.y);
		// Stalk held together with forward gives a stalk instead of a trot.
		Engine.HoldKey("Stalk", 30);
		Engine.HoldAxis("Vertical", 1f, 30);
		Engine.Frames(20);
		Assert.Equal(WolfAction.Stalk, wolf.currentAction);
		Engine.Frames(20);
		// Always Run is a toggle. Once it is on, forward gives a gallop and Leap starts a jump,
		// and 120 frames let the jump end.
		Press("Always Run", 2);
		Engine.HoldAxis("Vertical", 1f, 60);
		Engine.Frames(30);
		Assert.Equal(WolfAction.Gallop, wolf.currentAction);
		Press("Leap", 5);
		Assert.True(wolf.IsJumping());
		Engine.Frames(120);
		Assert.Empty(Engine.Exceptions);
	}

	// A wolf whose energy is low neither gallops nor leaps: with Always Run on it trots.
	[Fact]
	public void AWolfAtLowEnergyTrotsInsteadOfGalloping()
	{
		WolfWalker wolf = LevelTests.NewGameAtAmethyst();
		wolf.GetComponent<Physiology>().energy = 20f;
		Press("Always Run", 2);
		Engine.HoldAxis("Vertical", 1f, 60);
		Engine.Frames(30);
		Assert.Equal(WolfAction.Trot, wolf.currentAction);
		Press("Leap", 5);
		Assert.False(wolf.IsJumping());
		Assert.Empty(Engine.Exceptions);
	}

	// Galloping at the fence, the wolf stops at it.
	[Fact]
	public void TheWolfStaysInsideTheFence()
	{
		WolfWalker wolf = LevelTests.NewGameAtAmethyst();
		float fence = GameObject.Find("Outer fence 2k/Back").transform.position.z;
		// The wolf starts twenty units short of the back fence, facing +z, and runs at full speed
		// for 600 frames. It must stop between 2 and 0.5 units before the fence.
		wolf.transform.position = new Vector3(1000f, 0f, fence - 20f);
		wolf.transform.rotation = Quaternion.identity;
		Press("Always Run", 2);
		Engine.HoldAxis("Vertical", 1f, 600);
		Engine.Frames(600);
		Assert.InRange(wolf.transform.position.z, fence - 2f, fence - 0.5f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheCameraFliesInThenOrbitsZoomsAndLooksFromTheHead()
	{
		WolfWalker wolf = LevelTests.NewGameAtAmethyst();
		WolfCamera camera = wolf.GetComponent<WolfCamera>();
		Transform view = Camera.main.transform;
		Assert.True(WolfCamera.cameraTargetOnWolf);
		// The camera starts between 2 and 6 units from the wolf.
		Assert.InRange(Vector3.Distance(view.position, wolf.transform.position), 2f, 6f);
		Press("Orbit Toggle", 2);
		Assert.True(camera.CameraOrbiting());
		Vector3 before = view.position;
		// Orbiting for 120 frames moves the camera sideways. Zooming for 60 frames then brings it
		// more than half a unit closer.
		Engine.HoldAxis("Camera Orbit", 1f, 120);
		Engine.Frames(130);
		Assert.NotEqual(before.x, view.position.x);
		float distance = Vector3.Distance(view.position, wolf.transform.position);
		Engine.HoldAxis("CameraZoom", 1f, 60);
		Engine.Frames(70);
		Assert.True(Vector3.Distance(view.position, wolf.transform.position) < distance - 0.5f);
		// Head Cam puts the camera exactly at the POV transform, and pressing it again takes the
		// camera away.
		Press("Head Cam");
		Assert.Equal(wolf.GetComponent<WolfCamera>().POV.position, view.position);
		Press("Head Cam");
		Assert.NotEqual(wolf.GetComponent<WolfCamera>().POV.position, view.position);
		Assert.Empty(Engine.Exceptions);
	}

	// The fly-in starts at "Cam Start Pos" once the opening dialog is closed, flies over the ground from afar, and
	// ends at the wolf.
	[Fact]
	public void TheOpeningFlyInStartsAfterTheFirstDialog()
	{
		LevelTests.NewGame("Amethyst Mountain");
		Assert.False(WolfCamera.flyingCamera);
		Transform start = GameObject.Find("Cam Start Pos").transform;
		Assert.True(Vector3.Distance(Camera.main.transform.position, start.position) < 5f);
		// Moving the start 45 units back makes the fly-in begin further away. During the flight
		// the camera target stays between 9 and 11 units high.
		start.position += Vector3.back * 45f;
		Click("OK", 30);
		Assert.True(WolfCamera.flyingCamera);
		Assert.InRange(WolfWalker.singleton.GetComponent<WolfCamera>().cameraTarget.position.y, 9f, 11f);
		Click("Close", 30);
		// The next two dialogs are closed, and 1200 frames then let the flight end within 6 units
		// of the wolf.
		Click("Normal", 1200);
		Assert.False(WolfCamera.flyingCamera);
		Assert.True(Vector3.Distance(Camera.main.transform.position, WolfWalker.singleton.transform.position) < 6f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheScentViewTurnsOnItsCamerasAndDescribesTheScentAhead()
	{
		WolfWalker wolf = LevelTests.NewGameAtAmethyst();
		Camera scent = GameObject.Find("Scent Camera").GetComponent<Camera>();
		Assert.False(scent.enabled);
		// An elk's trail crosses the wolf's path two metres ahead, as a creature lays it.
		ScentManager.GetScentObject(null, wolf.transform.position + wolf.transform.forward * 2f, "Scent", wolf.transform, null, 3f, 0.5f,
			"Female Elk", Time.time, null);
		// Two frames of the Scent Toggle axis turn the view on, and the same again turns it off.
		// The box names the trail's creature and an age of 0 minutes, since the trail was laid at
		// the current time.
		Engine.HoldAxis("Scent Toggle", 1f, 2);
		Engine.Frames(30);
		Assert.True(scent.enabled);
		Assert.True(GameObject.Find("Scent Plume Camera").GetComponent<Camera>().enabled);
		Assert.Contains("Box: Female Elk / 0 min old", Engine.ScreenLines());
		Engine.HoldAxis("Scent Toggle", 1f, 2);
		Engine.Frames(30);
		Assert.False(scent.enabled);
		Assert.DoesNotContain("Box: Female Elk / 0 min old", Engine.ScreenLines());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void EmotesPlayOnTheWolf()
	{
		WolfWalker wolf = LevelTests.NewGameAtAmethyst();
		Press("Howl", 10);
		Assert.Equal(WolfAction.Howl, wolf.currentAction);
		Assert.True(wolf.GetComponent<WolfFSM>().isHowling);
		// 300 frames between emotes let each one finish before the next starts.
		Engine.Frames(300);
		foreach (string emote in new[] { "Growl", "Bow", "Wag Tail" })
		{
			Engine.HoldAxis(emote, 1f, 2);
			Engine.Frames(10);
			// Growl plays Snarl, Bow plays Bow and Wag Tail plays WagTail.
			Assert.Equal(emote == "Growl" ? WolfAction.Snarl : emote == "Bow" ? WolfAction.Bow : WolfAction.WagTail, wolf.currentAction);
			Engine.Frames(300);
		}
		Engine.HoldAxis("Whine", 1f, 2);
		Engine.Frames(5);
		// No other emote can start while Whine plays.
		Assert.False(wolf.CanPlayEmote(false));
		Engine.Frames(300);
		// Emote Panel is still held when Emote 1 is pressed, which gives the confident tail.
		// Pressed only briefly, the panel opens as a menu instead.
		Engine.HoldKey("Emote Panel", 20);
		Engine.Frames(5);
		Press("Emote 1", 10);
		Assert.Equal(WolfAction.TailConfident, wolf.currentAction);
		Engine.Frames(300);
		// Pressed and let go, the emote panel opens; its toggles play their emotes.
		Press("Emote Panel", 5);
		Assert.True(EmoteManager.IsMenuOpen());
		Click("standalonePanel grinToggle", 5);
		Assert.Equal(WolfAction.Grin, wolf.currentAction);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RestAndSleepUntilDuskRestoreEnergyAndTurnTheDay()
	{
		WolfWalker wolf = LevelTests.NewGameAtAmethyst();
		Physiology body = wolf.GetComponent<Physiology>();
		body.energy = 20f;
		// The first Rest press sits and the second lies down. After these 262 frames the energy
		// has risen above 21.
		Press("Rest", 60);
		Assert.True(PlayerRest.Sitting);
		Press("Rest", 200);
		Assert.True(PlayerRest.Laying);
		Assert.True(body.energy > 21f);
		// The dusk sky and lightmaps, as the game's Resources hold them.
		Object sky = Resources.Load("Dusk sky", typeof(Material));
		Texture2D lightmap = new Texture2D(64, 64);
		// The dusk sky and lightmap are registered at the paths the level loads them from, so the
		// test can check that exactly these are applied.
		Engine.RegisterResource("Atmospheres/AmethystMtn/dusk_blended_skybox/skybox_material", sky);
		Engine.RegisterResource("Atmospheres/AmethystMtn/dusk_lightmaps/LightmapFar-0", lightmap);
		// Sleep offers a choice of times. Choosing Dusk and then 900 frames set the time of day,
		// the skybox and the far lightmap.
		Press("Sleep", 300);
		Assert.True(Shows("Label: Do you want to rest?"));
		Click("Dusk", 900);
		Assert.Equal((int)PlayerRest.TOD.Dusk, PlayerRest.TODIndex);
		Assert.Same(sky, RenderSettings.skybox);
		Assert.Same(lightmap, LightmapSettings.lightmaps[0].lightmapFar);
		// Walking forward ends the rest.
		Engine.HoldAxis("Vertical", 1f, 60);
		Engine.Frames(200);
		Assert.False(PlayerRest.Resting);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheWorldMapOpensWithItsLegendAndCloses()
	{
		LevelTests.NewGameAtAmethyst();
		Press("Map Toggle");
		Assert.True(Shows("Label: Amethyst / Mountain"));
		Assert.True(Shows("Label: " + NetworkController.localWolfName + ":"));
		Assert.True(Shows("Label: Pups:"));
		Click("Close Map", 30);
		Assert.False(Shows("Button: Close Map"));
		// Closing the map also stops its GUI drawing.
		Assert.False(Object.FindObjectOfType<WorldMap>().doGUIStuff);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheHudFollowsTheWolfAndShowsTheFrameRate()
	{
		WolfWalker wolf = LevelTests.NewGameAtAmethyst();
		WolfMeters meters = Object.FindObjectOfType<WolfMeters>();
		Assert.Equal("newhealth008", meters.healthMeter.texture.name);
		// Fifty damage changes the health meter's texture from 008 to 004 within 60 frames.
		wolf.GetComponent<Physiology>().Damage(50f);
		Engine.Frames(60);
		Assert.Equal("newhealth004", meters.healthMeter.texture.name);
		Engine.HoldAxis("Horizontal", 1f, 30);
		Engine.Frames(40);
		// The compass turns with the wolf's yaw, to one decimal place, and holds a cattle ranch
		// marker.
		Assert.Equal(wolf.transform.eulerAngles.y, CompassRotate.main.transform.eulerAngles.y, 1);
		Assert.NotNull(CompassRotate.main.transform.Find("CattleRanch"));
		// Show FPS is set in Game Settings. After resuming, 60 frames give the display its 60.0
		// reading.
		Press("Options", 2);
		Click("Game Settings");
		Click("Show FPS");
		Click("Done");
		Click("Resume Game", 60);
		Assert.True(Shows("uGUI Text: fpsDisplay \"60.0\""));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PlayerInfoToggleShowsAndHidesTheNames()
	{
		WolfWalker wolf = LevelTests.NewGameAtAmethyst();
		// A mate is made beside the wolf and given a name. Its name tag starts hidden, and each
		// press of the toggle flips it.
		GameObject mate = Object.FindObjectOfType<MissionFSM>().InstantiateMate(wolf.transform, true);
		mate.GetComponent<Physiology>().SetupMate(wolf.GetComponent<Physiology>(), "Willow", 100f, 100f);
		Engine.Frames(10);
		GUIText tag = Object.FindObjectsOfType<GUIText>().Single(t => t.text == "Willow");
		Assert.False(tag.enabled);
		Press("Player Info Toggle", 10);
		Assert.True(tag.enabled);
		Press("Player Info Toggle", 10);
		Assert.False(tag.enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheScreenshotButtonWritesNumberedImages()
	{
		LevelTests.NewGameAtAmethyst();
		// The two presses, Screenshot and then Alpha1, must leave two numbered images.
		Press("Screenshot", 2);
		Press("Alpha1", 2);
		// The images sit in the folder above the save path. The trailing separator is trimmed so
		// that GetDirectoryName returns that parent and not the save folder itself.
		string folder = Path.GetDirectoryName(SaveUtil.SavePath.TrimEnd(Path.DirectorySeparatorChar));
		string[] shots = Directory.GetFiles(folder, "*_Screenshot_*.png").Select(Path.GetFileName).OrderBy(n => n).ToArray();
		Assert.Equal(2, shots.Length);
		Assert.EndsWith("_Screenshot_1.png", shots[0]);
		Assert.EndsWith("_Screenshot_2.png", shots[1]);
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(Path.Combine(folder, shots[0])).Take(4).ToArray());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MusicRainAndWindChangeAsTheGameGoesOn()
	{
		LevelTests.NewGameAtAmethyst();
		// Sleeping to dusk switches the music to the sleep track, and 600 frames later it is back
		// to exploring.
		Assert.Equal("Exploration-Open", MusicFSM.main.GetCurrentTrack());
		Press("Sleep", 300);
		Click("Dusk");
		Assert.Equal("Go to sleep", MusicFSM.main.GetCurrentTrack());
		Engine.Frames(600);
		Assert.Equal("Exploration-Open", MusicFSM.main.GetCurrentTrack());
		// It rains for the two to five minutes that the level's weather settings give, and the wind veers meanwhile.
		Vector3 wind = WindManager.GetWindDirection();
		float veered = 0f;
		float rainFrom = 0f;
		// Each pass is one second of frames, with any OK dialog dismissed. rainFrom keeps the time
		// of the last pass, so it lands at most a second after the rain began.
		for (int second = 0; second < 15 * 60 && !WeatherManager.IsRaining; second++)
		{
			Engine.Frames(60);
			Engine.Click("OK");
			rainFrom = Time.time;
		}
		Assert.True(WeatherManager.IsRaining);
		Assert.True(GameObject.Find("FX_Spit").GetComponent<ParticleRenderer>().enabled);
		for (int second = 0; second < 8 * 60 && WeatherManager.IsRaining; second++)
		{
			Engine.Frames(60);
			Engine.Click("OK");
			veered = Mathf.Max(veered, Vector3.Angle(wind, WindManager.GetWindDirection()));
		}
		Assert.False(WeatherManager.IsRaining);
		// Two to five minutes is 120 to 300 seconds. A second's slack on each side covers the
		// once-a-second sampling.
		Assert.InRange(Time.time - rainFrom, 119f, 301f);
		Assert.True(veered > 5f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheOptionsMenuOpensEachWindowAndTheHelpKeyTheControls()
	{
		LevelTests.NewGameAtAmethyst();
		Assert.True(Shows("Box: Press \"?\""));
		Press("Help");
		Assert.True(Shows("Window: Game Controls"));
		Click("Close", 30);
		Assert.False(Shows("Window: Game Controls"));
		Press("Options", 2);
		// Each row gives the menu button, a line its window shows, and the button that closes the
		// window. After closing, the Options window must show again.
		string[][] windows =
		{
			new[] { "Game Settings", "Window: Game Settings", "Done" },
			new[] { "Interface Help", "Window: Game Controls", "Close" },
			new[] { "Credits", "Label: Design", "Done" },
			new[] { "Pack Stats", "Window: Pack Stats", "Done" },
			new[] { "Quit Game", "Label: Thanks for playing!", "Keep Playing" },
		};
		foreach (string[] window in windows)
		{
			Click(window[0]);
			Assert.True(Shows(window[1]), window[1]);
			Click(window[2]);
			Assert.False(Shows(window[1]), window[1]);
			Assert.True(Shows("Window: Options"));
		}
		Click("Resume Game");
		Assert.False(Shows("Window: Options"));
		Assert.Empty(Engine.Exceptions);
	}

	// Saved from the options menu and by the autosave's timer, the game is listed in the title's load window.
	[Fact]
	public void SavesFromTheMenuAndTheAutosaveAreListedOnTheTitle()
	{
		LevelTests.NewGameAtAmethyst();
		Press("Options", 2);
		Click("Save Game");
		// The typed name becomes the save's file name.
		Engine.Type("Den site");
		Engine.Frames(2);
		Click("Save");
		Click("Resume Game");
		// Four minutes of frames, with any OK dialog dismissed, let the autosave's timer fire.
		for (int minute = 0; minute < 4; minute++)
		{
			Engine.Frames(3600);
			Engine.Click("OK");
		}
		string[] saves = Directory.GetFiles(SaveUtil.GetSavePath(SaveGameCategory.SinglePlayer)).Select(Path.GetFileNameWithoutExtension).ToArray();
		Assert.Contains("Den site", saves);
		Assert.Contains("Autosave-" + NetworkController.localWolfName, saves);
		Press("Options", 2);
		Click("Main Menu", 200);
		Click("Single Player");
		Click("Load Saved Game");
		// The load window may list a save as a button or as a toggle.
		Assert.True(Shows("Button: Den site") || Shows("Toggle: Den site"));
		Assert.True(Shows("Button: Autosave-" + NetworkController.localWolfName) || Shows("Toggle: Autosave-" + NetworkController.localWolfName));
		Assert.Empty(Engine.Exceptions);
	}

	// The weather manager sits on the network controller, which outlives the level: back on the title, the level's
	// rain schedule has ended with it.
	[Fact]
	public void TheRainScheduleEndsWithItsLevel()
	{
		LevelTests.NewGameAtAmethyst();
		Press("Options", 2);
		Click("Main Menu", 200);
		Assert.Equal(0, Application.loadedLevel);
		// Eight minutes on the title give the level's rain schedule time to come due. The test
		// asserts only that no exception is raised.
		for (int minute = 0; minute < 8; minute++)
		{
			Engine.Frames(3600);
		}
		Assert.Empty(Engine.Exceptions);
	}
}
