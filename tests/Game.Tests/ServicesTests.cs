/*
 * Drives the title against the game's web services, which GameServices.StartIfNone gives each test
 * at Address until its using block ends. The GAME_SERVICES variable can set that address. Title
 * registers the levels, loads the title and creates the test account. ToLoginScreen passes the age
 * check and LogIn signs in, so the tests call them in that order. Waits are frame counts, Wait
 * polls, or real-time runs for the connection checks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The title as the start program builds it, with the game's web services answering at their address.
public class ServicesTests : EngineTest
{
	static readonly string Address = Environment.GetEnvironmentVariable("GAME_SERVICES") ?? "http://127.0.0.1:8086";

	static void Title()
	{
		// The save cache is refreshed before the levels are registered and level 0, the title, is
		// loaded.
		SaveUtil.UpdateCache();
		Program.RegisterLevels();
		Engine.LoadLevelNow(0);
		// The account is created through the service, and the callback fails the test with the
		// service's error if it is refused.
		new Combu.User { userName = "Luna", password = "Luna-secret", email = "luna@example.com" }.Update((ok, error) => Assert.True(ok, error));
		Engine.Frames(200);
	}

	// Frames for two seconds, long enough for the connection checks to end.
	static void RunTwoSeconds()
	{
		Stopwatch watch = Stopwatch.StartNew();
		// Uses the stopwatch rather than a frame count. Sleeping 5 ms each frame keeps the two
		// seconds to a few hundred frames.
		while (watch.ElapsedMilliseconds < 2000)
		{
			Engine.Frame();
			Thread.Sleep(5);
		}
	}

	// "Log In" on the title: the age check of an adult, then the login screen.
	static void ToLoginScreen()
	{
		Assert.True(Engine.Click("Log In"));
		Engine.Frame();
		// The thirty-first year listed and day 14 make up the date the check accepts.
		Assert.True(Engine.Click(Object.FindObjectOfType<AgeCheqScreens>().yearDropdown.allItems[30]));
		Engine.Type("dateField 14");
		Assert.True(Engine.Click("submitAgeButton"));
	}

	static void LogIn()
	{
		Engine.Type("loginUsernameField Luna");
		Engine.Type("loginPasswordField Luna-secret");
		Assert.True(Engine.Click("loginButton"));
		Engine.Frames(5);
	}

	[Fact]
	public void MultiplayerShowsTheDownloadedRulesAndLoadsTheWordsAndPhrases()
	{
		using (GameServices.StartIfNone(Address))
		{
			Title();
			ToLoginScreen();
			LogIn();
			Assert.True(Engine.Click("doneButton"));
			Engine.Frames(2);
			Assert.True(Engine.Click("Multiplayer"));
			// The rules come from the service, so the test polls until the agree button appears.
			Assert.True(Wait(() => Engine.ScreenLines().Contains("Button: I agree [Multiplayer Games]")));
			Assert.Contains("Label: Be kind to other players. [Multiplayer Games]", Engine.ScreenLines());
			Assert.True(Engine.Click("I agree"));
			Engine.Frames(2);
			Assert.Contains(Engine.ScreenLines(), line => line.StartsWith("Button: Join Game"));
			// Agreeing loads both word lists and the phrase chat source, whose categories include
			// Greetings.
			Assert.True(Lexicon.LexiconLoaded && Lexicon.BadIsLoaded);
			Assert.Contains(Deserializator.Deserialize(ChatModes.PhraseChatXmlSource).Categories, c => c.Name == "Greetings");
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void MoreGamesListsTheServedEntriesAndOpensTheirLinks()
	{
		using (GameServices.StartIfNone(Address))
		{
			Title();
			Assert.True(Engine.Click("More Games"));
			// The entries fill in once the served list arrives, and the buy button then opens the
			// entry's link.
			Assert.True(Wait(() => Object.FindObjectsOfType<MoreGamesEntry>().Any(e => e.titleReadout.text == "Elk Valley")));
			Assert.Contains(Object.FindObjectsOfType<MoreGamesEntry>(), e => e.descriptionReadout.text == "Lead an elk herd through the seasons.");
			Assert.True(Engine.Click("buyButton"));
			Assert.Equal("https://games.example/elk-valley", Application.lastOpenedURL);
			Assert.Empty(Engine.Exceptions);
		}
	}

	// The key server refuses the key, so no account is made; a login sticks through the connection checks of the
	// login screen and of Account opened again.
	[Fact]
	public void EveryKeyIsRefusedAndALoginSticks()
	{
		using (GameServices.StartIfNone(Address))
		{
			Title();
			ToLoginScreen();
			CombuLoginAndRegister login = Object.FindObjectOfType<CombuLoginAndRegister>();
			// The new name is checked against the online bad words, downloaded since "Log In".
			Assert.True(Wait(() => Lexicon.BadIsLoaded));
			Assert.True(Engine.Click("toRegisterButton"));
			Engine.Type("registerUsernameField Sky");
			Engine.Type("registerPasswordField Sky-secret");
			Engine.Type("registerEmailField sky@example.com");
			Engine.Type("registerEmailRetypeField sky@example.com");
			Engine.Type("keyField ABCD-EFGH-1234");
			Assert.True(Engine.Click("registerButtonStandalone"));
			// The refused key shows the invalid key alert, and the service's data file never gains
			// the new name.
			Assert.True(Wait(() => login.invalidKeyAlert.activeSelf));
			Assert.DoesNotContain("Sky", File.ReadAllText(Path.Combine(Engine.DataDirectory, "Combu", "server.json")));

			Assert.True(Engine.Click("backFromRegisterButtonStandalone"));
			LogIn();
			// Two seconds of checks after logging in, and again after Account is opened, must
			// leave the login in place.
			RunTwoSeconds();
			Assert.True(login.IsLoggedIn());
			Assert.True(Engine.Click("doneButton"));
			Engine.Frames(2);
			Assert.True(Engine.Click("Account"));
			RunTwoSeconds();
			Assert.True(login.IsLoggedIn());
			Assert.True(Object.FindObjectOfType<CombuAccountRoot>().IsOpen());
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ASavedWolfIsPushedAfterLoggingInOnTheTitle()
	{
		using (GameServices.StartIfNone(Address))
		{
			string path = SaveUtil.GetSavePath(SaveGameCategory.WolfData) + "Luna.wolf";
			WolfDataFacade wolf = WolfDataFacade.NewWolf(path);
			wolf.stats = new SaveGameFacade.WolfStats();
			wolf.Persist();
			Title();
			ToLoginScreen();
			LogIn();
			// Each poll reads the wolf file from disk again, so this passes only once the pushed
			// wolf's id has been written into it.
			Assert.True(Wait(() => WolfDataFacade.ReadWolf(path).combuId != "-1"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
