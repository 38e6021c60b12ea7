using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WardrobeJobTests : GameTest
{
	// Wardrobe: the inventory page's clothing button opens the wardrobe; clicking the
	// scarf wears it (listed as worn, checked), clicking it in the worn list takes it off.
	[Fact]
	public void WearAndTakeOffFromWardrobe()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var scarf = InventoryManager.I().clothingInventory.Single(w => w.name == "scarf");
		Assert.DoesNotContain(scarf, InventoryManager.I().wornItems);

		var page = PlayerHands.OpenJournal();
		PlayerHands.Press(page, "panel/clothingBtnGrp/clothing");
		var wardrobe = PlayerHands.WaitForPanel<UI_Wardrobe>();
		PlayerHands.Run(0.3f);
		Assert.Null(UIManager.I().GetOpenPanel<UI_Inventory>());
		Assert.Same(scarf, wardrobe.wardrobe[0]);

		PlayerHands.Press(InventoryJobTests.Row(wardrobe, "panel/wardrobe", 0).GetComponent<Button>());
		PlayerHands.Run(0.3f);
		Assert.Contains(scarf, InventoryManager.I().wornItems);
		Assert.True(wardrobe.wardrobeLbh.uiList.items[0].transform.Find("check").gameObject.activeSelf);
		Assert.Equal(2, wardrobe.wornItemsLbh.uiList.items.Count(i => i.activeSelf));

		PlayerHands.Press(InventoryJobTests.Row(wardrobe, "panel/worn/list", 1).GetComponent<Button>());
		PlayerHands.Run(0.3f);
		Assert.DoesNotContain(scarf, InventoryManager.I().wornItems);
		Assert.False(wardrobe.wardrobeLbh.uiList.items[0].transform.Find("check").gameObject.activeSelf);
		Assert.Contains(scarf, InventoryManager.I().clothingInventory);

		// Taking off the outfit's clothes one by one leaves the body in its under-shirt and
		// under-shorts; clicking the first of them in the wardrobe wears it again.
		var body = Player.instance.GetComponentInChildren<PlayerCreator>();
		var clothes = InventoryManager.I().wornItems.Where(w => w.IsClothing()).ToArray();
		Assert.NotEmpty(clothes);
		foreach (var item in clothes)
		{
			PlayerHands.Press(InventoryJobTests.Row(wardrobe, "panel/worn/list", InventoryManager.I().wornItems.IndexOf(item)).GetComponent<Button>());
			PlayerHands.Run(0.3f);
			Assert.DoesNotContain(item, InventoryManager.I().wornItems);
		}
		Assert.Equal("underShirt", body.upperSkin.sharedMesh.name);
		Assert.Equal("underShorts", body.lowerSkin.sharedMesh.name);
		PlayerHands.Press(InventoryJobTests.Row(wardrobe, "panel/wardrobe", wardrobe.wardrobe.IndexOf(clothes[0])).GetComponent<Button>());
		PlayerHands.Run(0.3f);
		Assert.Contains(clothes[0], InventoryManager.I().wornItems);
		Assert.NotEqual("underShirt", body.upperSkin.sharedMesh.name);
		PlayerHands.AssertNoErrors();
	}

	// Mirror: the mirror in the house opens the wardrobe with the player's clothes.
	[Fact]
	public void MirrorOpensWardrobe()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		StorageJobTests.WalkHome();
		DayJobTests.StepUpToFurniture("mirror");
		PlayerHands.PressKey(KeyCode.Return);
		var wardrobe = PlayerHands.WaitForPanel<UI_Wardrobe>();
		Assert.Contains(wardrobe.wardrobe, w => w.name == "scarf");
		PlayerHands.Run(0.5f);
		PlayerHands.Pad().TapButton("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_Wardrobe>() == null && GameManager.I().InNormalState(), 300), "the wardrobe did not close; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}
}

public class SalonJobTests : GameTest
{
	// Hair salon: the player walks to the salon chair south of the entrance and uses it;
	// the hair chooser lists the current hairdo and the salon's; pointing at the new one tries it
	// on, clicking it asks to buy it, yes pays; after the spray the player stands up with it.
	[Fact]
	public void BuyNewHairAtSalon()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var oldHair = InventoryManager.I().hair;
		int money = InventoryManager.I().money;

