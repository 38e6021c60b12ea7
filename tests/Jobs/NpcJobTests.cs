using System.Linq;
using System.Text.Json.Nodes;
using TownProjects;
using TMPro;
using UnityEngine;
using Xunit;

public class NpcJobTests : GameTest
{
	// The response rows the bubble shows once its line has finished scrolling.
	internal static GameObject[] WaitForResponses(UI_NewDialogueBubble bubble)
	{
		GameObject[] rows = null;
		bool shown = GameHost.RunUntil(() => (rows = bubble.responsesList.items == null ? new GameObject[0] : bubble.responsesList.items.Where(r => r.activeInHierarchy).ToArray()).Length > 0, 600);
		Assert.True(shown, "no responses shown; " + PlayerHands.Why());
		return rows;
	}

	static string BubbleText(UI_NewDialogueBubble b) => b.scrollingText.GetComponent<TMP_Text>().text;

	// Meed stands in town by her schedule; the player walks up and presses confirm: her
	// dailyo greeting opens, the player picks a response, she answers, confirm ends the talk; they
	// have met and today's dailyo is done (no points yet: friendship opens with a town project).
	[Fact]
	public void TalkToMeedThroughHerDailyo()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		var meed = NPCController.Get(NPCName.meed);
		Assert.True(meed != null, "Meed is not in town; " + PlayerHands.Why());
		Assert.False(NPCStatus.Get(NPCName.meed).met);

		Vector3 from = meed.transform.position + meed.transform.forward * 1.5f;
		Player.instance.Teleport(from, Quaternion.LookRotation(meed.transform.position - from));
		PlayerHands.Run(0.2f);
		PlayerHands.Tap("confirm");

		var bubble = PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>();
		Assert.Equal(GameManager.GameState.dialogue, GameManager.I().currentState);
		Assert.Equal("Hi Tess! I'm Meed. Welcome to Badgetown!", BubbleText(bubble));
		var rows = WaitForResponses(bubble);
		PlayerHands.Run(0.5f); // the player reads the answers (their rows start up meanwhile)
		Assert.Equal(new[] { "Nice to meet you!", "Need any help?" }, rows.Select(r => r.GetComponentInChildren<TMP_Text>().text).ToArray());
		PlayerHands.Press(rows[0].GetComponent<UnityEngine.UI.Button>());

		Assert.True(GameHost.RunUntil(() => UI_DialogueBubble_NPC.instance != null && BubbleText(UI_DialogueBubble_NPC.instance) == "Come and chat any time.", 120), "no answer; " + PlayerHands.Why());
		bubble = UI_DialogueBubble_NPC.instance;
		Assert.True(GameHost.RunUntil(() => bubble.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 300), "the talk did not end; " + PlayerHands.Why());
		PlayerHands.Run(1f);

