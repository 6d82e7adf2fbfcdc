/*
 * Checks four small services: the title music restarting when its clip ends, the messenger
 * clearing a posted line after its delay, the mission marker label surviving an engine reset with
 * its preference set, and a level load that keeps persistent objects and the window manager while
 * hiding the cursor again.
 */
using UnityEngine;
using Xunit;

public class MediaTests : EngineTest
{
	[Fact]
	public void TitleMusicStartsAgainWhenItsClipEnds()
	{
		GameObject music = new GameObject("Theme-Music");
		AudioSource source = music.AddComponent<AudioSource>();
		source.clip = (AudioClip)Resources.Load("Music/Theme", typeof(AudioClip));
		AudioPlayChecker checker = music.AddComponent<AudioPlayChecker>();
		music.AddComponent<TitleSceneMusicEnforcer>();

		// Within 90 frames at least one frame must find the clip stopped, and the enforcer must
		// have started it again by the end.
		Engine.Frames(2);
		Assert.True(checker.audioPlaying);
		bool gap = false;
		for (int i = 0; i < 90; i++)
		{
			Engine.Frame();
			gap |= !checker.audioPlaying;
		}
		Assert.True(gap);
		Assert.True(source.isPlaying);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MessengerClearsItsLineAfterThePostingDelay()
	{
		GameObject go = new GameObject("Messages");
		GUIText text = go.AddComponent<GUIText>();
		go.AddComponent<Messenger>().postingDelay = 2f;
		Engine.Frame();

		Messenger.Post("Pack found");
		// Post appends a line break. At 60 frames a second the 2 s delay is 120 frames, so the
		// line is still there after 119 frames and gone after 121.
		Assert.Equal("Pack found\n", text.text);
		Engine.Frames(119);
		Assert.Equal("Pack found\n", text.text);
		Engine.Frames(2);
		Assert.Equal("", text.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MissionMarkerSettingOutlivesARestart()
	{
		PlayerPrefs.SetInt("MissionMarkers", 1);
		// The preference is written before the reset, so the label below depends on it outliving
		// the restart.
		Engine.Reset();

		GameObject mission = null, marker = null;
		Engine.Build(() =>
		{
			mission = new GameObject("Find a Den");
			marker = new GameObject("Marker");
			marker.transform.parent = mission.transform;
			marker.AddComponent<SetMissionMarkerLabel>().theLabel = marker.AddComponent<TextMesh>();
		});
		Engine.Frame();
		Assert.True(marker);
		Assert.Equal("Find a Den", marker.GetComponent<TextMesh>().text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LevelLoadKeepsTheWindowManagerAndFreesTheCursor()
	{
		Engine.RegisterLevel(1, "Amethyst Mountain", null);
		// The rest dialog keeps itself across level loads; the window manager is kept beside it here.
		GameObject restDialog = new GameObject("Want To Sleep Dialog");
		restDialog.AddComponent<WantToSleepDialog>();
		restDialog.AddComponent<WindowManager>();
		GameObject dialog = new GameObject("Dialog");
		WindowManager.UnlockCursor();
		Assert.True(WindowManager.ShouldShowCursor());

		Application.LoadLevel(1);
		Engine.Frame();
		Assert.Equal(1, Application.loadedLevel);
		// The plain object is destroyed by the load, while the rest dialog's object, with the
		// window manager on it, survives.
		Assert.False(dialog);
		Assert.True(restDialog);
		Assert.True(WindowManager.singleton);
		Assert.False(WindowManager.ShouldShowCursor());
		Assert.Empty(Engine.Exceptions);
	}
}
