using System.Linq;
using UnityEngine;
using Xunit;

// Daily challenges: on the second day three challenges are set; the player does the easy
// one (visit a building in town: from the house back to town and into the cafe, as in the day's
// round), it is completed with an alert and ticked off on the HUD, and its zowies are handed over.
public class DailyChallengeJobTests : GameTest
{
	// From town the player walks into as many of its buildings as the challenge asks for (the cafe,
	// the furniture shop, the figurine room), back out of each but the last.
	internal static void VisitBuildings(int n)
	{
		string[] doors = { "door_cafe", "door_furnitureShop", "door_figurineRoom" };
		SceneTag[] scenes = { SceneTag.cafe, SceneTag.furnitureShop, SceneTag.figurineRoom };
		for (int i = 0; i < n; i++)
		{
			if (i > 0)
			{
				DayJobTests.StandBefore("door_badgetown");
				PlayerHands.PressKey(KeyCode.Return);
				DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
			}
			PlayerHands.WalkTo(GameObject.Find(doors[i]).transform.position, 1.5f, () => GameManager.I().currentScene != SceneTag.newBadgetown_whitebox);
			PlayerHands.PressKey(KeyCode.Return);
			DayJobTests.ArriveIn(scenes[i]);
		}
	}

	// A new game slept through its first night: the next morning's notes read, and down the farm's
	// path into town.
	internal static void SecondMorningInTown()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		DayJobTests.GoToBed();
		DayJobTests.ThroughSummaries();
		DayJobTests.ReadDailyChallengeNotes();
		DayJobTests.WalkToTown();
	}

	[Fact]
	public void VisitABuildingForTheDailyChallenge()
	{
		SecondMorningInTown();

		var daily = System.Array.Find(QuestManager.I().dailyChallenges, d => d.template.referenceUUID == "daily-badgetownBuildingEntered");
		Assert.False(daily.totallyComplete);

		var zowie = ItemLibrary.Get().zowie as CollectableItem;
		int zowies = InventoryManager.PlayerInv().HowManyOfThis(zowie);
		VisitBuildings(daily.template.numberOfTimes[daily.template.difficulty.IndexOf(daily.difficulty)]);

		// The visit is counted; at the next tick of the clock the challenge is done: "Task Completed!"
		// pops up and the HUD's row shows the zowies as earned and its meter full.
		Assert.True(GameHost.RunUntil(() => daily.totallyComplete, 60 * 30), "the challenge was not completed; " + PlayerHands.Why());
		Assert.DoesNotContain(daily.quest, QuestManager.I().quests);
		var alert = UIManager.I().GetOpenPanel<UI_BetterLittleAlert>();
		Assert.Contains(alert.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == "Task Completed!");
		Transform row = UI_GameHUD.instance.dailies.lbh.uiList.items[daily.difficulty - 1].transform;
		Assert.Equal("Visit buildings in town", row.GetComponentInChildren<ContainedText>(true).textComponent.text);
		Assert.True(row.Find("bg/zowiesBgComplete").gameObject.activeSelf);
		Assert.False(row.Find("bg/zowiesBg").gameObject.activeSelf);
		var meter = row.GetComponentInChildren<UI_LinearMeter>();
		Assert.Equal(meter.maxValue, meter.value);

		// Then the zowies are handed over.
		var get = PlayerHands.WaitForPanel<UI_JunkGet_Simple>();
		Assert.Equal(zowie.DisplayName(), get.itemName_text.textComponent.text);
		Assert.Equal("x" + daily.Zowies(), get.quantity_text.text);
		PlayerHands.Press(get, "panel/get");
		Assert.True(GameHost.RunUntil(() => UI_JunkGet_Simple.ClosedOrClosing() && GameManager.I().InNormalState(), 600), "the zowies were not handed over; " + PlayerHands.Why());
		Assert.Equal(zowies + daily.Zowies(), InventoryManager.I().sparklePoints.amt);

		PlayerHands.AssertNoErrors();
	}

	// The tool challenge counts the tiles the player tills with the hoe (nothing in the game
	// counts a plain "tool used"). On the second day the player steps out of the house onto the farm
	// and, in farming mode, tills tile after tile, stepping the cursor along, until the challenge is
	// completed; that night the day summary counts the tilled tiles.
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

		DayJobTests.OutOfTheHouse();
		PlayerHands.PressKey(KeyCode.Q);
		FarmingJobTests.Select("hoe");
		// The farm is three by three: the cursor goes to its near left corner, then along the rows.
		void Step(float h, float v) { PlayerHands.Stick(h, v); GameHost.RunFrames(1); PlayerHands.Stick(0, 0); PlayerHands.Run(0.3f); }
		for (int i = 0; i < 2; i++) { Step(-1, 0); Step(0, -1); }
		// A tile the night's rocks lie on is stepped past.
		for (int i = 0, tilled = 0; tilled < target; i++)
		{
			if (TileStuff.TileManager.I().FindTile(SceneTag.playerFarm, FarmingCursor.I().cursor).status != TileStuff.TileStatus.furniture) { FarmingJobTests.Interact(); tilled++; }
			if (i % 3 == 2) Step(0, 1);
			else Step(i / 3 % 2 == 0 ? 1 : -1, 0);
		}
		Assert.Equal(target, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.tileTilled));
		Assert.True(GameHost.RunUntil(() => daily.totallyComplete, 60 * 30), "the challenge was not completed; " + PlayerHands.Why());
		Assert.DoesNotContain(daily.quest, QuestManager.I().quests);

		// The zowies handed over, the player leaves farming mode and goes to bed: the night's summary counts the tilled
		// tiles, and each row counts what the game logs (no "used tools 0 times").
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(), "panel/get");
		Assert.True(GameHost.RunUntil(() => UI_JunkGet_Simple.ClosedOrClosing() && GameManager.I().InNormalState(), 600), "the zowies were not handed over; " + PlayerHands.Why());
		PlayerHands.PressKey(KeyCode.Q);
		Assert.False(InputController.I().inPrecisionMode, "farming mode stayed on; " + GameManager.I().currentState);
		DayJobTests.GoToBed();
		var summary = PlayerHands.WaitForPanel<UI_DaySummary>(60 * 20);
		PlayerHands.Run(8f);
		var rows = summary.list.uiList.items.Select(r => r.GetComponentInChildren<ContainedText>().textComponent.text).ToList();
		Assert.Contains(rows, t => t.StartsWith("tilled ") && t.Contains(">" + target + "<"));
		Assert.DoesNotContain(rows, t => t.StartsWith("used tools"));
		PlayerHands.Press(summary, "panel/done");
		PlayerHands.AssertNoErrors();
	}
}
