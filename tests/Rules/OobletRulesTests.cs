/*
 * Tests the ooblet record rules through xUnit on a GameTest base. Helpers build a shrumbo species
 * with a level-unlock table and stats records from it. Each test then calls one rule and checks
 * exact numbers, identities or flags. Several tests first set singletons (DataLibrary,
 * MetaManager, OobletManager, InventoryManager), because the rules read their library, party or
 * money from there rather than from arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Rarity = OobletSpeciesData.SpeciesVariation.Rarity;

// Rules of the ooblet records: rarity draws, consolation, seeds, cloning, XP and levels, herd lineups, move upgrades.
public class OobletRulesTests : GameTest
{
	/// <summary>
	/// Builds one entry in levelUnlocks per argument, where entry i needs xpPerLevel[i]. For
	/// example, Species(0, 50, 80) gives entries needing 0, 50 and 80 XP. The empty ideal move set
	/// is what the Clone test checks the copied set against.
	/// </summary>
	static OobletSpeciesData Species(params int[] xpPerLevel)
	{
		var sp = ScriptableObject.CreateInstance<OobletSpeciesData>();
		sp.species = OobletSpecies.shrumbo;
		sp.visualName = "Shrumbo";
		sp.idealMoveSet = ScriptableObject.CreateInstance<BattleMoveSet>();
		sp.idealMoveSet.moves = new BattleMoveSet.SetMove[0];
		sp.levelUnlocks = Array.ConvertAll(xpPerLevel, xp => new OobletSpeciesData.OobletLevelUnlock { xpRequiredToUnlock = xp });
		return sp;
	}

	// A game with no badges, so logging a statistic has nothing to check.
	internal static void NoBadges()
	{
		MetaManager.I().currentScenario = ScriptableObject.CreateInstance<StartingScenario>();
		DataLibrary.Get().badgeLibrary = ScriptableObject.CreateInstance<Badges.BadgeLibrary>();
		DataLibrary.Get().badgeLibrary.usedBadges = new Badges.BadgeTag[0];
	}

	/// <summary>
	/// Defaults to level 0 and common rarity, so a test only passes the fields its rule reads.
	/// </summary>
	static OobletStats Stats(OobletSpeciesData sp, int level = 0, Rarity rarity = Rarity.common)
	{
		var s = ScriptableObject.CreateInstance<OobletStats>();
		s.oobletType = sp;
		s.level = level;
		s.rarity = rarity;
		return s;
	}

	[Fact]
	public void RarityDrawsFollowTheCumulativeWeights()
	{
		for (int i = 0; i < 50; i++)
		{
			// The weights are given as (common, unusual, gleamy). With one nonzero weight the draw
			// can only land in that band, so 50 rounds confirm that no other outcome appears.
			Assert.Equal(Rarity.common, OobletStats.GetRarLikely(1, 0, 0));
			Assert.Equal(Rarity.unusual, OobletStats.GetRarLikely(0, 1, 0));
			Assert.Equal(Rarity.gleamy, OobletStats.GetRarLikely(0, 0, 1));
			// All zeros leaves the range empty, which gives common.
			Assert.Equal(Rarity.common, OobletStats.GetRarLikely(0, 0, 0));
		}

		var normal = OobletStats.GetNormalLikelies();
		// The normal weights sum to 400. Writing into the returned array must not change what the
		// next call returns, so each call hands back its own array.
		Assert.Equal(new[] { 359, 40, 1 }, normal);
		normal[2] = 99;
		Assert.Equal(new[] { 359, 40, 1 }, OobletStats.GetNormalLikelies());
	}

	[Fact]
	public void RandomizeVariationHonoursTheForceFlagsAndForceGleamyWins()
	{
		var s = Stats(Species(0));
		for (int i = 0; i < 50; i++)
		{
			// With both flags set, every one of the 50 draws comes out gleamy. Passing weights (0,
			// 5, 0) comes out unusual every time.
			s.RandomizeVariation(true, true);
			Assert.Equal(Rarity.gleamy, s.rarity);
			s.RandomizeVariation(new[] { 0, 5, 0 });
			Assert.Equal(Rarity.unusual, s.rarity);
		}
		// Without gleamy weight 1 of 400 would come out gleamy; 4000 draws with none show it is zeroed.
		for (int i = 0; i < 4000; i++)
		{
			s.RandomizeVariation(false, true);
			Assert.NotEqual(Rarity.gleamy, s.rarity);
		}
	}

	[Fact]
	public void ConsolationIsThreePerLevelPlusTheRarityBonusAndSeedsFollowRarity()
	{
		// Consolation is 3 × level plus a rarity bonus of 0, 20 or 40. At level 10 that gives 30,
		// 50 and 70.
		Assert.Equal(30f, OobletStats.ConsolationDifficulty(Rarity.common, 10));
		Assert.Equal(50f, OobletStats.ConsolationDifficulty(Rarity.unusual, 10));
		Assert.Equal(70f, OobletStats.ConsolationDifficulty(Rarity.gleamy, 10));
		// The instance overload uses the record's own level and rarity: 3 × 3 + 40 = 49.
		Assert.Equal(49f, Stats(Species(0), 3, Rarity.gleamy).ConsolationDifficulty());

		var sp = Species(0);
		sp.seed = ScriptableObject.CreateInstance<SeedItem>();
		sp.unusualSeed = ScriptableObject.CreateInstance<SeedItem>();
		sp.gleamySeed = ScriptableObject.CreateInstance<SeedItem>();
		// Each rarity returns its own seed field. Assert.Same checks that it is the very object,
		// not an equal one.
		Assert.Same(sp.seed, Stats(sp, 1, Rarity.common).GetSeed_PostBattle());
		Assert.Same(sp.unusualSeed, Stats(sp, 1, Rarity.unusual).GetSeed_PostBattle());
		Assert.Same(sp.gleamySeed, Stats(sp, 1, Rarity.gleamy).GetSeed_PostBattle());
	}

	[Fact]
	public void CloneMakesOneLiveCopyWithItsOwnMoveSet()
	{
		var sp = Species(0);
		var template = Stats(sp, 2);
		var live = template.Clone();

		Assert.NotSame(template, live);
		// Only the copy is marked as instanced; the template keeps false.
		Assert.True(live.hasBeenInstanced);
		Assert.False(template.hasBeenInstanced);
		// The nickname comes from the species' visualName and the level is copied from the
		// template.
		Assert.Equal(("Shrumbo", 2), (live.nickName, live.level));
		Assert.NotNull(live.moveSet);
		Assert.NotSame(sp.idealMoveSet, live.moveSet);
		// Cloning a record that is already instanced returns that same record instead of a second
		// copy.
		Assert.Same(live, live.Clone());
	}

	[Fact]
	public void LevelInfoClampsToTheLastEntryAndXpCapsAtTheTarget()
	{
		// GetLevelInfo(n) reads levelUnlocks[n] and clamps to the last index, so 9 gives entry 2.
		// XPTargetForNextMobletLevel(level) reads entry level + 1, clamped: 0 gives 50 and 5 gives
		// 80.
		var sp = Species(0, 50, 80);
		Assert.Equal(50, sp.GetLevelInfo(1).xpRequiredToUnlock);
		Assert.Same(sp.levelUnlocks[2], sp.GetLevelInfo(2));
		Assert.Same(sp.levelUnlocks[2], sp.GetLevelInfo(9));
		Assert.Equal(50, sp.XPTargetForNextMobletLevel(0));
		Assert.Equal(80, sp.XPTargetForNextMobletLevel(5));

		// ApplyXPEarned can log a statistic, which checks badges, so the badge list is emptied
		// first.
		NoBadges();
		var s = Stats(sp);
		s.XP = 40;
		// 40 + 30 = 70 reaches the 50 needed for level 1. XP resets to 0 and the 20 surplus is not
		// kept.
		s.ApplyXPEarned(30);
		Assert.Equal((1, 0), (s.level, s.XP));
		// Even 500 XP raises only one level, to 2, and the surplus is discarded.
		s.ApplyXPEarned(500);
		Assert.Equal((2, 0), (s.level, s.XP));
		// From level 2 the target is clamped to the last entry, 80, so 79 stays below it; one more
		// XP reaches level 3.
		s.ApplyXPEarned(79);
		Assert.Equal((2, 79), (s.level, s.XP));
		s.ApplyXPEarned(1);
		Assert.Equal((3, 0), (s.level, s.XP));
	}

	[Fact]
	public void HerdLineupIsCappedByThePartyAndLockedOnFirstCall()
	{
		var sp = Species(0);
		var template = Stats(sp, 4);
		// defaultStats holds the template that the herd's filler ooblets are cloned from.
		sp.defaultStats = new[] { template };
		var lib = ScriptableObject.CreateInstance<OobletLibrary>();
		// The library array is sized to the species enum with only shrumbo filled in. Every other
		// species is listed as inappropriate, so the herd can only pick shrumbo.
		lib.allCreatures = new OobletSpeciesData[Enum.GetNames(typeof(OobletSpecies)).Length];
		lib.allCreatures[(int)OobletSpecies.shrumbo] = sp;
		var others = new List<OobletSpecies>((OobletSpecies[])Enum.GetValues(typeof(OobletSpecies)));
		others.Remove(OobletSpecies.shrumbo);
		lib.inappropriateOoblets = others.ToArray();
		DataLibrary.Get().oobletLibrary = lib;
		// Two party ooblets against battleSize 3 gives a lineup of min(3, 2) = 2.
		for (int i = 0; i < 2; i++) OobletManager.I().playerOoblets.Add(new PlayerOoblet());

		var src = Stats(sp, 6);
		var herd = new HerdLog { battleSize = 3 };
		var lineup = herd.GetBattleOpponents(src);
		Assert.Equal(2, lineup.Length);
		// The source ooblet leads the lineup as the same object, with its level left at 6.
		Assert.Same(src, lineup[0]);
		Assert.Equal(6, src.level);
		Assert.True(lineup[1].hasBeenInstanced);
		// The filler is an instanced shrumbo at level 1, while the template it came from keeps
		// level 4.
		Assert.Equal((1, OobletSpecies.shrumbo), (lineup[1].level, lineup[1].oobletType.species));
		Assert.Equal(4, template.level);

		// A second call returns the stored lineup, even with a different source ooblet.
		Assert.Same(lineup, herd.GetBattleOpponents(Stats(sp, 9)));
	}

	[Fact]
	public void MoveUpgradeCostReusesTheLastEntryPastTheTable()
	{
		var gummies = ScriptableObject.CreateInstance<CollectableItem>();
		gummies.name = "GummiesItem";
		// Builds a cost group of n of one item.
		ItemLibrary.ItemAndAmountGroup Costs(int n) => new ItemLibrary.ItemAndAmountGroup { items = new[] { new ItemLibrary.ItemAndAmount(gummies, n) } };
		var lib = ScriptableObject.CreateInstance<OobletLibrary>();
		lib.moveUpgradeCosts = new[] { Costs(10), Costs(50) };
		DataLibrary.Get().oobletLibrary = lib;
		InventoryManager.I().money = 20;

		var set = ScriptableObject.CreateInstance<BattleMoveSet>();
		// Money 20 covers the first entry's 10. After one upgrade the next entry, 50, is not
		// covered.
		Assert.True(set.CanUpgrade());
		set.numberOfUpgradesDone = 1;
		Assert.False(set.CanUpgrade());
		set.numberOfUpgradesDone = 7;
		// Seven upgrades is past the two-entry table, so the last entry is reused.
		Assert.Same(lib.moveUpgradeCosts[1], set.RequirementsForNextLevel());
		InventoryManager.I().money = 50;
		Assert.True(set.CanUpgrade());
	}

	[Fact]
	public void CoopWorkersHarvestOnlyGrownCropsThatAreNotBulbsAndSeeJobsOnTiles()
	{
		var crop = ScriptableObject.CreateInstance<CropData>();
		crop.cropTag = WorldItemManager.CropTag.plamp;
		crop.growTime = 100;
		var tile = new TileStuff.TileData { status = TileStuff.TileStatus.farm };
		var farm = tile.FarmData();
		farm.crop = crop;
		farm.cropGrowthProgress = 100;

		// A null tile reads as not grown.
		Assert.False(OobletJobHandler.TileIsGrownCrop(null));
		// The crop is set and fully grown, but cropPlanted is still false, so it does not count.
		Assert.False(OobletJobHandler.TileIsGrownCrop(tile));
		farm.cropPlanted = true;
		Assert.True(OobletJobHandler.TileIsGrownCrop(tile));
		// Progress must reach growTime: 99 against 100 is not grown.
		farm.cropGrowthProgress = 99;
		Assert.False(OobletJobHandler.TileIsGrownCrop(tile));
		farm.cropGrowthProgress = 100;
		// Ooblet bulbs never count as harvestable, even when fully grown.
		crop.cropTag = WorldItemManager.CropTag.oobletBulb;
		Assert.False(OobletJobHandler.TileIsGrownCrop(tile));
		crop.cropTag = WorldItemManager.CropTag.plamp;
		// A tile whose status is not farm fails, even with a grown crop on its farm data.
		tile.status = TileStuff.TileStatus.furniture;
		Assert.False(OobletJobHandler.TileIsGrownCrop(tile));

		Assert.False(OobletJobHandler.TileHasJob(tile));
		// A job record alone is not enough; its type must be other than none.
		tile.oobletJobOnThisTile = new PlayerOoblet.OobletJob { jobType = OobletJobType.none };
		Assert.False(OobletJobHandler.TileHasJob(tile));
		tile.oobletJobOnThisTile.jobType = OobletJobType.harvest;
		Assert.True(OobletJobHandler.TileHasJob(tile));
	}
}
