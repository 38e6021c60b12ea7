using System.Linq;
using UnityEngine;
using Xunit;

public class ShopJobTests : GameTest
{
	// Walk into the cafe, step up to the cupcakes on the shelf, take two and pay: the money
	// goes down by twice the price, two cupcakes are in the pockets and one is left on the shelf.
	[Fact]
	public void BuyFromShop()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		ShopHands.WalkIntoCafe();

		// The cafe's goods are on its shelf: cupcakes and gotsapon tokens.
		Assert.Equal(new[] { "Cupcake", "GotsaponToken" }, Object.FindObjectsOfType<PurchaseableItem>().Select(g => g.sellItem.item.name).OrderBy(n => n).ToArray());
		var cupcake = ShopHands.OnShelf("Cupcake").sellItem;
		Assert.Equal(3, cupcake.quantity);

		int money = InventoryManager.I().money;
		var buy = ShopHands.OpenPurchase("Cupcake");
		Assert.Equal("100 gummies", buy.playerMoney.text);
		PlayerHands.Press(buy, "panel/quantityRow/multi/more");
		Assert.Equal("2", buy.quantitytxt.text);
		PlayerHands.Press(buy, "panel/buy");
		PlayerHands.Run(1f);

		Assert.Equal(money - 2 * cupcake.item.BuyPrice(), InventoryManager.I().money);
		Assert.Equal(2, InventoryManager.PlayerInv().NumberOfThisItem(cupcake.item));
		Assert.Equal(1, cupcake.quantity);
		Assert.Equal(1, ShopHands.OnShelf("Cupcake").sellItem.quantity);
		Assert.Null(UIManager.I().GetOpenPanel<UI_Purchase_New2>());
		PlayerHands.AssertNoErrors();
	}

	// Dubble buys the player's goods at her counter: a cupcake bought is sold back, one
	// cupcake leaves the pockets and its merchant price is paid; then the last one.
	[Fact]
	public void SellToMerchant()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		ShopHands.WalkIntoCafe();
		ShopHands.Buy("Cupcake", 2);
		var cupcake = FullItemLibrary.Get().GetItem("Cupcake");
		Assert.Equal(2, InventoryManager.PlayerInv().NumberOfThisItem(cupcake));

		// Stand at the counter, facing it, and interact.
		Assert.True(NPCController.Get(NPCName.dubble) != null, "Dubble is not in the cafe; " + PlayerHands.Why());
		var counter = Object.FindObjectOfType<MerchantInteractor>().transform.position;
		Player.instance.Teleport(counter - Vector3.right * 1.5f, Quaternion.LookRotation(Vector3.right));
		PlayerHands.Run(0.2f);
		int money = InventoryManager.I().money;
		PlayerHands.PressKey(KeyCode.Return);
		var seller = PlayerHands.WaitForPanel<UI_Seller>();
		Assert.Equal(GameManager.GameState.cutscene, GameManager.I().currentState);

		// The cupcake row, then sell one.
		PlayerHands.PressListItem(seller, "panel/select/list", 0);
		PlayerHands.Run(0.5f);
		Assert.Equal("x 1", seller.quantity.text);
		PlayerHands.Press(seller, "panel/buySection/sell");
		PlayerHands.Run(0.5f);

		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(cupcake));
		Assert.Equal(money + cupcake.MerchantPrice(), InventoryManager.I().money);

		// The last cupcake too: nothing sellable is left, the list empties and the sale is counted.
		PlayerHands.PressListItem(seller, "panel/select/list", 0);
		PlayerHands.Run(0.5f);
		PlayerHands.Press(seller, "panel/buySection/sell");
		PlayerHands.Run(0.5f);
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(cupcake));
		Assert.True(seller.noItems.activeSelf);
		Assert.Equal(2, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.sellItem_dubble));

		// Cancel closes the panel and play goes on.
		PlayerHands.Pad().TapButton("cancel");
		Assert.True(GameHost.RunUntil(() => UI_Seller.instance == null && GameManager.I().InNormalState(), 300), "the seller did not close; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}
}
