/*
 * Tests the farm tile's rules on a bare TileObject_Farm, stepping Tick by hand and reading growth,
 * wetness, wilt and frost flags and the recovery timer after each step. Planted resets
 * GameManager's todayTag to sunny, which is shared state: the weather tests change it, and later
 * ticks read the new value.
 */
using System.Linq;
using TileStuff;
using UnityEngine;
using Xunit;
using DayTag = GameManager.DayTag;

// Rules of a farm tile: growth, watering, wilting, rain, frost and fertilizer, as the code's comments state them.
public class FarmingRulesTests : GameTest
{
	/// <summary>
	/// Builds a CropData asset with a grow time of 100 by default and an array of empty mesh slots;
	/// the growth index test counts on its length of five, so indexes run 0 to 4.
	/// </summary>
	static CropData Crop(int growTime = 100, int meshes = 5)
	{
		var crop = ScriptableObject.CreateInstance<CropData>();
		crop.growTime = growTime;
		crop.meshes = new Mesh[meshes];
		return crop;
	}

	/// <summary>
	/// Sets today's weather to sunny first so no rain or snow left by another test changes the
	/// ticks; the default wetness of 1440 is what a hand watering sets.
	/// </summary>
	static TileObject_Farm Planted(int wetness = 1440)
	{
		GameManager.I().todayTag = DayTag.sunny;
		return new TileObject_Farm { tile = new TileData(), tilled = true, cropPlanted = true, crop = Crop(), wetness = wetness };
	}

	static void Ticks(TileObject_Farm farm, int n)
	{
		for (int i = 0; i < n; i++) farm.Tick();
	}

	[Fact]
	public void CropGrowsOnlyOnWetWeedFreeTicksAndBonusTicksKeepTheSoil()
	{
		// Trace from wetness 1: the first tick grows to 1 and dries to 0, the second grows to 2
		// and dries to -1, and the third, at -1, only dries to -2.
		var farm = Planted(wetness: 1);
		farm.Tick();
		farm.Tick(); // wetness 0 still counts as wet
		Assert.Equal((2, -1), (farm.cropGrowthProgress, farm.wetness));
		farm.Tick();
		Assert.Equal((2, -2), (farm.cropGrowthProgress, farm.wetness));

		farm.Water();
		// Weediness 0 counts as weedy: after watering, the tick only dries the soil to 1439 and
		// growth stays at 2.
		farm.tile.weediness = 0;
		farm.Tick();
		Assert.Equal((2, 1439), (farm.cropGrowthProgress, farm.wetness));

		// Weediness -1 is weed-free; the tick called with both flags set grows by one yet leaves
		// wetness and beingWarmed untouched.
		farm.tile.weediness = -1;
		farm.beingWarmed = 5;
		farm.Tick(true, true);
		Assert.Equal((3, 1439, 5), (farm.cropGrowthProgress, farm.wetness, farm.beingWarmed));
	}

	[Fact]
	public void CropWiltsAfterADayDryOrSuperWeedyAndRecoversAfter360WetTicks()
	{
		var farm = Planted(wetness: -1439);
		// The first tick takes wetness from -1439 to -1440 without wilting; the wilt comes on the
		// next tick and arms a 360-tick recovery timer.
		farm.Tick();
		Assert.False(farm.cropWilted);
		farm.Tick(); // wetness -1440 is super dry
		Assert.Equal((true, 360), (farm.cropWilted, farm.cropRecoveryTimer));

		// While still dry the timer does not run.
		Ticks(farm, 50);
		Assert.Equal((true, 360), (farm.cropWilted, farm.cropRecoveryTimer));

		farm.Water();
		Ticks(farm, 359);
		Assert.Equal((true, 1), (farm.cropWilted, farm.cropRecoveryTimer));
		// After watering, 359 wet ticks leave the timer at 1; the 360th lifts the wilt but gives
		// no growth on that same tick.
		int grown = farm.cropGrowthProgress;
		farm.Tick();
		Assert.False(farm.cropWilted);
		Assert.Equal(grown, farm.cropGrowthProgress);

		// Weeds past 720 wilt a wet crop; at 720 they only stop its growth.
		farm.tile.weediness = 720;
		farm.Tick();
		Assert.False(farm.cropWilted);
		farm.tile.weediness = 721;
		farm.Tick();
		Assert.True(farm.cropWilted);
		Ticks(farm, 400); // weedy: no recovery
		Assert.True(farm.cropWilted);
	}

