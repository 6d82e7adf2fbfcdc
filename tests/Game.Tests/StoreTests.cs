using UnityEngine;
using Xunit;

public class StoreTests : EngineTest
{
	// A build that sells the full game in-app stays the limited version while billing counts no purchase of it;
	// only a recorded purchase of the full game lifts that.
	[Fact]
	public void BuildWithInAppPurchaseStaysLimitedUntilTheFullGameIsBought()
	{
		GameVariantManager variant = new GameObject("Game Variant").AddComponent<GameVariantManager>();
		variant.usesIAP = true;

		Assert.True(GameVariantManager.IsLimitedVersion());
		Assert.False(GameVariantManager.HasPeltPackage(1));
		Assert.False(GameVariantManager.HasBodyExtra(3));

		Unibiller.RecordPurchaseForTest("com.brimemex.wqcomplete");
		Assert.False(GameVariantManager.IsLimitedVersion());
		Assert.False(GameVariantManager.HasPeltPackage(1));
		Assert.Empty(Engine.Exceptions);
	}
}
