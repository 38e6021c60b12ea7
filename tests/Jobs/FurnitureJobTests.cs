using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FurnitureJobTests : GameTest
{
	// Job 21: at home the inventory page's decorate button opens the furniture editor, which lists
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
}
