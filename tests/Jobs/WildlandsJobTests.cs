using System.Text.Json.Nodes;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// With two ooblets the player sends one to the wildlands at the deposit point by the gate
// (OobletDepositInteractor -> UI_Wildlands -> add an ooblet -> choose, confirm); the ooblet walks off,
// is recorded in the wildlands and the panel comes back listing it.
public class WildlandsJobTests : GameTest
{
	[Fact]
	public void AnOobletIsSentToTheWildlands()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var panel = SendAShrumbo();

		// The challenge the unlock offer began: "done" is clicked; it pays its 25 points only once
		// the challenge's deposits are in.
		var challenge = QuestManager.I().wildlandsChallenge;
		Assert.NotNull(challenge);
		Assert.True(panel.doneChallengeBtn.gameObject.activeInHierarchy);
		bool ready = challenge.ReadyToBeDone();
		Assert.Equal(ready, !panel.doneChallengeBtn.IsDisabled());
		panel.doneChallengeBtn.GetComponent<Button>().onClick.Invoke();
		PlayerHands.Run(1f);
		Assert.True(ready == challenge.done, "type " + challenge.wildlandsChallengeType + " amount " + challenge.AmountDone() + "/" + challenge.targetAmount + " ready " + ready);
		Assert.Equal(ready ? 25 : 0, WorldManager.I().wildlandsPoints + 25 * WorldManager.I().wildlandsLevel);
		PlayerHands.AssertNoErrors();
	}

	// A wild shrumbo caught and grown, taken to the deposit point (the unlock offer taken on) and
	// sent to the wildlands; the panel comes back listing it. Past level 2 the deposit point makes
	// no offer.
	static UI_Wildlands SendAShrumbo(bool offer = true)
	{
		CatchingJobTests.HarvestBulb(CatchingJobTests.PlantWildSeed());
		Assert.Equal(2, OobletManager.I().playerOoblets.Count);
		var shrumbo = OobletManager.I().playerOoblets.Last().stats;

		// Out of farming mode (Q) and back to town by the farm's south path, up to the deposit point.
		if (InputController.I().inPrecisionMode) PlayerHands.PressKey(KeyCode.Q);
		Assert.False(InputController.I().inPrecisionMode);
		PlayerHands.WalkTo(GameObject.Find("townPath").transform.position, 0.2f, until: () => GameManager.I().currentScene != SceneTag.playerFarm);
		Assert.True(GameHost.RunUntil(() => GameManager.I().currentScene == SceneTag.newBadgetown_whitebox && GameManager.I().InNormalState() && Player.instance != null, 1200), "not back in town; " + PlayerHands.Why());
		var deposit = Object.FindObjectOfType<OobletDepositInteractor>();
		PlayerHands.StepUpTo(deposit.transform);
		Assert.True(GameHost.RunUntil(() => InputController.I().lookingAt == deposit.GetComponent<Interactable>(), 60), "not looking at the deposit point");
		// The first visit offers Tinstle's task to open the wildlands to level 2; taking it on, the
		// deposit point then opens the wildlands panel.
		PlayerHands.Run(1f);
		PlayerHands.PressKey(KeyCode.Return);
		if (offer)
		{
			PlayerHands.Press(PlayerHands.WaitForPanel<UI_TinstleTaskInitiate>(), "panel/buttons/yes");
			var thought = PlayerHands.WaitForPanel<UI_DialogueBubble_Player_Zoom>();
			Assert.True(GameHost.RunUntil(() => thought.scrollingText.IsComplete(), 600));
			PlayerHands.Tap("confirm");
			Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && NewCutsceneSystem.instance == null, 600), "the cutscene did not end; " + PlayerHands.Why());
			Assert.NotEqual(TownProjects.TownProjectStatus.available, TownProjectState.Get(TownProjects.TownProjectTag.level2Wildlands).Status);
			PlayerHands.StepUpTo(deposit.transform);
			Assert.True(GameHost.RunUntil(() => InputController.I().lookingAt == deposit.GetComponent<Interactable>(), 60), "not looking at the deposit point");
			PlayerHands.PressKey(KeyCode.Return);
		}
		var panel = PlayerHands.WaitForPanel<UI_Wildlands>();

		PlayerHands.Press(panel, "panel/addOoblet");
		var picker = PlayerHands.WaitForPanel<UI_GenericOobletList>();
		PlayerHands.Run(0.3f);
		var rows = picker.transform.Find("panel/lists/content/follow/list").GetComponentsInChildren<Button>();
		Assert.Equal(2, rows.Length);
		var row = rows.Last();
		Assert.Equal(shrumbo.nickName, row.transform.Find("oobletName/GameObject/name").GetComponent<TMPro.TMP_Text>().text);
		PlayerHands.Press(row);
		var confirm = PlayerHands.WaitForPanel<UI_ConfirmationDialog>();
		Assert.Contains(shrumbo.nickName, confirm.text.text);
		PlayerHands.Press(confirm, "panel/box/yep");

		// The ooblet walks through the gate and is recorded in the wildlands; then the panel opens again.
		Assert.True(GameHost.RunUntil(() => shrumbo.status == OobletStats.Status.inWildlands, 60 * 20), "not deposited; " + PlayerHands.Why());
		panel = PlayerHands.WaitForPanel<UI_Wildlands>(600);
		PlayerHands.Run(0.3f);
		Assert.Single(OobletManager.I().playerOoblets);
		Assert.Equal(new[] { shrumbo }, OobletManager.I().depositedOobletsInWildlands);
		Assert.Contains(OobletSpecies.shrumbo, OobletManager.I().wildlandsHistory);
		return panel;
	}

	// With 25 points and a live challenge for a shrumbo in the save (the offer keeps a live one), the
	// shrumbo's challenge done fills the meter to the first level:
	// the level-up card, then the next level's reward on the panel; the first level's reward is the
	// spicy scrub (an alert, no item). The panel closes on cancel, and through the gate the scrub is
	// open; the shrumbo there is petted and stays paused a moment after it; the player walks back to town.
	[Fact]
	public void TheFirstLevelIsReachedAndItsRewardGiven()
	{
		SaveLoadTests.PlayFromSave(data, s =>
		{
			s["listOfWorldManager"].AsArray()[1]["wildlandsPoints"] = 25;
			ShrumboChallenge(s);
		});
		var panel = SendAShrumbo();
		Assert.True(QuestManager.I().wildlandsChallenge.ReadyToBeDone());
		panel.doneChallengeBtn.GetComponent<Button>().onClick.Invoke();
		var card = PlayerHands.WaitForPanel<UI_PlayerLevelUp>(60 * 20);
		Assert.Equal(1, WorldManager.I().wildlandsLevel);
		Assert.Equal(0, WorldManager.I().wildlandsPoints);
		Assert.Equal("Level 2", card.msg.text);
		Assert.Equal("Grow Potion", panel.rewardName2.text);
		PlayerHands.Press(card, "panel/done");
		PlayerHands.Run(1f);
		Assert.Null(UIManager.I().GetOpenPanel<UI_JunkGet_Simple>());
		Assert.Contains(UIManager.I().alertQueue, a => a.msg == "A rare item can now be found in the wildlands!");
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UI_Wildlands.instance == null && GameManager.I().InNormalState(), 600), "the panel did not close; " + PlayerHands.Why());

		var gate = GameObject.Find("wildlandsGate").transform;
		PlayerHands.StepUpTo(gate);
		BattleHands.Face(gate);
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.badgetownWilds);
		Assert.True(Object.FindObjectOfType<WildlandsController>().spicy.enabled);
		Assert.DoesNotContain(Object.FindObjectsOfType<WildlandsCone>(), c => c.unlock == "spicy");
		var shrumbo = Object.FindObjectOfType<DepositedOoblet>();
		PlayerHands.StepUpTo(shrumbo.transform);
		Assert.True(GameHost.RunUntil(() => shrumbo.currentState == DepositedOoblet.State.happyToSeePlayer, 300), "the shrumbo did not notice the player");
		BattleHands.Face(shrumbo.transform);
		BattleHands.Pet();
		Assert.Equal(DepositedOoblet.State.paused, shrumbo.currentState);
		PlayerHands.WalkTo(GameObject.Find("townPath").transform.position, 0.2f, until: () => GameManager.I().currentScene != SceneTag.badgetownWilds);
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		Assert.True(Player.instance.transform.position.z < GameObject.Find("wildlandsGate").transform.position.z, "the player is past the gate, at " + Player.instance.transform.position);
		PlayerHands.AssertNoErrors();
	}

	// A live challenge for a shrumbo in the save, in the save's own form.
	static JsonObject ShrumboChallenge(JsonObject s)
	{
		var challenge = new JsonObject { ["wildlandsChallengeType"] = (int)WildlandsChallenge.WildlandsChallengeType.specificOoblet, ["ooblet"] = (int)OobletSpecies.shrumbo, ["targetAmount"] = 1, ["endsOnDay"] = 9, ["customReward"] = -1 };
		s["listOfWildlandsChallenge"] = new JsonArray(null, challenge);
		s["listOfQuestManager"].AsArray()[1]["wildlandsChallenge"] = 1;
		return challenge;
	}

	// From level 9 a challenge is a fallback one, which pays an item and no points: the save holds
	// one for a shrumbo paying two grow potions. Done pays them once and ends the challenge, so the
	// next press of done gives nothing.
	[Fact]
	public void AFallbackChallengePaysOnce()
	{
		SaveLoadTests.PlayFromSave(data, s =>
		{
			s["listOfWorldManager"].AsArray()[1]["wildlandsLevel"] = 9;
			var rewards = s["listOfReward"].AsArray();
			rewards.Add(new JsonObject { ["rewardType"] = (int)Reward.RewardType.item, ["quantity"] = 2, ["item"] = "d847688daf98b874eba0986319b51383" });
			var challenge = ShrumboChallenge(s);
			challenge["fallbackChallenge"] = true;
			challenge["customReward"] = rewards.Count - 1;
		});
		var panel = SendAShrumbo(false);
		var potion = Resources.Load<CollectableItem>("Items/Potions/growPotion");
		int potions = InventoryManager.PlayerInv().HowManyOfThis(potion);
		var done = panel.doneChallengeBtn.GetComponent<Button>();
		PlayerHands.Press(done);
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(600), "panel/get");
		PlayerHands.Run(1f);
		Assert.Equal(potions + 2, InventoryManager.PlayerInv().HowManyOfThis(potion));
		Assert.True(QuestManager.I().wildlandsChallenge.done);
		Assert.Equal((9, 0), (WorldManager.I().wildlandsLevel, WorldManager.I().wildlandsPoints));
		done.onClick.Invoke();
		PlayerHands.Run(1f);
		Assert.Null(UIManager.I().GetOpenPanel<UI_JunkGet_Simple>());
		Assert.Equal(potions + 2, InventoryManager.PlayerInv().HowManyOfThis(potion));
		PlayerHands.AssertNoErrors();
	}

	// Through the gate's door the player walks into the wildlands; the spicy scrub is shut
	// at level 1 and its traffic cone tells at which level it opens; the path south leads back to town.
	[Fact]
	public void TheWildlandsAreVisitedThroughTheGate()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var gate = GameObject.Find("wildlandsGate").transform;
		PlayerHands.StepUpTo(gate);
		BattleHands.Face(gate);
		PlayerHands.PressKey(KeyCode.Return);
		DayJobTests.ArriveIn(SceneTag.badgetownWilds);
		var cone = Object.FindObjectOfType<WildlandsCone>().transform;
		Assert.Equal("spicy", cone.GetComponent<WildlandsCone>().unlock);
		PlayerHands.StepUpTo(cone);
		BattleHands.Face(cone);
		PlayerHands.PressKey(KeyCode.Return);
		var info = PlayerHands.WaitForPanel<UI_WildlandsInfo>();
		Assert.Equal("Spicyspear Scrub", info.header.textComponent.text);
		Assert.Contains("level 2", info.desc.textComponent.text);
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_WildlandsInfo>() == null, 300), "the info did not close");
		PlayerHands.WalkTo(GameObject.Find("townPath").transform.position, 0.2f, until: () => GameManager.I().currentScene != SceneTag.badgetownWilds);
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		PlayerHands.AssertNoErrors();
	}
}
