using TownProjects;
using UnityEngine;
using Xunit;

// The quest board in town and the clubhouse's todoozie board.
public class QuestBoardJobTests : GameTest
{
	// With the three-orders project done the board takes orders: the player walks up and presses
	// confirm, accepts the first order, gathers what it wants and delivers it at the board for its
	// payment.
	[Fact]
	public void AcceptAndFulfilAnOrderAtTheQuestBoard()
	{
		SaveLoadTests.PlayFromSave(data, null, TownProjectTag.threePlennysOrders);
		PlayerHands.StepUpTo(GameObject.Find("questBoard").transform, 1f);
		PlayerHands.Run(0.2f);
		PlayerHands.Tap("confirm");
		var board = PlayerHands.WaitForPanel<UI_QuestBoardQuests>();
		var order = WorldManager.I().questBoardQuests[0];
		Assert.Equal("FROM: " + order.orderFrom, board.questsLbh.uiList.items[0].transform.Find("from").GetComponent<TMPro.TMP_Text>().text);
		Assert.StartsWith("You can currently accept ", board.maxNumberText.text);

		PlayerHands.PressListItem(board, "panel/orders", 0);
		Confirm("Accept?");
		Assert.True(order.accepted);
		Assert.Contains(order.generatedQuest, QuestManager.I().quests);
		PlayerHands.PressListItem(board, "panel/orders", 0);
		Refused("You don't even have the items for this order...");
		PlayerHands.PressListItem(board, "panel/orders", 1);
		Refused("You've already accepted 1 of these!");

		InventoryManager.PlayerInv().Add(order.wanted_itm[0], order.wanted_amt[0]);
		int money = InventoryManager.I().money, had = InventoryManager.PlayerInv().HowManyOfThis(order.wanted_itm[0]);
		PlayerHands.PressListItem(board, "panel/orders", 0);
		Confirm("Deliver goods and receive payment?");
		Assert.DoesNotContain(order, WorldManager.I().questBoardQuests);
		Assert.Equal(had - order.wanted_amt[0], InventoryManager.PlayerInv().HowManyOfThis(order.wanted_itm[0]));
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(), "panel/get");
		Assert.True(GameHost.RunUntil(() => InventoryManager.I().money == money + order.payment, 600), "not paid; " + PlayerHands.Why());
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.plennysOrderComplete));
		PlayerHands.AssertNoErrors();
	}

	// With the Mossprouts clubhouse's project done and five plamps in the pockets, the player walks
	// in through its door in town, looks at the club's todoozie board and takes the quest it offers:
	// the quest runs, the club's deposit box appears, the plamps deposited there complete it and the
	// board has no quest left to offer.
	[Fact]
	public void TakeAndCompleteTheClubhouseQuest()
	{
		SaveLoadTests.PlayFromSave(data, save => CreatureJobTests.InPocketsInSave(save, "item-plamp", 5), TownProjectTag.mossprouts);
		PlayerHands.WalkTo(GameObject.Find("door_mossprouts").transform.position);
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.mossprouts);
		Assert.Null(Object.FindObjectOfType<DepositTest>());

		var todoozies = OpenTodoozies();
		Assert.Equal("mossprouts todoozies", todoozies.header1.textComponent.text);
		Assert.StartsWith("Deposit", todoozies.questRoot.Find("bg/text").GetComponent<ContainedText>().textComponent.text);
		Assert.False(todoozies.active.activeSelf);
		PlayerHands.Press(todoozies, "panel/acceptRow/accept");
		Assert.True(GameHost.RunUntil(() => UI_ClubhouseQuest.instance == null && GameManager.I().InNormalState(), 300), "the board stayed open; " + PlayerHands.Why());
		var quest = WorldManager.I().GetClubhouseQuest(Clubhouse.mossprouts);
		Assert.Equal("quest-mossprouts-todoozie1", quest.questData.referenceUUID);
		Assert.Contains(quest, QuestManager.I().quests);

		PlayerHands.Run(2f);
		var box = Object.FindObjectOfType<DepositTest>();
		Assert.True(box != null, "no deposit box; " + PlayerHands.Why());
		DayJobTests.StandBefore(box.name);
		PlayerHands.Tap("confirm");
		var deposit = PlayerHands.WaitForPanel<UI_DepositTest>();
		Assert.Equal("mossprouts toodoozie", deposit.depositName.textComponent.text);
		PlayerHands.Press(deposit, "panel/depositAll");
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(FullItemLibrary.Get().GetItem("plamp")));
		PlayerHands.Press(deposit, "panel/ready");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(), "panel/box/yep");
		Assert.True(GameHost.RunUntil(() => !QuestManager.I().quests.Contains(quest) && Object.FindObjectOfType<DepositTest>() == null && GameManager.I().InNormalState(), 600), "the quest was not completed; " + PlayerHands.Why());
		Assert.Null(WorldManager.I().GetClubhouseQuest(Clubhouse.mossprouts));

		// Back at the board: nothing more to take.
		todoozies = OpenTodoozies();
		Assert.False(todoozies.questRoot.gameObject.activeSelf);
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UI_ClubhouseQuest.instance == null && GameManager.I().InNormalState(), 300), "the board stayed open; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	static UI_ClubhouseQuest OpenTodoozies()
	{
		PlayerHands.StepUpTo(GameObject.Find("clubhouseQuests").transform);
		PlayerHands.Run(0.2f);
		PlayerHands.Tap("confirm");
		return PlayerHands.WaitForPanel<UI_ClubhouseQuest>();
	}

	// The board's answer to an order it can't take now, read and dismissed.
	static void Refused(string why)
	{
		var info = PlayerHands.WaitForPanel<UI_InfoDialog>();
		Assert.Equal(why, info.scrollingText.GetComponent<TMPro.TMP_Text>().text);
		PlayerHands.Press(info, "panel/box/ok");
		PlayerHands.Run(0.5f);
	}

	static void Confirm(string question)
	{
		var confirm = PlayerHands.WaitForPanel<UI_ConfirmationDialog>();
		Assert.Equal(question, confirm.text.text);
		PlayerHands.Press(confirm, "panel/box/yep");
		PlayerHands.Run(0.5f);
	}
}
