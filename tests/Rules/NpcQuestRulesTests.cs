/*
 * Tests NPC, quest, schedule and text rules by calling their classes directly, with no game
 * booted. Node builds a dialogue node with only an id and a label, and B a schedule block whose
 * scene defaults to mamoonia. The friendship, quest and event chain tests read and write shared
 * singletons such as GameManager, WorldManager, QuestManager and the statistics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Block = NPCSchedule.ScheduleBlocking;

// Rules of NPCs, quests, event chains and text: friendship, dialogue nodes, schedules, journeys, quest board,
// quest steps, forced event chains and fractions.
public class NpcQuestRulesTests : GameTest
{
	static DialogueGroup.DialogueNode Node(int id, string label = null) =>
		new DialogueGroup.DialogueNode(null, DialogueGroup.NodeType.dialogue, id) { helperLabel = label };

	static Block B(int start, int end, SceneTag scene = SceneTag.mamoonia) => new Block { startTime = start, endTime = end, scene = scene };

	[Fact]
	public void FriendshipEarnsNothingUntilThePrintyPressIsDone()
	{
		// This test sets no town project state: 75 points earned leave friendship at 0, log no
		// statistic and queue no talk.
		var status = NPCStatus.Get(NPCName.meed);
		status.FriendshipEarn(75);
		Assert.Equal(0, status.friendshipPoints);
		Assert.Equal(0, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.friendshipPointsEarned));
		Assert.Null(DialogueHelper.lateTalky);
	}

	// Once the print press is done, points reaching 80 roll over: 80 come off, the rest stays, and
	// the sticker talk is queued for after the current one; below 80 nothing is queued.
	[Fact]
	public void EightyPointsRollOverIntoAStickerTalk()
	{
		OobletRulesTests.NoBadges();
		foreach (TownProjects.TownProjectTag tag in System.Enum.GetValues(typeof(TownProjects.TownProjectTag))) TownProjectState.Get(tag);
		TownProjectState.Get(TownProjects.TownProjectTag.printyPress).status = TownProjects.TownProjectStatus.done;
		var status = NPCStatus.Get(NPCName.meed);
		status.FriendshipEarn(75);
		Assert.Equal(75, status.friendshipPoints);
		Assert.Null(DialogueHelper.lateTalky);
		// 75 + 30 = 105 reaches 80, so 80 comes off and 25 stays; the statistic still counts all
		// 105 points earned.
		status.FriendshipEarn(30);
		Assert.Equal(25, status.friendshipPoints);
		Assert.Same(NPCLibrary.Get().hereSticker, DialogueHelper.lateTalky);
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.friendStickerGot));
		Assert.Equal(105, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.friendshipPointsEarned));
	}

	// Only harvested things (crops, food) can be given, so every item the NPCs hanker for must be
	// one; an NPC takes only the item it hankers for, and only once.
	[Fact]
	public void GiftsAreHarvestedItemsAndOnlyTheHankerIsTaken()
	{
		foreach (var set in NPCLibrary.Get().hankers)
			foreach (var want in set.items) Assert.True(want.itm.IsGiftable(), want.itm.name + " is hankered for but can't be given");
		var sunbell = FullItemLibrary.Get().GetItem("Sunbell");
		Assert.False(sunbell.IsGiftable());

		var status = NPCStatus.Get(NPCName.meed);
		status.hanker = FullItemLibrary.Get().GetItem("cookie");
		var held = new InventoryCell { template = sunbell, amt = 1 };
		// The held Sunbell is not the hanker, so it is refused and the cell keeps its one item;
		// after hankerRecieved is set even the hankered item is refused.
		Assert.False(status.GiveHanker(new PlayerInteraction(null, held, 1)));
		Assert.Equal(1, held.amt);
		status.hankerRecieved = true;
		held.template = status.hanker;
		Assert.False(status.GiveHanker(new PlayerInteraction(null, held, 1)));
		Assert.Equal(1, held.amt);
	}

	[Fact]
	public void DialogueNodesAreFoundByIdAndUnknownIdsFallBackToTheErrorNode()
	{
		// GetNode matches the exact id; an unknown id falls back to the node labelled error, and
		// without such a node it returns null.
		var dg = ScriptableObject.CreateInstance<DialogueGroup>();
		dg.nodes = new[] { Node(4), Node(7, "error"), Node(9, "end") };
		Assert.Same(dg.nodes[0], dg.GetNode(4));
		Assert.Same(dg.nodes[2], dg.GetNode(9));
		Assert.Same(dg.nodes[1], dg.GetNode(99));
		dg.nodes = new[] { Node(4), Node(9, "end") };
		Assert.Null(dg.GetNode(99));
	}

	[Fact]
	public void SchedulesPickTheWeekdayGroupAndBlocksWithInclusiveEnds()
	{
		var s = ScriptableObject.CreateInstance<NPCSchedule>();
		s.mon = NPCSchedule.ScheduleGroup.scheduleB;
		s.sun = NPCSchedule.ScheduleGroup.scheduleC;
		s.tue = s.wed = s.thur = s.fri = s.sat = NPCSchedule.ScheduleGroup.scheduleD;
		// Indexes 0 to 6 run Monday to Sunday; 7 and -1 fall back to scheduleA.
		Assert.Equal(NPCSchedule.ScheduleGroup.scheduleB, s.GetGrp(0));
		Assert.Equal(NPCSchedule.ScheduleGroup.scheduleD, s.GetGrp(3));
		Assert.Equal(NPCSchedule.ScheduleGroup.scheduleC, s.GetGrp(6));
		Assert.Equal(NPCSchedule.ScheduleGroup.scheduleA, s.GetGrp(7));
		Assert.Equal(NPCSchedule.ScheduleGroup.scheduleA, s.GetGrp(-1));

		var day = new[] { B(0, 100), B(100, 200), B(300, 400) };
		// Ends are inclusive and blocks are checked in order, so 100 belongs to the first block,
		// 101 to the second, and times in a gap or after the last block find none.
		Assert.Same(day[0], s.GetCurrentBlockFrom(day, 0));
		Assert.Same(day[0], s.GetCurrentBlockFrom(day, 100));
		Assert.Same(day[1], s.GetCurrentBlockFrom(day, 101));
		Assert.Null(s.GetCurrentBlockFrom(day, 250));
		Assert.Null(s.GetCurrentBlockFrom(day, 401));

		s.blocksD = new[] { B(0, 100, SceneTag.newBadgetown_whitebox), B(100, 200) };
		// The block inserted at index 1 starts at 100, where block 0 ends, ends at 160 and takes
		// block 0's scene; day 5 uses group D, so GetScheduleForDay returns blocksD, while blocksB
		// stays null.
		s.AddBlockAfter(0, 2);
		Assert.Equal(3, s.blocksD.Length);
		var added = s.blocksD[1];
		Assert.Equal((100, 160, SceneTag.newBadgetown_whitebox), (added.startTime, added.endTime, added.scene));
		Assert.Same(s.blocksD, s.GetScheduleForDay(5));
		Assert.Null(s.blocksB);
	}

	[Fact]
	public void JourneyPointsWalkTheCornersByDistanceAndAvoidanceRangesFollowTheLevel()
	{
		// The corners span 3 + 4 = 7 units: a fraction of 0.5 is 3.5 along, 0.5 up the second leg,
		// and 1.5/7 is 1.5 along the first; fractions outside 0..1 clamp to the ends, and a single
		// corner gives zero, not that corner.
		var corners = new[] { Vector3.zero, new Vector3(3, 0, 0), new Vector3(3, 4, 0) };
		Assert.Equal(new Vector3(3, 0.5f, 0), NPCJourney.PointBetweenPoints(corners, 0.5f));
		Assert.Equal(new Vector3(1.5f, 0, 0), NPCJourney.PointBetweenPoints(corners, 1.5f / 7));
		Assert.Equal(Vector3.zero, NPCJourney.PointBetweenPoints(corners, -1));
		Assert.Equal(new Vector3(3, 4, 0), NPCJourney.PointBetweenPoints(corners, 2));
		Assert.Equal(Vector3.zero, NPCJourney.PointBetweenPoints(new[] { new Vector3(5, 5, 5) }, 0.5f));

		// Each level maps to a two-number range; an unknown level gives just -1.
		Assert.Equal(new[] { 0, 1 }, DataLibrary.GetAvoidanceRange(DataLibrary.AvoidanceLevel.cutsceneActor));
		Assert.Equal(new[] { 2, 3 }, DataLibrary.GetAvoidanceRange(DataLibrary.AvoidanceLevel.staticNPC));
		Assert.Equal(new[] { 3, 4 }, DataLibrary.GetAvoidanceRange(DataLibrary.AvoidanceLevel.player));
		Assert.Equal(new[] { 4, 24 }, DataLibrary.GetAvoidanceRange(DataLibrary.AvoidanceLevel.walkingNPC));
		Assert.Equal(new[] { 24, 44 }, DataLibrary.GetAvoidanceRange(DataLibrary.AvoidanceLevel.nudgeableNPC));
		Assert.Equal(new[] { 44, 64 }, DataLibrary.GetAvoidanceRange(DataLibrary.AvoidanceLevel.ooblet));
		Assert.Equal(new[] { -1 }, DataLibrary.GetAvoidanceRange((DataLibrary.AvoidanceLevel)99));
	}

	[Fact]
	public void QuestBoardAmountsGrowWithTierAndAcceptedOrdersAreCappedAtTierPlusOne()
	{
		var qbq = new QuestBoardQuest();
		HashSet<int> Draws(int tier)
		{
			var seen = new HashSet<int>();
			// 500 draws make it unlikely that a possible amount goes unseen.
			for (int i = 0; i < 500; i++) seen.Add(qbq.RandomAmount(tier));
			return seen;
		}
		Assert.Equal(new HashSet<int> { 10, 15, 20 }, Draws(0));
		Assert.Equal(new HashSet<int> { 10, 15, 20, 30 }, Draws(1));
		Assert.Equal(new HashSet<int> { 10, 15, 20, 30, 40 }, Draws(2));
		Assert.Equal(new HashSet<int> { 10, 15, 20, 30, 40 }, Draws(7));

		var wm = WorldManager.I();
		// The order being checked is not in the list. At the starting tier one accepted order
		// already blocks it; at tier 2 two accepted orders still allow it and a third blocks it.
		wm.questBoardQuests = new List<QuestBoardQuest> { new QuestBoardQuest(), new QuestBoardQuest() };
		Assert.True(qbq.CanBeAccepted());
		wm.questBoardQuests[0].accepted = true;
		Assert.False(qbq.CanBeAccepted());
		wm.questBoardTier = 2;
		wm.questBoardQuests[1].accepted = true;
		Assert.True(qbq.CanBeAccepted());
		wm.questBoardQuests.Add(new QuestBoardQuest { accepted = true });
		Assert.False(qbq.CanBeAccepted());
	}

	[Fact]
	public void QuestStepsCountTheirOwnKindOfProgress()
	{
		OobletRulesTests.NoBadges();
		var status = new QuestStatus.SubQuestStatus();
		var manual = new SubQuest { type = SubQuest.SubQuestType.manual, desiredNumber = 2 };
		status.manualNum = 1;
		Assert.False(manual.Fulfilled(status));
		status.manualNum = 2;
		Assert.True(manual.Fulfilled(status));

		// Custom events match the requirement ignoring case, so two differently cased logs count;
		// the step wanting 0 is fulfilled only after events are logged, and the one wanting 3
		// needs a third.
		var once = new SubQuest { type = SubQuest.SubQuestType.custom, customRequirement = "FedTud", desiredNumber = 0 };
		var thrice = new SubQuest { type = SubQuest.SubQuestType.custom, customRequirement = "FedTud", desiredNumber = 3 };
		Assert.False(once.Fulfilled(status));
		QuestManager.I().LogCustomQuestEvent("fedtud");
		QuestManager.I().LogCustomQuestEvent("FEDTUD");
		Assert.True(once.Fulfilled(status));
		Assert.False(thrice.Fulfilled(status));
		QuestManager.I().LogCustomQuestEvent("FedTud");
		Assert.True(thrice.Fulfilled(status));

		var since = new SubQuest { type = SubQuest.SubQuestType.stat, statActionIfApplicable = Stats.ActionType.levelUpOoblet, desiredNumber = 2 };
		var allTime = new SubQuest { type = SubQuest.SubQuestType.stat_allTime, statActionIfApplicable = Stats.ActionType.levelUpOoblet, desiredNumber = 2 };
		Stats.Statistics.I().LogAction(Stats.ActionType.levelUpOoblet, 2);
		// The stat step counts from the 2 already logged, so it needs 2 more, while the all-time
		// step is met at once.
		status.initialAmt = since.GetInitialNumber();
		Assert.Equal(2, status.initialAmt);
		Assert.False(since.Fulfilled(status));
		Assert.True(allTime.Fulfilled(status));
		Stats.Statistics.I().LogAction(Stats.ActionType.levelUpOoblet, 2);
		Assert.True(since.Fulfilled(status));

		// A fetchNew step is not fulfilled here, while custom_nonRequirement and completionTask
		// steps are.
		Assert.False(new SubQuest { type = SubQuest.SubQuestType.fetchNew }.Fulfilled(status));
		Assert.True(new SubQuest { type = SubQuest.SubQuestType.custom_nonRequirement, desiredNumber = 5 }.Fulfilled(status));
		Assert.True(new SubQuest { type = SubQuest.SubQuestType.completionTask }.Fulfilled(status));
	}

	[Fact]
	public void ForcingAnEventChainSetsItsFlagOnceAndOnlyGrowsTheArray()
	{
		var gm = GameManager.I();
		// Forcing chain 1 on a three-flag array sets it and returns true; forcing it again returns
		// false and keeps the same array.
		gm.eventChains = new bool[3];
		Assert.True(EventChainHelper.ForceEventChain((EventChainType)1));
		Assert.Equal(new[] { false, true, false }, gm.eventChains);
		var before = gm.eventChains;
		Assert.False(EventChainHelper.ForceEventChain((EventChainType)1));
		Assert.Same(before, gm.eventChains);

		// Chain 12 lies past the end, so the array grows to 13 and keeps flag 1; chain 4 then fits
		// without growing it.
		Assert.True(EventChainHelper.ForceEventChain((EventChainType)12));
		Assert.Equal(13, gm.eventChains.Length);
		Assert.True(gm.eventChains[1] && gm.eventChains[12]);
		Assert.True(EventChainHelper.ForceEventChain((EventChainType)4));
		Assert.Equal(13, gm.eventChains.Length);
	}

	[Fact]
	public void FractionsAreGreenOnceTheAmountIsReachedAndPlainWithoutRichText()
	{
		// The amount takes one color below the target and the other once it reaches or passes it;
		// false drops the tags.
		Assert.Equal("<color=#ff4343>2 </color>/ 3", NumberLibrary.FractionStr(2, 3));
		Assert.Equal("<color=#38c19f>3 </color>/ 3", NumberLibrary.FractionStr(3, 3));
		Assert.Equal("<color=#38c19f>4 </color>/ 3", NumberLibrary.FractionStr(4, 3));
		Assert.Equal("2 / 3", NumberLibrary.FractionStr(2, 3, false));
	}
}
