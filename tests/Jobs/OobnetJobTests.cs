using System.Linq;
using TownProjects;
using UnityEngine;
using Xunit;

// The Oobnet: the tower's lever, and the computer in the player's house whose online store
// lists the black backpack; buying it takes the price the store shows.
public class OobnetJobTests : GameTest
{
	[Fact]
	public void BuyBackpackFromOobnet()
	{
		SaveLoadTests.PlayFromSave(data, save => save["listOfInventoryManager"][1]["money"] = 400);
		StorageJobTests.WalkHome();
		var computer = TileStuff.TileManager.I().furniture.Single(f => f.item.name == "oobnetComputer" && f.scene == SceneTag.playerHouse);
		var front = computer.position + new Vector3(0f, 0f, -1.5f);
		PlayerHands.WalkTo(front, 0f, () => Vector3.Distance(Player.instance.transform.position, front) < 0.2f);
		PlayerHands.WalkTo(computer.position, 0f, () => InputController.I().lookingAt == computer.interactor.GetComponent<Interactable>(), 120);
		PlayerHands.PressKey(KeyCode.Return);

		var oobnet = PlayerHands.WaitForPanel<UI_Oobnet>();
		PlayerHands.Press(oobnet, "panel/mainMenu/oobay");
		Assert.True(oobnet.oobay.activeSelf);
		var row = oobnet.purchaseableItems.items[0].transform;
		Assert.Equal("Black Backpack", row.Find("itemName").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal("300", row.Find("price_bg/price").GetComponent<UnityEngine.UI.Text>().text);
		var backpack = WorldItemManager.I().itemsOnOobay[0].itemForSale;

		PlayerHands.Press(row.Find("buy_btn/btn").GetComponent<UnityEngine.UI.Button>());
		Assert.Equal(100, InventoryManager.I().money);
		Assert.Contains(backpack as WearableItem, InventoryManager.I().clothingInventory);
		Assert.Empty(WorldItemManager.I().itemsOnOobay);

		// Cancel steps back to the computer's menu, then closes it and hands the player back.
		PlayerHands.Tap("cancel");
		Assert.True(oobnet.mainMenu.activeSelf);
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_Oobnet>() == null && GameManager.I().InNormalState(), 600), "the Oobnet stayed open");
		PlayerHands.AssertNoErrors();
	}

	// The tower: with its town project open (by the town hall's dance won), the tower's door
	// in town offers it; "yes" begins it with the player's thought. Through the door with the starter the tower's
	// ooblets force a dance; won, the cutscene hands over the gummies they left (the flag the lever
	// waits for). Walking back to the exit the player thinks better of leaving; the lever pulled,
	// the project is done, the player's thought about the signal closes the cutscene and the task
	// is shown as done.
	[Fact]
	public void PullTowerLever()
	{
		BeginTowerAndDance();
		var state = TownProjectState.Get(TownProjectTag.badgetownOobnetTower);
		Assert.True(OobletManager.I().playerWonLastBattle, "the dance was lost");
		BattleHands.TakeXP();
		BattleHands.TakeSeed(backInScene: false);
		int money = InventoryManager.I().money;
		ReadThought();
		Assert.True(WorldEventChain.GetBool(EventChain_TownProjects.towerOobletsDefeated));
		Assert.True(WorldEventChain.GetBool(WorldEventChain.ValueKey.SCOOP_has_money_been_given));
		Assert.Equal(money + 100, InventoryManager.I().money);

		PlayerHands.WalkTo(GameObject.Find("townPath").transform.position, 0f, () => !GameManager.I().InNormalState(), 300);
		Assert.Equal("I shouldn't leave before the tower's lever is pulled.", UI_DialogueBubble_Player.instance.scrollingText.GetComponent<TMPro.TMP_Text>().text);
		ReadThought();
		Assert.Equal(SceneTag.badgetownTowerRoom, GameManager.I().currentScene);

		var lever = UnityEngine.Object.FindObjectOfType<OobnetLever>();
		PlayerHands.StepUpTo(lever.transform);
		PlayerHands.PressKey(KeyCode.Return);
		Assert.True(GameHost.RunUntil(() => state.IsDone(), 300), "the lever was not pulled; " + PlayerHands.Why());
		Assert.True(WorldEventChain.GetBool(EventChain_TownProjects.leverPulled));

		var thought = PlayerHands.WaitForPanel<UI_DialogueBubble_Player_Zoom>();
		Assert.True(GameHost.RunUntil(() => thought.scrollingText.IsComplete(), 600));
		PlayerHands.Tap("confirm");
		// Then the town shows the project as done.
		PlayerHands.WaitForPanel<UI_TinstleTaskEnded>();
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null && UI_TinstleTaskEnded.instance == null, 600), "the cutscene did not end; " + PlayerHands.Why());
		Assert.Equal(50f, lever.transform.GetChild(0).localEulerAngles.x, 1);
		PlayerHands.AssertNoErrors();
	}

	// A new game whose town hall dance is won, which opens the tower's project; back in town its
	// door's prompt, "yes" and the thought; then through the door with the starter, the tower's
	// ooblets' challenge taken and danced out (every turn skipped, to lose it).
	static void BeginTowerAndDance(bool lose = false)
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		TownProjectJobTests.BeginTownHall();
		TownProjectJobTests.WinTownHall();
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UI_TinstleTaskEnded.instance == null, 600));
		Assert.Equal(TownProjectStatus.available, TownProjectState.Get(TownProjectTag.badgetownOobnetTower).Status);
		DayJobTests.StandBefore("door_badgetown");
		PlayerHands.Tap("confirm");
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		PlayerHands.StepUpTo(GameObject.Find("door_tower").transform);
		PlayerHands.PressKey(KeyCode.Return);
		var prompt = PlayerHands.WaitForPanel<UI_TinstleTaskInitiate>();
		Assert.Equal("Fix the Oobnet tower", prompt.tpheader.textComponent.text);
		PlayerHands.Press(prompt, "panel/buttons/yes");
		ReadThought();
		Assert.Equal(TownProjectStatus.activeSeen, TownProjectState.Get(TownProjectTag.badgetownOobnetTower).Status);

		PlayerHands.StepUpTo(GameObject.Find("door_tower").transform);
		PlayerHands.PressKey(KeyCode.Return);
		var challenge = PlayerHands.WaitForPanel<UI_ConfirmationDialog>(3000);
		Assert.Equal(SceneTag.badgetownTowerRoom, GameManager.I().currentScene);
		PlayerHands.Press(challenge, "panel/box/yep");
		BattleHands.BeginBattle(PlayerHands.WaitForPanel<UI_BattlePlanner>());
		BattleHands.PlayBattle(skipAll: lose);
	}

	// The tower: losing its ooblets' dance sends the player back to town, where the defeat
	// thought is read; the project waits for a retry and the lever's flag is not set.
	[Fact]
	public void LosingTheTowerDanceSendsThePlayerBackToTown()
	{
		BeginTowerAndDance(lose: true);
		Assert.False(OobletManager.I().playerWonLastBattle, "the dance was won");
		ReadThought();
		Assert.Equal(SceneTag.newBadgetown_whitebox, GameManager.I().currentScene);
		Assert.Equal(TownProjectStatus.activeSeen, TownProjectState.Get(TownProjectTag.badgetownOobnetTower).Status);
		Assert.False(WorldEventChain.GetBool(WorldEventChain.ValueKey.SCOOP_has_money_been_given));
		PlayerHands.AssertNoErrors();
	}

	// The player's thoughts read through (and a junk-get card taken) until play is back to normal.
	static void ReadThought()
	{
		Assert.True(GameHost.RunUntil(() => GameManager.I().currentState == GameManager.GameState.dialogue, 3000), "no thought; " + PlayerHands.Why());
		for (int i = 0; i < 20 && !(GameManager.I().InNormalState() && NewCutsceneSystem.instance == null); i++)
		{
			var junk = UIManager.I().GetOpenPanel<UI_JunkGet_Simple>();
			if (junk != null && !junk.opening) PlayerHands.Press(junk, "panel/get");
			else if (GameManager.I().currentState == GameManager.GameState.dialogue) PlayerHands.Tap("confirm");
			PlayerHands.Run(1f);
		}
		Assert.True(GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, "the thoughts did not end; " + PlayerHands.Why());
	}
}
