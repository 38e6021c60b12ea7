using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Drives the game the way the player does: open panels are found through UIManager and their
// buttons are pressed (onClick), keys are held for a frame, a name is typed into the input field.
public static class PlayerHands
{
	public static string Why() => "last exception: " + Engine.LastException;

	// No exception reached the engine and none was caught and shown by the game's error overlay.
	public static void AssertNoErrors()
	{
		Assert.True(Engine.ExceptionCount == 0, Engine.ExceptionCount + " exceptions; " + Why());
		var shown = DebugGUI.instance == null ? null : DebugGUI.instance.oobletsExceptions;
		Assert.True(shown == null || shown.Count == 0, "game error: " + (shown == null || shown.Count == 0 ? "" : shown[0].exception));
	}

	public static T WaitForPanel<T>(int maxFrames = 1200) where T : UI_Panel
	{
		T panel = null;
		bool ok = GameHost.RunUntil(() => UIManager.instance != null && (panel = UIManager.I().GetOpenPanel<T>()) != null && !panel.opening, maxFrames);
		Assert.True(ok, typeof(T).Name + " did not open; " + Why());
		return panel;
	}

	// A click: the button must be shown and interactable, as the pointer needs.
	public static void Press(Component panel, string buttonPath)
	{
		Transform t = panel.transform.Find(buttonPath);
		Assert.True(t != null, "no " + buttonPath + " on " + panel.name);
		Press(t.GetComponent<Button>());
	}

	public static void Press(Button button)
	{
		Assert.True(button != null && button.gameObject.activeInHierarchy && button.IsInteractable(), "button not clickable: " + (button == null ? "null" : button.name));
		button.onClick.Invoke();
	}

	public static void Run(float seconds) => GameHost.RunFrames((int)(seconds * 60));

	// A key held for one frame, as InputController reads it.
	public static void PressKey(KeyCode key)
	{
		Input.Press(key);
		GameHost.RunFrames(1);
		Input.Release(key);
		GameHost.RunFrames(1);
	}

	// From the main menu: new game, name, look, outfit, begin; returns once the first game scene runs.
	public static void StartNewGame(string playerName)
	{
		var menu = WaitForPanel<UI_NewMainMenu>();
		Press(menu, "panel/newGame");

		// With keyboard and mouse the name is typed into the keyboard panel's input field.
		var keyboard = WaitForPanel<UI_NewOnScreenKeyboard>();
		keyboard.inputField.text = playerName;
		Press(keyboard, "panel/done");

		// Look: a skin tone, a hair and a hair colour from the creator's lists, then done.
		var creator = WaitForPanel<UI_PlayerCreator>();
		Run(0.5f);
		PressListItem(creator, "panel/skin/list", 1);
		PressListItem(creator, "panel/hair/list", 1);
		PressListItem(creator, "panel/hairColour/list", 1);
		Run(0.1f);
		Press(creator, "panel/done");

		var outfits = WaitForPanel<UI_OutfitChooser>();
		Run(0.6f);
		Press(outfits, "panel/next");
		Press(outfits, "panel/confirm");

		var preview = WaitForPanel<UI_PreviewCharacter>();
		Press(preview, "panel/begin");

		bool inGame = GameHost.RunUntil(() => GameManager.instance != null && GameManager.I().currentScene == SceneTag.newBadgetown_whitebox
			&& GameManager.I().InNormalState() && Player.instance != null, 1800);
		Assert.True(inGame, "the first game scene did not start; " + Why());
		Run(0.5f);
	}

	// The button of a list's index-th row (rows are the clones the list made of its template).
	public static void PressListItem(Component panel, string listPath, int index)
	{
		var list = panel.transform.Find(listPath).GetComponent<UI_List>();
		Assert.True(list.items != null && list.items.Length > index, "list " + listPath + " has no row " + index);
		Press(list.items[index].GetComponentInChildren<Button>());
	}
}

