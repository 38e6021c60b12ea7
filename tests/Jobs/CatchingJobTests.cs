using System.Linq;
using TileStuff;
using UnityEngine;
using Xunit;

// Job 24, second half: the seed the beaten wild ooblet left is planted on the farm, watered and
// grown into a bulb; harvesting it (WorldItemManager.HarvestCreature -> UI_OobletGet) brings a new
// ooblet into the player's ooblets.
public class CatchingJobTests : GameTest
{
	[Fact]
	public void WildOobletSeedGrowsIntoANewOoblet()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		int owned = OobletManager.I().playerOoblets.Count;
		var farm = PlantWildSeed();
		HarvestBulb(farm);

		Assert.False(farm.cropPlanted);
		Assert.Equal(owned + 1, OobletManager.I().playerOoblets.Count);
		Assert.Equal(OobletSpecies.shrumbo, OobletManager.I().playerOoblets.Last().stats.oobletType.species);
		PlayerHands.AssertNoErrors();
	}

	// Beats the wild herd, takes its seed to the farm and plants it in a watered, hoed tile.
	internal static TileObject_Farm PlantWildSeed()
	{
		BattleHands.BeginBattle(BattleHands.ChallengeWildHerd());
		BattleHands.PlayBattle();
		BattleHands.TakeXP();
		BattleHands.TakeSeed();
		Assert.Equal(1, FarmingJobTests.Count("shrumboSeed"));

		// From the herd's meadow straight onto the path out of town, which takes the player to the farm.
		PlayerHands.WalkTo(GameObject.Find("farmPath").transform.position, 0.2f, until: () => GameManager.I().currentScene != SceneTag.newBadgetown_whitebox);
		FarmingJobTests.WalkToFarm();
		FarmingJobTests.Select("WateringCan");
		FarmingJobTests.Interact();
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		TileData tile = TileManager.I().FindTile(SceneTag.playerFarm, FarmingCursor.I().cursor);
		FarmingJobTests.Select("hoe");
		FarmingJobTests.Interact();
		FarmingJobTests.Select("shrumboSeed");
		FarmingJobTests.Interact();
		var farm = tile.FarmData();
		Assert.Equal(WorldItemManager.CropTag.oobletBulb, farm.crop.cropTag);
		Assert.Equal(OobletSpecies.shrumbo, farm.crop.associatedOoblet);
		Assert.Equal(0, FarmingJobTests.Count("shrumboSeed"));
		return farm;
	}

	// Waters the planted bulb, waits for it to grow and harvests it: the reveal card's "gimme!".
	internal static void HarvestBulb(TileObject_Farm farm)
	{
		FarmingJobTests.Select("WateringCan");
		FarmingJobTests.Interact();
		Assert.True(GameHost.RunUntil(() => farm.CropIsGrown(), 60 * 120), "the bulb did not grow: " + farm.cropGrowthProgress);

		// Harvest the grown bulb: the ooblet pops out and the reveal card waits for "gimme!".
		PlayerHands.PressKey(KeyCode.Return);
		var card = PlayerHands.WaitForPanel<UI_OobletGet>(1200);
		Assert.True(GameHost.RunUntil(() => card.gimmeButton.gameObject.activeInHierarchy, 600), "the card has no button");
		Assert.Equal("it's Shrumbo!", card.itemName.textComponent.text);
		PlayerHands.Press(card.gimmeButton);
		Assert.True(GameHost.RunUntil(() => UI_OobletGet.instance == null && GameManager.I().InNormalState(), 600), "the card did not close; " + PlayerHands.Why());
	}
}
