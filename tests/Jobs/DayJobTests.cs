using System.Linq;
using UnityEngine;
using Xunit;

// The day's round: the clock runs on the frames, the player sleeps in the bed in the house, the day
// summary and the herds' summary come up, the next day starts; letters sent on a day arrive in the
// mailbox on the farm.
public class DayJobTests : GameTest
{
	// The player steps up to a scene object, facing it, so the interact key picks it.
	internal static void StandBefore(string objectName)
	{
		var target = GameObject.Find(objectName);
		Assert.True(target != null, "no " + objectName + " in the scene");
		Player.instance.transform.position = target.transform.position + new Vector3(0f, 0f, -1.2f);
		Player.instance.transform.rotation = Quaternion.identity;
		GameHost.RunFrames(2);
	}

	// Walks toward a point until within stop of it, or until a scene change takes control.
	static void WalkTo(Vector3 point, float stop) => PlayerHands.WalkTo(point, stop, () => !GameManager.I().InNormalState(), 60 * 30);

	internal static void ArriveIn(SceneTag scene)
	{
		bool arrived = GameHost.RunUntil(() => GameManager.I().currentScene == scene && GameManager.I().InNormalState() && Player.instance != null, 60 * 20);
		Assert.True(arrived, "did not arrive in " + scene + "; " + PlayerHands.Why());
		PlayerHands.Run(0.5f);
	}

	// Plays on until the clock reads at least the given time (in-game minutes since midnight).
	internal static void PlayUntilClock(int ticks)
	{
		bool ok = GameHost.RunUntil(() => GameManager.I().timeOfDayInTicks >= ticks, 60 * 60 * 30);
		Assert.True(ok, "the clock stopped at " + GameManager.I().timeOfDayInTicks + "; " + PlayerHands.Why());
	}

	// The player walks up to a piece of furniture placed in the house, round to its front (south),
	// until it is the one looked at.
	internal static void StepUpToFurniture(string itemName)
	{
		var placed = TileStuff.TileManager.I().furniture.Single(f => f.item.name == itemName && f.scene == SceneTag.playerHouse);
		var front = placed.position + new Vector3(0f, 0f, -1.5f);
		PlayerHands.WalkTo(front, 0f, () => Vector3.Distance(Player.instance.transform.position, front) < 0.2f);
		PlayerHands.WalkTo(placed.position, 0f, () => InputController.I().lookingAt == placed.interactor.GetComponent<Interactable>(), 120);
	}

	// Out of the house by its door onto the farm.
	internal static void OutOfTheHouse()
	{
		StandBefore("door_playerFarm");
		PlayerHands.PressKey(KeyCode.Return);
		ArriveIn(SceneTag.playerFarm);
	}

	// Out of the house onto the farm, then down the farm's path into town.
	internal static void WalkToTown()
	{
		if (GameManager.I().currentScene == SceneTag.playerHouse) OutOfTheHouse();
		WalkTo(GameObject.Find("townPath").transform.position, 0f);
		ArriveIn(SceneTag.newBadgetown_whitebox);
	}

	// In the evening the player goes home to the camper bed in the house and agrees to sleep until
	// morning.
	internal static void GoToBed()
	{
		PlayUntilClock(20 * 60 + 1);
		if (GameManager.I().currentScene != SceneTag.playerHouse) StorageJobTests.WalkHome();
		StepUpToFurniture("camperBed");
		PlayerHands.PressKey(KeyCode.Return);
		var confirm = PlayerHands.WaitForPanel<UI_ConfirmationDialog>();
		Assert.Equal("Sleep until morning?", confirm.text.text);
		PlayerHands.Press(confirm, "panel/box/yep");
	}

	// The night's summaries: the day summary counts up its rows, then the herds; done on both wakes
	// the player.
	internal static void ThroughSummaries()
	{
		var summary = PlayerHands.WaitForPanel<UI_DaySummary>(60 * 20);
		PlayerHands.Run(8f);
		PlayerHands.Press(summary, "panel/done");
		var herds = PlayerHands.WaitForPanel<UI_OobletSummary>();
		PlayerHands.Press(herds, "panel/done");
		bool awake = GameHost.RunUntil(() => GameManager.I().InNormalState() && UIManager.I().GetOpenPanel<UI_OobletSummary>() == null, 60 * 20);
		Assert.True(awake, "the player did not wake up; " + PlayerHands.Why());
	}

