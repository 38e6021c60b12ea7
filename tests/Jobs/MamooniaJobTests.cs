using System.Linq;
using TMPro;
using TownProjects;
using UnityEngine;
using Xunit;

// Mamoonia's event chain (EventChain_Mamoonia, begun with the new game at balloonLand):
// Gimble flies the player there once Mamoonia's tower is begun, the landing, Downmark at the tower
// and the keycaps, the tower's lever, the flight home and the run to Badgetown's tower.
public class MamooniaJobTests : GameTest
{
	// Talks to Gimble at the bell, clicks "Let's fly!" and clicks the place the picker lists at row.
	static void FlyWithGimble(int row)
	{
		DayJobTests.StandBefore("balloonCaller");
		PlayerHands.PressKey(KeyCode.Return);
		var answers = NpcJobTests.WaitForResponses(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>());
		PlayerHands.Run(0.5f);
		PlayerHands.Click(answers[0].GetComponent<UnityEngine.UI.Button>());
		var picker = PlayerHands.WaitForPanel<UI_QuickRegionChange>();
		PlayerHands.Run(0.3f);
		PlayerHands.Click(picker.lbh.uiList.items[row].GetComponentInChildren<UnityEngine.UI.Button>());
	}

	// Reads a cutscene's lines to its end: each one is confirmed once it has scrolled out.
	static void ReadCutscene(params string[] starts)
	{
		ReadLines(starts);
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, 1200), "the cutscene did not end; state " + GameManager.I().currentState + " scene " + GameManager.I().currentScene + "; " + PlayerHands.Why());
	}

	static void ReadLines(params string[] starts)
	{
		foreach (string start in starts)
		{
			Assert.True(GameHost.RunUntil(() => CurrentBubble() != null && CurrentBubble().scrollingText.GetComponent<TMP_Text>().text.StartsWith(start), 3000),
				"no line \"" + start + "\"; state " + GameManager.I().currentState + "; " + PlayerHands.Why());
			var bubble = CurrentBubble();
			Assert.True(GameHost.RunUntil(() => bubble.scrollingText.IsComplete(), 600));
			PlayerHands.Tap("confirm");
		}
	}

	static UI_NewDialogueBubble CurrentBubble()
	{
		UI_NewDialogueBubble b = UIManager.I().GetOpenPanel<UI_DialogueBubble_NPC_Zoom>();
		if (b == null) b = UIManager.I().GetOpenPanel<UI_DialogueBubble_NPC>();
		if (b == null) b = UIManager.I().GetOpenPanel<UI_DialogueBubble_Player_Zoom>();
		if (b == null) b = UIManager.I().GetOpenPanel<UI_DialogueBubble_Player>();
		return b;
	}

	// After a won dance the XP panel fills the dancers' meters; a level-up card, if one comes, is taken.
	static void TakeXP()
	{
		PlayerHands.WaitForPanel<UI_OobletEarnXP>();
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_OobletLevelUp>() != null || UI_DialogueBubble_NPC.instance != null, 3000), "the dance did not end; " + PlayerHands.Why());
		var lvlUp = UIManager.I().GetOpenPanel<UI_OobletLevelUp>();
		if (lvlUp == null) return;
		Assert.True(GameHost.RunUntil(() => lvlUp.defaultButton.activeInHierarchy, 600), "the level-up card has no button");
		PlayerHands.Press(lvlUp, "panel/done");
		var move = UI_JunkGet_BattleMove.instance;
		if (move != null) { PlayerHands.Run(1f); PlayerHands.Press(move, "panel/get"); Assert.True(GameHost.RunUntil(UI_JunkGet_BattleMove.ClosedOrClosing, 600)); }
	}

	static string ChallengeLine(NPCName dancer) => EventLibrary.Get().mamoonia.dialogueGroups2.Single(d => d.whose == dancer).dg.nodes[0].text;

	static EventChain_Mamoonia.EventState State() => QuestManager.I().mamoonia_state;

	static bool QuestOpen(QuestStatus q) => QuestManager.I().GetQuestByData(q.questData) != null;

	// With the town's Oobnet tower done and Mamoonia's tower begun (in the save), Gimble flies the
	// player to Mamoonia; the landing thought plays, and at the tower Downmark asks for the keycaps;
	// the four dancers are beaten for them, Downmark takes the player into the tower, its lever is
	// pulled, Gimble flies the player home and the chain ends in Badgetown's tower.
	[Fact]
	public void FlyToMamooniaAndPlayItsChain()
	{
		SaveLoadTests.PlayFromSave(data, s => SaveLoadTests.ProjectInSave(s, TownProjectTag.mamooniaTower, TownProjectStatus.active),
			TownProjectTag.balloon, TownProjectTag.badgetownOobnetTower);
		Assert.Equal(EventChain_Mamoonia.EventState.balloonLand, State());
		FlyWithGimble(0);

		ReadCutscene("So this is Mamoonia!");
		Assert.Equal(SceneTag.mamoonia, GameManager.I().currentScene);
		Assert.Equal(EventChain_Mamoonia.EventState.justArrived, State());

		PlayerHands.WalkTo(new Vector3(0f, 0f, 13f), 1f, () => !GameManager.I().InNormalState(), 60 * 30);
		ReadCutscene("Hold it!", "Bryter, Pubrock");
		Assert.Equal(EventChain_Mamoonia.EventState.goCollect, State());
		Assert.True(QuestOpen(QuestLibrary.Get().mamoonia_fetchKeycaps));

		// The four dancers: walking up to each starts the challenge, the dance is won and the
		// keycap handed over; the quest counts Kropredy's for three.
		var dancers = new[] { NPCName.mamoonia_bryter, NPCName.mamoonia_pubrock, NPCName.mamoonia_ottomatt, NPCName.mamoonia_kropredy };
		for (int i = 0; i < dancers.Length; i++)
		{
			var dancer = NPCController.Get(dancers[i]);
			Assert.True(dancer != null, dancers[i] + " is not in Mamoonia");
			PlayerHands.WalkTo(dancer.transform.position, 1.5f, () => !GameManager.I().InNormalState(), 60 * 30);
			NpcJobTests.ConfirmLine(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>(), ChallengeLine(dancers[i]));
			BattleHands.BeginBattle(PlayerHands.WaitForPanel<UI_BattlePlanner>());
			BattleHands.PlayBattle();
			TakeXP();
			NpcJobTests.ConfirmLine(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>(3000), "Fair's fair. Here's my keycap!");
			Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 600), "the talk did not end; " + PlayerHands.Why());
			PlayerHands.Run(1f);
		}
		Assert.Equal(EventChain_Mamoonia.EventState.finishedCollect, State());
		Assert.False(QuestOpen(QuestLibrary.Get().mamoonia_fetchKeycaps));
		Assert.True(QuestOpen(QuestLibrary.Get().mamoonia_returnKeycaps));

		// Back at the tower Downmark takes the player in; inside, the lever is to be pulled, and
		// walking out before that brings the player's own thought instead.
		PlayerHands.WalkTo(new Vector3(0f, 0f, 13f), 1f, () => !GameManager.I().InNormalState(), 60 * 30);
		ReadCutscene("All six keycaps!", "So this is the inside of Mamoonia's tower.");
		Assert.Equal(SceneTag.mamoonia_towerRoom, GameManager.I().currentScene);
		Assert.Equal(EventChain_Mamoonia.EventState.inTower_afterCutscene, State());
		Assert.False(QuestOpen(QuestLibrary.Get().mamoonia_returnKeycaps));
		Assert.True(QuestOpen(QuestLibrary.Get().mamoonia_turnLever));
		PlayerHands.WalkTo(new Vector3(0f, 0f, -5.5f), 0.8f, () => !GameManager.I().InNormalState(), 60 * 10);
		ReadCutscene("I shouldn't leave before the tower's lever is pulled.");
		Assert.Equal(SceneTag.mamoonia_towerRoom, GameManager.I().currentScene);

		DayJobTests.StandBefore("oobnetLever");
		PlayerHands.PressKey(KeyCode.Return);
		ReadLines("The tower's humming!");
		PlayerHands.WaitForPanel<UI_TinstleTaskEnded>();
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null && UI_TinstleTaskEnded.instance == null, 600), "the task's end did not close; " + PlayerHands.Why());
		Assert.Equal(EventChain_Mamoonia.EventState.nearlyDone, State());
		Assert.False(QuestOpen(QuestLibrary.Get().mamoonia_turnLever));
		Assert.True(TownProjectState.Get(TownProjectTag.mamooniaTower).IsDone());

		// Out by the door, Gimble flies the player home (Badgetown is the picker's last row); Tinstle
		// meets the balloon and sends the player on to Badgetown's tower, where the chain ends.
		DayJobTests.StandBefore("door_mamoonia");
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.mamoonia);
		FlyWithGimble(2);
		ReadCutscene("You did it!");
		Assert.Equal(SceneTag.newBadgetown_whitebox, GameManager.I().currentScene);
		Assert.Equal(EventChain_Mamoonia.EventState.runToBadgetownTower, State());
		Assert.True(QuestOpen(QuestLibrary.Get().mamoonia_badgetownTower));

		DayJobTests.StandBefore("door_tower");
		PlayerHands.PressKey(KeyCode.Return);
		ReadCutscene("Badgetown's tower is picking up Mamoonia");
		Assert.Equal(SceneTag.badgetownTowerRoom, GameManager.I().currentScene);
		Assert.Equal(EventChain_Mamoonia.EventState.done, State());
		Assert.False(QuestOpen(QuestLibrary.Get().mamoonia_badgetownTower));
		Assert.True(EventChain_Mamoonia.instance == null, "the chain still runs");
		Assert.False(GameManager.I().eventChains[(int)EventChainType.mamoonia]);
		PlayerHands.AssertNoErrors();
	}

	// A save with Mamoonia's tower begun and its chain at the given state.
	static void PlayFromSave(string data, EventChain_Mamoonia.EventState state, TownProjectStatus tower, bool chainRuns = true)
	{
		SaveLoadTests.PlayFromSave(data, s =>
		{
			SaveLoadTests.ProjectInSave(s, TownProjectTag.mamooniaTower, tower);
			s["listOfQuestManager"].AsArray()[1]["mamoonia_state"] = (int)state;
			s["listOfGameManager"].AsArray()[1]["eventChains"].AsArray()[(int)EventChainType.mamoonia] = chainRuns;
		}, TownProjectTag.balloon, TownProjectTag.badgetownOobnetTower);
	}

	// A dance lost to Bryter wins no keycap: he says so and the chain stays at goCollect; walking
	// up to him again brings the challenge back, and the rematch won gives his keycap. Talked to
	// after that, he says his after-line, again after a save loaded back, with no dance and no
	// second keycap.
	[Fact]
	public void ALostDanceLeavesTheKeycapForARematch()
	{
		PlayFromSave(data, EventChain_Mamoonia.EventState.goCollect, TownProjectStatus.active);
		FlyWithGimble(0);
		DayJobTests.ArriveIn(SceneTag.mamoonia);
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NPCController.Get(NPCName.mamoonia_bryter) != null, 600), "no landing; " + PlayerHands.Why());
		var bryter = NPCController.Get(NPCName.mamoonia_bryter);

		PlayerHands.WalkTo(bryter.transform.position, 1.5f, () => !GameManager.I().InNormalState(), 60 * 30);
		NpcJobTests.ConfirmLine(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>(), ChallengeLine(NPCName.mamoonia_bryter));
		BattleHands.BeginBattle(PlayerHands.WaitForPanel<UI_BattlePlanner>());
		BattleHands.PlayBattle(skipAll: true);
		Assert.False(OobletManager.I().playerWonLastBattle);
		NpcJobTests.ConfirmLine(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>(3000), "Come back when you've practised!");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 600), "the talk did not end; " + PlayerHands.Why());
		Assert.False(QuestManager.I().CustomEventOccured("mamoonia_opponentA"));
		Assert.Equal(EventChain_Mamoonia.EventState.goCollect, State());

		PlayerHands.WalkTo(new Vector3(0f, 0f, 0f), 1.5f);
		PlayerHands.WalkTo(bryter.transform.position, 1.5f, () => !GameManager.I().InNormalState(), 60 * 30);
		NpcJobTests.ConfirmLine(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>(), ChallengeLine(NPCName.mamoonia_bryter));
		BattleHands.BeginBattle(PlayerHands.WaitForPanel<UI_BattlePlanner>());
		BattleHands.PlayBattle();
		TakeXP();
		NpcJobTests.ConfirmLine(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>(3000), "Fair's fair. Here's my keycap!");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 600), "the talk did not end; " + PlayerHands.Why());
		Assert.True(QuestManager.I().CustomEventOccured("mamoonia_opponentA"));
		Assert.Equal(EventChain_Mamoonia.EventState.goCollect, State());

		// The save made by the pause menu's "main menu" is loaded back between the two talks.
		for (int talk = 0; talk < 2; talk++)
		{
			if (talk == 1)
			{
				PlayerHands.PressListItem(SaveLoadTests.OpenLoadGame(SaveLoadTests.QuitToMainMenu()), "panel/saves", 0);
				DayJobTests.ArriveIn(SceneTag.mamoonia);
			}
			NpcJobTests.ConfirmLine(NpcJobTests.TalkTo(NPCController.Get(NPCName.mamoonia_bryter)), "You've already got my keycap. Nice dancing!");
			Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 600), "the talk did not end; " + PlayerHands.Why());
			Assert.Null(UIManager.I().GetOpenPanel<UI_BattlePlanner>());
		}
		Assert.Equal(1, QuestManager.I().CustomEventOccured_Quantity("mamoonia_opponentA"));
		Assert.Equal(EventChain_Mamoonia.EventState.goCollect, State());
		PlayerHands.AssertNoErrors();
	}

	// After the chain has ended (in the save), Mamoonia's tower is done: the balloon lands with no
	// cutscene and Downmark talks of the tower humming again.
	[Fact]
	public void AfterItsChainDownmarkTalksOfTheTower()
	{
		PlayFromSave(data, EventChain_Mamoonia.EventState.done, TownProjectStatus.done, false);
		Assert.True(EventChain_Mamoonia.instance == null);
		FlyWithGimble(0);
		DayJobTests.ArriveIn(SceneTag.mamoonia);
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, 600), "no landing; " + PlayerHands.Why());
		var downmark = NPCController.Get(NPCName.mamoonia_downmark);
		Assert.True(downmark != null, "Downmark is not at the tower");
		PlayerHands.WalkTo(downmark.transform.position + Vector3.back * 1.5f, 0.3f);
		BattleHands.Face(downmark.transform);
		PlayerHands.Tap("confirm");
		NpcJobTests.ConfirmLine(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>(), "The tower's humming again, thanks to you. Mamoonia's on the Oobnet!");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 600), "the talk did not end; " + PlayerHands.Why());
		Assert.Equal(EventChain_Mamoonia.EventState.done, State());
		PlayerHands.AssertNoErrors();
	}
}
