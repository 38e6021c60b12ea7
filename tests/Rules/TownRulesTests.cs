/*
 * Tests wildlands challenges, town projects, badges and statistics. The Town helper installs an
 * unlock library holding every project and a badge library where only two badges are in use, each
 * needing 1000. It must run before tests that read project states or badges. The tests then set
 * status fields, deposits or logged actions on the singletons and check the counts, flags and
 * levels derived from them.
 */
using System;
using System.Collections.Generic;
using Badges;
using Stats;
using TownProjects;
using UnityEngine;
using Xunit;
using Rarity = OobletSpeciesData.SpeciesVariation.Rarity;
using Type = WildlandsChallenge.WildlandsChallengeType;

// Rules of wildlands challenges, town projects, badges and statistics.
public class TownRulesTests : GameTest
{
	// Every project hidden with no unlock requirements, and a scenario badge list of two badges out of reach.
	static void Town()
	{
		// One project per tag, each stored at the index of its tag.
		var unlocks = ScriptableObject.CreateInstance<UnlockLibrary>();
		unlocks.townProjects = new TownProject[Enum.GetNames(typeof(TownProjectTag)).Length];
		for (int i = 0; i < unlocks.townProjects.Length; i++)
			unlocks.townProjects[i] = new TownProject { townProjectTag = (TownProjectTag)i, unlockRequirements_v2 = new TownProjectUnlockRequirement[0] };
		DataLibrary.Get().unlockLibrary = unlocks;
		// Each project's state is fetched once up front, before any test reads or changes it.
		for (int i = 0; i < unlocks.townProjects.Length; i++) TownProjectState.Get((TownProjectTag)i);

		var badges = ScriptableObject.CreateInstance<BadgeLibrary>();
		badges.badges = new BadgeObject[Enum.GetNames(typeof(BadgeTag)).Length];
		badges.usedBadges = new[] { BadgeTag.harvest, BadgeTag.earner };
		// Only the badges in use get objects. A target of 1000 is far beyond anything these tests
		// log.
		foreach (var tag in badges.usedBadges) badges.badges[(int)tag] = Badge(tag, 1000);
		DataLibrary.Get().badgeLibrary = badges;
		MetaManager.I().currentScenario = ScriptableObject.CreateInstance<StartingScenario>();
	}

	static BadgeObject Badge(BadgeTag tag, int amount)
	{
		var b = ScriptableObject.CreateInstance<BadgeObject>();
		b.tag = tag;
		b.amount = amount;
		return b;
	}

	static OobletStats Ooblet(Rarity rarity, int level, OobletSpecies species = OobletSpecies.clomper)
	{
		var s = ScriptableObject.CreateInstance<OobletStats>();
		s.rarity = rarity;
		s.level = level;
		s.oobletType = ScriptableObject.CreateInstance<OobletSpeciesData>();
		s.oobletType.species = species;
		return s;
	}

	[Fact]
	public void WildlandsChallengeCountsMatchingDeposits()
	{
		// The deposits mix rarities and levels, and include a null entry and a none-species entry,
		// so each count shows what it skips.
		OobletManager.I().depositedOobletsInWildlands = new List<OobletStats> {
			Ooblet(Rarity.gleamy, 4), Ooblet(Rarity.common, 1), null, Ooblet(Rarity.unusual, 2, OobletSpecies.none) };
		int Done(Type type, int level = 0) => new WildlandsChallenge { wildlandsChallengeType = type, ooblet = OobletSpecies.clomper, levelOoblet = level }.AmountDone();

		// Counts the deposits of clomper, the named species: the gleamy one and the common one.
		Assert.Equal(2, Done(Type.specificOoblet));
		// The rarity counts ignore species: the unusual deposit has species none and still counts.
		Assert.Equal(1, Done(Type.gleamyOoblet));
		Assert.Equal(1, Done(Type.unusualOoblet));
		// levelOoblet counts deposits at or above the level: at 2 that is levels 4 and 2; at 3
		// only level 4.
		Assert.Equal(2, Done(Type.levelOoblet, 2));
		Assert.Equal(1, Done(Type.levelOoblet, 3));
		// badgetown challenges have no count and never complete; none counts nothing.
		Assert.Equal(0, Done(Type.badgetownOoblet));
		Assert.Equal(0, Done(Type.none));
	}

