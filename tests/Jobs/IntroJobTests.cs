using TMPro;
using UnityEngine;
using Xunit;

public class IntroJobTests : GameTest
{
	// A cutscene's line in the player's own thoughts, read to its end and confirmed.
	internal static void Thought(string text, bool last = true)
	{
		UI_DialogueBubble_Player_Zoom thought = null;
		Assert.True(GameHost.RunUntil(() => (thought = UI_DialogueBubble_Player_Zoom.instance) != null && thought.scrollingText.GetComponent<TMP_Text>().text == text, 1800), "no thought \"" + text + "\"; " + PlayerHands.Why());
		Assert.True(GameHost.RunUntil(() => thought.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
		if (last) Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, 600), "the cutscene did not end; " + PlayerHands.Why());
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

	// A new game from the menu's button: the boat lands in Badgetown and the player's first thought
	// is read; the three talks come next.
	internal static void LandByBoat()
	{
		GameHost.Boot();
		PlayerHands.CreatePlayer("Tess", m => PlayerHands.Press(m, "panel/newGame"));
		PlayerHands.WaitForPanel<UI_BoatCutscene>(2400);
		Assert.True(GameHost.RunUntil(() => NewCutsceneSystem.instance != null, 60 * 90), "the boat did not land; " + PlayerHands.Why());
		Thought("Land at last! This must be Badgetown.");
		Assert.Equal(EventChain_NewIntroA.EventState.talkToThree, EventChain_NewIntroA.instance.GetES());
	}

	// The three talks after the boat, then the grumboire: the way to the farm opens.
	static void MeetTheThree()
	{
		Talk(NPCName.padrig, "Oh, a new face! I'm Padrig.");
		Talk(NPCName.churles, "Churles, pleased to meet you.");
		Talk(NPCName.arah, "Hi! I'm Arah. Welcome!");
		Thought("Rugnolia gave me a grumboire to keep notes in.");
		Assert.True(SystemToggle.Get().grumboire);
		Assert.Equal(EventChain_NewIntroA.EventState.goToFarm, EventChain_NewIntroA.instance.GetES());
	}

	// From town to the farm's lesson, the night and the watering morning; gives where the seed went in.
	static (Vector3 position, Quaternion rotation) FarmLessonToTheWateringMorning()
	{
		// Tinstle follows the player to the farm, where the farming lesson begins.
		PlayerHands.WalkTo(GameObject.Find("farmPath").transform.position, 0.2f, until: () => GameManager.I().currentScene != SceneTag.newBadgetown_whitebox);
		Thought("So this is my farm. Meed says to start with the hoe.");
		Assert.Equal(EventChain_NewIntroB.EventState.doFarmingQuests, EventChain_NewIntroB.instance.GetES());

		// The farming lesson: the hoe, farming mode, a tilled tile and a seed; then the can, filled
		// at the hose and emptied on the seed.
		FarmingJobTests.Select("hoe");
		var seed = (position: Player.instance.transform.position, rotation: Player.instance.transform.rotation);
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
		Player.instance.transform.position = seed.position;
		Player.instance.transform.rotation = seed.rotation;
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		FarmingJobTests.Interact();
		Thought("All watered. Time to rest until morning.");
		Assert.Equal(EventChain_NewIntroB.EventState.gotosleep, EventChain_NewIntroB.instance.GetES());

		// A night's sleep ends the farm lesson; the next morning the crops want water again.
		Player.instance.transform.position = new Vector3(-5f, 0f, -1f);
		PlayerHands.WalkTo(new Vector3(-5f, 0f, 3f), 0f, () => GameManager.I().currentScene == SceneTag.playerHouse);
		DayJobTests.StepUpToFurniture("camperBed");
		PlayerHands.PressKey(KeyCode.Return);
		Assert.True(GameHost.RunUntil(() => EventChain_NewIntroC.instance != null && GameManager.I().InNormalState(), 60 * 60), "no morning; " + PlayerHands.Why());
		Assert.Equal(2, GameManager.I().day);
		DayJobTests.StandBefore("door_playerFarm");
		PlayerHands.PressKey(KeyCode.Return);
		Thought("Morning! The crops look thirsty again.", false);
		// Energy is explained, and from now on shown and spent.
		PlayerHands.WaitForPanel<UI_InformationText>();
		PlayerHands.Run(1.2f);
		PlayerHands.Tap("confirm");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, 600), "the energy note stayed; " + PlayerHands.Why());
		Assert.True(SystemToggle.Get().energyHUD && SystemToggle.Get().energyDeplete);
		return seed;
	}

	static void WaterAgain((Vector3 position, Quaternion rotation) seed)
	{
		// The plamp grew overnight: it is picked, and the soil watered again.
		Player.instance.transform.position = seed.position;
		Player.instance.transform.rotation = seed.rotation;
		if (!InputController.I().inPrecisionMode) PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		FarmingJobTests.Interact();
		Assert.Equal(2, FarmingJobTests.Count("plamp"));
		FarmingJobTests.Interact();
		PlayerHands.PressKey(KeyCode.Q);
		Assert.True(GameHost.RunUntil(() => EventChain_NewIntroC.instance.GetES() == EventChain_NewIntroC.EventState.findTinstle, 300), "the crops are not watered; " + PlayerHands.Why());
	}

	// From the farm's way to town to Tinstle's goodbye, the seed after the first dance taken or declined.
	static void TownToTheGoodbye(bool takeSeed)
	{
		// In town Tinstle waits at her desk; the rocks and weeds are back.
		PlayerHands.WalkTo(GameObject.Find("townPath").transform.position, 0f, () => GameManager.I().currentScene != SceneTag.playerFarm);
		Thought("Tinstle is waiting at the desk in the square.");
		Assert.True(SystemToggle.Get().weedsRocksAndJunk);
		PlayerHands.WalkTo(new Vector3(2f, 0f, 11f), 0.5f, () => !GameManager.I().InNormalState());
		Thought("Time to pick a club to join.");
		Assert.Equal(EventChain_NewIntroC.EventState.doJoin, EventChain_NewIntroC.instance.GetES());

		// The club picker: one step right, confirm and yes; the player joins and is back in town.
		PlayerHands.WaitForPanel<UI_ClubhouseChooser>(1800);
		PlayerHands.Run(1f);
		PlayerHands.StepRight();
		PlayerHands.Tap("confirm");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(), "panel/box/yep");
		Assert.Equal(Clubhouse.frunbuns, InventoryManager.I().playerClub);
		// The club's starter comes over; then a wild clomper challenges the player to the first dance.
		Thought("I'm in a club now!", false);
		Assert.Equal(SceneTag.newBadgetown_whitebox, GameManager.I().currentScene);
		Assert.Equal(EventChain_NewIntroC.EventState.joinedClub, EventChain_NewIntroC.instance.GetES());
		Thought("My very own ooblet! Let's show this town a dance.");
		var starter = Assert.Single(OobletManager.I().playerOoblets).stats;
		Assert.Equal(1, starter.level);
		var challenge = PlayerHands.WaitForPanel<UI_ConfirmationDialog>(600);
		PlayerHands.Press(challenge, "panel/box/yep");
		BattleHands.BeginBattle(PlayerHands.WaitForPanel<UI_BattlePlanner>());
		for (int i = 0; i < 4; i++)
		{
			Assert.True(GameHost.RunUntil(() => UI_TutorializedText.instance != null && UI_TutorializedText.instance.scrollingText.IsComplete(), 600), "no battle hint; " + PlayerHands.Why());
			PlayerHands.Tap("confirm");
			PlayerHands.Run(0.2f);
		}
		BattleHands.PlayBattle();
		Assert.True(OobletManager.I().playerWonLastBattle);
		BattleHands.TakeXP();
		// The seed is taken or declined; the intro goes on all the same.
		if (takeSeed) BattleHands.TakeSeed(false);
		else PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(3000), "panel/box/nuh");
		Thought("What a dance!");

		// Tinstle says goodbye: the intro ends and the town hall project, the dance barn and the
		// wild ooblets' challenges begin.
		Thought("Tinstle is off. Badgetown is mine to explore!", false);
		Thought("Tinstle's town hall needs opening. Let's get to it!");
		Assert.True(EventChain_NewIntroD.instance == null);
		Assert.True(TownProjectState.Get(TownProjects.TownProjectTag.openTownHall).HasBegun());
		Assert.True(SystemToggle.Get().danceBarn);
	}

	// The pause menu's "main menu" saves; the save is loaded from the main menu.
	static void SaveAndLoad() => PlayerHands.PressListItem(SaveLoadTests.OpenLoadGame(SaveLoadTests.QuitToMainMenu()), "panel/saves", 0);

	// A new game plays the intro from the arrival by boat: the three talks, the grumboire,
	// the farm lesson and the night, the morning's watering, and in town the walk to Tinstle's desk,
	// the club choice made in UI_ClubhouseChooser, the club's starter, the first dance, and Tinstle's
	// goodbye, which begins the town hall project; past it, a walk off the farm before the watering,
	// the seed declined, and the game saved after the intro and loaded back.
	[Fact]
	public void NewGamePlaysTheIntroToTheTownHallProject()
	{
		LandByBoat();
		MeetTheThree();
		var seed = FarmLessonToTheWateringMorning();

		// Walking off before the watering: the player thinks better of it and the way to town stays shut.
		Vector3 exit = GameObject.Find("townPath").transform.position;
		PlayerHands.WalkTo(exit, 0.2f, () => !GameManager.I().InNormalState());
		var doubt = PlayerHands.WaitForPanel<UI_DialogueBubble_Player>();
		Assert.Equal("I shouldn't wander off just yet.", doubt.scrollingText.GetComponent<TMP_Text>().text);
		Assert.True(GameHost.RunUntil(() => doubt.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 300), "the thought stayed; " + PlayerHands.Why());
		PlayerHands.WalkTo(exit, 0.2f);
		Assert.Equal(SceneTag.playerFarm, GameManager.I().currentScene);
		WaterAgain(seed);
		TownToTheGoodbye(false);

		// Saved and loaded from the menu: the villagers of Badgetown are on their own schedules,
		// Tinstle and Padrig in town, and Padrig's intro greeting is over.
		SaveAndLoad();
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		foreach (var who in new[] { NPCName.bazil, NPCName.melda, NPCName.outgrid, NPCName.padrig, NPCName.tinstle })
			Assert.True(StaticNPCData.Get(who).GetDefaultSchedule() == NPCStatus.Get(who).Sched(), who + " is not on its own schedule");
		Assert.True(NPCController.Get(NPCName.tinstle) != null, "Tinstle is not in town");
		Talk(NPCName.padrig, "Nice day, isn't it?");
		PlayerHands.AssertNoErrors();
	}

	// The intro through saves: a game saved right after the boat and loaded from the menu goes on to the
	// talks; saved again on the watering morning and loaded, the watering opens the way to town and
	// the intro plays to Tinstle's goodbye, the seed taken; the next day the farm's way to town is open.
	[Fact]
	public void AGameSavedDuringTheIntroGoesOnAfterALoad()
	{
		LandByBoat();
		SaveAndLoad();
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		MeetTheThree();
		var seed = FarmLessonToTheWateringMorning();
		SaveAndLoad();
		DayJobTests.ArriveIn(SceneTag.playerFarm);
		WaterAgain(seed);
		TownToTheGoodbye(true);
		DayJobTests.GoToBed();
		DayJobTests.ThroughSummaries();
		DayJobTests.ReadDailyChallengeNotes();
		Assert.Equal(3, GameManager.I().day);
		DayJobTests.WalkToTown();
		PlayerHands.AssertNoErrors();
	}
}
