using System.Linq;
using TMPro;
using TownProjects;
using UnityEngine;
using Xunit;

// Job 37, Mamoonia's event chain (EventChain_Mamoonia, begun with the new game at balloonLand):
// Gimble flies the player there once Mamoonia's tower is begun, the landing, Downmark at the tower
// and the keycaps, the tower's lever, the flight home and the run to Badgetown's tower.
public class MamooniaJobTests : GameTest
{
	// Talks to Gimble at the bell, answers "Let's fly!" and picks the place the picker lists at row.
	static void FlyWithGimble(int row)
	{
		DayJobTests.StandBefore("balloonCaller");
		PlayerHands.PressKey(KeyCode.Return);
		var answers = NpcJobTests.WaitForResponses(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>());
		PlayerHands.Run(0.5f);
		PlayerHands.Press(answers[0].GetComponent<UnityEngine.UI.Button>());
		var picker = PlayerHands.WaitForPanel<UI_QuickRegionChange>();
		PlayerHands.Run(0.3f);
		PlayerHands.Press(picker.lbh.uiList.items[row].GetComponentInChildren<UnityEngine.UI.Button>());
	}

	// Reads a cutscene's lines to its end: each one is confirmed once it has scrolled out.
	static void ReadCutscene(params string[] starts)
	{
		foreach (string start in starts)
		{
			Assert.True(GameHost.RunUntil(() => CurrentBubble() != null && CurrentBubble().scrollingText.GetComponent<TMP_Text>().text.StartsWith(start), 3000),
				"no line \"" + start + "\"; state " + GameManager.I().currentState + "; " + PlayerHands.Why());
			var bubble = CurrentBubble();
			Assert.True(GameHost.RunUntil(() => bubble.scrollingText.IsComplete(), 600));
			PlayerHands.Tap("confirm");
		}
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, 1200), "the cutscene did not end; " + PlayerHands.Why());
	}

	static UI_NewDialogueBubble CurrentBubble()
	{
		UI_NewDialogueBubble b = UIManager.I().GetOpenPanel<UI_DialogueBubble_NPC_Zoom>();
		if (b == null) b = UIManager.I().GetOpenPanel<UI_DialogueBubble_NPC>();
		if (b == null) b = UIManager.I().GetOpenPanel<UI_DialogueBubble_Player_Zoom>();
		if (b == null) b = UIManager.I().GetOpenPanel<UI_DialogueBubble_Player>();
		return b;
	}

	static EventChain_Mamoonia.EventState State() => QuestManager.I().mamoonia_state;

	static bool QuestOpen(QuestStatus q) => QuestManager.I().GetQuestByData(q.questData) != null;

	// With the town's Oobnet tower done and Mamoonia's tower begun (in the save), Gimble flies the
	// player to Mamoonia; the landing thought plays, and at the tower Downmark asks for the keycaps.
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
		PlayerHands.AssertNoErrors();
	}
}