	// The first morning with daily challenges the game explains them in three notes; the player
	// reads each to its end and presses on.
	internal static void ReadDailyChallengeNotes()
	{
		for (int i = 0; i < 3; i++)
		{
			var note = PlayerHands.WaitForPanel<UI_TutorializedText>();
			Assert.True(GameHost.RunUntil(() => note.scrollingText.IsComplete(), 600), "note " + i + " did not finish");
			PlayerHands.PressKey(KeyCode.Return);
		}
		bool done = GameHost.RunUntil(() => GameManager.I().InNormalState() && UIManager.I().GetOpenPanel<UI_TutorializedText>() == null, 600);
		Assert.True(done, "the notes stayed; " + PlayerHands.Why());
		Assert.True(GameManager.I().eventOccured_wishiesSplained);
	}

	// The player looks into the cafe in the morning (the first visit to a town building) and
	// goes to bed in the evening, sleeping until morning. On the new day at six the day summary
	// counts the visit and its xp takes the player to level 2; after the level-up and the herds'
	// summary the player is up with full energy.
	[Fact]
	public void SleepUntilMorningAndLevelUp()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var gm = GameManager.I();
		int day = gm.day;

		PlayerHands.PressKey(KeyCode.Return);
		ArriveIn(SceneTag.cafe);
		StandBefore("door_badgetown");
		PlayerHands.PressKey(KeyCode.Return);
		ArriveIn(SceneTag.newBadgetown_whitebox);
		Assert.Equal(1, Stats.Statistics.I().GetCountOfAction_SinceSleep(Stats.ActionType.badgetownBuildingEntered, -1));

		GoToBed();
		var summary = PlayerHands.WaitForPanel<UI_DaySummary>(60 * 20);
		Assert.Equal(day + 1, gm.day);
		Assert.Equal(6 * 60, gm.timeOfDayInTicks);
		Assert.Equal(GameManager.GameState.cutscene, gm.currentState);
		Assert.Equal(summary.actionsToCheck.Length, summary.list.uiList.currentSize);
		PlayerHands.Run(8f);
		int row = System.Array.IndexOf(summary.actionsToCheck, Stats.ActionType.badgetownBuildingEntered);
		Transform visits = summary.list.uiList.items[row].transform;
		Assert.Contains(">1<", visits.GetComponentInChildren<ContainedText>().textComponent.text);
		Assert.Equal("+ 50 xp", visits.Find("stat/xp").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal("2", summary.levelText.text);
		PlayerHands.Press(summary, "panel/done");

		var levelUp = PlayerHands.WaitForPanel<UI_PlayerLevelUp>();
		Assert.Equal("you leveled up!", levelUp.fanfareText[0].text);
		Assert.Equal(3, QuestManager.I().dailyChallenges.Length);
		PlayerHands.Press(levelUp, "panel/done");

		var herds = PlayerHands.WaitForPanel<UI_OobletSummary>();
		PlayerHands.Press(herds, "panel/done");
		bool awake = GameHost.RunUntil(() => gm.InNormalState() && UIManager.I().GetOpenPanel<UI_OobletSummary>() == null, 60 * 20);
		Assert.True(awake, "the player did not wake up; " + PlayerHands.Why());
		Assert.Equal(NumberLibrary.PlayerCharacterProperties.EnergyCap(), InventoryManager.I().currentPlayerEnergy);
		Assert.Equal(0, InventoryManager.I().timeSinceSlept);
		Assert.Equal(2, InventoryManager.I().PlayerLevel);
		Assert.Equal(0, InventoryManager.I().playerXP);
		Assert.Empty(Stats.Statistics.I().loggedActionsSinceSleep);
		PlayerHands.AssertNoErrors();
	}

	// The clock moves a minute each second of play and stands still while the pause menu is
	// open; sleeping through midnight starts the next day with yesterday's forecast as its weather.
	[Fact]
	public void ClockAndNewDay()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var gm = GameManager.I();
		int day = gm.day;
		int start = gm.timeOfDayInTicks;

		PlayerHands.Run(60f);
		Assert.InRange(gm.timeOfDayInTicks, start + 59, start + 61);

