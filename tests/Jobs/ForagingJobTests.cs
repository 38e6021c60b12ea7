using UnityEngine;
using Xunit;

// Job 11 (foraging & pickups): a wild item lying on the farm is picked up the way the player does
// it (walk up to it, press confirm) and lands in the inventory, and the region forgets it.
public class ForagingJobTests : GameTest
{
	[Fact]
	public void PickUpAWildItem()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		FarmingJobTests.WalkToFarm();

		var region = RegionLog.Get(SceneTag.playerFarm);
		Assert.Single(region.staticPickups);
		StaticPickup pickup = region.staticPickups[0].loadedInWorld;
		Assert.True(pickup != null, "the farm's wild item was not spawned");
		CollectableItem item = pickup.Item();
		int before = FarmingJobTests.Count(item.name);

		// Push the stick towards the item until the player stands by it.
		PlayerHands.WalkTo(pickup.transform.position, 1.2f, maxFrames: 600);
		Assert.Same(pickup.GetComponent<Interactable>(), InputController.I().lookingAt);

		FarmingJobTests.Interact();
		Assert.Equal(before + 1, FarmingJobTests.Count(item.name));
		Assert.Empty(region.staticPickups);
		Assert.True(pickup == null, "the picked item is still in the world");
		PlayerHands.AssertNoErrors();
	}
}
