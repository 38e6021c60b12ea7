using System.Linq;
using UnityEngine;
using Xunit;

// Foraging & pickups: a wild item lying on the farm is picked up the way the player does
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

	// Wild things in town: the fallen branch and the nurny rock that grew on the town's
	// growth hooks on day one, and the crumberry tree. Tapping the interact key snaps the branch
	// into planklets and smashes the rock into nurnies (three taps each) and shakes the tree's
	// crumberries down (four taps); the five planklets and five nurnies spring out and land on the
	// ground around the player, who walks to them and picks them all up; the branch and rock are gone.
	[Fact]
	public void SnapSmashAndShakeInTown()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var region = RegionLog.Get(SceneTag.newBadgetown_whitebox);

		var branch = Grown(RegionLog.StaticPickupData.PickupType.fallenBranch);
		float ground = branch.position.y;
		int planklets = FarmingJobTests.Count("planklet"), nurnies = FarmingJobTests.Count("nurny");
		Tap(branch, () => branch == null);
		Gather("planklet", planklets + 5, ground);
		var rock = Grown(RegionLog.StaticPickupData.PickupType.nurnyRock);
		ground = rock.position.y;
		Tap(rock, () => rock == null);
		Gather("nurny", nurnies + 5, ground);
		Assert.DoesNotContain(region.staticPickups, p => p.useHook);
		Assert.Empty(region.physicsPickups);
		Tap(GameObject.Find("fruitTree").transform, () => region.fruitTrees[0].fruits == 0);
		// The crumberries fall by the player's hand and are caught: the first ever found is shown,
		// then all three are pocketed.
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(), "panel/get");
		Assert.True(GameHost.RunUntil(() => FarmingJobTests.Count("crumberry") == 3, 600), PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	// Sign and lore item: the town sign shows its words until ok; the founding stone in
	// town tells its story in the lore panel; once read, cancel closes it and the player walks on,
	// the discovery counted.
	[Fact]
	public void ReadASignAndFindALoreItem()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		DayJobTests.StandBefore("townSign");
		PlayerHands.PressKey(KeyCode.Return);
		var sign = PlayerHands.WaitForPanel<UI_InfoDialog>();
		Assert.Equal(GameObject.Find("townSign").GetComponent<ReadableSign>().textToRead, sign.scrollingText.GetComponent<TMPro.TMP_Text>().text);
		PlayerHands.Press(sign, "panel/box/ok");
		Assert.True(GameHost.RunUntil(() => UI_InfoDialog.instance == null && GameManager.I().InNormalState(), 300), "the sign stayed; " + PlayerHands.Why());

		DayJobTests.StandBefore("badgetownFoundingStone");
		PlayerHands.PressKey(KeyCode.Return);
		var lore = PlayerHands.WaitForPanel<UI_LoreItem>();
		Assert.True(GameHost.RunUntil(() => lore.belowText.IsComplete(), 600), "the story was not told; " + PlayerHands.Why());
		Assert.Equal("\"" + RegionData.DiscoveryObject.Get("badgetownFoundingStone").texts[0] + "\"", lore.belowText.GetComponent<TMPro.TMP_Text>().text);
		PlayerHands.Pad().TapButton("cancel");
		Assert.True(GameHost.RunUntil(() => UI_LoreItem.instance == null && GameManager.I().InNormalState(), 300), "the lore panel stayed; " + PlayerHands.Why());
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.discovery));
		PlayerHands.AssertNoErrors();
	}

	// The thing of that kind that grew on one of the town's growth hooks.
	internal static Transform Grown(RegionLog.StaticPickupData.PickupType t) =>
		RegionLog.Get(SceneTag.newBadgetown_whitebox).staticPickups.Single(p => p.useHook && p.pickupType == t).loadedInWorld.transform;

	// The pieces that sprang out have landed (those lying still are on the ground); the first one ever
	// found is shown (get), the ones in reach fly to the hand, and the player walks to the others
	// until the pockets hold the given number.
	internal static void Gather(string itemName, int total, float ground)
	{
		for (int i = 0; i < 8 && FarmingJobTests.Count(itemName) < total; i++)
		{
			PlayerHands.Run(1f);
			if (UIManager.I().GetOpenPanel<UI_JunkGet_Simple>() is UI_JunkGet_Simple got)
			{
				PlayerHands.Press(got, "panel/get");
				continue;
			}
			var lying = Object.FindObjectsOfType<NewPhysicsPickup>().Where(p => p.item.name == itemName && p.rb.isKinematic).ToArray();
			Assert.All(lying, p => Assert.True(p.transform.position.y > ground - 0.1f && p.transform.position.y < ground + 0.5f, p.transform.position + " ground " + ground));
			if (lying.Length > 0) PlayerHands.WalkTo(lying.OrderBy(p => Vector3.Distance(p.transform.position, Player.instance.transform.position)).First().transform.position, 0.5f);
		}
		Assert.True(FarmingJobTests.Count(itemName) == total, itemName + ": " + FarmingJobTests.Count(itemName) + " of " + total + " picked up; " + PlayerHands.Why());
		Assert.DoesNotContain(Object.FindObjectsOfType<NewPhysicsPickup>(), p => p.item.name == itemName);
	}

	// Steps up to the thing and taps the interact key, a moment between taps, until done() holds
	// (the first press walks the player up to it).
	internal static void Tap(Transform thing, System.Func<bool> done)
	{
		PlayerHands.WalkTo(thing.position, 1.2f);
		for (int i = 0; i < 6 && !done(); i++)
		{
			PlayerHands.PressKey(KeyCode.Return);
			PlayerHands.Run(0.5f);
		}
		Assert.True(done(), "still there: " + thing + "; " + PlayerHands.Why());
	}
}
