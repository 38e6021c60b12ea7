using System.Linq;
using TMPro;
using TownProjects;
using UnityEngine;
using Xunit;

public class TownProjectJobTests : GameTest
{
	// Tinstle's desk offers the town hall project; "yes" begins it and its thought is read through.
	internal static void BeginTownHall()
	{
		var desk = Object.FindObjectOfType<EnvironmentalObject>();
		Assert.True(desk != null && desk.objTag == EnvironmentalObject.ObjTag.cardboardDesk, "no desk in town");
		PlayerHands.StepUpTo(desk.transform, 1.2f);
		PlayerHands.Run(0.2f);
		PlayerHands.Tap("confirm");
		var prompt = PlayerHands.WaitForPanel<UI_TinstleTaskInitiate>();
		Assert.Equal("Open the town hall", prompt.tpheader.textComponent.text);
		Assert.Equal("Help Tinstle get Badgetown's town hall open.", prompt.toDoContainer.textComponent.text);
		PlayerHands.Press(prompt, "panel/buttons/yes");

		var thought = PlayerHands.WaitForPanel<UI_DialogueBubble_Player_Zoom>();
		Assert.Equal(GameManager.GameState.dialogue, GameManager.I().currentState);
		Assert.Equal("Tinstle's town hall needs opening. Let's get to it!", thought.scrollingText.GetComponent<TMP_Text>().text);
		Assert.True(GameHost.RunUntil(() => thought.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, 600), "the cutscene did not end; " + PlayerHands.Why());
	}

	// Through the town hall's door with the starter: the hall's ooblet challenges and the dance is
	// danced out (every turn skipped, to lose it).
	static void DanceInTownHall(bool lose = false)
	{
		DayJobTests.StandBefore("door_townhall");
		PlayerHands.Tap("confirm");
		var challenge = PlayerHands.WaitForPanel<UI_ConfirmationDialog>(3000);
		Assert.Equal(SceneTag.townhall, GameManager.I().currentScene);
		Assert.Contains("Dance challenge from", challenge.text.text);
		PlayerHands.Press(challenge, "panel/box/yep");
		BattleHands.BeginBattle(PlayerHands.WaitForPanel<UI_BattlePlanner>());
		BattleHands.PlayBattle(skipAll: lose);
	}

