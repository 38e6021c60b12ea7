using System.Linq;
using UnityEngine;
using Xunit;
using ES = EventChain_NullwhereTrail3.EventState;

public class EventChainJobTests : GameTest
{
	// Beginning a new game creates the first day's event chains (CreateEventChains on the
	// scenario's chain list plus the forced Nullwhere trail; the Halloween chain only in its months,
	// though its flag is forced on): the town projects' chain runs, the Nullwhere trail runs from its
	// first step, its cast's schedules cleared, and its flag is on in the game's chain list that the
	// save keeps.
	[Fact]
	public void NewGameStartsTheNullwhereTrailChain()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		var flags = GameManager.I().eventChains;
		Assert.True(flags[(int)EventChainType.newNullwhere]);
		Assert.True(flags[(int)EventChainType.halloweenEvent]);

		var chains = WorldManager.I().currentEventChains;
		Assert.Same(EventChain_TownProjects.instance, chains.OfType<EventChain_TownProjects>().Single());
		var trail = chains.OfType<EventChain_NullwhereTrail3>().Single();
		Assert.Same(trail, EventChain_NullwhereTrail3.instance);
		Assert.Equal(GameManager.HalloweenDate(), chains.OfType<EventChain_HalloweenEvent>().Any());
		Assert.Equal(EventChain_NullwhereTrail3.EventState.meetNilda, EventChain_NullwhereTrail3.GetES());
		Assert.Null(NPCStatus.Get(NPCName.nullwhere_nilda).currentSchedule);