	[Fact]
	public void FinishedChallengePaysTwentyFivePointsLevellingUpOnTheLastTableEntry()
	{
		var table = ScriptableObject.CreateInstance<WildlandsSystemLibrary>();
		table.pointsPerLevel = new[] { 10, 5 };
		DataLibrary.Get().questLibrary = ScriptableObject.CreateInstance<QuestLibrary>();
		QuestLibrary.Get().wildlandsSystemLibrary = table;
		var world = WorldManager.I();
		OobletManager.I().depositedOobletsInWildlands = new List<OobletStats> { Ooblet(Rarity.gleamy, 1) };
		// levelUpHappened is static and shared by all challenges, so it is cleared before the
		// test.
		WildlandsChallenge.levelUpHappened = false;

		// One gleamy deposit against a target of 2 is not ready. BeDone then leaves the flag,
		// level and points untouched.
		var notYet = new WildlandsChallenge { wildlandsChallengeType = Type.gleamyOoblet, targetAmount = 2 };
		Assert.False(notYet.ReadyToBeDone());
		notYet.BeDone();
		Assert.Equal((false, 0, 0, false), (notYet.done, world.wildlandsLevel, world.wildlandsPoints, WildlandsChallenge.levelUpHappened));

		// 10 points to level 1, then 5 each for levels past the table: four levels from 25 points.
		var ready = new WildlandsChallenge { wildlandsChallengeType = Type.gleamyOoblet, targetAmount = 1 };
		// The 25 points go 10 to reach level 1, then 5 + 5 + 5 for levels 2 to 4, leaving 0.
		Assert.True(ready.ReadyToBeDone());
		ready.BeDone();
		Assert.Equal((true, 4, 0, true), (ready.done, world.wildlandsLevel, world.wildlandsPoints, WildlandsChallenge.levelUpHappened));

		// The excess over a level's target is dropped.
		table.pointsPerLevel = new[] { 10, 40 };
		// 30 + 25 = 55 against the last entry's 40 reaches level 4, with 15 left over.
		world.wildlandsLevel = 3;
		world.wildlandsPoints = 30;
		new WildlandsChallenge { wildlandsChallengeType = Type.gleamyOoblet, targetAmount = 1 }.BeDone();
		Assert.Equal((4, 15), (world.wildlandsLevel, world.wildlandsPoints));
	}

	[Fact]
	public void ProjectStatusDecidesBegunActiveAndRunningWithLockedDerived()
	{
		Town();
		var state = TownProjectState.Get(TownProjectTag.nullwhereTower);
		// Sets the raw status, then reads [HasBegun, IsActive, IsRunning].
		bool[] Flags(TownProjectStatus s) { state.status = s; return new[] { state.HasBegun(), state.IsActive(), state.IsRunning() }; }

		Assert.Equal(new[] { false, false, false }, Flags(TownProjectStatus.hidden));
		// Available counts as active but not as begun or running.
		Assert.Equal(new[] { false, true, false }, Flags(TownProjectStatus.available));
		Assert.Equal(new[] { true, true, true }, Flags(TownProjectStatus.active));
		Assert.Equal(new[] { true, true, true }, Flags(TownProjectStatus.activeSeen));
		// doneTimer and custom are begun and running but not active; done is begun only.
		Assert.Equal(new[] { true, false, true }, Flags(TownProjectStatus.doneTimer));
		Assert.Equal(new[] { true, false, false }, Flags(TownProjectStatus.done));
		Assert.Equal(new[] { true, false, true }, Flags(TownProjectStatus.custom));

		// A locked project reads as locked only while available or active: begun, not active, running.
		TownProject.Get(TownProjectTag.nullwhereTower).unlockRequirements_v2 = new[] { TownProjectUnlockRequirement.wip };
		Assert.Equal(new[] { true, false, true }, Flags(TownProjectStatus.available));
		Assert.Equal(TownProjectStatus.locked, state.Status);
		Assert.Equal(new[] { false, false, false }, Flags(TownProjectStatus.hidden));
		Assert.Equal(new[] { true, false, false }, Flags(TownProjectStatus.done));
		Assert.Equal(TownProjectStatus.done, state.Status);

		// Locked can't be stored.
		state.Status = TownProjectStatus.locked;
		// The setter ignores locked, so the raw field stays done.
		Assert.Equal(TownProjectStatus.done, state.status);
	}