		var status = NPCStatus.Get(NPCName.meed);
		Assert.True(status.met);
		Assert.True(status.dailyoDoneToday);
		Assert.Contains("dg-meed-hello", status.storyProgress);
		// The dailyo's friendship points only count once the print press project is done.
		Assert.False(SystemToggle.Friendship());
		Assert.Equal(0, status.friendshipPoints);
		PlayerHands.AssertNoErrors();
	}

	// Meed's schedule has her by the fountain in the morning and by the board from 10:00;
	// as the clock ticks past 600 she walks across town to the board's stand point.
	[Fact]
	public void MeedWalksToHerNextStandPointOnSchedule()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		var meed = NPCController.Get(NPCName.meed);
		var fountain = SceneInfo.Get(SceneTag.newBadgetown_whitebox).GetStandPoint("meed_fountain").position;
		var board = SceneInfo.Get(SceneTag.newBadgetown_whitebox).GetStandPoint("meed_board").position;
		Assert.True(Vector3.Distance(meed.transform.position, fountain) < 0.5f, "Meed is at " + meed.transform.position);
		Assert.Equal("meed_fountain", NPCStatus.Get(NPCName.meed).currentScheduleBlock.standHook);

		bool moved = GameHost.RunUntil(() => GameManager.I().timeOfDayInTicks >= 600 && NPCStatus.Get(NPCName.meed).IsJourneying(), 60 * 200);
		Assert.True(moved, "no journey at " + GameManager.I().timeOfDayInTicks + "; " + PlayerHands.Why());
		Assert.Equal("meed_board", NPCStatus.Get(NPCName.meed).currentScheduleBlock.standHook);
		bool arrived = GameHost.RunUntil(() => !NPCStatus.Get(NPCName.meed).IsJourneying(), 60 * 30);
		Assert.True(arrived, "Meed still walking, at " + meed.transform.position + "; " + PlayerHands.Why());
		Assert.Same(meed, NPCController.Get(NPCName.meed));
		Assert.True(Vector3.Distance(meed.transform.position, board) < 0.5f, "Meed is at " + meed.transform.position);
		PlayerHands.AssertNoErrors();
	}

	// Walks up to the NPC (a step in front, facing it) and presses confirm; returns the bubble.
	internal static UI_DialogueBubble_NPC TalkTo(NPCController npc)
	{
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 600));
		PlayerHands.Run(1.5f);
		Vector3 from = npc.transform.position + npc.transform.forward * 1.5f;
		Player.instance.Teleport(from, Quaternion.LookRotation(npc.transform.position - from));
		PlayerHands.Run(0.2f);
		PlayerHands.Tap("confirm");
		return PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>();
	}

	internal static void ConfirmLine(UI_NewDialogueBubble bubble, string text)
	{
		Assert.True(GameHost.RunUntil(() => UI_DialogueBubble_NPC.instance != null && BubbleText(UI_DialogueBubble_NPC.instance) == text, 300), "no line \"" + text + "\"; " + PlayerHands.Why());
		bubble = UI_DialogueBubble_NPC.instance;
		Assert.True(GameHost.RunUntil(() => bubble.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
	}

	// Meed asks for a Sunbell in her greeting (BeginQuest from dialogue); the player carries
	// the starter Sunbell, so the task is fulfilled; talking to her again hands it over
	// (CompleteQuest): the Sunbell is taken and the reward, more energy, is unlocked.
	[Fact]
	public void MeedsSunbellQuestFromDialogueToReward()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var sunbell = FullItemLibrary.Get().GetItem("Sunbell");
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(sunbell));

		var meed = NPCController.Get(NPCName.meed);
		var bubble = TalkTo(meed);
		var rows = WaitForResponses(bubble);
		Assert.Equal("Need any help?", rows[1].GetComponentInChildren<TMP_Text>().text);
		PlayerHands.Press(rows[1].GetComponent<UnityEngine.UI.Button>());
		ConfirmLine(bubble, "Could you bring me a Sunbell? I'll make it worth your while.");
		Assert.True(GameHost.RunUntil(() => QuestManager.I().quests != null && QuestManager.I().quests.Count > 0, 600), "no quest began; " + PlayerHands.Why());
		var quest = QuestManager.I().quests.Single(q => q.questData.referenceUUID == "quest-meed-sunbell");
		Assert.Equal(NPCName.meed, quest.npc);
		Assert.Equal("Bring Meed a Sunbell", quest.QuestDescription());
		Assert.True(GameHost.RunUntil(() => quest.fulfil, 600), "the task was not fulfilled");
		var row = UI_GameHUD.instance.hudQuests.lbh.uiList.items[0];
		Assert.True(row.activeInHierarchy && row.GetComponentInChildren<TMP_Text>().text.Contains("Sunbell"), "the HUD's quest row does not show");

		bubble = TalkTo(meed);
		ConfirmLine(bubble, "A Sunbell! Thank you so much. Here's something for your trouble.");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 600), "the talk did not end; " + PlayerHands.Why());
		PlayerHands.Run(1f);

		Assert.DoesNotContain(quest, QuestManager.I().quests);
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(sunbell));
		Assert.Equal(156, InventoryManager.I().playerCharacterProperties.energy);
		PlayerHands.AssertNoErrors();
	}

	// After meeting Meed, the journal (Tab) opens on its last page (the inventory); the
	// next-page button turns to the friends page, which lists Meed first (met) and shows her name and where she is.
	[Fact]
	public void JournalFriendsPageShowsMeed()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var bubble = TalkTo(NPCController.Get(NPCName.meed));
		var rows = WaitForResponses(bubble);
		PlayerHands.Press(rows[0].GetComponent<UnityEngine.UI.Button>());
		ConfirmLine(bubble, "Come and chat any time.");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 600));
		PlayerHands.Run(0.5f);

		PlayerHands.PressKey(KeyCode.Tab);
		var journal = PlayerHands.WaitForPanel<UI_GrumboireModal>();
		PlayerHands.WaitForPanel<UI_Inventory>();
		PlayerHands.Tap("hotbarUp"); // the next page
		var friends = PlayerHands.WaitForPanel<UI_AlmanacFriends>();
		PlayerHands.Run(0.5f);

		Assert.Equal(NPCName.meed, friends.befriendable[0]);
		Assert.True(friends.deets_met.activeSelf);
		Assert.Equal("Meed", friends.npcName.textComponent.text);
		Assert.Contains("Badgetown", friends.currentLocation.text);
		Assert.Equal(UILibrary.GrumboirePage.friends, UI_GrumboireModal.lastPage);
		PlayerHands.AssertNoErrors();
	}

	// The townsfolk with no dailyo: on the second day (after a night's sleep) each of the
	// ten who live in Badgetown stands at their spot in town by their schedule. Polt, walked up to,
	// says his stall is not open yet; they have met, and the town map (which always lists him)
	// draws him where he stands, not at its centre. Rugnolia answers with the villagers' plain line.
	[Fact]
	public void TownsfolkStandInTownOnTheSecondDay()
	{
		DailyChallengeJobTests.SecondMorningInTown();

		var town = SceneInfo.Get(SceneTag.newBadgetown_whitebox);
		foreach (var who in new[] { NPCName.bazil, NPCName.melda, NPCName.millew, NPCName.outgrid, NPCName.polt, NPCName.rugnolia, NPCName.sprin, NPCName.taffy, NPCName.videon, NPCName.zuffle })
		{
			var npc = NPCController.Get(who);
			Assert.True(npc != null, who + " is not in town; " + PlayerHands.Why());
			Assert.True(Vector3.Distance(town.GetStandPoint(who + "_square").position, npc.transform.position) < 0.5f, who + " is at " + npc.transform.position);
		}

		var polt = NPCController.Get(NPCName.polt);
		Assert.False(NPCStatus.Get(NPCName.polt).met);
		ConfirmLine(TalkTo(polt), "Hi Tess, I'm Polt. My stall isn't open yet. Come back another day!");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 300), "the talk did not end; " + PlayerHands.Why());
		Assert.True(NPCStatus.Get(NPCName.polt).met);

		DayJobTests.StandBefore("townMap");
		PlayerHands.PressKey(KeyCode.Return);
		var map = PlayerHands.WaitForPanel<UI_TownMap>();
		PlayerHands.Run(0.5f);
		int onMap = map.befriendable.IndexOf(NPCName.polt);
		Vector2 marker = TravelJobTests.Marker(map.npcsList, onMap);
		Assert.True((TravelJobTests.OnTheMap(map, polt.transform.position) - marker).magnitude < 0.01f, "Polt is drawn at " + marker);
		Assert.NotEqual(new Vector2(map.map.sizeDelta.x / 2f, -map.map.sizeDelta.y / 2f), marker);
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_TownMap>() == null && GameManager.I().InNormalState(), 300), "the map stayed open");

		ConfirmLine(TalkTo(NPCController.Get(NPCName.rugnolia)), "Nice day, isn't it?");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 300), "the talk did not end; " + PlayerHands.Why());
		Assert.True(NPCStatus.Get(NPCName.rugnolia).met);
		PlayerHands.AssertNoErrors();
	}

	// The saved status of an NPC, in the save's own form.
	internal static JsonObject SavedNpc(JsonObject save, NPCName npc) => save["listOfNPCStatus"].AsArray().Skip(1).Single(n => (int)n["npc"] == (int)npc).AsObject();

	// In the cafe: Dubble stands at her counter by her schedule; the player walks in from town,
	// talks to her, reads her greeting and confirms; the talk ends and they have met.
	[Fact]
	public void TalkToDubbleInTheCafe()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		CreatureJobTests.GoThrough("door_cafe", SceneTag.cafe);

		var bubble = TalkTo(NPCController.Get(NPCName.dubble));
		ConfirmLine(bubble, "Welcome to the cafe, Tess! Bring me your goods any time.");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 300), "the talk did not end; " + PlayerHands.Why());
		Assert.True(NPCStatus.Get(NPCName.dubble).met);
		Assert.Contains("dg-dubble-hello", NPCStatus.Get(NPCName.dubble).storyProgress);
		PlayerHands.AssertNoErrors();
	}

	// Gifts: with the hankerbot and print press projects done, Meed hankers for a cookie;
	// the player holds the starter cookie and gives it (E at Meed): it is taken, she thanks the
	// player, the friendship HUD fills its meters to her 30 points and the gift is counted.
	[Fact]
	public void GiveMeedTheCookieSheHankersFor()
	{
		SaveLoadTests.PlayFromSave(data, save => SavedNpc(save, NPCName.meed)["hanker"] = "item-cookie", TownProjectTag.hankerbot, TownProjectTag.printyPress);
		var meed = NPCStatus.Get(NPCName.meed);
		Assert.Equal("Cookie", meed.hanker.DisplayName(false));
		int cookies = FarmingJobTests.Count("cookie");
		FarmingJobTests.Select("cookie");
		PlayerHands.Run(1.5f);
		var npc = NPCController.Get(NPCName.meed);
		Vector3 from = npc.transform.position + npc.transform.forward * 1.5f;
		Player.instance.Teleport(from, Quaternion.LookRotation(npc.transform.position - from));
		PlayerHands.Run(0.2f);
		PlayerHands.PressKey(KeyCode.E);

		var hud = PlayerHands.WaitForPanel<UI_FriendshipHUD>();
		ConfirmLine(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>(), "Oh, just what I wanted! Thank you!");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_FriendshipHUD.instance == null, 600), "the thanks did not end; " + PlayerHands.Why());
		Assert.Equal(cookies - 1, FarmingJobTests.Count("cookie"));
		Assert.True(meed.hankerRecieved);
		Assert.Equal(30, meed.friendshipPoints);
		Assert.Equal(30f, hud.fastMeter.value);
		Assert.Equal(30f, hud.slowMeter.value);
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.giftItem));
		PlayerHands.AssertNoErrors();
	}

	// Stickers: with the print press project done and Meed at 75 points, today's talk adds
	// 10; the 80 roll over into a sticker: after her greeting she says her sticker line and hands a
	// sticker over, and 5 points are left; the talk waits for the sticker's panel, taken by a click
	// (which the talk must not also take), and then ends, so her next talk is a plain line.
	[Fact]
	public void MeedGivesAStickerWhenHerPointsRollOver()
	{
		SaveLoadTests.PlayFromSave(data, save => SavedNpc(save, NPCName.meed)["friendshipPoints"] = 75, TownProjectTag.printyPress);
		var bubble = TalkTo(NPCController.Get(NPCName.meed));
		var rows = WaitForResponses(bubble);
		PlayerHands.Press(rows[0].GetComponent<UnityEngine.UI.Button>());
		ConfirmLine(bubble, "Come and chat any time.");
		ConfirmLine(bubble, "Here, have a sticker!");
		PlayerHands.Click(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(), "panel/get");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_JunkGet_Simple.ClosedOrClosing(), 600), "the sticker was not handed over; " + PlayerHands.Why());

		var meed = NPCStatus.Get(NPCName.meed);
		Assert.Equal(new[] { 0 }, meed.stickers);
		Assert.Equal(5, meed.friendshipPoints);
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.friendStickerGot));
		PlayerHands.Run(2f);
		Assert.True(UI_JunkGet_Simple.ClosedOrClosing() && GameManager.I().InNormalState(), "the talk went on after the sticker; " + PlayerHands.Why());
		ConfirmLine(TalkTo(NPCController.Get(NPCName.meed)), "Nice day, isn't it?");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 600), "the next talk did not end; " + PlayerHands.Why());
		Assert.Equal(new[] { 0 }, meed.stickers);
		PlayerHands.AssertNoErrors();
	}

	// Stickers from a second villager: at 75 points Dubble's talk in the cafe rolls over into her
	// sticker, taken by confirm (one sticker, the talk closed); the journal's friends page then shows
	// it and, in the other five slots, the stickers she likes; her next talk is a plain line.
	[Fact]
	public void DubbleGivesAStickerAndTheFriendsPageShowsHerLikes()
	{
		SaveLoadTests.PlayFromSave(data, save => SavedNpc(save, NPCName.dubble)["friendshipPoints"] = 75, TownProjectTag.printyPress);
		CreatureJobTests.GoThrough("door_cafe", SceneTag.cafe);
		var bubble = TalkTo(NPCController.Get(NPCName.dubble));
		ConfirmLine(bubble, "Welcome to the cafe, Tess! Bring me your goods any time.");
		ConfirmLine(bubble, "For my best customer, a sticker!");
		PlayerHands.WaitForPanel<UI_JunkGet_Simple>();
		PlayerHands.Tap("confirm");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_JunkGet_Simple.ClosedOrClosing(), 600), "the sticker was not handed over; " + PlayerHands.Why());
		var dubble = NPCStatus.Get(NPCName.dubble);
		Assert.Equal(new[] { 0 }, dubble.stickers);
		Assert.Equal(5, dubble.friendshipPoints);

		PlayerHands.Run(1f);
		PlayerHands.OpenJournal();
		PlayerHands.Tap("hotbarUp");
		var friends = PlayerHands.WaitForPanel<UI_AlmanacFriends>();
		PlayerHands.Run(0.5f);
		Assert.Equal("Dubble", friends.npcName.textComponent.text);
		var slots = friends.stickersLbh.uiList.items;
		Assert.Same(NPCLibrary.Get().stickers[0].Sprite, slots[0].transform.Find("sticker").GetComponent<UnityEngine.UI.Image>().sprite);
		int[] likes = StaticNPCData.Get(NPCName.dubble).stickersILike;
		for (int i = 1; i < 6; i++)
			Assert.Same(NPCLibrary.Get().stickers[likes[i]].Sprite, slots[i].transform.Find("noSticker").GetComponent<UnityEngine.UI.Image>().sprite);
		PlayerHands.PressKey(KeyCode.Tab);
		Assert.True(GameHost.RunUntil(() => UI_GrumboireModal.instance == null && GameManager.I().InNormalState(), 300), "the journal stayed open; " + PlayerHands.Why());

		ConfirmLine(TalkTo(NPCController.Get(NPCName.dubble)), "Nice day, isn't it?");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 600), "the next talk did not end; " + PlayerHands.Why());
		Assert.Equal(new[] { 0 }, dubble.stickers);
		PlayerHands.AssertNoErrors();
	}

	// From the friends page the journal's main tab opens its main page: the player's portrait and name and the
	// quests running now (or a note that there are none); from main the almanac tab opens the almanac (page 5) and
	// closes main, the main tab goes back, and the friends tab opens the friends (page 2) and closes main; Tab closes the journal.
	[Fact]
	public void JournalMainTabShowsThePlayerAndQuests()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		PlayerHands.PressKey(KeyCode.Tab);
		var journal = PlayerHands.WaitForPanel<UI_GrumboireModal>();
		PlayerHands.WaitForPanel<UI_Inventory>();
		PlayerHands.Tap("hotbarUp"); // to the friends page, whose tabs take clicks
		PlayerHands.WaitForPanel<UI_AlmanacFriends>();
		PlayerHands.Press(journal, "panel/tabs/main");
		var main = PlayerHands.WaitForPanel<UI_AlmanacMain>();
		PlayerHands.Run(0.5f);

		Assert.Equal("Tess", main.playerName[0].text);
		int running = QuestManager.I().quests.Count;
		Assert.Equal(running == 0, main.noQuests.activeSelf);
		Assert.Equal(running, main.questsLbh.uiList.items.Length);
		Assert.True(main.portrait.texture != null, "no portrait; " + PlayerHands.Why());

		PlayerHands.Press(journal, "panel/tabs/almanac");
		PlayerHands.WaitForPanel<UI_GrumboireAlmanac>();
		Assert.True(GameHost.RunUntil(() => UI_AlmanacMain.instance == null, 300), "main stayed under the almanac; " + PlayerHands.Why());
		Assert.Equal("5", journal.pageNumber.text);
		PlayerHands.Press(journal, "panel/tabs/main");
		PlayerHands.WaitForPanel<UI_AlmanacMain>();
		Assert.True(GameHost.RunUntil(() => UI_GrumboireAlmanac.instance == null, 300), "the almanac stayed; " + PlayerHands.Why());
		PlayerHands.Press(journal, "panel/tabs/friends");
		PlayerHands.WaitForPanel<UI_AlmanacFriends>();
		Assert.True(GameHost.RunUntil(() => UI_AlmanacMain.instance == null, 300), "main stayed under the friends; " + PlayerHands.Why());
		Assert.Equal("2", journal.pageNumber.text);
		PlayerHands.PressKey(KeyCode.Tab);
		Assert.True(GameHost.RunUntil(() => UI_GrumboireModal.instance == null && UI_AlmanacFriends.instance == null && GameManager.I().InNormalState(), 300), "the journal stayed open; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	// The almanac is the journal's page before the ooblets (the last): from the pockets the
	// bumper turns back past the ooblets to it (page 5), on the species list; the triggers step
	// through its tabs (crops, recipes, found), the bumper turns on to the ooblets, whose almanac
	// tab opens it again; Tab closes the journal.
	[Fact]
	public void JournalAlmanacPageShowsTheAlmanac()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		PlayerHands.OpenJournal();
		var journal = PlayerHands.WaitForPanel<UI_GrumboireModal>();
		PlayerHands.Tap("hotbarDown");
		PlayerHands.WaitForPanel<UI_GrumboireNewOoblets>();
		PlayerHands.Run(0.3f);
		PlayerHands.Tap("hotbarDown");
		var almanac = PlayerHands.WaitForPanel<UI_GrumboireAlmanac>();
		PlayerHands.Run(0.5f);
		Assert.True(UI_Inventory.instance == null && UI_GrumboireNewOoblets.instance == null, "the other pages stayed");
		Assert.Equal("5", journal.pageNumber.text);
		Assert.True(almanac.ooblets.gameObject.activeSelf);
		Assert.Equal(OobletLibrary.Get().AppropriateOoblets().Count, almanac.ooblets.list.uiList.currentSize);

		PlayerHands.Tap("gamepad_rightTrigger");
		Assert.Equal(1, almanac.currentTab);
		Assert.True(almanac.crops.gameObject.activeSelf && !almanac.ooblets.gameObject.activeSelf);
		PlayerHands.Tap("gamepad_leftTrigger");
		PlayerHands.Tap("gamepad_leftTrigger");
		Assert.Equal(3, almanac.currentTab);
		Assert.True(almanac.found.gameObject.activeSelf);

		PlayerHands.Tap("hotbarUp");
		PlayerHands.WaitForPanel<UI_GrumboireNewOoblets>();
		Assert.True(GameHost.RunUntil(() => UI_GrumboireAlmanac.instance == null, 300), "the almanac stayed; " + PlayerHands.Why());
		Assert.Equal("6", journal.pageNumber.text);
		PlayerHands.Press(journal, "panel/tabs/almanac");
		PlayerHands.WaitForPanel<UI_GrumboireAlmanac>();
		Assert.True(UI_GrumboireNewOoblets.instance == null, "the ooblets page stayed");
		PlayerHands.PressKey(KeyCode.Tab);
		Assert.True(GameHost.RunUntil(() => UI_GrumboireModal.instance == null && GameManager.I().InNormalState(), 300), "the journal stayed open; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}
}
