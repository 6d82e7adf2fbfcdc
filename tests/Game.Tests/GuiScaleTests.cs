/*
 * Checks the scaled immediate-mode GUI and two of its windows: the title's load window centred in
 * GUI units, the pack stats window opened and closed from the options, and a quest dialog
 * answering its listener by a click and by a key. Each test runs frames through Engine, reads the
 * drawn controls back as screen lines, and ends by asserting that no frame raised an exception.
 */
using UnityEngine;
using Xunit;

public class GuiScaleTests : EngineTest
{
	// Hears the dialog's answer, as the game's listeners do.
	class AlertListener : MonoBehaviour
	{
		public string heard;

		void AlertDone(int index)
		{
			heard = "done " + index;
		}

		void AlertCancelled(int index)
		{
			heard = "cancelled " + index;
		}
	}

	[Fact]
	public void TitleScreenCentresItsLoadWindowInTheScaledGui()
	{
		new GameObject("Theme-Music").AddComponent<AudioSource>();
		Engine.Build(() =>
		{
			new GameObject("Wolf Customization Window").AddComponent<CustomizeWolfWindow>();
			new GameObject("Logo").AddComponent<Splash>();
		});

		// The 1280 x 720 screen shows the GUI at 720/768: 1365 x 768 GUI units, so the 550 x 350
		// window sits at ((1365 / 2) - 275, 384 - 175).
		Assert.Equal(new Rect(407, 209, 550, 350), LoadSaveGame.windowRect);
		Assert.Equal(0.9375f, GUIScaleManager.GetMatrix(true, false, 1f).m11);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PackStatsWindowListsThePlayersStatsUntilDone()
	{
		// 3725 s is 1 h 2 min 5 s, which the window shows as 1:02:05.
		GlobalStated.PlayerStats.SetStats(new SaveGameFacade.WolfStats { haresKilled = 3, elkHunts = 2, timeInGame = 3725f });
		StatsWindow stats = new GameObject("Options").AddComponent<StatsWindow>();
		// After one frame with the window untoggled, it stays disabled and draws nothing.
		Engine.Frame();
		Assert.False(StatsWindow.main.enabled);
		Assert.DoesNotContain("Window: Pack Stats", Engine.ScreenLines());

		stats.ToggleGUI();
		Engine.Frame();
		Assert.True(StatsWindow.main.enabled);
		string[] expected = { "Window: Pack Stats", "Label: Time in game [Pack Stats]", "Label: 1:02:05 [Pack Stats]",
			"Label: Elk hunts [Pack Stats]", "Label: 2 [Pack Stats]", "Label: Hares killed [Pack Stats]", "Label: 3 [Pack Stats]" };
		foreach (string line in expected)
		{
			Assert.Contains(line, Engine.ScreenLines());
		}

		// Done disables the window on the next frame, but its lines only leave the screen on the
		// frame after that.
		Assert.True(Engine.Click("Done"));
		Engine.Frame();
		Assert.False(StatsWindow.main.enabled);
		Engine.Frame();
		Assert.DoesNotContain("Window: Pack Stats", Engine.ScreenLines());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DialogButtonsAnswerAClickAndTheirKey()
	{
		GameObject dialogs = new GameObject("Dialogs");
		QuestAlert alert = dialogs.AddComponent<QuestAlert>();
		alert.content = new[] { new DialogContent { headingText = "Rest", buttonText = "OK", cancelButtonText = "Not now" } };
		AlertListener listener = new GameObject("Listener").AddComponent<AlertListener>();
		// Registered listeners get AlertDone or AlertCancelled with the dialog's content index,
		// which AlertListener records as text.
		alert.RegisterListener(listener.gameObject);
		Engine.Frame();

		alert.StartCoroutine(alert.ShowDialog(0));
		Engine.Frame();
		// The window manager stays locked while the dialog is up, and answering the dialog unlocks
		// it.
		Assert.True(WindowManager.isLocked);
		Assert.Contains("Label: Rest []", Engine.ScreenLines());
		Assert.True(Engine.Click("OK"));
		Engine.Frame();
		Assert.Equal("done 0", listener.heard);
		Assert.False(alert.enabled);
		Assert.False(WindowManager.isLocked);

		// Escape, on release, presses the cancel button.
		alert.StartCoroutine(alert.ShowDialog(0));
		Engine.Frame();
		// Escape is held for one frame, and the two frames after it give the release that the
		// dialog answers.
		Engine.HoldKey("Escape", 1);
		Engine.Frames(2);
		Assert.Equal("cancelled 0", listener.heard);
		Assert.False(alert.enabled);
		Assert.Empty(Engine.Exceptions);
	}
}
