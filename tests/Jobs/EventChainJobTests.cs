using System.Linq;
using UnityEngine;
using Xunit;
using ES = EventChain_NullwhereTrail3.EventState;

public class EventChainJobTests : GameTest
{
	// Job 37: beginning a new game creates the first day's event chains (CreateEventChains on the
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

	// Job 37, the Nullwhere trail from the balloon's landing to its end: Nilda, met on landing, has
	// a word for the player; walking up the trail, each villager calls the player over: Howurb and
	// Glarence dance the player (a dance lost to Howurb is danced again).
	[Fact]
	public void NullwhereTrailFromArrivalToItsEnd()
	{
		TravelJobTests.FlyToNullwhere(data);
		Talk(NPCName.nullwhere_nilda, "The trail winds north");
		Assert.Equal(ES.howurb, EventChain_NullwhereTrail3.GetES());

		Dance(new Vector3(0f, 0f, 12f), "Hooowl! Nobody walks past", "Hooowl! Come back when", lose: true);
		Assert.Equal(ES.howurb, EventChain_NullwhereTrail3.GetES());
		Dance(null, "Hooowl! Nobody walks past", "Hooo... you dance like the moon", npc: NPCName.howlingHowurb);
		Assert.Equal(ES.glarence, EventChain_NullwhereTrail3.GetES());
		Dance(new Vector3(0f, 0f, 20f), "I'm Glarence.", "Hmph. Fine.");
		Assert.Equal(ES.nibby, EventChain_NullwhereTrail3.GetES());
		PlayerHands.AssertNoErrors();
	}

	// The line a villager says (its start), read to its end and confirmed.
	static void Line(string start)
	{
		UI_NewDialogueBubble bubble = null;
		string Text(UI_NewDialogueBubble b) => b == null ? "" : b.scrollingText.GetComponent<TMPro.TMP_Text>().text;
		bool shown = GameHost.RunUntil(() => (bubble = (UI_NewDialogueBubble)UI_DialogueBubble_NPC.instance ?? UI_DialogueBubble_NPC_Zoom.instance) != null && Text(bubble).StartsWith(start), 3000);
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
		if (trigger != null) PlayerHands.WalkTo(trigger.Value, 1f, () => !GameManager.I().InNormalState());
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
