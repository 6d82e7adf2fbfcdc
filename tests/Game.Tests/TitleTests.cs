using System;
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

	// A new wolf named as a saved one is refused: the window stays, its name field blinking the name made unique.
	[Fact]
	public void ANewWolfNamedAsASavedOneIsRefused()
	{
		TitleAfterIntro();
		WolfDataFacade saved = WolfDataFacade.NewWolf(SaveUtil.GetSavePath(SaveGameCategory.WolfData) + "Luna.wolf");
		saved.stats = new SaveGameFacade.WolfStats();
		saved.Persist();
		foreach (string click in new[] { "Single Player", "Amethyst Mountain", "Create New Wolf" })
		{
			Assert.True(Engine.Click(click), click);
			Engine.Frames(2);
		}
		Engine.Type("Luna");
		Engine.Frames(2);
		Assert.True(Engine.Click("Continue"));
		Engine.Frames(2);
		Assert.Contains("TextField:  [Choose Your Wolf]", Engine.ScreenLines());
		Engine.Frames(80);
		Assert.Contains("TextField: Luna-2 [Choose Your Wolf]", Engine.ScreenLines());
		Assert.Empty(Engine.Exceptions);
	}

	// With the only saved wolf deleted, the window goes back to the new wolf, and Continue starts the game with it.
	[Fact]
	public void DeletingTheOnlySavedWolfLeavesTheNewWolfToContinueWith()
	{
		TitleAfterIntro();
		WolfDataFacade saved = WolfDataFacade.NewWolf(SaveUtil.GetSavePath(SaveGameCategory.WolfData) + "Luna.wolf");
		saved.stats = new SaveGameFacade.WolfStats();
		saved.Persist();
		foreach (string click in new[] { "Single Player", "Amethyst Mountain", "Choose Saved Wolf", "Delete", "Yes", "Continue" })
		{
			Assert.True(Engine.Click(click), click);
			Engine.Frames(2);
		}
		Engine.Frames(120);
		Assert.Equal(Loader.amethyst, Application.loadedLevel);
		Assert.Empty(Engine.Exceptions);
	}

	// Leaving the title while it downloads the more-games list ends the download with the title's objects.
	[Fact]
	public void LeavingTheTitleEndsItsMoreGamesDownload()
	{
		using (GameServices.StartIfNone(Environment.GetEnvironmentVariable("GAME_SERVICES") ?? "http://127.0.0.1:8086"))
		{
			TitleAfterIntro();
			NetworkController.main.IgnoreNextLoadedLevel();
			Application.LoadLevel(1);
			Engine.Frames(300);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void MultiplayerIsOnlyALabelWhileLoggedOut()
	{
		Assert.Contains("Label: Multiplayer", TitleAfterIntro());
	}
}
