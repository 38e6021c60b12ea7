using System.Linq;
using System.Text.Json.Nodes;
using TileStuff;
using UnityEngine;
using Xunit;

// Farming through the interaction path (InputController -> PlayerInteraction -> an IInteractable's action):
// on the farm the player fills the can at the hose, then in farming mode tills, plants, waters and,
// once the crop has grown on the clock, harvests the tile under the cursor.
public class FarmingJobTests : GameTest
{
	[Fact]
	public void TillPlantWaterGrowHarvest()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		WalkToFarm();

		// The can is empty at first; fill it at the hose the player faces.
		Assert.Equal(0, InventoryManager.I().GetWateringCanLevel());
		Select("WateringCan");
		Interact();
		Assert.Equal(100, InventoryManager.I().GetWateringCanLevel());

		// Farming mode: the cursor sits on the nearest farm tile.
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		Assert.True(InputController.I().inPrecisionMode, "farming mode is off");
		TileData tile = TileManager.I().FindTile(SceneTag.playerFarm, FarmingCursor.I().cursor);
		Assert.NotNull(tile);
		Assert.Same(tile.tileInWorld.GetComponent<Interactable>(), InputController.I().lookingAt);

		float energy = InventoryManager.I().currentPlayerEnergy;
		Select("hoe");
		Interact();
		Assert.Equal(TileStatus.farm, tile.status);
		Assert.True(tile.FarmData().tilled);
		Assert.True(InventoryManager.I().currentPlayerEnergy < energy, "tilling took no energy");

		Select("plampSeed");
		Interact();
		TileObject_Farm farm = tile.FarmData();
		Assert.True(farm.cropPlanted);
		Assert.Equal(WorldItemManager.CropTag.plamp, farm.crop.cropTag);
		Assert.Equal(0, Count("plampSeed"));

		Select("WateringCan");
		Interact();
		Assert.True(farm.IsWet());
		Assert.Equal(90, InventoryManager.I().GetWateringCanLevel());

		// The crop grows tick by tick on the game clock while the soil stays wet.
		bool grown = GameHost.RunUntil(() => farm.CropIsGrown(), 60 * 120);
		Assert.True(grown, "crop did not grow: " + farm.cropGrowthProgress + "/" + farm.crop.growTime);
		Assert.Equal(farm.crop.meshes.Length - 1, farm.GetCropGrowthIndex());

		Interact();
		Assert.False(farm.cropPlanted, "not harvested: " + Doing());
		Assert.True(farm.tilled);
		Assert.Null(farm.crop);
		Assert.Equal(2, Count("plamp"));
		PlayerHands.AssertNoErrors();
	}

	// Weeds: from a save whose farm has gone to weeds. In farming mode the confirm key on
	// the weedy tile under the cursor pulls its weeds first (whatever the hand holds: here the hoe),
	// spending energy and counting the weeding; the next press tills the cleared tile.
	[Fact]
	public void PullWeedsThenTill()
	{
		SaveLoadTests.PlayFromSave(data, save =>
		{
			foreach (var tile in save["listOfTileStuffTileData"].AsArray().Skip(1).Where(t => (int)t["scene"] == (int)SceneTag.playerFarm))
				tile["weediness"] = 0;
		});
		PlayerHands.WalkTo(GameObject.Find("farmPath").transform.position, 0.2f, until: () => GameManager.I().currentScene != SceneTag.newBadgetown_whitebox);
		DayJobTests.ArriveIn(SceneTag.playerFarm);
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		TileData weedy = TileManager.I().FindTile(SceneTag.playerFarm, FarmingCursor.I().cursor);
		Assert.True(weedy != null && weedy.IsWeedy(), "no weeds under the cursor");

		float energy = InventoryManager.I().currentPlayerEnergy;
		Select("hoe");
		Interact();
		Assert.False(weedy.IsWeedy());
		Assert.Equal(TileStatus.empty, weedy.status);
		Assert.True(InventoryManager.I().currentPlayerEnergy < energy, "weeding took no energy");
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.tileWeeded));
		Interact();
		Assert.True(weedy.FarmData().tilled);
		PlayerHands.AssertNoErrors();
	}

	// New game -> hold the stick towards the path west out of town until the farm has loaded.
	public static void WalkToFarm()
	{
		PlayerHands.WalkTo(Player.instance.transform.position + Vector3.left * 100f, until: () => GameManager.I().currentScene != SceneTag.newBadgetown_whitebox, maxFrames: 600);
		bool there = GameHost.RunUntil(() => GameManager.I().currentScene == SceneTag.playerFarm && GameManager.I().InNormalState() && Player.instance != null, 1200);
		Assert.True(there, "did not reach the farm; " + PlayerHands.Why());
		PlayerHands.Run(0.5f);
	}

	// The hotbar key of the cell holding the item (keys 1..0 pick hotbar cells 0..9).
	public static void Select(string itemName)
	{
		var cells = InventoryManager.PlayerInv().itms;
		int slot = cells.FindIndex(c => !c.IsEmpty() && c.template.name == itemName);
		Assert.True(slot >= 0 && slot < NumberLibrary.PlayerCharacterProperties.HotbarSize(), itemName + " is not in the hotbar");
		PlayerHands.PressKey(KeyCode.Alpha1 + slot);
		Assert.Same(cells[slot], InventoryManager.I().SelectedHotbarItem());
	}

	// The confirm key, then the frames the player needs to walk up, act and finish.
	public static void Interact()
	{
		PlayerHands.PressKey(KeyCode.Return);
		Assert.True(Player.instance.HasInteraction(), "nothing to do here; looking at " + InputController.I().lookingAt);
		bool done = GameHost.RunUntil(() => !Player.instance.HasInteraction() && GameManager.I().InNormalState(), 600);
		Assert.True(done, "the action did not finish: " + Doing() + "; " + PlayerHands.Why());
	}

	static string Doing()
	{
		var p = Player.instance;
		var i = p.Interaction();
		return "player at " + p.transform.position + " status " + p.actionStatus + " state " + GameManager.I().currentState
			+ (i == null ? " no interaction" : " action " + i.GetActionString(false) + " atTarget " + i.atTarget + " complete " + i.interactionComplete);
	}

	public static int Count(string itemName)
	{
		int n = 0;
		foreach (var c in InventoryManager.PlayerInv().itms)
			if (!c.IsEmpty() && c.template.name == itemName) n += c.amt;
		return n;
	}
}
