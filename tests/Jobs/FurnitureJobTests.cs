using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FurnitureJobTests : GameTest
{
	// At home the inventory page's decorate button opens the furniture editor, which lists
	// the furniture the player holds; choosing the chest starts placement at the player's feet and
	// the confirm key puts it down on the house's tiles (it leaves the furniture inventory).
	[Fact]
	public void PlaceChestFromFurnitureEditor()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		StorageJobTests.WalkHome();
		int placedBefore = TileStuff.TileManager.I().furniture.Count(f => f.scene == SceneTag.playerHouse);

		var page = PlayerHands.OpenJournal();
		PlayerHands.Press(page, "panel/clothingBtnGrp/furniture");
		var editor = PlayerHands.WaitForPanel<UI_NewFurnitureEditor>();
		PlayerHands.Run(0.3f);
		Assert.Equal("chest", editor.furniture[0].template.name);
		Assert.True(editor.furnitureList.gameObject.activeInHierarchy);

		PlayerHands.Press(InventoryJobTests.Row(editor, "panel/furnitureRoot/furnitureList", 0).GetComponent<Button>());
		PlayerHands.Run(0.3f);
		Assert.Equal(GameManager.GameState.furniturePlacement, GameManager.I().currentState);
		Assert.Equal(PlaceItemHelper.EditMode.place, PlaceItemHelper.instance.mode);
		Assert.True(PlaceItemHelper.instance.canPlace);
		var spot = PlaceItemHelper.instance.tiles[0];

		PlayerHands.PressKey(KeyCode.Return);
		PlayerHands.Run(0.5f);
		var placed = TileStuff.TileManager.I().furniture.Where(f => f.scene == SceneTag.playerHouse).ToList();
		Assert.Equal(placedBefore + 1, placed.Count);
		var chest = placed.Last();
		Assert.Equal("chest", chest.item.name);
		Assert.Equal(TileStuff.TileStatus.furniture, TileStuff.TileManager.I().FindTile(SceneTag.playerHouse, spot).status);
		Assert.NotNull(chest.interactor);
		Assert.False(InventoryManager.I().furnitureInventory.HasItem(chest.item));
		Assert.True(GameManager.I().InNormalState());
		PlayerHands.AssertNoErrors();
	}

	// The furniture cursor takes half-tile steps from the stick, turned by the camera's yaw; it is
	// steered onto a point one step at a time.
	internal static void CursorTo(Vector3 point)
	{
		var helper = PlaceItemHelper.instance;
		for (int n = 0; n < 40 && Vector3.Distance(Flat(helper.unSnappedCursor.position), Flat(point)) > 0.3f; n++)
		{
			Vector3 d = Quaternion.Euler(0f, -CameraLerp.instance.transform.eulerAngles.y, 0f) * (point - helper.unSnappedCursor.position);
			if (Mathf.Abs(d.x) > Mathf.Abs(d.z)) PlayerHands.Stick(Mathf.Sign(d.x), 0f); else PlayerHands.Stick(0f, Mathf.Sign(d.z));
			GameHost.RunFrames(1);
			PlayerHands.Stick(0f, 0f);
			GameHost.RunFrames(1);
		}
	}

	static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

	// At home Q starts the edit mode; the cursor picks the chest the game placed, confirm
	// lifts it and puts it down two tiles west, E takes it back into the furniture inventory.
	[Fact]
	public void MoveAndRemovePlacedChest()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		StorageJobTests.WalkHome();
		var tiles = TileStuff.TileManager.I();
		var chest = tiles.furniture.Single(f => f.item.name == "chest" && f.scene == SceneTag.playerHouse);
		Vector3 from = chest.position, to = chest.position + new Vector3(-2f, 0f, 0f);

		PlayerHands.PressKey(KeyCode.Q);
		var helper = PlaceItemHelper.instance;
		Assert.Equal(PlaceItemHelper.EditMode.select, helper.mode);
		CursorTo(from);
		Assert.Same(chest, helper.selectionCandidate);

		PlayerHands.PressKey(KeyCode.Return);
		Assert.Equal(PlaceItemHelper.EditMode.move, helper.mode);
		Assert.DoesNotContain(chest, tiles.furniture);
		CursorTo(to);
		PlayerHands.Run(0.2f);
		Assert.True(helper.canPlace);
		PlayerHands.PressKey(KeyCode.Return);
		Assert.Equal(PlaceItemHelper.EditMode.select, helper.mode);
		var moved = tiles.furniture.Single(f => f.item.name == "chest" && f.scene == SceneTag.playerHouse);
		Assert.Equal(to.x, moved.position.x);
		Assert.Equal(TileStuff.TileStatus.furniture, tiles.FindTile(SceneTag.playerHouse, moved.position).status);
		Assert.NotEqual(TileStuff.TileStatus.furniture, tiles.FindTile(SceneTag.playerHouse, from).status);

		PlayerHands.PressKey(KeyCode.E);
		Assert.DoesNotContain(tiles.furniture, f => f.item.name == "chest" && f.scene == SceneTag.playerHouse);
		Assert.True(InventoryManager.I().furnitureInventory.HasItem(moved.item));
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		Assert.True(GameManager.I().InNormalState());
		PlayerHands.AssertNoErrors();
	}

	// The furniture shop, by its door in the west of the town, sells the house upgrade;
	// buying it makes the house bigger for its price, and the next upgrade becomes the one to buy.
	// Back home the farm's door leads into the house of the new size, its furniture in place.
	[Fact]
	public void BuyHouseUpgrade()
	{
		SaveLoadTests.PlayFromSave(data, save => save["listOfInventoryManager"][1]["money"] = 1200);
		PlayerHands.StepUpTo(GameObject.Find("door_furnitureShop").transform);
		PlayerHands.PressKey(KeyCode.Return);
		Assert.True(GameHost.RunUntil(() => GameManager.I().currentScene == SceneTag.furnitureShop && GameManager.I().InNormalState(), 1200), "did not get into the shop; " + PlayerHands.Why());

		var upgrade = ShopHands.OnShelf("houseUpgrade1").sellItem.item;
		Assert.Equal(0, WorldItemManager.PlayerBuildingTemplate.CanBuyThisUpgrade(upgrade));
		ShopHands.Buy("houseUpgrade1", 1);
		Assert.Equal(1, WorldItemManager.I().playerHouse.buildingSize);
		Assert.Equal(200, InventoryManager.I().money);
		Assert.Equal(-1, WorldItemManager.PlayerBuildingTemplate.CanBuyThisUpgrade(upgrade));
		Assert.Equal(0, WorldItemManager.PlayerBuildingTemplate.CanBuyThisUpgrade(ShopHands.OnShelf("houseUpgrade2").sellItem.item));

		DayJobTests.StandBefore("door_badgetown");
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		StorageJobTests.WalkHome();
		DayJobTests.ArriveIn(SceneTag.playerHouse);
		Assert.Equal("playerHouse_1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Single(GameObject.Find("buildingHook").GetComponentsInChildren<Transform>(), t => t.name == "walls");
		Assert.NotNull(TileStuff.TileManager.I().furniture.Single(f => f.item.name == "chest" && f.scene == SceneTag.playerHouse).interactor);
		PlayerHands.AssertNoErrors();
	}

	// Figurines: in the figurine room (its door is west of the cafe's) the shrumbo shelf
	// takes the shrumbo figurine the player holds (in the save, in place of the cookies); the set is
	// complete and Tinstle's thanks come by mail.
	[Fact]
	public void PlaceFigurineOnShelf()
	{
		SaveLoadTests.PlayFromSave(data, save =>
		{
			var cell = save["listOfInventoryCell"].AsArray().First(c => (string)c["template"] == "item-cookie");
			cell["template"] = "item-figurine-shrumbo_common";
			cell["amt"] = 1;
		});
		var figurine = FigurineLibrary.Get().GetFig(OobletSpecies.shrumbo, OobletSpeciesData.SpeciesVariation.Rarity.common);
		Assert.True(InventoryManager.PlayerInv().HasItem(figurine));
		PlayerHands.StepUpTo(GameObject.Find("door_figurineRoom").transform);
		PlayerHands.PressKey(KeyCode.Return);
		Assert.True(GameHost.RunUntil(() => GameManager.I().currentScene == SceneTag.figurineRoom && GameManager.I().InNormalState(), 1200), "did not get into the room; " + PlayerHands.Why());

		var shelf = Object.FindObjectOfType<FigurineGroup>();
		PlayerHands.StepUpTo(shelf.transform);
		PlayerHands.PressKey(KeyCode.Return);
		var panel = PlayerHands.WaitForPanel<UI_FigurineGroup>();
		Assert.Equal("shrumbos", panel.header.textComponent.text);
		PlayerHands.Press(panel.hooks.uiList.items[0].transform.Find("addBtn").GetComponent<UnityEngine.UI.Button>());
		var picker = PlayerHands.WaitForPanel<UI_FilteredInventoryList>();
		PlayerHands.Press(InventoryJobTests.Row(picker, "panel/cells/list", 0).GetComponentInChildren<UnityEngine.UI.Button>());
		PlayerHands.Run(0.5f);
		Assert.Same(figurine, shelf.groupStatus.inSlots[0]);
		Assert.False(InventoryManager.PlayerInv().HasItem(figurine));
		Assert.True(shelf.groupStatus.rewardGiven);
		Assert.Contains(InventoryManager.I().mail2, m => m.fromWhom == NPCName.tinstle && m.hasCustomGift);

		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_FigurineGroup>() == null && GameManager.I().InNormalState(), 600), "the shelf stayed open");
		PlayerHands.AssertNoErrors();
	}
}