		PlayerHands.AssertNoErrors();
	}

	// The Nullwhere trail from the balloon's landing to its end, with three bunglebuns cooked
	// at home before the flight (from sunbells, two of them in the save): Nilda, met on landing, and
	// Wilba beside her have a word for the player (Wilba again when the player is back down from the
	// tower); walking up the trail, each villager calls the player over. Howurb and
	// Glarence dance the player (a dance lost to Howurb is danced again); Nibby asks for her lost
	// Oogum, found in the trees east of her, and takes it back; Dreek dances; Spooky Steev asks for
	// bunglebuns and takes the three; Ehrid dances; Scalissa sends the player into the tower, where
	// Persimmy is met and danced down; the tower's lever lights it (Nullwhere's tower project is
	// done). The balloon flies the player home, where Tinstle sends them up Badgetown's tower: the
	// signal comes in and the chain ends.
	[Fact]
	public void NullwhereTrailFromArrivalToItsEnd()
	{
		TravelJobTests.FlyToNullwhere(data, save => CreatureJobTests.InPocketsInSave(save, "item-Sunbell", 2), CookBunglebuns);
		var bunglebun = FullItemLibrary.Get().GetItem("Bunglebun");
		Assert.Equal(3, InventoryManager.PlayerInv().NumberOfThisItem(bunglebun));
		Talk(NPCName.nullwhere_nilda, "The trail winds north");
		Talk(NPCName.wilba, "Nullwhere gives me the shivers.");
		Assert.Equal(ES.howurb, EventChain_NullwhereTrail3.GetES());

		Dance(new Vector3(0f, 0f, 12f), "Hooowl! Nobody walks past", "Hooowl! Come back when", lose: true);
		Assert.Equal(ES.howurb, EventChain_NullwhereTrail3.GetES());
		Dance(null, "Hooowl! Nobody walks past", "Hooo... you dance like the moon", npc: NPCName.howlingHowurb);
		Assert.Equal(ES.glarence, EventChain_NullwhereTrail3.GetES());
		Dance(new Vector3(0f, 0f, 20f), "I'm Glarence.", "Hmph. Fine.");
		Assert.Equal(ES.nibby, EventChain_NullwhereTrail3.GetES());

		WalkUp(new Vector3(0f, 0f, 28f));
		Line("Oh no, oh no! My Oogum wandered off");
		BackInTheScene();
		Assert.Equal(ES.findOogum, EventChain_NullwhereTrail3.GetES());
		var quest = QuestManager.I().quests.Single(q => q.questData.referenceUUID == "quest-nullwhere-findOogum");
		Assert.NotNull(GameObject.Find("nullwhereOogum"));
		WalkUp(new Vector3(8f, 0f, 28f));
		Assert.True(GameHost.RunUntil(() => EventChain_NullwhereTrail3.GetES() == ES.foundOogum, 300), "the Oogum was not found; " + PlayerHands.Why());
		Assert.NotNull(GameObject.Find("nullwhereOogum").GetComponent<FollowBaby>());
		Talk(NPCName.nullwhere_nibby, "My Oogum! You found it!");
		Assert.DoesNotContain(quest, QuestManager.I().quests);
		Assert.Equal(ES.dreek, EventChain_NullwhereTrail3.GetES());

		Dance(new Vector3(0f, 0f, 36f), "Dreadful Dreek's the name", "Dreadful... for me.");
		Assert.Equal(ES.spookySteev, EventChain_NullwhereTrail3.GetES());
		WalkUp(new Vector3(0f, 0f, 44f));
		Line("Spooky Steev here.");
		Line("Bunglebuns! Spookily delicious.");
		BackInTheScene();
		Assert.Equal(ES.ehrid, EventChain_NullwhereTrail3.GetES());
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(bunglebun));
		Dance(new Vector3(0f, 0f, 52f), "Eerie, isn't it?", "Eerie how well you move.");
		Assert.Equal(ES.scalissa, EventChain_NullwhereTrail3.GetES());
		WalkUp(new Vector3(0f, 0f, 60f));
		Line("You've danced past the whole trail?");
		BackInTheScene();
		Assert.Equal(ES.meetPersimmyInTower, EventChain_NullwhereTrail3.GetES());

		DayJobTests.StandBefore("door_nullwhereTower");
		PlayerHands.PressKey(KeyCode.Return);
		Line("Welcome to my tower, dancer.");
		Assert.Equal(SceneTag.nullwhere_towerRoom, GameManager.I().currentScene);
		Assert.Equal(ES.metPersimmyInTower, EventChain_NullwhereTrail3.GetES());
		Dance(null, "So you're the one dancing through my trail.", "My Pezboot... beaten!", npc: NPCName.nullwhere_boss);
		Assert.Equal(ES.defeatedPezboot, EventChain_NullwhereTrail3.GetES());
		DayJobTests.StandBefore("oobnetLever");
		PlayerHands.PressKey(KeyCode.Return);
		Line("Nullwhere's tower is lit!");
		PlayerHands.WaitForPanel<UI_TinstleTaskEnded>();
		PlayerHands.Tap("cancel");
		BackInTheScene();
		Assert.Equal(ES.nearlyDone, EventChain_NullwhereTrail3.GetES());
		Assert.True(TownProjectState.Get(TownProjects.TownProjectTag.nullwhereTower).IsDone());

		// Out of the tower and home by balloon.
		DayJobTests.StandBefore("door_nullwhereTrail");
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.nullwhereTrail);
		Talk(NPCName.wilba, "Nullwhere gives me the shivers.");
		TravelJobTests.Board("Badgetown");
		Line("You lit Nullwhere's tower?");
		Assert.Equal(SceneTag.newBadgetown_whitebox, GameManager.I().currentScene);
		BackInTheScene();
		Assert.True(GameHost.RunUntil(() => EventChain_NullwhereTrail3.GetES() == ES.runToBadgetownTower, 600), "the run to the tower did not begin");
		var climb = EventLibrary.Get().nullwhere_badgetownTower.questData;
		Assert.Contains(QuestManager.I().quests, q => q.questData == climb);
		PlayerHands.StepUpTo(GameObject.Find("door_tower").transform);
		PlayerHands.PressKey(KeyCode.Return);
		Line("There it is, Nullwhere's signal!");
		BackInTheScene();
		Assert.Equal(SceneTag.badgetownTowerRoom, GameManager.I().currentScene);
		Assert.Equal(ES.done, EventChain_NullwhereTrail3.GetES());
		Assert.Null(QuestManager.I().GetQuestByData(climb));
		Assert.DoesNotContain(QuestManager.I().quests, q => q.questData == climb);
		Assert.DoesNotContain(WorldManager.I().currentEventChains, c => c is EventChain_NullwhereTrail3);
		PlayerHands.AssertNoErrors();
	}

	// Persimmy's tower (from a save where Scalissa has sent the player in): the lever won't
	// move before Persimmy is beaten; a dance lost to her keeps the tower dark and she offers another,
	// which is won; she has no more to say, and walking for the door before the lever is pulled the
	// player thinks better of it.
	[Fact]
	public void PersimmysTowerBeforeItsLever()
	{
		TravelJobTests.BalloonReady(data, save => save["listOfQuestManager"][1]["nullwhere_state"] = (int)ES.meetPersimmyInTower);
		TravelJobTests.Board("Nullwhere");
		Assert.True(GameHost.RunUntil(() => GameManager.I().currentScene == SceneTag.nullwhereTrail && GameManager.I().InNormalState(), 3600), "the balloon did not land; " + PlayerHands.Why());
		DayJobTests.StandBefore("door_nullwhereTower");
		PlayerHands.PressKey(KeyCode.Return);
		Line("Welcome to my tower, dancer.");
		BackInTheScene();

		DayJobTests.StandBefore("oobnetLever");
		PlayerHands.PressKey(KeyCode.Return);
		PlayerHands.Run(1f);
		Assert.True(GameManager.I().InNormalState());
		Assert.Equal(ES.metPersimmyInTower, EventChain_NullwhereTrail3.GetES());

		Dance(null, "So you're the one dancing through my trail.", "Ha! The tower stays dark.", lose: true, npc: NPCName.nullwhere_boss);
		Assert.Equal(ES.metPersimmyInTower, EventChain_NullwhereTrail3.GetES());
		Dance(null, "Back for another dance?", "My Pezboot... beaten!", npc: NPCName.nullwhere_boss);
		Assert.Equal(ES.defeatedPezboot, EventChain_NullwhereTrail3.GetES());
		TalkUp(NPCName.nullwhere_boss);
		PlayerHands.Run(1f);
		Assert.True(GameManager.I().InNormalState());

		PlayerHands.WalkTo(new Vector3(0f, 0f, -5.2f), 0.5f, () => !GameManager.I().InNormalState());
		Line("I shouldn't leave before the tower's lever is pulled.");
		BackInTheScene();
		Assert.Equal(SceneTag.nullwhere_towerRoom, GameManager.I().currentScene);
		PlayerHands.AssertNoErrors();
	}

	// At home the camper stove cooks a bunglebun from each of the three sunbells (the second row,
	// after the cookie); then back to town.
	static void CookBunglebuns()
	{
		StorageJobTests.WalkHome();
		DayJobTests.StepUpToFurniture("camperStove");
		PlayerHands.PressKey(KeyCode.Return);
		var oven = PlayerHands.WaitForPanel<UI_Oven>();
		for (int i = 1; i <= 3; i++)
		{
			PlayerHands.PressListItem(oven, "panel/list", 1);
			Assert.True(GameHost.RunUntil(() => FarmingJobTests.Count("Bunglebun") == i, 600), "no bunglebun was cooked; " + PlayerHands.Why());
		}
		Assert.Equal(0, FarmingJobTests.Count("Sunbell"));
		PlayerHands.Run(0.5f);
		PlayerHands.Pad().TapButton("cancel");
		Assert.True(GameHost.RunUntil(() => UI_Oven.instance == null && GameManager.I().InNormalState(), 300), "the stove did not close; " + PlayerHands.Why());
		DayJobTests.WalkToTown();
	}

	// Walks up the trail until the villager there calls (the game leaves its normal state).
	static void WalkUp(Vector3 to) => PlayerHands.WalkTo(to, 1f, () => !GameManager.I().InNormalState());

	// The line a villager (or the player) says (its start), read to its end and confirmed.
	static void Line(string start)
	{
		UI_NewDialogueBubble bubble = null;
		string Text(UI_NewDialogueBubble b) => b == null ? "" : b.scrollingText.GetComponent<TMPro.TMP_Text>().text;
		bool shown = GameHost.RunUntil(() => (bubble = new UI_NewDialogueBubble[] { UI_DialogueBubble_NPC.instance, UI_DialogueBubble_NPC_Zoom.instance, UI_DialogueBubble_Player.instance, UI_DialogueBubble_Player_Zoom.instance }.FirstOrDefault(b => b != null)) != null && Text(bubble).StartsWith(start), 3000);
		Assert.True(shown, "no line \"" + start + "\" (showing \"" + Text(bubble) + "\"); " + PlayerHands.Why());
		Assert.True(GameHost.RunUntil(() => bubble.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
	}

	static void BackInTheScene() =>
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null && NewCutsceneSystem.instance == null, 1200), "the talk did not end; " + PlayerHands.Why());

	// Walks up to a villager in the scene, faces it and presses interact: its line is read.
	static void Talk(NPCName whom, string line)
	{
		BackInTheScene();
		TalkUp(whom);
		Line(line);
		BackInTheScene();
	}

	// Steps up to a villager (once its last talk has let go of it) and presses interact.
	static void TalkUp(NPCName whom)
	{
		var npc = NPCController.Get(whom);
		Assert.True(npc != null, whom + " is not in the scene");
		PlayerHands.Run(1.5f);
		PlayerHands.StepUpTo(npc.transform);
		PlayerHands.Run(0.2f);
		PlayerHands.Tap("confirm");
	}

	// Walks up the trail to a villager's spot (or talks to one) who calls the player to a dance: the
	// dance is danced out (or lost, every turn skipped) and the villager's word after it read.
	static void Dance(Vector3? trigger, string challenge, string after, bool lose = false, NPCName npc = NPCName.nobody)
	{
		BackInTheScene();
		if (trigger != null) WalkUp(trigger.Value);
		else TalkUp(npc);
		Line(challenge);
		BattleHands.BeginBattle(PlayerHands.WaitForPanel<UI_BattlePlanner>());
		BattleHands.PlayBattle(skipAll: lose);
		Assert.Equal(!lose, OobletManager.I().playerWonLastBattle);
		if (!lose)
		{
			PlayerHands.WaitForPanel<UI_OobletEarnXP>();
			// A level up shows its card; "nice!" takes it.
			GameHost.RunUntil(() => UI_DialogueBubble_NPC.instance != null || UI_DialogueBubble_NPC_Zoom.instance != null || UIManager.I().GetOpenPanel<UI_OobletLevelUp>() != null, 3000);
			var lvlUp = UIManager.I().GetOpenPanel<UI_OobletLevelUp>();
			if (lvlUp != null)
			{
				Assert.True(GameHost.RunUntil(() => lvlUp.defaultButton.activeInHierarchy, 600), "the level-up card has no button");
				PlayerHands.Press(lvlUp, "panel/done");
				var move = UI_JunkGet_BattleMove.instance;
				if (move != null) { PlayerHands.Run(1f); PlayerHands.Press(move, "panel/get"); }
			}
		}
		Line(after);
		BackInTheScene();
	}
}
