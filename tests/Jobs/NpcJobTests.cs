using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class NpcJobTests : GameTest
{
	// The response rows the bubble shows once its line has finished scrolling.
	static GameObject[] WaitForResponses(UI_NewDialogueBubble bubble)
	{
		GameObject[] rows = null;
		bool shown = GameHost.RunUntil(() => (rows = bubble.responsesList.items == null ? new GameObject[0] : bubble.responsesList.items.Where(r => r.activeInHierarchy).ToArray()).Length > 0, 600);
		Assert.True(shown, "no responses shown; " + PlayerHands.Why());
		return rows;
	}

	static string BubbleText(UI_NewDialogueBubble b) => b.scrollingText.GetComponent<TMP_Text>().text;

	// Job 30: Meed stands in town by her schedule; the player walks up and presses confirm: her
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

	// Job 31: Meed's schedule has her by the fountain in the morning and by the board from 10:00;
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
	static UI_DialogueBubble_NPC TalkTo(NPCController npc)
	{
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 600));
		PlayerHands.Run(1.5f);
		Vector3 from = npc.transform.position + npc.transform.forward * 1.5f;
		Player.instance.Teleport(from, Quaternion.LookRotation(npc.transform.position - from));
		PlayerHands.Run(0.2f);
		PlayerHands.Tap("confirm");
		return PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>();
	}

	static void ConfirmLine(UI_NewDialogueBubble bubble, string text)
	{
		Assert.True(GameHost.RunUntil(() => UI_DialogueBubble_NPC.instance != null && BubbleText(UI_DialogueBubble_NPC.instance) == text, 300), "no line \"" + text + "\"; " + PlayerHands.Why());
		bubble = UI_DialogueBubble_NPC.instance;
		Assert.True(GameHost.RunUntil(() => bubble.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
	}

	// Job 32: Meed asks for a Sunbell in her greeting (BeginQuest from dialogue); the player carries
	// the starter Sunbell, so the task is fulfilled; talking to her again hands it over
	// (CompleteQuest): the Sunbell is taken and the reward, more energy, is unlocked.
	[Fact]
	public void MeedsSunbellQuestFromDialogueToReward()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var sunbell = FullItemLibrary.Get().GetItem("Sunbell") as CollectableItem;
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

		bubble = TalkTo(meed);
		ConfirmLine(bubble, "A Sunbell! Thank you so much. Here's something for your trouble.");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 600), "the talk did not end; " + PlayerHands.Why());
		PlayerHands.Run(1f);

		Assert.DoesNotContain(quest, QuestManager.I().quests);
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(sunbell));
		Assert.Equal(156, InventoryManager.I().playerCharacterProperties.energy);
		PlayerHands.AssertNoErrors();
	}

	// Job 36: after meeting Meed, the journal (Tab) opens on its last page (the inventory); the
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
}
