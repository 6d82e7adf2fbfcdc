using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Steamworks;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class StoreTests : EngineTest
{
	// The title scene after its intro; in a build that sells the full game in-app multiplayer needs no login, so
	// only the purchase decides.
	static void Title(bool inAppPurchase)
	{
		Program.RegisterLevels();
		Engine.LoadLevelNow(0);
		if (inAppPurchase)
		{
			GameVariantManager variant = Object.FindObjectOfType<GameVariantManager>();
			variant.usesIAP = true;
			variant.multiplayerRequiresLogin = false;
		}
		Engine.Frames(200);
	}

	static List<string> After(string click)
	{
		Assert.True(Engine.Click(click));
		Engine.Frames(2);
		return Engine.ScreenLines();
	}

	// Until billing counts a purchase of the full game, the build stays limited: no multiplayer and no Lost River.
	[Fact]
	public void InAppPurchaseBuildOffersNoMultiplayerOrLostRiverUntilTheFullGameIsBought()
	{
		Title(true);
		Assert.Contains("Label: Multiplayer", Engine.ScreenLines());
		Assert.Contains("Label: Lost River [Single Player Games]", After("Single Player"));

		Unibiller.RecordPurchaseForTest(IAPScreen.fullGameID);
		Engine.Frame();
		Assert.Contains("Button: Lost River [Single Player Games]", Engine.ScreenLines());
		Assert.Contains("Button: Multiplayer", After("Go Back"));
		Assert.False(GameVariantManager.HasPeltPackage(1));
		Assert.Empty(Engine.Exceptions);
	}

	// The shop of that build opens on its first tab, one tab at a time, and shows nothing bought; billing fails a
	// purchase from its buy button, and it stays so.
	[Fact]
	public void ShopShowsNothingBoughtAndItsPurchaseFails()
	{
		Title(true);
		PurchaseFailedEvent failed = null;
		Unibiller.onPurchaseFailed += e => failed = e;
		After("Shop");
		IAPScreen shop = Object.FindObjectOfType<IAPScreen>();
		Assert.True(shop.rootPanel.activeSelf);
		Assert.True(shop.tabSwitcher.toggles[0].isOn && !shop.tabSwitcher.screens[1].activeSelf);
		Assert.True(Engine.Click("toggles 1"));
		Assert.False(shop.tabSwitcher.toggles[0].isOn || shop.tabSwitcher.screens[0].activeSelf);

		Assert.True(Engine.Click("buyFullGameButton"));
		Assert.Equal(IAPScreen.fullGameID, failed.PurchasedItem.Id);
		Assert.True(Engine.Click("restoreButton"));
		Assert.False(shop.fullGameBoughtIndicator.activeSelf || shop.coatsBoughtIndicator.activeSelf || shop.bodiesBoughtIndicator.activeSelf);
		Assert.True(shop.buyFullGameButton.gameObject.activeSelf && shop.buyComboButton.gameObject.activeSelf);
		Assert.True(GameVariantManager.IsLimitedVersion());
		Assert.Empty(Engine.Exceptions);
	}

	// The full version's age check refuses a missing day, then stores the date of birth from its month and year
	// popups and the typed day and goes on to the login screen. No frame runs after it opens: its connection check
	// finds no services here.
	[Fact]
	public void AgeCheckStoresTheDateOfBirth()
	{
		Title(false);
		Assert.True(Engine.Click("Log In"));
		Engine.Frame();
		AgeCheqScreens ageCheq = Object.FindObjectOfType<AgeCheqScreens>();
		Assert.True(ageCheq.ageInputScreen.activeInHierarchy);
		Assert.True(Engine.Click("submitAgeButton"));
		Assert.True(ageCheq.ageInputScreen.activeInHierarchy);

		string year = ageCheq.yearDropdown.allItems[30];
		Assert.True(Engine.Click(ageCheq.monthDropdown.allItems[4]));
		Assert.True(Engine.Click(year));
		Engine.Type("dateField 14");
		Assert.True(Engine.Click("submitAgeButton"));
		Assert.Equal(14, PlayerPrefs.GetInt("agecheq_date_of_birth_day"));
		Assert.Equal(5, PlayerPrefs.GetInt("agecheq_date_of_birth_month"));
		Assert.Equal(int.Parse(year), PlayerPrefs.GetInt("agecheq_date_of_birth_year"));
		Assert.False(ageCheq.ageCheqRoot.activeSelf);
		Assert.True(Object.FindObjectOfType<CombuLoginAndRegister>().loginScreen.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	// A Steam build (its scene carries a SteamManager): the account server knows the player by steam id and defines
	// the scene's achievements, and the Steam link service (a file here) finds that account. Logged in through
	// Steam, the player earns an achievement in a game level, and the achievement manager copies it to Steam.
	[Fact]
	public void SteamBuildCopiesAnEarnedAchievementToSteam()
	{
		var server = new
		{
			lastId = 1,
			users = new[] { new { id = 1, userName = "Grey", email = "grey@example.org",
				platforms = new Dictionary<string, string> { { "Steam", SteamUser.GetSteamID().ToString() } } } },
		};
		Directory.CreateDirectory(Path.Combine(Engine.DataDirectory, "Combu"));
		File.WriteAllText(Path.Combine(Engine.DataDirectory, "Combu", "server.json"), JsonSerializer.Serialize(server));
		Program.RegisterLevels();
		Engine.RegisterLevel(1, "Amethyst Mountain", () => new GameObject("GameVariantManager").AddComponent<GameVariantManager>().isSteamVersion = true);
		Engine.LoadLevelNow(0);
		Object.FindObjectOfType<GameVariantManager>().isSteamVersion = true;
		new GameObject("SteamManager").AddComponent<SteamManager>();
		AchievementManager achievements = Object.FindObjectOfType<AchievementManager>();
		string link = Path.Combine(Folder, "steam-link");
		File.WriteAllText(link, "{\"error\": 0, \"match_found\": true}");
		CombuLoginAndRegister login = Object.FindObjectOfType<CombuLoginAndRegister>();
		login.steamApiUrl = new Uri(link).AbsoluteUri;

		Engine.Frames(200);
		// What the age check does once the player's age is known.
		login.Open();
		Engine.Frames(120);
		Assert.True(Wait(() => login.IsLoggedIn()));
		// A game level, without the wolf and mission that the network controller would set up in it.
		NetworkController.main.IgnoreNextLoadedLevel();
		Application.LoadLevel(1);
		Engine.Frame();
		achievements.OnScentViewUsed();
		Engine.Frames(300);
		bool achieved;
		Assert.True(SteamUserStats.GetAchievement("ach_" + achievements.scentViewUsed.achievementId.PadLeft(3, '0'), out achieved));
		Assert.True(achieved);
		Assert.Empty(Engine.Exceptions);
	}
}
