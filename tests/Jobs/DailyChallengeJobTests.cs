using UnityEngine;
using Xunit;

// Job 32, daily challenges: on the second day three challenges are set; the player does the easy
// one (visit a building in town: from the house back to town and into the cafe, as in the day's
// round), it is completed with an alert and ticked off on the HUD, and its zowies are handed over.
public class DailyChallengeJobTests : GameTest
{
	[Fact]
	public void VisitABuildingForTheDailyChallenge()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		DayJobTests.GoToBed();
		DayJobTests.ThroughSummaries();
		DayJobTests.ReadDailyChallengeNotes();
		DayJobTests.WalkToTown();

		var daily = QuestManager.I().dailyChallenges[0];
		Assert.Equal("daily-badgetownBuildingEntered", daily.template.referenceUUID);
		Assert.Equal(1, daily.difficulty);
		Assert.False(daily.totallyComplete);

		var zowie = ItemLibrary.Get().zowie as CollectableItem;
		int zowies = InventoryManager.PlayerInv().HowManyOfThis(zowie);
		PlayerHands.WalkTo(GameObject.Find("door_cafe").transform.position);
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.cafe);

		// The visit is counted; at the next tick of the clock the challenge is done: "Task Completed!"
		// pops up and the HUD's row shows the zowies as earned.
		Assert.True(GameHost.RunUntil(() => daily.totallyComplete, 60 * 30), "the challenge was not completed; " + PlayerHands.Why());
		Assert.DoesNotContain(daily.quest, QuestManager.I().quests);
		var alert = UIManager.I().GetOpenPanel<UI_BetterLittleAlert>();
		Assert.Contains(alert.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == "Task Completed!");
		Transform row = UI_GameHUD.instance.dailies.lbh.uiList.items[0].transform;
		Assert.Equal("Visit buildings in town", row.GetComponentInChildren<ContainedText>(true).textComponent.text);
		Assert.True(row.Find("bg/zowiesBgComplete").gameObject.activeSelf);
		Assert.False(row.Find("bg/zowiesBg").gameObject.activeSelf);

		// Then the zowies are handed over.
		var get = PlayerHands.WaitForPanel<UI_JunkGet_Simple>();
		Assert.Equal(zowie.DisplayName(), get.itemName_text.textComponent.text);
		Assert.Equal("x5", get.quantity_text.text);
		PlayerHands.Press(get, "panel/get");
		Assert.True(GameHost.RunUntil(() => UI_JunkGet_Simple.ClosedOrClosing() && GameManager.I().InNormalState(), 600), "the zowies were not handed over; " + PlayerHands.Why());
		Assert.Equal(zowies + 5, InventoryManager.PlayerInv().HowManyOfThis(zowie));

		PlayerHands.AssertNoErrors();
	}
}
