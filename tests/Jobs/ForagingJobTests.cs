using Rewired;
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
		WalkTowards(pickup.transform.position, 1.2f);
		Assert.Same(pickup.GetComponent<Interactable>(), InputController.I().lookingAt);

		FarmingJobTests.Interact();
		Assert.Equal(before + 1, FarmingJobTests.Count(item.name));
		Assert.Empty(region.staticPickups);
		Assert.True(pickup == null, "the picked item is still in the world");
		PlayerHands.AssertNoErrors();
	}

	static void WalkTowards(Vector3 target, float stopAt)
	{
		var pad = ReInput.players.GetPlayer(0);
		Transform cam = Camera.main.transform;
		Vector3 f = cam.forward, r = cam.right;
		f.y = 0f; r.y = 0f;
		Vector3 to = target - Player.instance.transform.position;
		to.y = 0f;
		to.Normalize();
		pad.SetAxis("movement_horiz", Vector3.Dot(to, r.normalized));
		pad.SetAxis("movement_vert", Vector3.Dot(to, f.normalized));
		bool near = GameHost.RunUntil(() => Vector3.Distance(Flat(Player.instance.transform.position), Flat(target)) < stopAt, 600);
		pad.SetAxis("movement_horiz", 0f);
		pad.SetAxis("movement_vert", 0f);
		PlayerHands.Run(0.3f);
		Assert.True(near, "could not walk to " + target + "; player at " + Player.instance.transform.position);
	}

	static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);
}
