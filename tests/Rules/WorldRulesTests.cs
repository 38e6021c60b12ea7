/*
 * Checks world rules by calling game types directly instead of playing: plop regrowth under set
 * weather and time, weighted random draws, placement snapping and footprint rotation, house
 * upgrade eligibility and mail timing. Most tests first write shared singleton state (GameManager
 * day, weather and tick, the player house's size, a town project's status, the mail list) and then
 * ask the rule, so each assertion depends on the values written just before it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TownProjects;
using UnityEngine;
using Xunit;
using DayTag = GameManager.DayTag;
using Preset = SceneDataLibrary.GrowthPreset;

// Rules of foraging regrowth, fishing odds, furniture placement, house upgrades and mail.
public class WorldRulesTests : GameTest
{
	[Fact]
	public void GrowthHooksRegrowPlopsOnlyInTheirWeatherAndEverythingOnDayOne()
	{
		var gm = GameManager.I();
		// The hook itself receives only dayOne and exists, so weather and time reach it only
		// through the GameManager fields set here; a fresh hook per call keeps results
		// independent.
		int Code(Preset preset, DayTag day, int tick, bool dayOne = false, bool exists = false)
		{
			gm.todayTag = day;
			gm.timeOfDayInTicks = tick;
			return new SceneInfo.GrowthHook { newType = preset }.ShouldRegrow(dayOne, exists);
		}

		// Rainplop: rainy or stormy mornings only (before tick 720); never kept otherwise.
		Assert.Equal(0, Code(Preset.justRainplop, DayTag.rainy, 719));
		Assert.Equal(0, Code(Preset.justRainplop, DayTag.stormy, 0));
		// Tick 720 is one past the last morning tick accepted above.
		Assert.Equal(-1, Code(Preset.justRainplop, DayTag.rainy, 720));
		// Even on day one with a plop already present, a sunny rainplop slot gives -1, so the
		// day-one rule below does not cover rainplops.
		Assert.Equal(-1, Code(Preset.justRainplop, DayTag.sunny, 0, dayOne: true, exists: true));

		// Snowplop: grows on snowy days; otherwise an existing one reverts (-2), an empty slot stays empty.
		Assert.Equal(0, Code(Preset.justSnowplop, DayTag.snowy, 1000, exists: true));
		Assert.Equal(-2, Code(Preset.justSnowplop, DayTag.sunny, 0, exists: true));
		// Rainy is not snowy, and with nothing there the answer is -1, not the revert code.
		Assert.Equal(-1, Code(Preset.justSnowplop, DayTag.rainy, 0));

		// Other presets always grow on day one.
		Assert.Equal(0, Code(Preset.badgetownStandard, DayTag.sunny, 0, dayOne: true));
		Assert.Equal(0, Code(Preset.nurnyrock, DayTag.snowy, 0, dayOne: true));
	}

	/// <summary>
	/// Items are named Meshes so a drawn object can be identified by name; weights, item and
	/// quantity arrays may differ in length on purpose.
	/// </summary>
	static ItemLibrary.RandomizationHelper Helper(int[] vals, int items, int[] quantities = null)
	{
		var objs = new UnityEngine.Object[items];
		for (int i = 0; i < items; i++) objs[i] = new Mesh { name = "item" + i };
		return new ItemLibrary.RandomizationHelper { vals = vals, items = objs, quantities_ifApplicable = quantities };
	}

	[Fact]
	public void PercentChanceIsTheWeightsShareAndMinusOneOnMismatchedArrays()
	{
		var h = Helper(new[] { 1, 3 }, 2);
		// Weights 1 and 3 total 4, so the shares are 1/4 = 25% and 3/4 = 75%.
		Assert.Equal(25f, h.GetPercentChance(0));
		Assert.Equal(75f, h.GetPercentChance(1));
		// Two weights against three items gives -1 instead of a share.
		Assert.Equal(-1f, Helper(new[] { 1, 3 }, 3).GetPercentChance(0));
		// With a total weight of zero, the float division 0/0 yields NaN.
		Assert.True(float.IsNaN(Helper(new[] { 0, 0 }, 2).GetPercentChance(1)));
	}

	[Fact]
	public void ObjectHolderPairsTheDrawnItemWithItsQuantity()
	{
		// Only index 1 has weight, so every draw must be item1 with quantity 7; twenty draws show
		// the zero-weight entries are not picked.
		var h = Helper(new[] { 0, 2, 0 }, 3, new[] { 1, 7, 3 });
		for (int i = 0; i < 20; i++)
		{
			var held = h.GetObjectHolder();
			Assert.Equal(("item1", 7), (held.obj.name, held.quantity));
		}
		// quantities_ifApplicable must cover the drawn index; all-zero weights leave nothing to draw.
		Assert.Throws<IndexOutOfRangeException>(() => Helper(new[] { 0, 1 }, 2, new[] { 5 }).GetObjectHolder());
		Assert.Throws<ArgumentOutOfRangeException>(() => Helper(new[] { 0, 0 }, 2, new[] { 1, 1 }).GetObjectHolder());
	}

	[Fact]
	public void SnappingCentresOddFootprintsOnATileAndEvenOnesOnAnEdge()
	{
		// The y value 0.7 passes through unchanged in every case.
		var src = new Vector3(1.3f, 0.7f, 2.6f);
		// Full tiles: round to whole units, odd sides shift by a quarter.
		Assert.Equal(new Vector3(1.25f, 0.7f, 3.25f), NewPlaceItemSnapper.SnappedPos(src, false, 1, 3, 0));
		// Both sides even, so the rounded point is kept.
		Assert.Equal(new Vector3(1f, 0.7f, 3f), NewPlaceItemSnapper.SnappedPos(src, false, 2, 2, 0));
		Assert.Equal(new Vector3(1.25f, 0.7f, 3f), NewPlaceItemSnapper.SnappedPos(src, false, 1, 2, 0));
		// An odd rotation swaps the sides.
		Assert.Equal(new Vector3(1f, 0.7f, 3.25f), NewPlaceItemSnapper.SnappedPos(src, false, 1, 2, 1));
		// Rotation 2 is even, so the sides stay as given and the result matches the unrotated 1x2
		// case.
		Assert.Equal(new Vector3(1.25f, 0.7f, 3f), NewPlaceItemSnapper.SnappedPos(src, false, 1, 2, 2));
		// Half tiles: the grid already sits on quarter points, so odd sides stay and even ones shift.
		Assert.Equal(new Vector3(1.75f, 0.7f, 2.75f), NewPlaceItemSnapper.SnappedPos(src, true, 3, 1, 0));
		Assert.Equal(new Vector3(2f, 0.7f, 3f), NewPlaceItemSnapper.SnappedPos(src, true, 2, 4, 0));
		// Rotation 3 swaps 2x1 to 1x2, giving an odd x and an even z.
		Assert.Equal(new Vector3(1.75f, 0.7f, 3f), NewPlaceItemSnapper.SnappedPos(src, true, 2, 1, 3));
	}

	[Fact]
	public void FootprintOffsetsTurnAQuarterPerRotation()
	{
		var fp = new ItemLibrary.ItemFootprintData { relativeTilePositions = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 2) } };
		var at = new Vector3(10, 1, 10);
		Vector3[] Tiles(int rot) => PlaceItemHelper.GetTilePositions_New(fp, rot, at);

		Assert.Equal(new[] { at, new Vector3(11, 1, 10), new Vector3(10, 1, 12) }, Tiles(0));
		// A quarter turn maps offset (x, z) to (z, -x): (1,0) becomes (0,-1) and (0,2) becomes
		// (2,0).
		Assert.Equal(new[] { at, new Vector3(10, 1, 9), new Vector3(12, 1, 10) }, Tiles(1));
		// A half turn negates both: (-1,0) and (0,-2).
		Assert.Equal(new[] { at, new Vector3(9, 1, 10), new Vector3(10, 1, 8) }, Tiles(2));
		// Three quarters maps (x, z) to (-z, x): (1,0) becomes (0,1) and (0,2) becomes (-2,0).
		Assert.Equal(new[] { at, new Vector3(10, 1, 11), new Vector3(8, 1, 10) }, Tiles(3));
		Assert.Equal(Tiles(0), Tiles(4));
		// A negative rotation gives the unturned offsets, not the three-quarter turn.
		Assert.Equal(Tiles(0), Tiles(-1));
	}

	[Fact]
	public void HouseUpgradesGoInOrderOnceDecoratingIsOpen()
	{
		// Items are told apart only by referenceUUID, the value the upgrade check compares.
		CollectableItem Upgrade(string uuid)
		{
			var item = ScriptableObject.CreateInstance<CollectableItem>();
			item.referenceUUID = uuid;
			return item;
		}
		var first = Upgrade("db1c97f61a11f2c4cb60acd7a5e23b87");
		var second = Upgrade("9b7c6d75128afea4fa285fdca20f7180");
		var other = Upgrade("not-an-upgrade");
		// The house's buildingSize is the progress the codes depend on; Codes sets it and then
		// asks about all three items.
		var house = WorldItemManager.I().playerHouse;
		int[] Codes(int size)
		{
			house.buildingSize = size;
			return new[] { WorldItemManager.PlayerBuildingTemplate.CanBuyThisUpgrade(first), WorldItemManager.PlayerBuildingTemplate.CanBuyThisUpgrade(second), WorldItemManager.PlayerBuildingTemplate.CanBuyThisUpgrade(other) };
		}

		// Before the house fix-up project is done nothing can be bought.
		Assert.Equal(new[] { -3, -3, -3 }, Codes(0));

		TownProjectState.Get(TownProjectTag.houseFixUp0).status = TownProjectStatus.done;
		// At size 0 the first upgrade is buyable, the second must wait (-2), and an item that is
		// not an upgrade gives -4 at every size.
		Assert.Equal(new[] { 0, -2, -4 }, Codes(0));
		// Size 1 means the first is already past (-1) and the second is now buyable.
		Assert.Equal(new[] { -1, 0, -4 }, Codes(1));
		Assert.Equal(new[] { -1, -1, -4 }, Codes(2));
	}

	[Fact]
	public void MailArrivesAfterItsDayOrOnItFromTick360()
	{
		// A real component is needed because MailCanBeCollected and the private GetMail run on the
		// instance.
		var box = new GameObject("Mailbox").AddComponent<MailBox>();
		var gm = GameManager.I();
		var inv = InventoryManager.I();
		var getMail = typeof(MailBox).GetMethod("GetMail", BindingFlags.Instance | BindingFlags.NonPublic);
		bool At(int day, int tick) { gm.day = day; gm.timeOfDayInTicks = tick; return box.MailCanBeCollected(); }

		inv.mail2 = null;
		// A null mail list counts as nothing to collect.
		Assert.False(At(9, 1000));

		var later = new SentMail { deliverOnDay = 7 };
		var sooner = new SentMail { deliverOnDay = 5 };
		// The later letter is put first in the list so that position and deliverability disagree.
		inv.mail2 = new List<SentMail> { later, sooner };
		// The last tick of the day before is still too early.
		Assert.False(At(4, 1439));
		Assert.False(At(5, 359));
		Assert.True(At(5, 360));
		// The first deliverable letter in list order is handed out, not simply the first one.
		Assert.Same(sooner, getMail.Invoke(box, null));
		// On any day after delivery, tick 0 already counts.
		Assert.True(At(6, 0));
		gm.day = 8;
		// On day 8 both letters are deliverable, so the first in the list is returned.
		Assert.Same(later, getMail.Invoke(box, null));
	}
}