	// The town hall's dance won, its seed taken and the thoughts read; returns once the task-ended
	// card shows.
	internal static UI_TinstleTaskEnded WinTownHall()
	{
		DanceInTownHall();
		Assert.True(OobletManager.I().playerWonLastBattle, "the dance was lost");
		BattleHands.TakeXP();
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(3000), "panel/box/yep");
		UI_TinstleTaskEnded ended = null;
		for (int i = 0; i < 30 && (ended = UIManager.I().GetOpenPanel<UI_TinstleTaskEnded>()) == null; i++)
		{
			var junk = UIManager.I().GetOpenPanel<UI_JunkGet_Simple>();
			if (junk != null && !junk.opening) PlayerHands.Press(junk, "panel/get");
			PlayerHands.Run(1f);
			PlayerHands.Tap("confirm");
		}
		Assert.True(ended != null, "the task-ended card did not show; " + PlayerHands.Why());
		return ended;
	}

	// On the first day Tinstle's cardboard desk stands in town while the town hall project is
	// available; the player walks up and presses confirm: the task prompt shows the project; "yes"
	// begins it (TownProjectState.Begin), which plays its opening cutscene (the player's thought),
	// after which the project is active and seen.
	[Fact]
	public void DeskBeginsTheTownHallProject()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		var state = TownProjectState.Get(TownProjectTag.openTownHall, true);
		Assert.Equal(TownProjectStatus.available, state.Status);
		BeginTownHall();

		Assert.Equal(TownProjectStatus.activeSeen, state.Status);
		Assert.True(state.HasBegun());
		PlayerHands.AssertNoErrors();
	}

	// With the project begun, the town hall's door lets the player in with an ooblet; the
	// hall's ooblet forces a dance (EventChain_TownProjects.TownhallLoaded); winning it plays the
	// hall's cutscene, finishes the project (the task-ended card), makes the next projects available
	// (the Hanker Bot, the Oobnet tower) and sends Arah's letter; cancel closes the card and play goes on.
	[Fact]
	public void WinningTheTownHallDanceOpensTheHall()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		BeginTownHall();

		var ended = WinTownHall();
		Assert.Equal(TownProjectStatus.done, TownProjectState.Get(TownProjectTag.openTownHall).Status);
		Assert.Equal("Open the town hall", ended.tinstleTaskRenderer.Find("btn/bg/taskName_container/text").GetComponent<TMP_Text>().text);
		Assert.Equal(TownProjectStatus.available, TownProjectState.Get(TownProjectTag.hankerbot).Status);
		Assert.Equal(TownProjectStatus.available, TownProjectState.Get(TownProjectTag.badgetownOobnetTower).Status);
		Assert.Contains(InventoryManager.I().mail2, m => m.mailTemplate == QuestLibrary.Get().scheduledMail_day2 && m.fromWhom == NPCName.arah);

		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_TinstleTaskEnded.instance == null, 600), "the card did not close");
		PlayerHands.AssertNoErrors();
	}

	// With the hall open, the journal's tasks list shows the Hanker Bot as available (the
	// tower next); in Rugnolia's lab the bot offers the project, "yes" begins it and its crate
	// appears; the player deposits all and presses ready: the cookie goes in and the project is done.
	[Fact]
	public void DepositFinishesTheHankerBotProject()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		BeginTownHall();
		WinTownHall();
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_TinstleTaskEnded.instance == null, 600));

		PlayerHands.Press(PlayerHands.OpenJournal(), "panel/tinstleTasks");
		var tasks = PlayerHands.WaitForPanel<UI_TinstleTasks_New>();
		var row = tasks.lbh.uiList.items[0].transform;
		Assert.Equal("Fix the Hanker Bot", row.Find("btn/bg/taskName_container/text").GetComponent<TMP_Text>().text);
		Assert.Equal("available", row.Find("btn/bg/tag/text").GetComponent<TMP_Text>().text);
		Assert.Equal("Fix the Oobnet tower", tasks.lbh.uiList.items[1].transform.Find("btn/bg/taskName_container/text").GetComponent<TMP_Text>().text);
		PlayerHands.Tap("cancel");

		DayJobTests.StandBefore("door_badgetown");
		PlayerHands.Tap("confirm");
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		DayJobTests.StandBefore("door_laboratory");
		PlayerHands.Tap("confirm");
		DayJobTests.ArriveIn(SceneTag.laboratory);
		DayJobTests.StandBefore("hankerbot");
		PlayerHands.Tap("confirm");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_TinstleTaskInitiate>(), "panel/buttons/yes");
		Assert.True(GameHost.RunUntil(() => GameManager.I().currentState == GameManager.GameState.dialogue, 600));
		for (int i = 0; i < 6 && !(GameManager.I().InNormalState() && Object.FindObjectOfType<DepositTest>() != null); i++) { PlayerHands.Run(1f); PlayerHands.Tap("confirm"); }

		DayJobTests.StandBefore("HankerbotDeposit(Clone)");
		PlayerHands.Tap("confirm");
		var deposit = PlayerHands.WaitForPanel<UI_DepositTest>();
		Assert.Equal("Hanker Bot parts", deposit.depositName.textComponent.text);
		PlayerHands.Press(deposit, "panel/depositAll");
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(FullItemLibrary.Get().GetItem("cookie")));
		PlayerHands.Press(deposit, "panel/ready");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(), "panel/box/yep");

		Assert.True(GameHost.RunUntil(() => TownProjectState.Get(TownProjectTag.hankerbot).IsDone(), 600));
		for (int i = 0; i < 6 && UIManager.I().GetOpenPanel<UI_TinstleTaskEnded>() == null; i++) { PlayerHands.Run(1f); PlayerHands.Tap("confirm"); }
		PlayerHands.WaitForPanel<UI_TinstleTaskEnded>();
		PlayerHands.AssertNoErrors();
	}

	// Losing the town hall's dance sends the player back to town, where the defeat thought
	// (CutsceneLibrary.townHallCutscene3) is read; play goes on and the project waits for a retry.
	[Fact]
	public void LosingTheTownHallDanceSendsThePlayerBackToTown()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		BeginTownHall();

		DanceInTownHall(lose: true);
		Assert.False(OobletManager.I().playerWonLastBattle, "the dance was won");
		var thought = PlayerHands.WaitForPanel<UI_DialogueBubble_Player_Zoom>(3000);
		Assert.Equal(SceneTag.newBadgetown_whitebox, GameManager.I().currentScene);
		Assert.Equal("Those ooblets out-danced us. We'll train up and try the town hall again.", thought.scrollingText.GetComponent<TMP_Text>().text);
		Assert.True(GameHost.RunUntil(() => thought.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, 600), "the cutscene did not end; " + PlayerHands.Why());
		Assert.Equal(TownProjectStatus.activeSeen, TownProjectState.Get(TownProjectTag.openTownHall).Status);
		PlayerHands.AssertNoErrors();
	}

	// World unlocks: with the treabie altar's project open (in the save), the unlock beside
	// the shrine shows what restoring it costs; "unlock" and "yes" pay the gummies and the Sunbell,
	// the project is done, the unlock is gone and the shrine takes offerings.
	[Fact]
	public void WorldUnlockRestoresTheTreabieShrine()
	{
		SaveLoadTests.PlayFromSave(data, save => SaveLoadTests.ProjectInSave(save, TownProjectTag.legacy_treabieAltar, TownProjectStatus.available));
		var sunbell = FullItemLibrary.Get().GetItem("Sunbell");
		int money = InventoryManager.I().money, sunbells = InventoryManager.PlayerInv().NumberOfThisItem(sunbell);
		DayJobTests.StandBefore("treabieShrineUnlock");
		PlayerHands.Tap("confirm");
		var unlock = PlayerHands.WaitForPanel<UI_WorldUnlock>();
		Assert.Equal("Treabie shrine", unlock.header.textComponent.text);
		Assert.Equal(new[] { "gummies", "Sunbell" }, unlock.costLbh.uiList.items.Select(r => r.transform.Find("item").GetComponent<TMP_Text>().text));
		PlayerHands.Press(unlock, "panel/box/unlock");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(), "panel/box/yep");

		Assert.Equal(TownProjectStatus.done, TownProjectState.Get(TownProjectTag.legacy_treabieAltar).Status);
		Assert.Equal(money - 100, InventoryManager.I().money);
		Assert.Equal(sunbells - 1, InventoryManager.PlayerInv().NumberOfThisItem(sunbell));
		PlayerHands.WaitForPanel<UI_TinstleTaskEnded>();
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_TinstleTaskEnded.instance == null, 600), "the card did not close; " + PlayerHands.Why());
		Assert.Null(GameObject.Find("treabieShrineUnlock"));
		PlayerHands.StepUpTo(Object.FindObjectOfType<TreabieShrine>().transform);
		PlayerHands.PressKey(KeyCode.Return);
		PlayerHands.WaitForPanel<UI_TreabieShrine>();
		PlayerHands.AssertNoErrors();
	}
}