		PlayerHands.PressKey(KeyCode.Escape);
		PlayerHands.WaitForPanel<UI_PauseMenu>();
		int paused = gm.timeOfDayInTicks;
		PlayerHands.Run(20f);
		Assert.Equal(paused, gm.timeOfDayInTicks);
		PlayerHands.Pad().TapButton("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_PauseMenu>() == null, 300), "the pause menu stayed open");
		PlayerHands.Run(10f);
		Assert.InRange(gm.timeOfDayInTicks, paused + 8, paused + 12);

		Assert.Equal(GameManager.DayTag.sunny, gm.todayTag);
		var forecast = gm.tomorrowTag;
		int history = gm.historicalDays.Count;
		GoToBed();
		ThroughSummaries();
		Assert.Equal(day + 1, gm.day);
		Assert.InRange(gm.timeOfDayInTicks, 6 * 60, 6 * 60 + 2);
		Assert.Equal(GameManager.DayTag.sunny, gm.yesterdayTag);
		Assert.True(gm.todayTag == forecast || gm.todayTag == GameManager.DayTag.gleamy, "today is " + gm.todayTag + ", the forecast said " + forecast);
		Assert.NotEqual(GameManager.DayTag.unknown, gm.tomorrowTag);
		Assert.Equal(history + 1, gm.historicalDays.Count);
		Assert.Equal(7, WorldManager.I().tournamentPlayStyles.Length);
		PlayerHands.AssertNoErrors();
	}

