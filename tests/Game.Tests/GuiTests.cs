/*
 * Checks two GUI controls: the info dialog, which closes from its OK button and then reports being
 * finished, and a tab switcher whose toggles share one ToggleGroup, so turning one on shows only
 * its screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GuiTests : EngineTest
{
	[Fact]
	public void InfoDialogClosesWhenItsOkButtonIsClicked()
	{
		InfoDialog dialog = new GameObject("Info").AddComponent<InfoDialog>();
		dialog.ShowDialog("The pack is resting.");
		Engine.Frame();
		Assert.True(AInfoDialog.DialogOpen);
		Assert.Contains("Label: The pack is resting.", Engine.ScreenLines());
		Assert.Contains("Button: OK", Engine.ScreenLines());

		// Cancel fails because the dialog has no such button. OK's click is taken, but the dialog
		// only finishes on the next frame.
		Assert.False(Engine.Click("Cancel"));
		Assert.True(Engine.Click("OK"));
		Assert.False(dialog.IsFinished());
		Engine.Frame();
		Assert.True(dialog.IsFinished());
		Assert.False(AInfoDialog.DialogOpen);

		Engine.Frame();
		Assert.DoesNotContain("Button: OK", Engine.ScreenLines());
		Assert.False(Engine.Click("OK"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ClickingATabToggleShowsOnlyItsScreen()
	{
		GameObject root = new GameObject("Tabs");
		ToggleGroup group = root.AddComponent<ToggleGroup>();
		uGUITabSwitcher switcher = null;
		Engine.Build(() =>
		{
			switcher = root.AddComponent<uGUITabSwitcher>();
			switcher.toggles = new[] { "Login", "Register" }.Select(n => new GameObject(n).AddComponent<Toggle>()).ToArray();
			switcher.screens = new[] { new GameObject("Login Screen"), new GameObject("Register Screen") };
			foreach (Toggle t in switcher.toggles)
			{
				t.group = group;
			}
		});
		// Reset starts the switcher on the first toggle, so the Login screen shows.
		switcher.Reset();
		Assert.True(switcher.screens[0].activeSelf);

		// The shared group turns Login off as Register comes on.
		Assert.True(Engine.Click("Register"));
		Assert.False(switcher.toggles[0].isOn);
		Assert.False(switcher.screens[0].activeSelf);
		Assert.True(switcher.screens[1].activeSelf);
		Assert.Contains("uGUI Toggle: Register on", Engine.ScreenLines());
		Assert.Empty(Engine.Exceptions);
	}
}