	[Fact]
	public void ProjectIsLockedWhileAnyRequirementFails()
	{
		Town();
		var project = TownProject.Get(TownProjectTag.nullwhereTower);
		// Replaces the requirement list and then asks the project, so each call tests just the
		// listed requirements.
		bool Locked(params TownProjectUnlockRequirement[] reqs) { project.unlockRequirements_v2 = reqs; return project.IsLocked(); }
		void Done(TownProjectTag tag) => TownProjectState.Get(tag).status = TownProjectStatus.done;

		// An empty list is unlocked. otherTownProject alone passes here, but adding wip locks the
		// project, since any failing requirement locks it.
		Assert.False(Locked());
		Assert.False(Locked(TownProjectUnlockRequirement.otherTownProject));
		Assert.True(Locked(TownProjectUnlockRequirement.otherTownProject, TownProjectUnlockRequirement.wip));

		// Player level: an unset level counts as 1.
		project.playerLevelRequirement = 1;
		Assert.False(Locked(TownProjectUnlockRequirement.playerLevel));
		project.playerLevelRequirement = 2;
		Assert.True(Locked(TownProjectUnlockRequirement.playerLevel));
		InventoryManager.I().PlayerLevel = 2;
		Assert.False(Locked(TownProjectUnlockRequirement.playerLevel));

		// Badges: only badges of the scenario's list count, and each counts once.
		project.badgeRequirementQuantity = 2;
		var manager = BadgeManager.I();
		// harvest is earned twice but counts once, and gleamyGroupie is not in the scenario list,
		// so only earner brings the count to 2.
		manager.GetBadge(BadgeTag.harvest);
		manager.GetBadge(BadgeTag.harvest);
		manager.GetBadge(BadgeTag.gleamyGroupie);
		Assert.True(Locked(TownProjectUnlockRequirement.badgeQuantity));
		manager.GetBadge(BadgeTag.earner);
		Assert.False(Locked(TownProjectUnlockRequirement.badgeQuantity));
		// The earnedAnyBadge statistic holds 3 after the four GetBadge calls.
		Assert.Equal(3, Statistics.I().GetCountOfAction(ActionType.earnedAnyBadge));

		// Towers: mamoonia needs the oobnet tower and balloon; nullwhere also needs mamoonia.
		Done(TownProjectTag.badgetownOobnetTower);
		Assert.True(Locked(TownProjectUnlockRequirement.custom_mamooniaTower));
		Done(TownProjectTag.balloon);
		Assert.False(Locked(TownProjectUnlockRequirement.custom_mamooniaTower));
		Assert.True(Locked(TownProjectUnlockRequirement.custom_nullwhereTower));
		Done(TownProjectTag.mamooniaTower);
		// With mamoonia done and the badge quantity already met, the project unlocks.
		Assert.False(Locked(TownProjectUnlockRequirement.custom_nullwhereTower, TownProjectUnlockRequirement.badgeQuantity));
	}

