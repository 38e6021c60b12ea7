using TMPro;
using TownProjects;
using UnityEngine;
using Xunit;

public class TownProjectJobTests : GameTest
{
	// Job 33: on the first day Tinstle's cardboard desk stands in town while the town hall project is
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
		var desk = Object.FindObjectOfType<EnvironmentalObject>();
		Assert.True(desk != null && desk.objTag == EnvironmentalObject.ObjTag.cardboardDesk, "no desk in town");

		Vector3 from = desk.transform.position + Vector3.back * 1.2f;
		Player.instance.Teleport(from, Quaternion.LookRotation(desk.transform.position - from));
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

		Assert.Equal(TownProjectStatus.activeSeen, state.Status);
		Assert.True(state.HasBegun());
		PlayerHands.AssertNoErrors();
	}
}