	[Fact]
	public void RainHoldsWetnessAtAFloorOf720WithoutLoweringIt()
	{
		// Rain lifts -100 straight to 720, but from 1000 it only dries by one; stormy weather
		// holds the same floor, so 721 goes to 720, while snow lets 5 dry to 4.
		var farm = Planted(wetness: -100);
		GameManager.I().todayTag = DayTag.rainy;
		farm.Tick();
		Assert.Equal(720, farm.wetness);
		farm.wetness = 1000;
		farm.Tick();
		Assert.Equal(999, farm.wetness);
		GameManager.I().todayTag = DayTag.stormy;
		farm.wetness = 721;
		farm.Tick();
		Assert.Equal(720, farm.wetness);
		GameManager.I().todayTag = DayTag.snowy;
		farm.wetness = 5;
		farm.Tick();
		Assert.Equal(4, farm.wetness);
	}

	[Fact]
	public void SnowFreezesAnUnwarmedCropWhichThaws120TicksAfterTheFrostEnds()
	{
		var farm = Planted();
		GameManager.I().todayTag = DayTag.snowy;
		farm.Tick(); // beingWarmed 0 is still warm; it becomes -1
		Assert.False(farm.cropFrozen);
		farm.Tick();
		Assert.Equal((true, 120), (farm.cropFrozen, farm.cropRecoveryTimer));
		// Through 200 more snowy ticks the timer stays at 120 and growth does not move, so the
		// thaw count only runs once the weather changes.
		int grown = farm.cropGrowthProgress;
		Ticks(farm, 200);
		Assert.Equal((true, 120, grown), (farm.cropFrozen, farm.cropRecoveryTimer, farm.cropGrowthProgress));

		GameManager.I().todayTag = DayTag.sunny;
		Ticks(farm, 119);
		Assert.True(farm.cropFrozen);
		farm.Tick();
		Assert.False(farm.cropFrozen);

		// A Warm each tick, or antifreeze, keeps the crop from freezing.
		GameManager.I().todayTag = DayTag.snowy;
		for (int i = 0; i < 10; i++) { farm.Warm(); farm.Tick(); }
		Assert.False(farm.cropFrozen);
		farm.antiFreeze = true;
		Ticks(farm, 10);
		Assert.False(farm.cropFrozen);
		Assert.False(farm.ShouldBeFrozen());
	}

	[Fact]
	public void WateringSetsADayAndASprinklerOnlyTopsUpADryTile()
	{
		// Trace: a sprinkler on -5 gives 5, a second one at 5 leaves it, one at 0 leaves 0; hand
		// watering sets 1440, even lowering 3000.
		var farm = Planted(wetness: -5);
		farm.Water(fromSprinkler: true);
		Assert.Equal(5, farm.wetness);
		farm.Water(fromSprinkler: true);
		Assert.Equal(5, farm.wetness);
		farm.wetness = 0;
		farm.Water(fromSprinkler: true);
		Assert.Equal(0, farm.wetness);
		farm.Water();
		Assert.Equal(1440, farm.wetness);
		farm.wetness = 3000;
		farm.Water();
		Assert.Equal(1440, farm.wetness);
	}

	[Fact]
	public void FertilizerAddsDaysOfGrowthRaisesWetnessAndGivesAntifreeze()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var target = new GameObject("Tile").AddComponent<Interactable>();

		var farm = Planted(wetness: 100);
		// Builds a fresh item with the given tags and its integerProperty as the count of days,
		// and fertilizes with a cell of three of it.
		void Apply(int days, params ItemTag[] tags)
		{
			var item = ScriptableObject.CreateInstance<CollectableItem>();
			item.tags = tags;
			item.handyProperties = new CollectableItem.HandyProperties { integerProperty = days };
			farm.Fertilize(new PlayerInteraction(target, new InventoryCell { template = item, amt = 3 }, 0));
		}