	[Fact]
	public void BadgeTargetsAndProgressFollowTheirStatistic()
	{
		Town();
		var stats = Statistics.I();
		// Target is the badge amount for most badges. homeImprover is fixed at 1, and
		// oobletObtainer is the number of badgetown biome ooblets.
		Assert.Equal(7, Badge(BadgeTag.harvest, 7).Target());
		Assert.Equal(1, Badge(BadgeTag.homeImprover, 7).Target());
		Assert.Equal(OobletLibrary.Get().biome_badgetown.Length, Badge(BadgeTag.oobletObtainer, 7).Target());

		var cropCollector = Badge(BadgeTag.cropCollector, 3);
		// cropCollector reads the harvestCrop count: 2 is below 3, and one more harvest reaches
		// it.
		stats.LogAction(ActionType.harvestCrop, 2);
		Assert.Equal((2, false), (cropCollector.ValAchieved(), cropCollector.IsAchieved()));
		stats.LogAction(ActionType.harvestCrop);
		Assert.Equal((3, true), (cropCollector.ValAchieved(), cropCollector.IsAchieved()));
		Assert.Equal(0, Badge(BadgeTag.nullBadge, 0).ValAchieved());

		var home = Badge(BadgeTag.homeImprover, 0);
		WorldItemManager.I().playerHouse.buildingSize = 0;
		// Building size 0 reads 0 and size 2 reads 1.
		Assert.Equal(0, home.ValAchieved());
		WorldItemManager.I().playerHouse.buildingSize = 2;
		Assert.Equal(1, home.ValAchieved());

		// Helping badges don't count the town hall task once it is done; a count of -1 reads 0.
		var helping = Badge(BadgeTag.helpingI, 5);
		TownProjectState.Get(TownProjectTag.openTownHall).status = TownProjectStatus.done;
		Assert.Equal(0, helping.ValAchieved());
		stats.LogAction(ActionType.tinstleTaskCompleted, 3);
		// Three completions minus the done town hall task gives 2. Once that project is active
		// again, all 3 count.
		Assert.Equal(2, helping.ValAchieved());
		TownProjectState.Get(TownProjectTag.openTownHall).status = TownProjectStatus.active;
		Assert.Equal(3, helping.ValAchieved());
	}

	[Fact]
	public void StatisticsKeepPlainDetailedAndPerItemCountsApart()
	{
		Town();
		var stats = Statistics.I();
		var item = ScriptableObject.CreateInstance<CollectableItem>();
		// Plain logs add their amounts: 2 + 1 = 3. The detailed and per-item entries are left out
		// of the plain count.
		stats.LogAction(ActionType.fish, 2);
		stats.LogAction(ActionType.fish);
		stats.LogAction_SpecificDetails(ActionType.fish, 4);
		stats.LogAction_SpecificItem(ActionType.fish, item, 5);
		Assert.Equal(3, stats.GetCountOfAction(ActionType.fish));
		// Querying detail 4 finds the one detailed entry. The 5 given with the item is an amount,
		// not a detail, so detail 5 finds nothing.
		Assert.Equal(1, stats.GetCountOfAction(ActionType.fish, 4));
		Assert.Equal(0, stats.GetCountOfAction(ActionType.fish, 5));
		// The item query sums that item's amount. A different item object reads 0.
		Assert.Equal(5, stats.GetCountOfAction(ActionType.fish, -1, item));
		Assert.Equal(0, stats.GetCountOfAction(ActionType.fish, -1, ScriptableObject.CreateInstance<CollectableItem>()));
		Assert.Equal(0, stats.GetCountOfAction(ActionType.mine));
		// The since-sleep count matches the plain count of 3 here.
		Assert.Equal(3, stats.GetCountOfAction_SinceSleep(ActionType.fish));

		// The two lists are kept apart; a missing list counts 0.
		stats.loggedActionsSinceSleep = new List<LoggedAction>();
		stats.LogAction(ActionType.fish);
		// The fresh since-sleep list holds only the new entry, while the main list reaches 4.
		Assert.Equal((4, 1), (stats.GetCountOfAction(ActionType.fish), stats.GetCountOfAction_SinceSleep(ActionType.fish)));
		stats.loggedActions = null;
		Assert.Equal(0, stats.GetCountOfAction(ActionType.fish));
	}
}
