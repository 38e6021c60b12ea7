using System.Linq;
using UnityEngine;
using Xunit;

// The player's steps in the cafe: walk in by Badgetown's cafe door, step up to a shelf item and
// buy some of it through the purchase panel.
public static class ShopHands
{
	public static void WalkIntoCafe()
	{
		// The cafe's door is ahead of the player as they come into Badgetown.
		PlayerHands.PressKey(KeyCode.Return);
		bool inCafe = GameHost.RunUntil(() => GameManager.I().currentScene == SceneTag.cafe && GameManager.I().InNormalState(), 1200);
		Assert.True(inCafe, "did not get into the cafe; " + PlayerHands.Why());
	}

	public static PurchaseableItem OnShelf(string itemName)
	{
		var goods = Object.FindObjectsOfType<PurchaseableItem>().Where(g => g.sellItem.item.name == itemName).ToArray();
		Assert.True(goods.Length == 1, itemName + " is not on the shelf");
		return goods[0];
	}

	// Steps up to the shelf item from in front of it and interacts: the purchase panel opens.
	public static UI_Purchase_New2 OpenPurchase(string itemName)
	{
		PlayerHands.StepUpTo(OnShelf(itemName).transform, 1.4f);
		PlayerHands.Run(0.2f);
		PlayerHands.PressKey(KeyCode.Return);
		return PlayerHands.WaitForPanel<UI_Purchase_New2>();
	}

	// Opens the purchase panel, raises the quantity to n and buys.
	public static void Buy(string itemName, int n)
	{
		var buy = OpenPurchase(itemName);
		for (int i = 1; i < n; i++) PlayerHands.Press(buy, "panel/quantityRow/multi/more");
		Assert.Equal(n.ToString(), buy.quantitytxt.text);
		PlayerHands.Press(buy, "panel/buy");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_Purchase_New2>() == null, 300), "the purchase panel did not close");
		PlayerHands.Run(0.5f);
	}
}
