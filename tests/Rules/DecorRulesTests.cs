using System.Collections.Generic;
using System.Linq;
using TileStuff;
using UnityEngine;
using Xunit;

// Rules of the online store and of furniture in the house.
public class DecorRulesTests : GameTest
{
	// A listing costs its TotalCost (multiplier x base price x quantity, rounded down), which is the
	// price the store shows; the whole quantity comes to the pockets.
	[Fact]
	public void OobayChargesTheTotalItShows()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var seed = FullItemLibrary.Get().GetItem("plampSeed");
		var listing = new OobayItem().CreateItemForSale(seed, 10);
		listing.priceMultiplier = 1.25f;
		WorldItemManager.I().itemsOnOobay = new List<OobayItem> { listing };
		InventoryManager.I().money = 1000;
		int had = InventoryManager.PlayerInv().HowManyOfThis(seed);

		WorldItemManager.I().BuyOobayItem(0);
		Assert.Equal(Mathf.FloorToInt(1.25f * seed.basePrice * 10), listing.TotalCost());
		Assert.Equal(1000 - listing.TotalCost(), InventoryManager.I().money);
		Assert.Equal(had + 10, InventoryManager.PlayerInv().HowManyOfThis(seed));
		Assert.Empty(WorldItemManager.I().itemsOnOobay);
		PlayerHands.AssertNoErrors();
	}

	// In the edit mode a chest with something in it can be neither lifted nor taken away; once
	// empty it is lifted, and cancelling the move puts it back where it stood.
	[Fact]
	public void FullChestStaysAndCancelledMoveRestores()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		StorageJobTests.WalkHome();
		var tiles = TileManager.I();
		var chest = tiles.furniture.Single(f => f.item.name == "chest" && f.scene == SceneTag.playerHouse);
		chest.contents.Add(FullItemLibrary.Get().GetItem("Sunbell"));
		PlayerHands.PressKey(KeyCode.Q);
		FurnitureJobTests.CursorTo(chest.position);

		PlayerHands.PressKey(KeyCode.E);
		PlayerHands.PressKey(KeyCode.Return);
		Assert.Equal("container has items in it!", PlayerHands.WaitForPanel<UI_ErrorTip>().textContainer.textComponent.text);
		Assert.Contains(chest, tiles.furniture);
		Assert.Equal(PlaceItemHelper.EditMode.select, PlaceItemHelper.instance.mode);

		chest.contents.ConsumeThis(FullItemLibrary.Get().GetItem("Sunbell"), 1);
		PlayerHands.Run(1f);
		PlayerHands.PressKey(KeyCode.Return);
		Assert.Equal(PlaceItemHelper.EditMode.move, PlaceItemHelper.instance.mode);
		PlayerHands.PressKey(KeyCode.Q);
		var back = tiles.furniture.Single(f => f.item.name == "chest" && f.scene == SceneTag.playerHouse);
		Assert.Equal(chest.position, back.position);
		Assert.Equal(TileStatus.furniture, tiles.FindTile(SceneTag.playerHouse, chest.position).status);
		PlayerHands.Run(0.5f);
		Assert.True(GameManager.I().InNormalState());
		PlayerHands.AssertNoErrors();
	}

	// The placer doodad of a surface (the computer desk) shows one lettered dot and one slot per
	// hook, and cancel closes it.
	[Fact]
	public void PlacerDoodadShowsTheSurfaceHooks()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var desk = TileManager.I().furniture.Single(f => f.item.IsTaggedAs(ItemTag.putStuffOnMe));
		UIManager.I().GetPanel<UI_PlacerDoodad>().Init(desk);
		var doodad = PlayerHands.WaitForPanel<UI_PlacerDoodad>();
		PlayerHands.Run(0.3f);
		Assert.Equal(desk.item.surfaceProperties.hooks.Length, doodad.slotsList.uiList.items.Count(i => i.activeSelf));
		Assert.Equal("A", doodad.dotsList.uiList.items[0].transform.Find("char").GetComponent<TMPro.TMP_Text>().text);
		Assert.True(doodad.slotsList.uiList.items[0].transform.Find("btn/circle").gameObject.activeSelf);
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_PlacerDoodad>() == null, 300), "the doodad stayed open");
		PlayerHands.AssertNoErrors();
	}
}
