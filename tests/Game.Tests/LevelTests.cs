using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game levels as the start program builds them, reached from the title as a player reaches them.
public class LevelTests : EngineTest
{
	static void Title()
	{
		Program.RegisterLevels();
		Engine.LoadLevelNow(0);
		Engine.Frames(200);
	}

	// Single Player, a location, Continue with the new wolf: the level loads with the wolf at its spawn.
	internal static WolfWalker NewGame(string location)
	{
		Title();
		Assert.True(Engine.Click("Single Player"));
		Engine.Frames(2);
		Assert.True(Engine.Click(location));
		Engine.Frames(2);
		Assert.True(Engine.Click("Continue"));
		Engine.Frames(120);
		return WolfWalker.singleton;
	}

	// The opening dialog, then (after the first level's) the controls legend and the difficulty choice, then the
	// fly-in to the wolf.
	static void PassTheOpening()
	{
		Assert.True(Engine.Click("OK"));
		Engine.Frames(30);
		if (Engine.Click("Close"))
		{
			Engine.Frames(30);
			Assert.True(Engine.Click("Normal"));
		}
		Engine.Frames(300);
	}

	// A new game at Amethyst Mountain past its opening: the dialog, the controls legend, the difficulty and the fly-in;
	// the wolf takes input.
	internal static WolfWalker NewGameAtAmethyst()
	{
		NewGame("Amethyst Mountain");
		foreach (string click in new[] { "OK", "Close", "Normal" })
		{
			Assert.True(Engine.Click(click), "No control " + click);
			Engine.Frames(click == "Normal" ? 300 : 30);
		}
		return WolfWalker.singleton;
	}

	static void LoadFromTitle(string save)
	{
		Title();
		Assert.True(Engine.Click("Single Player"));
		Engine.Frames(2);
		Assert.True(Engine.Click("Load Saved Game"));
		Engine.Frames(2);
		Assert.True(Engine.Click(save));
		Engine.Frames(2);
		Assert.True(Engine.Click("Load"));
		Engine.Frames(120);
	}

	[Theory]
	[InlineData("Amethyst Mountain", Loader.amethyst)]
	[InlineData("Lost River", Loader.lostRiver)]
	public void ANewGameStartsWithTheWolfAtTheSpawnAndRuns(string location, int level)
	{
		WolfWalker wolf = NewGame(location);
		Assert.Equal(level, Application.loadedLevel);
		Assert.Equal(GameObject.Find("WolfPlayerSpawn").transform.position, wolf.transform.position);
		Assert.Contains("Button: OK", Engine.ScreenLines().Select(l => l.Split(' ')[0] + " " + l.Split(' ')[1]));
		// The opening dialog has its heading, the first label drawn.
		Assert.NotEqual("Label:  []", Engine.ScreenLines().First(l => l.StartsWith("Label:")));
		PassTheOpening();
		Engine.Frames(1000);
		Assert.Empty(Engine.Exceptions);
	}

	// The wolf walks, the options menu saves the game, Main Menu goes back to the title, and the title's load
	// window brings the game back in the same level, place and wolf.
	[Fact]
	public void AGameSavedFromTheOptionsMenuLoadsBackFromTheTitle()
	{
		WolfWalker wolf = NewGame("Amethyst Mountain");
		PassTheOpening();
		Engine.HoldAxis("Vertical", 1f, 60);
		Engine.Frames(60);
		Engine.HoldKey("Options", 1);
		Engine.Frames(2);
		Vector3 place = wolf.transform.position;
		Assert.True(place.z > GameObject.Find("WolfPlayerSpawn").transform.position.z + 1f);
		Assert.True(Engine.Click("Save Game"));
		Engine.Frames(2);
		Engine.Type("On the ridge");
		Engine.Frames(2);
		Assert.True(Engine.Click("Save"));
		Engine.Frames(2);
		Assert.True(Engine.Click("Main Menu"));
		Engine.Frames(200);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Contains("Button: Single Player", Engine.ScreenLines());

		LoadFromTitle("On the ridge");
		Assert.Equal(Loader.amethyst, Application.loadedLevel);
		Assert.Single(Object.FindObjectsOfType<WolfWalker>());
		Assert.Equal(place, WolfWalker.singleton.transform.position);
		Assert.Equal(NetworkController.localWolfName, WolfWalker.singleton.GetComponent<Physiology>().ProperName);
		Assert.Empty(Engine.Exceptions);
	}

	// Deleting the last save of the load list leaves no save picked: Load waits for another pick.
	[Fact]
	public void DeletingTheLastSaveListedLeavesNoSaveToLoad()
	{
		Title();
		string folder = SaveUtil.GetSavePath(SaveGameCategory.SinglePlayer);
		foreach (string name in new[] { "Dawn", "Dusk" })
		{
			SaveGameFacade save = SaveGameFacade.NewSave(folder + name + ".wolfquest");
			save.pcData = new SaveGameFacade.PCData { wolf = new SaveGameFacade.Wolf { name = "Luna" } };
			save.Persist();
		}
		SaveUtil.UpdateCache();
		Assert.True(Engine.Click("Single Player"));
		Engine.Frames(2);
		Assert.True(Engine.Click("Load Saved Game"));
		Engine.Frames(2);
		foreach (string click in new[] { SaveUtil.SinglePlayerSaves.Last().PrettyName, "Delete", "Yes" })
		{
			Assert.True(Engine.Click(click), click);
			Engine.Frames(2);
		}
		Assert.False(Engine.Click("Load"));
		Engine.Frames(2);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Empty(Engine.Exceptions);
	}

	// A game saved at Slough Creek in winter, before Episode 2's first mission ends, loads Slough Creek in winter.
	[Fact]
	public void ASaveAtSloughCreekLoadsSloughCreek()
	{
		NewGame("Amethyst Mountain");
		PassTheOpening();
		Engine.HoldKey("Options", 1);
		Engine.Frames(2);
		Assert.True(Engine.Click("Save Game"));
		Engine.Frames(2);
		Engine.Type("By the creek");
		Engine.Frames(2);
		Assert.True(Engine.Click("Save"));
		Engine.Frames(2);
		string file = Directory.GetFiles(SaveUtil.GetSavePath(SaveGameCategory.SinglePlayer), "By the creek.*").Single();
		SaveGameFacade save = SaveGameFacade.ReadSave(file);
		save.locationIndex = 1;
		save.Persist();
		Assert.True(Engine.Click("Main Menu"));
		Engine.Frames(200);

		LoadFromTitle("By the creek");
		Assert.Equal(Loader.slough, Application.loadedLevel);
		Assert.False(LandscapeQualityManager.Main.IsSpring());
		Engine.Frames(1000);
		Assert.Empty(Engine.Exceptions);
	}
}
