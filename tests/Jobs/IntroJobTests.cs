using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class IntroJobTests : GameTest
{
	// A cutscene's line in the player's own thoughts, read to its end and confirmed.
	static void Thought(string text)
	{
		var thought = PlayerHands.WaitForPanel<UI_DialogueBubble_Player_Zoom>(1800);
		Assert.Equal(text, thought.scrollingText.GetComponent<TMP_Text>().text);
		Assert.True(GameHost.RunUntil(() => thought.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, 600), "the cutscene did not end; " + PlayerHands.Why());
	}

	// Walks up to a villager, talks and reads their line to its end.
	static void Talk(NPCName who, string line)
	{
		var npc = NPCController.Get(who);
		Assert.True(npc != null, who + " is not here; " + PlayerHands.Why());
		Vector3 from = npc.transform.position + npc.transform.forward * 1.5f;
		Player.instance.Teleport(from, Quaternion.LookRotation(npc.transform.position - from));
		PlayerHands.Run(0.2f);
		PlayerHands.Tap("confirm");
		var bubble = PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>();
		Assert.Equal(line, bubble.scrollingText.GetComponent<TMP_Text>().text);
		Assert.True(GameHost.RunUntil(() => bubble.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 300), "the talk did not end; " + PlayerHands.Why());
	}

	// Job 37: a new game's intro from the arrival by boat to its end. It plays from the boat through
	// the three talks and the grumboire to the farm's arrival cutscene; the farm lesson after it has
	// no data yet (EventLibrary.newIntro_quests, Meed's hose hook, the tutorial texts).
	[Fact]
	public void NewGamePlaysTheIntro()
	{
		GameHost.Boot();
		PlayerHands.CreatePlayer("Tess", m => m.QuickIntro());
		PlayerHands.WaitForPanel<UI_BoatCutscene>(2400);
		Assert.True(GameHost.RunUntil(() => NewCutsceneSystem.instance != null, 60 * 90), "the boat did not land; " + PlayerHands.Why());
		Thought("Land at last! This must be Badgetown.");
		Assert.Equal(EventChain_NewIntroA.EventState.talkToThree, EventChain_NewIntroA.instance.GetES());

		Talk(NPCName.padrig, "Oh, a new face! I'm Padrig.");
		Talk(NPCName.churles, "Churles, pleased to meet you.");
		Talk(NPCName.arah, "Hi! I'm Arah. Welcome!");
		Thought("Rugnolia gave me a grumboire to keep notes in.");
		Assert.True(SystemToggle.Get().grumboire);
		Assert.Equal(EventChain_NewIntroA.EventState.goToFarm, EventChain_NewIntroA.instance.GetES());

		// Tinstle walks the player to the farm, where Meed waits and the farming lesson begins.
		PlayerHands.WalkTo(GameObject.Find("farmPath").transform.position, 0.2f, until: () => GameManager.I().currentScene != SceneTag.newBadgetown_whitebox);
		Thought("So this is my farm. Meed says to start with the hoe.");
		Assert.Equal(EventChain_NewIntroB.EventState.doFarmingQuests, EventChain_NewIntroB.instance.GetES());

		// The farming lesson: the hoe, farming mode, a tilled tile and a seed; then the can, filled
		// at the hose and emptied on the seed.
		FarmingJobTests.Select("hoe");
		Vector3 spot = Player.instance.transform.position;
		Quaternion facing = Player.instance.transform.rotation;
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		FarmingJobTests.Interact();
		FarmingJobTests.Select("plampSeed");
		FarmingJobTests.Interact();
		Thought("Seeds are in. Now they need water.");
		Assert.False(InputController.I().inPrecisionMode);
		DayJobTests.StandBefore("waterHose");
		FarmingJobTests.Select("WateringCan");
		FarmingJobTests.Interact();
		Player.instance.Teleport(spot, facing);
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		FarmingJobTests.Interact();
		Thought("All watered. Time to rest until morning.");
		Assert.Equal(EventChain_NewIntroB.EventState.gotosleep, EventChain_NewIntroB.instance.GetES());
		PlayerHands.AssertNoErrors();
	}
}
