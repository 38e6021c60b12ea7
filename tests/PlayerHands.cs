using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Drives the game the way the player does: open panels are found through UIManager and their
// buttons are pressed (onClick), keys are held for a frame, a name is typed into the input field.
public static class PlayerHands
{
	public static string Why() => "last exception: " + Engine.LastException + "; last logged error: " + Engine.LastError;

	// No exception reached the engine, none was logged as an error and none was caught and shown by the game's error overlay.
	public static void AssertNoErrors()
	{
		Assert.True(Engine.ExceptionCount == 0, Engine.ExceptionCount + " exceptions; " + Why());
		Assert.True(Engine.ErrorCount == 0, Engine.ErrorCount + " logged errors; " + Why());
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

	// A mouse click on a panel's button: the left button goes down (a frame, as every reader of the
	// mouse sees it) and comes up over the button, whose onClick then runs.
	public static void Click(Component panel, string buttonPath) => Click(panel.transform.Find(buttonPath)?.GetComponent<Button>());

	public static void Click(Button button)
	{
		Input.Press(KeyCode.Mouse0);
		GameHost.RunFrames(1);
		Input.Release(KeyCode.Mouse0);
		Press(button);
		GameHost.RunFrames(1);
	}

	public static Rewired.Player Pad() => Rewired.ReInput.players.GetPlayer(0);

	// A Rewired action pressed for one frame, as InputController reads it.
	public static void Tap(string action)
	{
		Pad().TapButton(action);
		GameHost.RunFrames(2);
	}

	// Stands the player a step south of the target, facing it (as after walking up to it).
	public static void StepUpTo(Transform target, float distance = 1.5f)
	{
		Vector3 from = target.position + Vector3.back * distance;
		Player.instance.Teleport(from, Quaternion.LookRotation(target.position - from));
	}

	// The movement stick held at (right, up); (0, 0) lets it go.
	public static void Stick(float horiz, float vert)
	{
		Pad().SetAxis("movement_horiz", horiz);
		Pad().SetAxis("movement_vert", vert);
	}

	// The stick pushed right for one frame and let go, then a second for what it moved to settle.
	public static void StepRight()
	{
		Stick(1, 0);
		GameHost.RunFrames(1);
		Stick(0, 0);
		Run(1f);
	}

	// Walks toward a point the way a player steers with the stick: each frame the stick points at it
	// through the camera's view (stick right = camera right, up = camera forward) until the player is
	// within stop of it on the ground, or until() holds (checked first; e.g. a scene change took over).
	// Then the stick is let go, the player settles for half a second and the walk must have ended.
	public static void WalkTo(Vector3 point, float stop = 1.5f, Func<bool> until = null, int maxFrames = 900)
	{
		bool there = GameHost.RunUntil(() =>
		{
			if (until != null && until()) return true;
			if (Player.instance == null || Camera.main == null) return false;
			Vector3 to = point - Player.instance.transform.position;
			to.y = 0f;
			if (to.magnitude <= stop) return true;
			Transform cam = Camera.main.transform;
			Vector3 right = cam.right; right.y = 0f; right.Normalize();
			Vector3 fwd = cam.forward; fwd.y = 0f; fwd.Normalize();
			to.Normalize();
			Stick(Vector3.Dot(to, right), Vector3.Dot(to, fwd));
			return false;
		}, maxFrames);
		Stick(0f, 0f);
		Run(0.5f);
		Assert.True(there, "did not walk to " + point + "; player at " + (Player.instance == null ? "-" : Player.instance.transform.position.ToString())
			+ " in " + GameManager.I().currentScene + "; " + Why());
	}

	// The journal key: the journal opens on the inventory page.
	public static UI_Inventory OpenJournal()
	{
		PressKey(KeyCode.Tab);
		var page = WaitForPanel<UI_Inventory>();
		Run(0.3f);
		return page;
	}

	// A key held for one frame, as InputController reads it.
	public static void PressKey(KeyCode key)
	{
		Input.Press(key);
		GameHost.RunFrames(1);
		Input.Release(key);
		GameHost.RunFrames(1);
	}

	// From the main menu: a new game by the quick start (the intro skipped, see IntroJobTests), name,
	// look, outfit, begin; returns once the first game scene runs.
	public static void StartNewGame(string playerName)
	{
		CreatePlayer(playerName, m => m.QuickLaunch());
		bool inGame = GameHost.RunUntil(() => GameManager.instance != null && GameManager.I().currentScene == SceneTag.newBadgetown_whitebox
			&& GameManager.I().InNormalState() && Player.instance != null, 1800);
		Assert.True(inGame, "the first game scene did not start; " + Why());
		Run(0.5f);
	}

	// The main menu's launch of a new game (its button, or a scenario's handler), then the player's creation.
	public static void CreatePlayer(string playerName, Action<UI_NewMainMenu> launch)
	{
		var menu = WaitForPanel<UI_NewMainMenu>();
		launch(menu);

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
	}

	// The button of a list's index-th row (rows are the clones the list made of its template).
	public static void PressListItem(Component panel, string listPath, int index)
	{
		var list = panel.transform.Find(listPath).GetComponent<UI_List>();
		Assert.True(list.items != null && list.items.Length > index, "list " + listPath + " has no row " + index);
		Press(list.items[index].GetComponentInChildren<Button>());
	}
}

