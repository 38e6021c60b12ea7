using Xunit;

public class ItemRulesTests : GameTest
{
	// Zowies are the wishy well's balance: each amount added to the pockets adds to it and none
	// stays in a pocket cell (the zowie asset carries the UUID the inventory checks).
	[Fact]
	public void ZowiesAddUpInTheWellsBalance()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var zowie = ItemLibrary.Get().zowie as CollectableItem;
		InventoryManager.PlayerInv().Add(zowie, 5);
		InventoryManager.PlayerInv().Add(zowie, 10);
		Assert.Equal(15, InventoryManager.I().sparklePoints.amt);
		Assert.Equal(0, InventoryManager.PlayerInv().HowManyOfThis(zowie));
		PlayerHands.AssertNoErrors();
	}
}