		// A day is 1440 ticks: 2 days of plain fertilizer make growth 2880 and leave wetness at
		// 100, and 3 days of wetness fertilizer set wetness to 4320.
		Apply(2, ItemTag.fertilizer);
		Assert.Equal((2880, 100), (farm.cropGrowthProgress, farm.wetness));
		Apply(3, ItemTag.wetnessFertilizer);
		Assert.Equal((2880, 4320), (farm.cropGrowthProgress, farm.wetness));
		// One day of wetness fertilizer, worth 1440, leaves 4320 as it was instead of lowering it.
		Apply(1, ItemTag.wetnessFertilizer);
		Assert.Equal(4320, farm.wetness);

		farm.cropFrozen = true;
		Apply(1, ItemTag.antiFreeze);
		Assert.Equal((true, false, 2880), (farm.antiFreeze, farm.cropFrozen, farm.cropGrowthProgress));
		PlayerHands.Run(2f);
		PlayerHands.AssertNoErrors();
	}

	[Fact]
	public void GrowthIndexMapsClampedProgressOntoTheMeshes()
	{
		// With growTime 100 and five meshes, the expected indexes match progress clamped to
		// 0..100, divided by 100, times 4 and floored: 60 gives 2.4, so 2, and 99 gives 3.96, so
		// 3.
		var farm = Planted();
		int At(int progress) { farm.cropGrowthProgress = progress; return farm.GetCropGrowthIndex(); }
		Assert.Equal(new[] { 0, 0, 2, 3, 4, 4 }, new[] { At(-10), At(0), At(60), At(99), At(100), At(5000) });

		farm.crop = null;
		Assert.Equal(-1, farm.GetCropGrowthIndex());
		farm.cropPlanted = false;
		Assert.Equal(-1, farm.GetCropGrowthIndex());
	}

	[Fact]
	public void FertilizeAndAntifreezeNeedAGrowingCrop()
	{
		// A fresh crop can be fertilized and CanAntifreeze gives 0; with antiFreeze set it gives
		// -2; once growth reaches the grow time of 100, or nothing is planted, fertilizing is
		// refused and it gives -1.
		var farm = Planted();
		Assert.Equal((true, 0), (farm.CanFertilize(), farm.CanAntifreeze()));
		farm.antiFreeze = true;
		Assert.Equal((true, -2), (farm.CanFertilize(), farm.CanAntifreeze()));
		farm.cropGrowthProgress = 100;
		Assert.Equal((false, -1), (farm.CanFertilize(), farm.CanAntifreeze()));
		farm.cropPlanted = false;
		farm.cropGrowthProgress = 0;
		Assert.Equal((false, -1), (farm.CanFertilize(), farm.CanAntifreeze()));
	}

	// A pulled weed drops something 9% of the time: about a third of those are nurnies, the rest one
	// of the weeds' seeds (clothplant half of them, three or four at a time). Pulled while the player
	// is in town, the drops wait in the farm's region log.
	[Fact]
	public void PulledWeedsSometimesDropNurniesOrTheWeedsSeeds()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		for (int i = 0; i < 1000; i++) WorldItemManager.I().WeedGoodies(Vector3.zero, SceneTag.playerFarm);
		var drops = RegionLog.Get(SceneTag.playerFarm).backgroundPickups;
		Assert.InRange(drops.Count, 60, 120);
		var seeds = new[] { "clothplantSeed", "pompadootSeed", "flootiSeed", "sweetiebeetieSeed" };
		Assert.All(drops, d => Assert.Contains(d.itm.name, seeds.Append("nurny")));
		Assert.All(seeds.Append("nurny"), n => Assert.Contains(drops, d => d.itm.name == n));
		Assert.All(drops.Where(d => d.itm.name == "clothplantSeed"), d => Assert.InRange(d.quantity, 3, 4));
		Assert.InRange(drops.Count(d => d.itm.name == "nurny"), drops.Count / 5, drops.Count / 2);
		Assert.True(drops.Count(d => d.itm.name == "clothplantSeed") > drops.Count(d => d.itm.name == "flootiSeed"));
	}
}
