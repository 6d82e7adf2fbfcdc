using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class CombuTests : EngineTest, IDisposable
{
	// The game's services answer the login screen's connection check.
	readonly GameServices services = GameServices.StartIfNone(Environment.GetEnvironmentVariable("GAME_SERVICES") ?? "http://127.0.0.1:8086");

	void IDisposable.Dispose()
	{
		if (services != null)
		{
			services.Dispose();
		}
		Dispose();
	}

	// The title scene as the start program builds it, with accounts registered on the server. The game's list of
	// saves is read again, from this test's folder.
	static void Title(params string[] names)
	{
		SaveUtil.UpdateCache();
		Program.RegisterLevels();
		Engine.LoadLevelNow(0);
		foreach (string name in names)
		{
			new Combu.User { userName = name, password = name + "-secret", email = name + "@example.com" }.Update((ok, error) => Assert.True(ok, error));
		}
		Engine.Frames(200);
	}

	// Downloads (and so the checks and pulls that use them) finish on a thread, after some frames.
	static bool Eventually(Func<bool> done)
	{
		for (int i = 0; i < 5000 && !done(); i++)
		{
			Engine.Frame();
		}
		return done();
	}

	// The account screens open as the age check opens them.
	static void LogIn(string name, string password)
	{
		Object.FindObjectOfType<CombuLoginAndRegister>().Open();
		Engine.Type("loginUsernameField " + name);
		Engine.Type("loginPasswordField " + password);
		Assert.True(Engine.Click("loginButton"));
		Engine.Frames(5);
	}

	static void LogOut()
	{
		Assert.True(Engine.Click("logoutButton"));
		Engine.Frames(5);
		Assert.False(Object.FindObjectOfType<CombuAccountRoot>().IsOpen());
	}

	[Fact]
	public void AnAccountOfTheServerLogsInAndAWrongPasswordIsRefused()
	{
		Title("Luna");
		CombuLoginAndRegister login = Object.FindObjectOfType<CombuLoginAndRegister>();

		LogIn("Luna", "Luna-wrong");
		Assert.True(login.loginFailedAlert.activeSelf);
		Assert.False(login.IsLoggedIn());

		Engine.Type("loginUsernameField Luna");
		Engine.Type("loginPasswordField Luna-secret");
		Assert.True(Engine.Click("loginButton"));
		Engine.Frames(5);
		Assert.True(login.IsLoggedIn());
		Assert.True(Object.FindObjectOfType<CombuAccountRoot>().IsOpen());
		Assert.Equal("Luna", Object.FindObjectOfType<CombuAccountInfo>().usernameReadout.text);
		Assert.Empty(Engine.Exceptions);
	}

	// A connection lost while the age check and the login screen are open (as their own checks report it) logs
	// out when its dialog closes, and the title comes back with no account or age screen left open.
	[Fact]
	public void ALostConnectionLogsOutAndClosesTheAgeCheck()
	{
		Title();
		Assert.True(Engine.Click("Log In"));
		Engine.Frame();
		CombuAccountRoot account = Object.FindObjectOfType<CombuAccountRoot>();
		GameObject ageCheq = Object.FindObjectOfType<AgeCheqScreens>().ageCheqRoot;
		Assert.True(ageCheq.activeSelf);
		GameObject login = Object.FindObjectOfType<CombuLoginAndRegister>().loginScreen;
		Object.FindObjectOfType<CombuLoginAndRegister>().Open();
		Assert.True(login.activeSelf);
		account.HandleGenericError("Error checking internet connection: ", "couldn't connect to host", true);
		Assert.True(Eventually(() => !account.connectionErrorDialog.activeSelf));
		Engine.Frames(5);
		Assert.False(ageCheq.activeSelf || account.IsOpen() || login.activeSelf);
		Assert.Contains("Button: Log In", Engine.ScreenLines());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFriendRequestAcceptedPutsTheSenderInTheFriendsList()
	{
		Title("Luna", "Sky");
		LogIn("Luna", "Luna-secret");
		Engine.Type("addFriendField Sky");
		Assert.True(Engine.Click("addFriendButton"));
		Engine.Frames(5);
		CombuFriendsList friends = Object.FindObjectOfType<CombuFriendsList>();
		Assert.True(friends.friendRequestConfirmation.activeSelf);
		LogOut();

		LogIn("Sky", "Sky-secret");
		Assert.True(friends.friendRequestDialog.activeSelf);
		Assert.Equal("Luna", friends.friendRequestNameReadout.text);
		// The player reads the request for a frame and accepts it for good: the polls that follow do not ask again.
		Engine.Frame();
		Assert.True(Engine.Click("acceptFriendButton"));
		Engine.Frames(400);
		Assert.False(friends.friendRequestDialog.activeSelf);
		Assert.Contains(Object.FindObjectsOfType<FriendsListEntry>(), entry => entry.nameReadout.text == "Luna");
		Assert.Empty(Engine.Exceptions);
	}

	// A friend request that reaches a player in a game stops the game until it is answered; the answer lets it go on.
	[Fact]
	public void AFriendRequestAnsweredInAGameLetsTheGameGoOn()
	{
		Title("Luna", "Sky");
		LogIn("Luna", "Luna-secret");
		Engine.Type("addFriendField Sky");
		Assert.True(Engine.Click("addFriendButton"));
		Engine.Frames(5);
		LogOut();
		LogIn("Sky", "Sky-secret");
		Assert.True(Engine.Click("doneButton"));
		Engine.Frames(5);
		foreach (string click in new[] { "Single Player", "Amethyst Mountain", "Continue", "OK", "Close", "Normal" })
		{
			Assert.True(Engine.Click(click), click);
			Engine.Frames(click == "Continue" ? 120 : 30);
		}
		CombuFriendsList friends = Object.FindObjectOfType<CombuFriendsList>();
		Assert.True(Eventually(() => Time.timeScale == 0f));
		Assert.True(friends.friendRequestDialog.activeSelf);
		Engine.Frames(600);
		Assert.True(Engine.Click("acceptFriendButton"));
		Engine.Frames(5);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Exceptions);
	}

	static bool Listed(string message)
	{
		return Object.FindObjectsOfType<MessageToggle>().Any(m => m.text.text == message);
	}

	[Fact]
	public void AMessageSentIsListedByItsRecipient()
	{
		Title("Luna", "Sky");
		LogIn("Luna", "Luna-secret");
		Engine.Type("recipientField Sky");
		Engine.Type("subjectField Hunt");
		Engine.Type("messageField Meet at the river");
		Assert.True(Engine.Click("sendButton"));
		Assert.True(Eventually(() => Listed("To Sky: Hunt")));
		LogOut();

		LogIn("Sky", "Sky-secret");
		Assert.True(Eventually(() => Listed("From Luna: Hunt")));
		Assert.Empty(Engine.Exceptions);
	}

	// A wolf file's content as the game reads it (the file's own order of keys may differ).
	static string WolfJson(string file)
	{
		return MiniJsonExtensions.toJson(WolfDataFacade.ReadWolf(file).GetJSONData());
	}

	// A wolf saved on this computer goes to the server at login; on a computer without it (here the same one with
	// the file gone), the pull brings it back.
	[Fact]
	public void ASavedWolfIsPushedAndPulledBack()
	{
		Title("Luna");
		string path = SaveUtil.GetSavePath(SaveGameCategory.WolfData) + "Luna.wolf";
		// A new wolf as the customisation window makes it, saved as it is saved from the title.
		WolfDataFacade wolf = WolfDataFacade.NewWolf(path);
		wolf.stats = new SaveGameFacade.WolfStats();
		wolf.Persist();
		LogIn("Luna", "Luna-secret");
		Engine.Frames(20);
		Assert.NotEqual("-1", WolfDataFacade.ReadWolf(path).combuId);
		string pushed = Path.Combine(Folder, "pushed.wolf");
		File.Copy(path, pushed);
		LogOut();

		File.Delete(path);
		SaveUtil.UpdateCache();
		// A game saved while the server's list still loads waits for the player's choice: it deletes nothing there.
		Object.FindObjectOfType<CombuLoginAndRegister>().Open();
		Engine.Type("loginUsernameField Luna");
		Engine.Type("loginPasswordField Luna-secret");
		Assert.True(Engine.Click("loginButton"));
		Assert.True(Eventually(() => Combu.CombuManager.isAuthenticated));
		Object.FindObjectOfType<CombuFileSynchronization>().PushNew();
		Engine.Frames(5);
		Assert.True(Engine.Click("pullButton"));
		Assert.True(Eventually(() => File.Exists(path)));
		Assert.Equal(WolfJson(pushed), WolfJson(path));
		Assert.Empty(Engine.Exceptions);
	}
}
