using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TitleTests : EngineTest
{
	static List<string> TitleAfterIntro()
	{
		Program.RegisterLevels();
		Engine.LoadLevelNow(0);
		Engine.Frames(200);
		return Engine.ScreenLines();
	}

	[Fact]
	public void TitleShowsItsButtonsAndSinglePlayerOpensItsWindow()
	{
		List<string> title = TitleAfterIntro();
		Assert.Contains("Button: Single Player", title);
		Assert.Contains("Button: Quit", title);
		Assert.DoesNotContain(title, line => line.StartsWith("uGUI"));

		Assert.True(Engine.Click("Single Player"));
		Engine.Frames(2);
		Assert.Contains("Button: Amethyst Mountain [Single Player Games]", Engine.ScreenLines());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MultiplayerIsOnlyALabelWhileLoggedOut()
	{
		Assert.Contains("Label: Multiplayer", TitleAfterIntro());
	}
}
