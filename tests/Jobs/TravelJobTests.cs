using System.Linq;
using UnityEngine;
using Xunit;

// Job 6, travel: the door out of the player's house, the town map board and the balloon's bell.
public class TravelJobTests : GameTest
{
	// Out of the house by its door: the farm loads and the player comes out in front of the house.
	[Fact]
	public void HouseDoorBackToTheFarm()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		StorageJobTests.WalkHome();

		DayJobTests.StandBefore("door_playerFarm");
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.playerFarm);
		Assert.Equal(SceneTag.playerHouse, GameManager.I().sceneTransition._sceneFrom);
		Assert.True(Vector3.Distance(GameObject.Find("houseDoor").transform.position, Player.instance.transform.position) < 5f,
			"the player is at " + Player.instance.transform.position);
		PlayerHands.AssertNoErrors();
	}

	// The town map board: the map lists the villagers the player has met (and Polt), the town's
	// herds and the open town tasks, placed on the map; cancel closes it.
	[Fact]
	public void ReadTheTownMap()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		DayJobTests.StandBefore("townMap");
		PlayerHands.PressKey(KeyCode.Return);
		var map = PlayerHands.WaitForPanel<UI_TownMap>();
		PlayerHands.Run(0.5f);
		string[] Names(ListBehaviourHandler l) => l.uiList.items.Select(i => i.GetComponentInChildren<ContainedText>(true).textComponent.text).ToArray();
		Assert.Equal(map.befriendable.Select(n => StaticNPCData.Get(n).visualName), Names(map.npcsList));
		Assert.Equal("Polt", Names(map.npcsList).Last());
		Assert.Equal(RegionLog.Get(SceneTag.newBadgetown_whitebox).herdLogs.Select(h => h.ooblets[0].oobletType.visualName), Names(map.oobletsList));
		Assert.Equal(map.availableTownProjects.Count, map.tinstleTasksList.uiList.items.Length);

		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_TownMap>() == null && GameManager.I().InNormalState(), 300), "the map stayed open; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	// The balloon's bell: its main button calls Gimble, who waits by the balloon spot while the
	// balloon is broken and says so; the second button lists the places the balloon flies to; before
	// the town's Oobnet tower is built none can be chosen (Port Forward is coming soon), and choosing
	// one says why.
	[Fact]
	public void BalloonDestinations()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		DayJobTests.StandBefore("balloonCaller");
		PlayerHands.PressKey(KeyCode.Return);
		NpcJobTests.ConfirmLine(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>(), "My balloon's torn to ribbons, Tess. Once it's patched up I'll fly you anywhere!");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 300), "the talk did not end; " + PlayerHands.Why());

		DayJobTests.StandBefore("balloonCaller");
		PlayerHands.PressKey(KeyCode.E);
		var picker = PlayerHands.WaitForPanel<UI_QuickRegionChange>();
		PlayerHands.Run(0.3f);
		var rows = picker.lbh.uiList.items;
		Assert.Equal(new[] { "Mamoonia", "Nullwhere", "Port Forward" }, rows.Select(r => r.transform.Find("btn/text").GetComponent<TMPro.TMP_Text>().text));
		Assert.All(rows, r => Assert.True(r.GetComponentInChildren<AltButtonJuice2>().IsDisabled()));
		Assert.Equal(new[] { false, false, true }, rows.Select(r => r.transform.Find("btn/comingSoon").gameObject.activeSelf));
		Assert.False(picker.noDestinations.activeSelf);

		PlayerHands.Press(rows[0].GetComponentInChildren<UnityEngine.UI.Button>());
		var why = PlayerHands.WaitForPanel<UI_TutorializedText>();
		Assert.Same(picker.badgetownTowerReq, TutorialTextLibrary.current);
		Assert.True(GameHost.RunUntil(() => why.scrollingText.IsComplete(), 600), "the note did not finish");
		PlayerHands.PressKey(KeyCode.Return);
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_TutorializedText>() == null, 300), "the note stayed");
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_QuickRegionChange>() == null, 300), "the list stayed open");
		Assert.Equal(SceneTag.newBadgetown_whitebox, GameManager.I().currentScene);
		PlayerHands.AssertNoErrors();
	}

	// The balloon to Nullwhere: with Gimble's balloon mended, the town's Oobnet tower and Mamoonia's
	// done and Nullwhere's tower under way (in the save), the player steps into the landed balloon's
	// basket, thinks a line, picks Nullwhere and flies there; on landing the trail's event chain
	// (EventChain_NullwhereTrail3, begun with the new game at meetNilda) plays Nilda's meeting and
	// moves on to howurb, which waits for the player to walk up the trail.
	[Fact]
	public void BalloonFliesToNullwhereWhereNildaMeetsThePlayer()
	{
		FlyToNullwhere(data);
		PlayerHands.Run(2f);
		Assert.Equal(EventChain_NullwhereTrail3.EventState.howurb, QuestManager.I().nullwhere_state);
		PlayerHands.AssertNoErrors();
	}

	// From a save with the balloon and the towers before Nullwhere's done, the flight to Nullwhere
	// and Nilda's meeting on landing.
	internal static void FlyToNullwhere(string data, System.Action<System.Text.Json.Nodes.JsonObject> edit = null)
	{
		BalloonReady(data, edit);
		Assert.Equal(EventChain_NullwhereTrail3.EventState.meetNilda, EventChain_NullwhereTrail3.GetES());
		Board("Nullwhere");

		var nilda = PlayerHands.WaitForPanel<UI_DialogueBubble_NPC_Zoom>(3000);
		Assert.Equal(SceneTag.nullwhereTrail, GameManager.I().currentScene);
		Assert.Equal(EventChain_NullwhereTrail3.EventState.howurb, EventChain_NullwhereTrail3.GetES());
		Assert.StartsWith("A visitor, all the way out in Nullwhere? I'm Nilda.", nilda.scrollingText.GetComponent<TMPro.TMP_Text>().text);
		Assert.True(GameHost.RunUntil(() => nilda.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, 600), "the meeting did not end; " + PlayerHands.Why());
	}

	// From a save with the balloon mended and the towers before Nullwhere's done.
	internal static void BalloonReady(string data, System.Action<System.Text.Json.Nodes.JsonObject> edit = null)
	{
		SaveLoadTests.PlayFromSave(data, edit, TownProjects.TownProjectTag.balloon, TownProjects.TownProjectTag.badgetownOobnetTower, TownProjects.TownProjectTag.mamooniaTower);
		Assert.Equal(TownProjects.TownProjectStatus.available, TownProjectState.Get(TownProjects.TownProjectTag.nullwhereTower).Status);
	}

	// Steps into the landed balloon's basket, reads the player's thought and picks where to fly.
	internal static void Board(string destination)
	{
		DayJobTests.StandBefore("basket");
		PlayerHands.PressKey(KeyCode.Return);
		var thought = PlayerHands.WaitForPanel<UI_DialogueBubble_Player_Zoom>();
		Assert.True(GameHost.RunUntil(() => thought.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
		var picker = PlayerHands.WaitForPanel<UI_QuickRegionChange>();
		PlayerHands.Run(0.3f);
		var row = picker.lbh.uiList.items.Single(r => r.transform.Find("btn/text").GetComponent<TMPro.TMP_Text>().text == destination);
		PlayerHands.Press(row.GetComponentInChildren<UnityEngine.UI.Button>());
	}
}
