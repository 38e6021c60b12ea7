using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using TownProjects;
using UnityEngine;
using Xunit;

// Saving and loading the way the player does: the game autosaves, the pause menu's "main menu"
// saves and goes back to the main menu, the main menu's load button lists the saves.
public class SaveLoadTests : GameTest
{
	// Runs the new game until its autosave has written the game file and the table of contents.
	string Autosaved(out string game)
	{
		game = MetaManager.I().gameName;
		string dir = Path.Combine(data, "SaveData", game);
		string toc = Path.Combine(data, OobSave.NewSaveManager.oobletsTocPath);
		bool saved = GameHost.RunUntil(() => File.Exists(toc) && Directory.Exists(dir) && Directory.GetFiles(dir, "*.sav").Length > 0, 60 * 90);
		Assert.True(saved, "no autosave under " + data + "; " + PlayerHands.Why());
		return dir;
	}

	// Escape opens the pause menu (InputController), its "main menu" button saves and restarts to the menu.
	internal static UI_NewMainMenu QuitToMainMenu()
	{
		PlayerHands.PressKey(KeyCode.Escape);
		var pause = PlayerHands.WaitForPanel<UI_PauseMenu>();
		PlayerHands.Press(pause, "panel/mainMenuGrp/mainMenu");
		var menu = PlayerHands.WaitForPanel<UI_NewMainMenu>(1800);
		Assert.True(InventoryManager.instance == null && Player.instance == null, "the game's objects outlived the way back to the menu");
		return menu;
	}

	internal static UI_MultisaveLoadGame OpenLoadGame(UI_NewMainMenu menu)
	{
		PlayerHands.Press(menu, "panel/loadGame");
		return PlayerHands.WaitForPanel<UI_MultisaveLoadGame>();
	}

