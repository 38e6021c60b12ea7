using System.Linq;
using UnityEngine;
using Xunit;

// Panels that the item jobs open from code paths no player trigger reaches here (the placer
// doodad's item picker, the developer menu's junk screen, a reward panel of two rewards): each opens
// through UIManager, shows its views, takes its button and closes with no error.
public class ItemPanelRulesTests : GameTest
{
	[Fact]
	public void ItemPickerAndJunkScreenOpenWorkAndClose()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		var picker = UIManager.I().GetPanel<UI_LilItemList>();
		picker.Init();
		PlayerHands.WaitForPanel<UI_LilItemList>();
		var rows = picker.inventorylbh.uiList.items;
		Assert.Equal(InventoryManager.PlayerInv().itms.Count, rows.Count(r => r.activeSelf));
		int slot = InventoryManager.PlayerInv().itms.FindIndex(c => !c.IsEmpty());
		PlayerHands.Press(rows[slot].GetComponentInChildren<UnityEngine.UI.Button>());
		Assert.Same(InventoryManager.PlayerInv().itms[slot].template, UI_LilItemList.chosenItem);
		Assert.True(GameHost.RunUntil(() => UI_LilItemList.instance == null, 300), "the picker stayed open");

		var sunbell = FullItemLibrary.Get().GetItem("Sunbell");
		int before = InventoryManager.PlayerInv().NumberOfThisItem(sunbell);
		var junk = UIManager.I().GetPanel<UI_JunkGetScreen>();
		junk.Go("Sunbell");
		Assert.True(GameHost.RunUntil(() => junk.gimmeButton.gameObject.activeInHierarchy, 300), "nothing was shown");
		Assert.Equal(sunbell.DisplayName(), junk.itemName.text);
		PlayerHands.Press(junk.gimmeButton);
		// A second press while the first is taken gives nothing more.
		PlayerHands.Run(0.1f);
		PlayerHands.Press(junk.gimmeButton);
		Assert.True(GameHost.RunUntil(() => UI_JunkGetScreen.ClosedOrClosing(), 300), "the junk screen stayed open");
		Assert.Equal(before + 1, InventoryManager.PlayerInv().NumberOfThisItem(sunbell));
		PlayerHands.Run(1f);

		// The reward panel shows each of two rewards before it is taken: a second press in the pause
		// after the first one takes nothing.
		var cupcake = FullItemLibrary.Get().GetItem("Cupcake");
		int cupcakes = InventoryManager.PlayerInv().NumberOfThisItem(cupcake);
		var get = UIManager.I().GetPanel<UI_JunkGet_Simple>();
		get.Go(new OobletsItem[] { sunbell, cupcake });
		PlayerHands.Run(1f);
		PlayerHands.Press(get, "panel/get");
		PlayerHands.Run(0.1f);
		PlayerHands.Press(get, "panel/get");
		PlayerHands.Run(0.5f);
		Assert.Equal(cupcake.DisplayName(), get.itemName_text.textComponent.text);
		Assert.Equal(cupcakes, InventoryManager.PlayerInv().NumberOfThisItem(cupcake));
		PlayerHands.Press(get, "panel/get");
		Assert.True(GameHost.RunUntil(() => UI_JunkGet_Simple.ClosedOrClosing(), 300), "the reward panel stayed open");
		Assert.Equal(before + 2, InventoryManager.PlayerInv().NumberOfThisItem(sunbell));
		Assert.Equal(cupcakes + 1, InventoryManager.PlayerInv().NumberOfThisItem(cupcake));
		PlayerHands.AssertNoErrors();
	}
}
