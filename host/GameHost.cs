// The start's boot routine: plays the part of the scenes (their root objects) and drives the engine stand-in's frames.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameHost
{
	public const string FirstScene = "game_preVerify";

	// Resets the engine and queues the first scene; it loads on the first frame.
	public static void Boot()
	{
		Engine.Reset();
		Engine.SceneBuilder = BuildScene;
		SceneManager.LoadScene(FirstScene);
	}

	public static int RunFrames(int n) => Engine.RunFrames(n);

	// Runs frames until done() holds (checked before each frame), the game quits or maxFrames pass.
	public static bool RunUntil(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !Engine.QuitRequested; i++)
		{
			if (done()) return true;
			Engine.Frame();
		}
		return done();
	}

	// Creates the root objects a scene holds that the game's code looks for and cannot make itself.
	public static void BuildScene(string sceneName)
	{
		switch (sceneName)
		{
			case "game_preVerify": BuildPreVerify(); break;
			case "gameLoader": BuildGameLoader(); break;
			case "NewMainMenu": BuildMainMenu(); break;
		}
	}

	// The first scene wakes the GameManager, which opens the tester check; the AudioManager carries its mixer.
	static void BuildPreVerify()
	{
		var audio = Inactive("AudioManager");
		audio.AddComponent<AudioManager>().audioMixer = new AudioMixer { name = "MainMixer" };
		audio.SetActive(true);

		var gm = Inactive("GameManager");
		gm.AddComponent<GameManager>();
		gm.SetActive(true);
	}

	static void BuildGameLoader()
	{
		var cam = Inactive("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		cam.SetActive(true);

		var root = Inactive("GameLoader");
		root.AddComponent<Canvas>();
		var loader = root.AddComponent<GameLoader>();
		loader.meter = Child(root, "meter").AddComponent<Image>();
		var text = loader.loadingText = Child(root, "loadingText").AddComponent<TextMeshProUGUI>();
		TMPro_EventManager.TEXT_CHANGED_EVENT.Add(o => { if (o == text) Console.WriteLine("[host] loading: " + text.text); });
		loader.colors = new[] { new Color(0.98f, 0.85f, 0.6f), new Color(0.7f, 0.9f, 0.85f) };
		loader.dancingOoblets = new[] { Child(root, "dancer0"), Child(root, "dancer1") };
		foreach (var d in loader.dancingOoblets) d.SetActive(false);
		root.SetActive(true);
	}

	// The menu's camera rig (CameraLerp looks up Camera.main on Awake) and the menu controller.
	static void BuildMainMenu()
	{
		var rig = Inactive("CameraRig");
		var lerp = rig.AddComponent<CameraLerp>();
		var pitch = Child(rig, "pitch");
		var cam = Child(pitch, "Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		lerp.pitchController = pitch.transform;
		lerp.cameraTransform = cam.transform;
		lerp.cameraSetting = Resources.Load<CameraSetting>("CameraSettings/MainMenu");
		rig.SetActive(true);

		var mm = Inactive("NewMMController");
		var controller = mm.AddComponent<NewMMController>();
		controller.onAwake = true;
		controller.mmVisuals = NewMMController.MMVisuals.none;
		controller.cameraSettings = new CameraSetting[0];
		mm.SetActive(true);
	}

	static GameObject Inactive(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}
}