	// A new game played to a save (the pause menu's "main menu" saves it) and loaded from the main
	// menu, its save files edited first in the game's own form: the given town projects set done (their
	// own path is the town projects' job), then what a player gains before a job.
	internal static void PlayFromSave(string data, Action<JsonObject> edit, params TownProjectTag[] done)
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		string dir = Path.Combine(data, "SaveData", MetaManager.I().gameName);
		var menu = QuitToMainMenu();
		foreach (string file in Directory.GetFiles(dir, "*.sav"))
		{
			var save = JsonNode.Parse(File.ReadAllText(file)).AsObject();
			foreach (var tag in done) ProjectInSave(save, tag, TownProjectStatus.done);
			edit?.Invoke(save);
			File.WriteAllText(file, save.ToJsonString());
		}
		PlayerHands.PressListItem(OpenLoadGame(menu), "panel/saves", 0);
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
	}

	// A town project's state set to the given status, in the save's own form.
	internal static void ProjectInSave(JsonObject save, TownProjectTag tag, TownProjectStatus status)
	{
		save["listOfTownProjectState"].AsArray().Skip(1).Single(p => (int)p["id"] == (int)tag)["status"] = (int)status;
	}

	[Fact]
	public void SaveThenLoadRestoresState()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		string dir = Autosaved(out string game);
		Assert.True(File.Exists(Path.Combine(dir, MetaManager.I().saveIndex_capped + ".sav")));
		Assert.Contains(game, File.ReadAllText(Path.Combine(data, OobSave.NewSaveManager.oobletsTocPath)));

		// Play on a little: earn some gummies.
		InventoryManager.I().money += 250;
		int money = InventoryManager.I().money;
		int day = GameManager.I().day;
		Vector3 where = Player.instance.transform.position;

		var menu = QuitToMainMenu();
		var load = OpenLoadGame(menu);
		PlayerHands.PressListItem(load, "panel/saves", 0);

		bool inGame = GameHost.RunUntil(() => GameManager.I().currentScene == SceneTag.newBadgetown_whitebox
			&& GameManager.I().InNormalState() && Player.instance != null, 1800);
		Assert.True(inGame, "the saved game did not start; " + PlayerHands.Why());
		Assert.Equal(game, MetaManager.I().gameName);
		Assert.Equal(MetaManager.MetaManagerState.game, MetaManager.I().state);
		Assert.Equal("Tess", InventoryManager.I().playerName);
		Assert.Equal(money, InventoryManager.I().money);
		Assert.Equal(day, GameManager.I().day);
		Assert.Equal(SceneTag.newBadgetown_whitebox, MetaManager.I().lastKnownScene);
		Assert.True(Vector3.Distance(where, MetaManager.I().lastKnownPosition) < 0.01f, "saved at " + where + ", loaded " + MetaManager.I().lastKnownPosition);
		PlayerHands.AssertNoErrors();
	}

	// A save of an older version knows fewer scenes: the scenes it has been in stay visited when the
	// player enters a scene past its end.
	[Fact]
	public void AnOlderSavesVisitsStayWhenANewSceneIsEntered()
	{
		PlayFromSave(data, s => s["listOfWorldManager"][1]["scenesWeveBeenIn"] = new JsonArray(Enumerable.Range(0, (int)SceneTag.newBadgetown_whitebox)
			.Select(i => (JsonNode)(i == (int)SceneTag.residential_north)).ToArray()));
		Assert.True(WorldManager.I().scenesWeveBeenIn[(int)SceneTag.residential_north], "the older save's visit was lost");
		PlayerHands.AssertNoErrors();
	}

	// A game saved in the house loads, after a restart, into the house lit by its rig; the journal opens and closes there.
	[Fact]
	public void SavedInTheHouseLoadsThereAndOpensTheJournal()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		StorageJobTests.WalkHome();
		QuitToMainMenu();
		GameHost.Boot();
		PlayerHands.PressListItem(OpenLoadGame(PlayerHands.WaitForPanel<UI_NewMainMenu>(1800)), "panel/saves", 0);
		DayJobTests.ArriveIn(SceneTag.playerHouse);
		PlayerHands.OpenJournal();
		PlayerHands.PressKey(KeyCode.Tab);
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_Inventory>() == null, 300), PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	// With every save slot used (the table of contents lists the service's 100 games), the menu's new
	// game button only says so; the menu stays, and a saved game still loads from it.
	[Fact]
	public void NewGameAtTheSaveSlotCapShowsTheCap()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		QuitToMainMenu();
		string tocPath = Path.Combine(data, OobSave.NewSaveManager.oobletsTocPath);
		var toc = JsonNode.Parse(File.ReadAllText(tocPath)).AsObject();
		var games = toc["saveGames"].AsArray();
		for (int i = games.Count; i < 100; i++)
		{
			var copy = games[0].DeepClone();
			copy["gameName"] = "game" + i;
			games.Add(copy);
		}
		File.WriteAllText(tocPath, toc.ToJsonString());

		var menu = MainMenuTests.BootToMenu();
		PlayerHands.Press(menu, "panel/newGame");
		Assert.Equal("You have already made 100 games", System.Text.RegularExpressions.Regex.Replace(PlayerHands.WaitForPanel<UI_ErrorTip>().textContainer.textComponent.text, "<[^>]*>", ""));
		PlayerHands.Run(1f);
		Assert.Null(UIManager.I().GetOpenPanel<UI_NewOnScreenKeyboard>());
		Assert.Same(menu, UIManager.I().GetOpenPanel<UI_NewMainMenu>());

		PlayerHands.PressListItem(OpenLoadGame(menu), "panel/saves", 0);
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		PlayerHands.AssertNoErrors();
	}

	[Fact]
	public void MissingSaveFileShowsError()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		string dir = Autosaved(out string game);

		var menu = QuitToMainMenu();
		foreach (string file in Directory.GetFiles(dir, "*.sav")) File.Delete(file);

		var load = OpenLoadGame(menu);
		PlayerHands.PressListItem(load, "panel/saves", 0);

		UI_ErrorTip tip = null;
		bool shown = GameHost.RunUntil(() => (tip = UIManager.I().GetOpenPanel<UI_ErrorTip>()) != null, 300);
		Assert.True(shown, "no error tip; " + PlayerHands.Why());
		Assert.Equal("This file doesn't seem to exist", tip.textContainer.textComponent.text);
		Assert.False(load.interactionsBlocked);
		PlayerHands.Run(1f);
		Assert.NotNull(UIManager.I().GetOpenPanel<UI_MultisaveLoadGame>());
		Assert.True(Player.instance == null, "a game was started");
		// The game logs the missing file as an error (NewSaveManager) and shows the tip; nothing else goes wrong.
		Assert.True(Engine.ExceptionCount == 0 && Engine.ErrorCount == 1 && Engine.LastError.StartsWith("file does not exist"), PlayerHands.Why());
	}

	// A crash while the index was written leaves it cut short: the next boot shows the save error
	// with repair; repairing rebuilds the index from the save files and the menu opens with the game.
	// A game folder whose save has no meta data, and an empty last folder, are passed over.
	[Fact]
	public void DamagedIndexIsRepairedFromTheMenu()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		Autosaved(out string game);
		string toc = Path.Combine(data, OobSave.NewSaveManager.oobletsTocPath);
		string text = File.ReadAllText(toc);
		File.WriteAllText(toc, text.Substring(0, text.Length / 2));
		Directory.CreateDirectory(Path.Combine(data, "SaveData", "a"));
		File.WriteAllText(Path.Combine(data, "SaveData", "a", "0.sav"), "{}");
		Directory.CreateDirectory(Path.Combine(data, "SaveData", "zz"));

		GameHost.Boot();
		var error = PlayerHands.WaitForPanel<UI_PlatformSaveError>();
		Assert.Null(UIManager.I().GetOpenPanel<UI_NewMainMenu>());
		PlayerHands.Press(error, "panel/repairGrp/repair");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(), "panel/box/yep");

		PlayerHands.WaitForPanel<UI_NewMainMenu>(1800);
		Assert.Null(UIManager.I().GetOpenPanel<UI_PlatformSaveError>());
		Assert.Equal("Tess", OobSave.OobletsTOC.Get().GetSave(game, false).playerName);
		Assert.Single(OobSave.OobletsTOC.Get().saveGames);
		Assert.Contains(game, File.ReadAllText(toc));
		// The one error is the cut-short index's, shown by the game's error overlay.
		Assert.Equal(0, Engine.ExceptionCount);
		Assert.Single(DebugGUI.instance.oobletsExceptions);
	}

	// Every save slot of the game taken by a folder, so that the disk refuses the save; or the folders taken away again.
	void BlockSaves(bool block)
	{
		for (int i = 0; i < ServiceManager.Service.GetNumberOfSavesPerSlot(); i++)
		{
			string slot = Path.Combine(data, "SaveData", MetaManager.I().gameName, i + ".sav");
			if (block) Directory.CreateDirectory(slot); else Directory.Delete(slot);
		}
	}

	// A save the disk refuses reaches the save error;
	// "continue without saving" closes it and the game goes on.
	[Fact]
	public void FailedSaveShowsSaveErrorAndContinues()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		BlockSaves(true);

		var error = PlayerHands.WaitForPanel<UI_PlatformSaveError>(60 * 90);
		Assert.True(error.continueBtnGrp.activeSelf && !error.repairBtnGrp.activeSelf);
		Assert.StartsWith("Oh no! A save error", error.transform.Find("panel/text").GetComponent<TMPro.TMP_Text>().text);
		Assert.False(File.Exists(Path.Combine(data, OobSave.NewSaveManager.oobletsTocPath)));
		PlayerHands.Press(error, "panel/continueGrp/continue");
		Assert.True(GameHost.RunUntil(() => UI_PlatformSaveError.instance == null && GameManager.I().InNormalState(), 120), PlayerHands.Why());
		Assert.NotNull(Player.instance);
		PlayerHands.AssertNoErrors();
	}

	// A refused save retried while the disk still refuses it shows the error again; retried once the disk takes it,
	// the game file and the index are written, and after a restart the menu lists the game and loads it.
	[Fact]
	public void SaveThatSucceedsOnRetryIsListedAfterARestart()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		string game = MetaManager.I().gameName;
		BlockSaves(true);
		var error = PlayerHands.WaitForPanel<UI_PlatformSaveError>(60 * 90);
		PlayerHands.Press(error, "panel/retry");
		Assert.True(GameHost.RunUntil(() => error == null && UI_PlatformSaveError.instance != null && !UI_PlatformSaveError.instance.opening, 300), "no second save error; " + PlayerHands.Why());
		BlockSaves(false);
		PlayerHands.Press(UI_PlatformSaveError.instance, "panel/retry");
		string toc = Path.Combine(data, OobSave.NewSaveManager.oobletsTocPath);
		Assert.True(GameHost.RunUntil(() => File.Exists(toc), 120), "the index was not written; " + PlayerHands.Why());
		Assert.True(GameHost.RunUntil(() => UI_PlatformSaveError.instance == null && GameManager.I().InNormalState(), 120), PlayerHands.Why());

		GameHost.Boot();
		var menu = PlayerHands.WaitForPanel<UI_NewMainMenu>(1800);
		Assert.True(menu.loadGameBtn.activeSelf, "the load button is hidden");
		PlayerHands.PressListItem(OpenLoadGame(menu), "panel/saves", 0);
		DayJobTests.ArriveIn(SceneTag.newBadgetown_whitebox);
		Assert.Equal(game, MetaManager.I().gameName);
		PlayerHands.AssertNoErrors();
	}
}
