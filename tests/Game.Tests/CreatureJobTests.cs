using System.Linq;
using UnityEngine;
using Xunit;

// The creatures' jobs in a level as the start program builds it, reached from the title as a player reaches it.
public class CreatureJobTests : EngineTest
{
	// Single Player, Amethyst Mountain, Continue, then the opening dialog, the controls legend, the difficulty and the
	// camera's fly-in: the wolf takes input.
	static WolfWalker NewGame()
	{
		Program.RegisterLevels();
		Engine.LoadLevelNow(0);
		Engine.Frames(200);
		Assert.True(Engine.Click("Single Player"));
		Engine.Frames(2);
		Assert.True(Engine.Click("Amethyst Mountain"));
		Engine.Frames(2);
		Assert.True(Engine.Click("Continue"));
		Engine.Frames(120);
		Assert.True(Engine.Click("OK"));
		Engine.Frames(30);
		Assert.True(Engine.Click("Close"));
		Engine.Frames(30);
		Assert.True(Engine.Click("Normal"));
		Engine.Frames(300);
		return WolfWalker.singleton;
	}

	// J36: the wolf walks into the hunting ground ahead and its herd comes out; caught from behind, an elk is bitten
	// (the target's bar shows its health) and held until it dies, giving the kill's experience; its carcass lies where
	// it fell, and biting it eats, restoring the energy spent.
	[Fact]
	public void AnElkBittenToDeathLeavesACarcassThatTheWolfEats()
	{
		WolfWalker wolf = NewGame();
		Physiology phys = wolf.GetComponent<Physiology>();
		Engine.HoldAxis("Vertical", 1f, 600);
		Engine.Frames(600);
		Assert.Equal("ElkHunting", MissionFSM.main.CurrentState().StateName());
		ElkFSM elk = Object.FindObjectsOfType<ElkFSM>().First();

		wolf.transform.position = elk.transform.position - elk.transform.forward * 1.5f;
		Engine.HoldKey("Bite", 60);
		Engine.Frames(60);
		Assert.True(elk.GetPhysiology().health < elk.GetPhysiology().maxHealth);
		Assert.Equal("Elk", PreyData.singleton.nameText.text);
		Engine.HoldKey("Bite", 900);
		Engine.Frames(1000);
		Assert.True(elk.IsDead());
		Assert.Equal(100, phys.Experience);
		Carcass carcass = elk.GetComponentInChildren<Carcass>();
		Assert.True(carcass.gameObject.activeInHierarchy);
		Assert.Equal(carcass.GetComponent<ActionZone>(), Cursor3D.singleton.activeActionZone);

		float energy = phys.energy;
		float food = carcass.foodPoints;
		Engine.HoldKey("Bite", 60);
		Engine.Frames(120);
		Assert.True(phys.energy > energy + 10f);
		Assert.True(carcass.foodPoints < food);
		Assert.Empty(Engine.Exceptions.Where(e => !e.StackTrace.Contains("MoreGamesScreen")));
	}
}