		PlayerHands.WalkTo(Player.instance.transform.position + Vector3.back * 100f, until: () => Player.instance.transform.position.z <= -9.6f, maxFrames: 600);
		PlayerHands.PressKey(KeyCode.Return);

		var chooser = PlayerHands.WaitForPanel<UI_HairChooser_New>();
		PlayerHands.Run(0.3f);
		Assert.Equal(GameManager.GameState.cutscene, GameManager.I().currentState);
		var rows = chooser.hairList.uiList.items.Where(i => i.activeSelf).ToArray();
		Assert.Equal(2, rows.Length);
		Assert.False(rows[1].transform.Find("btn/owned").gameObject.activeSelf);
		string price = rows[1].transform.Find("btn/price/priceText").GetComponent<TMPro.TMP_Text>().text;

		InventoryJobTests.Hover(rows[1].transform.Find("btn").gameObject);
		Assert.Equal("Curls", InventoryManager.I().hair.name);
		PlayerHands.Press(rows[1].transform.Find("btn").GetComponent<Button>());
		var confirm = PlayerHands.WaitForPanel<UI_ConfirmationDialog>();
		Assert.Contains(price + " gummies", confirm.text.text);
		PlayerHands.Press(confirm, "panel/box/yep");

		bool done = GameHost.RunUntil(() => UI_HairChooser_New.instance == null && GameManager.I().InNormalState(), 1200);
		Assert.True(done, "still in the salon; " + PlayerHands.Why());
		Assert.Equal(money - int.Parse(price), InventoryManager.I().money);
		Assert.Equal("Curls", InventoryManager.I().hair.name);
		Assert.NotSame(oldHair, InventoryManager.I().hair);
		Assert.True(Stats.Statistics.I().PlayerHasOwnedThis(InventoryManager.I().hair));
		// The player gets up at the chair's stand hook.
		var stand = GameObject.Find("salonChair").GetComponent<HairLauncher>().standHook.position;
		Assert.True(GameHost.RunUntil(() => Vector3.Distance(stand, Player.instance.transform.position) < 0.3f, 120), "player at " + Player.instance.transform.position);
		PlayerHands.AssertNoErrors();
	}
}

public class HairColourJobTests : GameTest
{
	// Salon colour: at the salon's colour chair the chooser lists the salon's dye; pointing
	// at it tries it on, clicking asks to buy it, yes pays; after the spray the new colour stays.
	[Fact]
	public void BuyHairColourAtSalon()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		int money = InventoryManager.I().money;
		Assert.Equal(1, InventoryManager.I().hairColor);

		DayJobTests.StandBefore("salonColourChair");
		PlayerHands.PressKey(KeyCode.Return);
		var chooser = PlayerHands.WaitForPanel<UI_HairColourChooser>();
		PlayerHands.Run(0.3f);
		var row = chooser.hairList.uiList.items.Single(i => i.activeSelf).transform.Find("btn");
		Assert.Equal("30", row.Find("price/priceText").GetComponent<TMPro.TMP_Text>().text);
		InventoryJobTests.Hover(row.gameObject);
		Assert.Equal(2, InventoryManager.I().hairColor);
		PlayerHands.Press(row.GetComponent<Button>());
		var confirm = PlayerHands.WaitForPanel<UI_ConfirmationDialog>();
		Assert.Contains("30 gummies", confirm.text.text);
		PlayerHands.Press(confirm, "panel/box/yep");

		Assert.True(GameHost.RunUntil(() => UI_HairColourChooser.instance == null && GameManager.I().InNormalState(), 1200), "still in the salon; " + PlayerHands.Why());
		Assert.Equal(money - 30, InventoryManager.I().money);
		Assert.Equal(2, InventoryManager.I().hairColor);
		Assert.True(Stats.Statistics.I().PlayerHasOwnedThis(FullItemLibrary.Get().GetItem("Colour2")));
		PlayerHands.AssertNoErrors();
	}
}
