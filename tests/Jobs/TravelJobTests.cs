using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Travel: the door out of the player's house, the town map board and the balloon's bell.
public class TravelJobTests : GameTest
{
	// Out of the house by its door: the farm loads and the player comes out in front of the house.
	// The settings' "stuck" puts her back at the farm's entrance, on the ground; from there she walks
	// back through the door into the house.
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

		PlayerHands.PressKey(KeyCode.Escape);
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_PauseMenu>(), "panel/mainMenuGrp/settings");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_Settings>(), "panel/stuck");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UIManager.I().GetOpenPanel<UI_Settings>() == null, 300), "the settings stayed open");
		Assert.Equal(0f, Player.instance.transform.position.y);
		PlayerHands.WalkTo(new Vector3(-5f, 0f, 1f), 0f, () => GameManager.I().currentScene == SceneTag.playerHouse);
		DayJobTests.ArriveIn(SceneTag.playerHouse);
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

	// The town map with Dubble met (in the save): she works in the cafe, out of the town's scene, so
	// the map draws her where the cafe stands in town (its door), and the open task, the town hall,
	// at the town hall's door; neither sits at the map's centre.
	[Fact]
	public void TheTownMapPlacesVillagersIndoorsAndTasksWhereTheyAre()
	{
		SaveLoadTests.PlayFromSave(data, s => NpcJobTests.SavedNpc(s, NPCName.dubble)["met"] = true);
		DayJobTests.StandBefore("townMap");
		PlayerHands.PressKey(KeyCode.Return);
		var map = PlayerHands.WaitForPanel<UI_TownMap>();
		PlayerHands.Run(0.5f);
		Vector2 OnMap(string townObject) => OnTheMap(map, GameObject.Find(townObject).transform.position);

		int dubble = map.befriendable.IndexOf(NPCName.dubble);
		Assert.True(dubble >= 0, "Dubble is not on the map");
		Assert.Equal(SceneTag.cafe, NPCStatus.Get(NPCName.dubble).currentScene);
		Assert.Null(NPCController.Get(NPCName.dubble));
		Assert.True((OnMap("door_cafe") - Marker(map.npcsList, dubble)).magnitude < 0.01f, "Dubble is drawn at " + Marker(map.npcsList, dubble));
		int townHall = map.availableTownProjects.IndexOf(TownProjects.TownProjectTag.openTownHall);
		Assert.True(townHall >= 0, "the town hall task is not on the map");
		Assert.True((OnMap("door_townhall") - Marker(map.tinstleTasksList, townHall)).magnitude < 0.01f, "the task is drawn at " + Marker(map.tinstleTasksList, townHall));
		Assert.NotEqual(new Vector2(map.map.sizeDelta.x / 2f, -map.map.sizeDelta.y / 2f), Marker(map.npcsList, dubble));
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_TownMap>() == null, 300), "the map stayed open");
		PlayerHands.AssertNoErrors();
	}

	// Where the town map places a spot of the town, between its corner markers.
	internal static Vector2 OnTheMap(UI_TownMap map, Vector3 at)
	{
		Vector3 topLeft = map.badgetown_topLeft.position, bottomRight = map.badgetown_bottomRight.position;
		return new Vector2(map.map.sizeDelta.x * (at.x - topLeft.x) / (bottomRight.x - topLeft.x), -map.map.sizeDelta.y * (at.z - topLeft.z) / (bottomRight.z - topLeft.z));
	}

	internal static Vector2 Marker(ListBehaviourHandler list, int index) => ((RectTransform)list.uiList.items[index].transform).anchoredPosition;

	// Out of the cafe by its door: the player comes back to town at the cafe's door (its entrance in
	// town, not the farm's), walking away from it; she turns round and walks back in.
	[Fact]
	public void CafeDoorBackToTown()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		CreatureJobTests.GoThrough("door_cafe", SceneTag.cafe);

		DayJobTests.StandBefore("door_badgetown");
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		Assert.Equal(SceneTag.cafe, GameManager.I().sceneTransition._sceneFrom);
		Vector3 door = GameObject.Find("door_cafe").transform.position;
		Assert.Equal(door, SceneData.instance.GetSceneConnection(SceneTag.cafe).transform.position);
		Assert.True(Vector3.Distance(door, Player.instance.transform.position) < 3.5f, "the player is at " + Player.instance.transform.position);
		Assert.True(Player.instance.transform.position.z < door.z, "the player is behind the door, at " + Player.instance.transform.position);
		CreatureJobTests.GoThrough("door_cafe", SceneTag.cafe);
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

	// Gimble at the bell once his balloon is mended (in the save, with the town's Oobnet tower done
	// and Mamoonia's tower begun): his talk offers the flight; "Let's fly!" opens the places the
	// balloon flies to, Mamoonia open and Nullwhere not yet; cancel leaves the player in town, and a
	// second talk answered "Not today." ends with no flight.
	[Fact]
	public void GimbleOffersTheFlightOnceTheBalloonFlies()
	{
		SaveLoadTests.PlayFromSave(data, s => SaveLoadTests.ProjectInSave(s, TownProjects.TownProjectTag.mamooniaTower, TownProjects.TownProjectStatus.active),
			TownProjects.TownProjectTag.balloon, TownProjects.TownProjectTag.badgetownOobnetTower);
		string offer = "She's patched up and ready to fly, Tess! Where shall we go?";

		DayJobTests.StandBefore("balloonCaller");
		PlayerHands.PressKey(KeyCode.Return);
		var bubble = PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>();
		Assert.True(GameHost.RunUntil(() => bubble.scrollingText.GetComponent<TMPro.TMP_Text>().text == offer, 300), "no offer; " + PlayerHands.Why());
		var answers = NpcJobTests.WaitForResponses(bubble);
		PlayerHands.Run(0.5f);
		Assert.Equal(new[] { "Let's fly!", "Not today." }, answers.Select(r => r.GetComponentInChildren<TMPro.TMP_Text>().text));
		PlayerHands.Press(answers[0].GetComponent<UnityEngine.UI.Button>());

		var picker = PlayerHands.WaitForPanel<UI_QuickRegionChange>();
		PlayerHands.Run(0.3f);
		var rows = picker.lbh.uiList.items;
		Assert.Equal(new[] { "Mamoonia", "Nullwhere", "Port Forward" }, rows.Select(r => r.transform.Find("btn/text").GetComponent<TMPro.TMP_Text>().text));
		Assert.Equal(new[] { false, true, true }, rows.Select(r => r.GetComponentInChildren<AltButtonJuice2>().IsDisabled()));
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_QuickRegionChange>() == null && GameManager.I().InNormalState(), 300), "the list stayed open; " + PlayerHands.Why());
		Assert.Equal(SceneTag.newBadgetown_whitebox, GameManager.I().currentScene);

		DayJobTests.StandBefore("balloonCaller");
		PlayerHands.PressKey(KeyCode.Return);
		bubble = PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>();
		answers = NpcJobTests.WaitForResponses(bubble);
		PlayerHands.Run(0.5f);
		PlayerHands.Press(answers[1].GetComponent<UnityEngine.UI.Button>());
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 300), "the talk did not end; " + PlayerHands.Why());
		PlayerHands.Run(1f);
		Assert.Null(UIManager.I().GetOpenPanel<UI_QuickRegionChange>());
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

	// From a save with the balloon and the towers before Nullwhere's done (and what the player does
	// in town first), the flight to Nullwhere and Nilda's meeting on landing.
	internal static void FlyToNullwhere(string data, System.Action<System.Text.Json.Nodes.JsonObject> edit = null, System.Action beforeFlight = null)
	{
		BalloonReady(data, edit);
		beforeFlight?.Invoke();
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

	// During the intro's first talks the farm is shut (EventChain_NewIntroA blocks it): walking to
	// Arah over the path to the farm keeps the player in town, and Arah talks.
	[Fact]
	public void TheFarmPathIsShutDuringTheIntroTalks()
	{
		IntroJobTests.LandByBoat();

		Func<bool> left = () => GameManager.I().currentScene != SceneTag.newBadgetown_whitebox;
		PlayerHands.WalkTo(GameObject.Find("farmPath").transform.position, 0.2f, left);
		var arah = NPCController.Get(NPCName.arah);
		PlayerHands.WalkTo(arah.transform.position, 1.5f, left);
		Assert.Equal(SceneTag.newBadgetown_whitebox, GameManager.I().currentScene);
		Assert.True(GameHost.RunUntil(() => InputController.I().lookingAt == arah.GetComponent<Interactable>(), 120), "not facing Arah");
		PlayerHands.Tap("confirm");
		var bubble = PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>();
		Assert.Equal("Hi! I'm Arah. Welcome!", bubble.scrollingText.GetComponent<TMPro.TMP_Text>().text);
		PlayerHands.AssertNoErrors();
	}
}
