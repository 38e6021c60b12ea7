using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// From later in the game: the oobcoop, the tournament, the dance barn and the treabie
// shrine; each starts from a save of the new game, edited in the save's own form.
public class CreatureJobTests : GameTest
{
	// From a save with ten planklets in the pockets: the coop is built at the fabricuter; on the farm, in farming mode, the coop held in the hotbar is put down on the
	// tile under the cursor; going into it opens the coop's panel, where the starter is put in its slot; back on the farm it works
	// the tiles around the coop.
	[Fact]
	public void CoopOobletWorksTheFarm()
	{
		SaveLoadTests.PlayFromSave(data, save => InPocketsInSave(save, "item-planklet", 10));
		var starter = OobletManager.I().playerOoblets[0].stats;
		// The coop is built at the cafe's fabricuter from ten planklets.
		GoThrough("door_cafe", SceneTag.cafe);
		PlayerHands.PressListItem(CraftingJobTests.OpenFabricuter(), "panel/list", 2);
		Assert.True(GameHost.RunUntil(() => FarmingJobTests.Count("oobcoop1") == 1, 600), "no coop was built; " + PlayerHands.Why());
		PlayerHands.Pad().TapButton("cancel");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 300));
		DayJobTests.StandBefore("door_badgetown");
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		PlayerHands.WalkTo(GameObject.Find("farmPath").transform.position, 0.2f, until: () => GameManager.I().currentScene != SceneTag.newBadgetown_whitebox);
		DayJobTests.ArriveIn(SceneTag.playerFarm);
		PlayerHands.PressKey(KeyCode.Q);
		FarmingJobTests.Select("oobcoop1");
		PlayerHands.PressKey(KeyCode.Return);
		var coop = TileStuff.TileManager.I().furniture.Single(f => f.item.name == "oobcoop1");
		Assert.Equal(0, FarmingJobTests.Count("oobcoop1"));
		PlayerHands.PressKey(KeyCode.Q);
		// Only an ooblet at home takes a job: the starter is sent home from the journal first.
		PlayerHands.Press(OobletPartyJobTests.ChooseFirstFollower(), "panel/info/menu/sendHome");
		PlayerHands.Run(0.5f);
		PlayerHands.PressKey(KeyCode.Tab);
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && !UIManager.I().modalOpen, 300), "the journal did not close");
		PlayerHands.StepUpTo(coop.interactor.transform);
		PlayerHands.Run(0.2f);
		PlayerHands.PressKey(KeyCode.Return);
		var ui = PlayerHands.WaitForPanel<UI_OobCoopUI>(1800);
		Assert.Equal(SceneTag.oobcoop, GameManager.I().currentScene);
		PlayerHands.PressListItem(ui, "panel/ooblets", 0);
		var picker = PlayerHands.WaitForPanel<UI_GenericOobletList>();
		PlayerHands.Run(0.3f);
		PlayerHands.Press(picker.transform.Find("panel/lists/content/home/list").GetComponentInChildren<Button>());
		Assert.Equal(OobletStats.Status.oobcoop_new, starter.status);
		Assert.Same(starter, coop.oobcoop_assignedOoblets[0]);
		PlayerHands.Run(0.5f);
		PlayerHands.Tap("cancel");
		DayJobTests.ArriveIn(SceneTag.playerFarm);

		Assert.True(GameHost.RunUntil(() => starter.job != null && starter.job.jobState == PlayerOoblet.OobletJobState.doing, 60 * 60), "the coop ooblet took no job; " + PlayerHands.Why());
		Assert.Contains(starter.job.jobLocation_tile, coop.NearbyTiles());

		// A seed planted on the tile west of the coop, in its reach: the coop's tile is a neighbour,
		// whose empty furniture layers are passed over, and the coop's bonus reaches the new crop.
		PlayerHands.PressKey(KeyCode.Q);
		PlayerHands.Run(0.5f);
		var beside = coop.position + Vector3.left;
		for (int i = 0; i < 20 && (FarmingCursor.I().cursor.x != beside.x || FarmingCursor.I().cursor.z != beside.z); i++)
		{
			var d = beside - FarmingCursor.I().cursor;
			PlayerHands.Stick(System.Math.Sign(System.Math.Round(d.x)), d.x != 0 ? 0 : System.Math.Sign(System.Math.Round(d.z)));
			PlayerHands.Run(0.05f);
			PlayerHands.Stick(0, 0);
			PlayerHands.Run(0.3f);
		}
		var tile = TileStuff.TileManager.I().FindTile(SceneTag.playerFarm, beside);
		Assert.Same(tile.tileInWorld.GetComponent<Interactable>(), InputController.I().lookingAt);
		FarmingJobTests.Select("hoe");
		FarmingJobTests.Interact();
		FarmingJobTests.Select("plampSeed");
		FarmingJobTests.Interact();
		Assert.True(tile.FarmData().cropPlanted);
		Assert.Equal(5, tile.FarmData().bonus);
		PlayerHands.AssertNoErrors();
	}

	// An amount of an item (one by default) in the first empty cell of the player's pockets, in the save's own form.
	internal static void InPocketsInSave(JsonObject save, string uuid, int amount = 1)
	{
		int pockets = (int)save["listOfInventoryManager"][1]["playerInventory"];
		var cells = save["listOfInventoryCell"].AsArray();
		var empty = save["listOfInventoryContainer"][pockets]["itms"].AsArray().Select(i => cells[(int)i]).First(c => (string)c["template"] == "null");
		empty["template"] = uuid;
		empty["amt"] = amount;
	}

	// Steps up to a scene object (a door, the sign-up sheet), interacts and waits to be in the given scene.
	internal static void GoThrough(string door, SceneTag to)
	{
		PlayerHands.StepUpTo(GameObject.Find(door).transform);
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(to);
	}

	// With the dance barn built, the player goes in and reads the tournament's sign-up
	// sheet: the ledger lists today's three dancers (townsfolk who dance in the barn) and the week
	// ahead; "let's go!" previews the first battle, and yes opens the battle planner against that
	// dancer; the won battle is marked on today's tournament.
	[Fact]
	public void TournamentBattleFromTheSignUpSheet()
	{
		SaveLoadTests.PlayFromSave(data, save => save["listOfSystemToggle"][1]["danceBarn"] = true, TownProjects.TownProjectTag.dancebarn);
		GoThrough("door_danceBarn", SceneTag.danceBarn);
		GoThrough("tournamentSignup", SceneTag.danceBarn);
		var ledger = PlayerHands.WaitForPanel<UI_TournamentLedger>(600);
		var tournament = Tournament.Get();
		Assert.Equal(3, ledger.battlesInTodaysTournament.uiList.currentSize);
		Assert.Equal(new[] { -1, -1, -1 }, tournament.state);
		Assert.All(tournament.battleWhom, n => Assert.True(NPCStatus.Get(n).canDanceBarn));
		Assert.Contains(StaticNPCData.Get(tournament.battleWhom[0]).visualName, ledger.msg.text);
		PlayerHands.Press(ledger, "panel/letsGo");
		var preview = PlayerHands.WaitForPanel<UI_ConfirmationDialog>(600);
		PlayerHands.Press(preview, "panel/box/yep");
		var battle = BattleHands.BeginBattle(PlayerHands.WaitForPanel<UI_BattlePlanner>());
		Assert.Equal(BattlePlan.BattleType.tournament, battle.BD().plan.battleType);
		BattleHands.PlayBattle();
		Assert.True(OobletManager.I().playerWonLastBattle);
		// The win's XP, then the first stage's prize.
		BattleHands.TakeXP();
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(3000), "panel/get");
		Assert.True(GameHost.RunUntil(() => tournament.state[0] != -1, 3000), "the battle's result was not marked; " + PlayerHands.Why());
		Assert.Equal(new[] { 1, -1, -1 }, tournament.state);
		// The dancer has a word after the battle; then the game goes on in the barn.
		for (int i = 0; i < 8 && !GameManager.I().InNormalState(); i++) { PlayerHands.Run(1f); PlayerHands.Tap("confirm"); }
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 600), "the tournament battle did not end; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	// With the dance barn built, each hour its two practice spots take barn dancers who are
	// not in today's tournament; the save holds Wilba (who also stands in Nullwhere) at the first
	// spot for a shift till tomorrow, the second is free. The player goes in (the second spot has
	// taken a dancer by then), talks to Wilba and says yes to a practice dance: the planner opens
	// against her ooblet, the dance is won and she has a word on it. Talked to again, a "no" ends
	// the talk.
	[Fact]
	public void PracticeMatchInTheDanceBarn()
	{
		SaveLoadTests.PlayFromSave(data, save =>
		{
			save["listOfSystemToggle"][1]["danceBarn"] = true;
			JsonObject Spot(NPCName npc, int index) => new JsonObject { ["npc"] = (int)npc, ["untilDay"] = (int)save["listOfGameManager"][1]["day"] + 1, ["untilTime"] = 0, ["barnIndex"] = index };
			save["listOfDanceBarnPracticeMatch"] = new JsonArray(null, Spot(NPCName.wilba, 0), Spot(NPCName.nobody, 1));
			save["listOfWorldManager"][1]["danceBarnPracticeMatches"] = new JsonArray(1, 2);
			save["listOfNPCStatus"].AsArray().Skip(1).Single(n => (int)n["npc"] == (int)NPCName.wilba)["currentSchedule"] = "sched-danceBarnPractice0";
		}, TownProjects.TownProjectTag.dancebarn);
		Assert.True(GameHost.RunUntil(() => WorldManager.I().danceBarnPracticeMatches[1].npc != NPCName.nobody, 60 * 600), "the second practice spot took no dancer; " + PlayerHands.Why());
		var spots = WorldManager.I().danceBarnPracticeMatches;
		Assert.Equal(NPCName.wilba, spots[0].npc);
		Assert.True(NPCStatus.Get(spots[1].npc).canDanceBarn);
		Assert.DoesNotContain(spots[1].npc, Tournament.Get().battleWhom);
		GoThrough("door_danceBarn", SceneTag.danceBarn);
		for (int i = 0; i < spots.Length; i++)
			Assert.True(NPCController.Get(spots[i].npc) != null && Vector3.Distance(NPCController.Get(spots[i].npc).transform.position, SceneInfo.Get(SceneTag.danceBarn).GetStandPoint("practice" + i).position) < 0.5f, "no dancer at practice spot " + i);
		var dancer = NPCController.Get(NPCName.wilba);

		var bubble = NpcJobTests.TalkTo(dancer);
		PlayerHands.Press(NpcJobTests.WaitForResponses(bubble)[0].GetComponent<Button>());
		var battle = BattleHands.BeginBattle(PlayerHands.WaitForPanel<UI_BattlePlanner>());
		Assert.Equal(BattlePlan.BattleType.npc, battle.BD().plan.battleType);
		Assert.Equal(spots[0].npc, battle.BD().plan.npcName);
		BattleHands.PlayBattle();
		Assert.True(OobletManager.I().playerWonLastBattle);
		BattleHands.TakeXP();
		NpcJobTests.ConfirmLine(PlayerHands.WaitForPanel<UI_DialogueBubble_NPC>(3000), "Wow, you've got moves! Good practice.");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 600), "the practice match did not end; " + PlayerHands.Why());
		Assert.Equal(SceneTag.danceBarn, GameManager.I().currentScene);

		bubble = NpcJobTests.TalkTo(dancer);
		PlayerHands.Press(NpcJobTests.WaitForResponses(bubble)[1].GetComponent<Button>());
		NpcJobTests.ConfirmLine(bubble, "Come back any time for a practice dance.");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_DialogueBubble_NPC.instance == null, 600), "the talk did not end; " + PlayerHands.Why());

		// Back out by the barn's door, the player stands on the town side of it.
		DayJobTests.StandBefore("door_badgetown");
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		Assert.True(Player.instance.transform.position.z < GameObject.Find("door_danceBarn").transform.position.z, "the player is past the barn's door, at " + Player.instance.transform.position);
		PlayerHands.AssertNoErrors();
	}

	// With the treabie altar's project done, a plamp from the pockets is offered at the
	// shrine north of the square; the player places it and three wild ooblets come to it. One
	// challenges the player, who accepts and dances it down; its seed is taken and the shrine's
	// ooblets go home.
	[Fact]
	public void TreabieOfferedAtTheShrineDrawsOoblets()
	{
		SaveLoadTests.PlayFromSave(data, save => InPocketsInSave(save, "item-plamp"), TownProjects.TownProjectTag.legacy_treabieAltar);
		var plamp = FullItemLibrary.Get().GetItem("plamp");
		var shrine = Object.FindObjectOfType<TreabieShrine>();
		PlayerHands.StepUpTo(shrine.transform);
		PlayerHands.PressKey(KeyCode.Return);
		var panel = PlayerHands.WaitForPanel<UI_TreabieShrine>();
		PlayerHands.PressListItem(panel, "panel/bg/treabies", 0);
		var confirm = PlayerHands.WaitForPanel<UI_ConfirmationDialog>();
		Assert.Contains("Plamp", confirm.text.text);
		PlayerHands.Press(confirm, "panel/box/yep");

		Assert.True(GameHost.RunUntil(() => Object.FindObjectsOfType<OobletController>().Count(o => Vector3.Distance(o.transform.position, shrine.treabieHook.position) < 1f) == 3, 60 * 30),
			"no ooblets came to the treabie; " + PlayerHands.Why());
		Assert.Same(plamp, RegionLog.Get(SceneTag.newBadgetown_whitebox).shrine.item);
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(plamp));
		var challenge = PlayerHands.WaitForPanel<UI_ConfirmationDialog>();
		Assert.Contains("Dance challenge", challenge.text.text);
		PlayerHands.Press(challenge, "panel/box/yep");
		var battle = BattleHands.BeginBattle(PlayerHands.WaitForPanel<UI_BattlePlanner>());
		var wild = battle.BD().GetPrimaryWildOoblet().oob;
		BattleHands.PlayBattle();
		Assert.True(OobletManager.I().playerWonLastBattle);
		BattleHands.TakeXP();
		BattleHands.TakeSeed();
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(wild.GetSeed_PostBattle()));
		Assert.True(GameHost.RunUntil(() => !Object.FindObjectsOfType<OobletController>().Any(o => Vector3.Distance(o.transform.position, shrine.treabieHook.position) < 1f), 600), "the shrine's ooblets did not go home");
		PlayerHands.AssertNoErrors();
	}

	// Research: in Rugnolia's laboratory the ooblet scanner, while its project is open,
	// offers the project that fixes it up; taking it on begins the project.
	[Fact]
	public void ScannerOffersItsProject()
	{
		SaveLoadTests.PlayFromSave(data, save => SaveLoadTests.ProjectInSave(save, TownProjects.TownProjectTag.scanner, TownProjects.TownProjectStatus.available));
		GoThrough("door_laboratory", SceneTag.laboratory);
		GoThrough("oobletScanner", SceneTag.laboratory);
		var offer = PlayerHands.WaitForPanel<UI_TinstleTaskInitiate>();
		Assert.Equal("Fix up the scanner", offer.tpheader.textComponent.text);
		PlayerHands.Press(offer, "panel/buttons/yes");
		Assert.True(GameHost.RunUntil(() => TownProjectState.Get(TownProjects.TownProjectTag.scanner).HasBegun(), 600), "the scanner's project did not begin; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	// Accessories: with the Mossprouts clubhouse open, the player walks in by its door in
	// town and buys the sprout hat from the club's shelf of accessories; the journal's accessories
	// view of the starter lists it, and choosing it puts it on the starter, on its hat hook.
	[Fact]
	public void StarterWearsAHatBoughtAtTheClubhouse()
	{
		SaveLoadTests.PlayFromSave(data, save => save["listOfInventoryManager"][1]["money"] = 400, TownProjects.TownProjectTag.mossprouts);
		GoThrough("door_mossprouts", SceneTag.mossprouts);
		Assert.Equal(new[] { "bowTie", "roundSpecs", "sproutHat", "twigWand" }, Object.FindObjectsOfType<PurchaseableItem>().Select(g => g.sellItem.item.name).OrderBy(n => n).ToArray());
		var hat = FullItemLibrary.Get().GetItem("sproutHat") as OobletAccessory;
		int money = InventoryManager.I().money;
		ShopHands.Buy("sproutHat", 1);
		Assert.Equal(money - hat.BuyPrice(), InventoryManager.I().money);
		Assert.Equal(1, InventoryManager.PlayerInv().NumberOfThisItem(hat));
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction(Stats.ActionType.buyFromClubhouse));

		var starter = OobletManager.I().playerOoblets[0].stats;
		var page = OobletPartyJobTests.ChooseFirstFollower();
		PlayerHands.Press(page, "panel/info/menu/accessories");
		PlayerHands.Run(0.5f);
		PlayerHands.PressListItem(page, "panel/info/accInv/list", 0);
		PlayerHands.Run(0.3f);
		Assert.Contains(hat, starter.accessories);
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(hat));
		Assert.Equal(1, starter.oobletInWorld.transform.Find("root/accessoryHooks/hat").childCount);
		PlayerHands.AssertNoErrors();
	}
}