	// In the morning the bed answers that the player is not sleepy; ok closes the answer.
	[Fact]
	public void NotSleepyInTheMorning()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		StorageJobTests.WalkHome();
		StepUpToFurniture("camperBed");
		PlayerHands.PressKey(KeyCode.Return);
		var answer = PlayerHands.WaitForPanel<UI_InfoDialog>();
		Assert.Equal("You're not even sleepy!", answer.scrollingText.GetComponent<TMPro.TMP_Text>().text);
		PlayerHands.Press(answer, "panel/box/ok");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_InfoDialog>() == null && GameManager.I().InNormalState(), 300), "the answer stayed");
		PlayerHands.AssertNoErrors();
	}

	// The player stays up in town: late in the evening the town is lit by the night of the
	// day's lighting preset, and at midnight the next day starts on its own: the clock runs on from
	// zero, yesterday's weather moves back, the town's letter for the new day goes out and the
	// HUD's clock shows the new day.
	[Fact]
	public void StayUpPastMidnight()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var gm = GameManager.I();
		int day = gm.day;

		PlayUntilClock(23 * 60);
		Assert.Equal(Resources.Load<LightingSettings>("Data/Lighting/Night").lightIntensity, LightingSystem.instance.primaryLight.intensity, 3);
		Assert.True(GameHost.RunUntil(() => gm.day == day + 1, 60 * 60 * 2), "no new day; " + PlayerHands.Why());
		PlayerHands.Run(2f);
		Assert.InRange(gm.timeOfDayInTicks, 1, 3);
		Assert.Equal(GameManager.DayTag.sunny, gm.yesterdayTag);
		Assert.Single(InventoryManager.I().mail2);
		Assert.Equal(GameManager.GameState.normal, gm.currentState);
		Assert.Equal(HelperMonkey.DayToString(day + 1), UIManager.I().GetOpenPanel<UI_EnergyHUD>().day.text);
		PlayerHands.AssertNoErrors();
	}

	// Food: a cupcake bought in the cafe is eaten from the inventory page: its energy is
	// added, its stamina effect is slotted and the HUD shows the effect's pill with its time left.
	[Fact]
	public void EatACupcake()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		ShopHands.WalkIntoCafe();
		ShopHands.Buy("Cupcake", 1);
		float before = InventoryManager.I().currentPlayerEnergy;

		var menu = InventoryJobTests.OpenCellMenu(InventoryManager.PlayerInv().itms.FindIndex(c => !c.IsEmpty() && c.template.name == "Cupcake"));
		InventoryJobTests.Choose(menu, "consume");
		Assert.Equal(0, InventoryManager.PlayerInv().NumberOfThisItem(FullItemLibrary.Get().GetItem("Cupcake")));
		Assert.Equal(System.Math.Min(before + 15, NumberLibrary.PlayerEnergySize(true)), InventoryManager.I().currentPlayerEnergy);
		Assert.Equal(1.5f, InventoryManager.I().GetFoodEffectMultiplier(HarvestedItem.ItemConsumeEffect.incSprintDuration));

		Assert.True(GameHost.RunUntil(() => UI_ContextMenu.instance == null, 300), "the menu stayed");
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_Inventory>() == null, 300), "the journal did not close");
		PlayerHands.Run(3f);
		var pill = UIManager.I().GetOpenPanel<UI_GameHUD>().pills[(int)HarvestedItem.ItemConsumeEffect.incSprintDuration];
		Assert.True(pill.activeInHierarchy, "no effect pill on the HUD");
		Assert.Matches(@"^\+50% stamina for 01:5\d$", pill.GetComponentInChildren<TMPro.TMP_Text>().text);
		PlayerHands.AssertNoErrors();
	}

	// The town's letter goes out on the second day and arrives the morning after; out of the
	// house at the farm's glowing mailbox the player reads it and the mailbox is empty again (the letters sent on the
	// third day come the day after).
	[Fact]
	public void ReadMail()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var gm = GameManager.I();

		GoToBed();
		ThroughSummaries();
		Assert.Equal(2, gm.day);
		Assert.Single(InventoryManager.I().mail2);
		var letter = InventoryManager.I().mail2[0];
		Assert.Equal(3, letter.deliverOnDay);
		ReadDailyChallengeNotes();

		GoToBed();
		ThroughSummaries();
		Assert.Equal(3, gm.day);

		StandBefore("door_playerFarm");
		PlayerHands.PressKey(KeyCode.Return);
		ArriveIn(SceneTag.playerFarm);
		Assert.True(Object.FindObjectOfType<MailBox>().CanBeInteractedWith(), "no letter in the mailbox");
		StandBefore("mailbox");
		PlayerHands.PressKey(KeyCode.Return);
		var mail = PlayerHands.WaitForPanel<UI_MailMessage>();
		Transform page = mail.defaultMail;
		Assert.True(page.gameObject.activeSelf);
		Assert.Equal("To: Tess", page.Find("addressPlayer").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal("From: " + StaticNPCData.Get(letter.fromWhom).visualName, page.Find("fromwhom").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal(letter.mailTemplate.Message.Replace("[PLAYERNAME]", "Tess"), page.Find("msg").GetComponent<TMPro.TMP_Text>().text);
		Assert.DoesNotContain(letter, InventoryManager.I().mail2);

		PlayerHands.Press(mail, "panel/done");
		PlayerHands.Run(0.5f);
		Assert.True(mail.canClose, "the letter did not finish");
		PlayerHands.Press(mail, "panel/done");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_MailMessage>() == null, 300), "the letter stayed open");
		Assert.False(Object.FindObjectOfType<MailBox>().CanBeInteractedWith());
		PlayerHands.AssertNoErrors();
	}

	// The player walks out of town up the street to the north houses: near it the camera turns
	// down the street, at its end North Street loads and the player walks in at its entrance; the way
	// back leads to town.
	[Fact]
	public void WalkToNorthStreetAndBack()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var gm = GameManager.I();

		Transform street = GameObject.Find("street_residentialNorth").transform;
		WalkTo(street.position + new Vector3(0f, 0f, 2f), 0.3f);
		PlayerHands.Run(0.2f);
		Assert.Same(street.Find("camTarget"), CameraLerp.instance.cameraTarget);
		Assert.Equal(GameManager.GameState.normal, gm.currentState);

		WalkTo(street.position, 0.5f);
		ArriveIn(SceneTag.residential_north);
		Assert.Equal(SceneTag.newBadgetown_whitebox, gm.sceneTransition._sceneFrom);
		Assert.Equal("North Street", SceneInfo.Current().sceneVisualName);
		Assert.Null(GameObject.Find("street_residentialNorth"));
		Vector3 entrance = SceneData.instance.GetSceneConnection(SceneTag.newBadgetown_whitebox).transform.position;
		Assert.True(Vector3.Distance(entrance, Player.instance.transform.position) < 3f, "the player is at " + Player.instance.transform.position);
		Assert.True(WorldManager.I().scenesWeveBeenIn[(int)SceneTag.residential_north]);

		WalkTo(GameObject.Find("street_badgetown").transform.position, 0.5f);
		ArriveIn(SceneTag.newBadgetown_whitebox);
		Assert.Equal(SceneTag.residential_north, gm.sceneTransition._sceneFrom);
		Assert.NotNull(GameObject.Find("street_residentialNorth"));
		Assert.True(Vector3.Distance(SceneData.instance.GetSceneConnection(SceneTag.residential_north).transform.position, Player.instance.transform.position) < 3f,
			"the player is at " + Player.instance.transform.position);
		PlayerHands.AssertNoErrors();
	}
}
