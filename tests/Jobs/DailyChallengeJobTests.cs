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
		UnityEngine.Random.InitState(0); // the night's dice, which give the building visit the first slot (difficulty 1)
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
		Assert.Equal(zowies + 5, InventoryManager.I().sparklePoints.amt);

		PlayerHands.AssertNoErrors();
	}

	// Job 32: the tool challenge counts the tiles the player tills with the hoe (nothing in the game
	// counts a plain "tool used"). On the second day the player goes to the farm and, in farming
	// mode, tills tile after tile, stepping the cursor along, until the challenge is completed.
	[Fact]
	public void TillTilesForTheToolChallenge()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		DayJobTests.GoToBed();
		DayJobTests.ThroughSummaries();
		DayJobTests.ReadDailyChallengeNotes();
		var daily = System.Array.Find(QuestManager.I().dailyChallenges, d => d.template.referenceUUID == "daily-tileTilled");
		Assert.Equal("Till tiles", daily.template.description);
		int target = daily.template.numberOfTimes[daily.template.difficulty.IndexOf(daily.difficulty)];

		DayJobTests.StandBefore("door_playerFarm");
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.playerFarm);
		PlayerHands.PressKey(KeyCode.Q);
		FarmingJobTests.Select("hoe");
		// The farm is three by three: the cursor goes to its near left corner, then along the rows.
		void Step(float h, float v) { PlayerHands.Stick(h, v); GameHost.RunFrames(1); PlayerHands.Stick(0, 0); PlayerHands.Run(0.3f); }
		for (int i = 0; i < 2; i++) { Step(-1, 0); Step(0, -1); }
		for (int i = 0; i < target; i++)
		{
			FarmingJobTests.Interact();
			if (i % 3 == 2) Step(0, 1);
			else Step(i / 3 % 2 == 0 ? 1 : -1, 0);
		}
		Assert.Equal(target, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.tileTilled));
		Assert.True(GameHost.RunUntil(() => daily.totallyComplete, 60 * 30), "the challenge was not completed; " + PlayerHands.Why());
		Assert.DoesNotContain(daily.quest, QuestManager.I().quests);
		PlayerHands.AssertNoErrors();
	}
}
