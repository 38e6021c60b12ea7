// The start's boot routine: plays the part of the scenes (their root objects) and drives the engine stand-in's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameHost
{
	public const string FirstScene = "game_preVerify";

	// Resets the engine and queues the first scene; it loads on the first frame.
	public static void Boot()
	{
		Reset();
		Engine.SceneBuilder = BuildScene;
		SceneManager.LoadScene(FirstScene);
	}

	public static int RunFrames(int n) => Engine.RunFrames(n);

	// A world as a new process has it, with no scene: the engine, the input and the game's static fields.
	public static void Reset()
	{
		ResetGameStatics();
		Rewired.ReInput.Reset();
		Engine.Reset();
	}

	// .NET runs a type initializer once per process (invoking it again does nothing), so the values
	// the initializers gave are kept from the first reset and put back on each one; a collection
	// is copied so every boot starts from its first contents.
	static Dictionary<FieldInfo, object> staticsAtStart;

	static void ResetGameStatics()
	{
		if (staticsAtStart == null)
		{
			staticsAtStart = new Dictionary<FieldInfo, object>();
			foreach (var t in typeof(GameManager).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters) continue;
				foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) staticsAtStart[f] = Fresh(f.GetValue(null));
			}
		}
		foreach (var kv in staticsAtStart) kv.Key.SetValue(null, Fresh(kv.Value));
	}

	static object Fresh(object v)
	{
		if (v is Array a) return a.Clone();
		if (!(v is System.Collections.ICollection)) return v;
		var copy = v.GetType().GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1
			&& c.GetParameters()[0].ParameterType.IsInterface && c.GetParameters()[0].ParameterType.IsInstanceOfType(v));
		return copy == null ? v : copy.Invoke(new[] { v });
	}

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
			case "NewMainMenu": SceneManagers(); BuildMainMenu(); break;
			case "PlayerCreator": BuildPlayerCreator(); break;
			case "newBadgetown_whitebox": BuildBadgetown(); break;
			case "residential_north": BuildResidentialNorth(); break;
			case "cafe": BuildCafe(); break;
			case "furnitureShop": BuildFurnitureShop(); break;
			case "figurineRoom": BuildFigurineRoom(); break;
			case "badgetownTowerRoom": BuildTowerRoom(); break;
			case "nullwhere_towerRoom": BuildNullwhereTowerRoom(); break;
			case "playerFarm": BuildPlayerFarm(); break;
			case "playerHouse": BuildPlayerHouse(); break;
			case "playerHouse_1": BuildPlayerHouse(); break;
			case "playerHouse_2": BuildPlayerHouse(); break;
			case "badgetownWilds": BuildBadgetownWilds(); break;
			case "oobcoop": BuildOobCoop(); break;
			case "danceBarn": BuildDanceBarn(); break;
			case "townhall": BuildTownhall(); break;
			case "laboratory": BuildLaboratory(); break;
			case "mossprouts": BuildMossproutsClubhouse(); break;
			case "nullwhereTrail": BuildNullwhereTrail(); break;
			case "mamoonia": BuildMamoonia(); break;
			case "mamoonia_towerRoom": BuildMamooniaTowerRoom(); break;
		}
	}

	// The first scene wakes the GameManager, which opens the tester check; the AudioManager carries its mixer.
	static void BuildPreVerify()
	{
		SceneManagers();
		PreVerifyDebugGUI();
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
		var loader = AddSceneComponent<GameLoader>(root);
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
		GameCameraRig("CameraSettings/MainMenu");

		var mm = Inactive("NewMMController");
		var controller = AddSceneComponent<NewMMController>(mm);
		controller.onAwake = true;
		controller.mmVisuals = NewMMController.MMVisuals.none;
		controller.cameraSettings = new CameraSetting[0];
		mm.SetActive(true);
	}

	// The manager objects a scene carries (the audio manager with the mixer the music's group is part of, the game manager). The
	// ones kept from an earlier scene stay and a scene's copies remove themselves on Awake, so only
	// missing ones are made: after the game goes back to the menu (DebugGUI.RestartApp destroys them).
	// Outside a game the game manager is in its nonGame state, so InputController keeps the player's
	// controls (confirm, the pause menu) off until a game enters the normal state.
	static void SceneManagers()
	{
		if (UnityEngine.Object.FindObjectOfType<AudioManager>() == null)
		{
			var audio = Inactive("AudioManager");
			AddSceneComponent<AudioManager>(audio).audioMixer = Resources.Load<AudioMixer>("Audio/MainMixer");
			audio.SetActive(true);
		}
		if (UnityEngine.Object.FindObjectOfType<GameManager>() == null)
		{
			var gm = Inactive("GameManager");
			AddSceneComponent<GameManager>(gm).currentState = GameManager.GameState.nonGame;
			gm.SetActive(true);
		}
	}

	// The character creator (the scenario's default scene): its camera rig, scene data with the
	// entrance the player is made at, the stand the creator pins the player to, and the spots the
	// club starter ooblets dance on (found by Clubhouse name) and the ring the club picker marks the chosen one with.
	static void BuildPlayerCreator()
	{
		GameCameraRig();
		SceneRoot("CameraSettings/PlayerCreator", new Vector3(0f, 0f, -3f));

		var stand = Inactive("PlayerCreatorScene");
		AddSceneComponent<PlayerCreatorScene>(stand);
		stand.SetActive(true);

		for (var club = Clubhouse.mossprouts; club <= Clubhouse.mimpins; club++)
			new GameObject(club.ToString()).transform.position = new Vector3(-3f + 2f * (int)club, 0f, 3f);
		new GameObject("ring");
	}

	// The first game scene: its camera rig (starting from its setting, which a balloon's landing
	// snaps to before any walk-in sets it) and its scene data with the entrance from the farm and the one
	// a new game (from the player creator) walks in by; each other way in adds its own.
	static void BuildBadgetown()
	{
		GameCameraRig("CameraSettings/Badgetown");
		SceneRoot("CameraSettings/Badgetown", new Vector3(-4.5f, 0f, -5f));
		Entrance("sceneEntrance_playerCreator", new Vector3(0f, 0f, -8f), Vector3.forward, SceneTag.reuseableNonGameScenes);
		BadgetownShops();
		BadgetownFarmPath();
		BadgetownMisc();
		BadgetownTravel();
		BadgetownNorthStreet();
		BadgetownNpcs();
		ArenaBattleHook(new Vector3(14f, 0f, 6f)); // an open spot east of the herd meadow
		BadgetownSalonChair();
		BadgetownWildlands();
		BadgetownItems();
		BadgetownCreatures();
		BadgetownTownHall();
		BadgetownQuestBoard();
		BadgetownIntro();
	}

	// The spots the townsfolk stand at (their schedules name these hooks), and the scene's lighting
	// rig the NPCs count themselves into.
	static void BadgetownNpcs()
	{
		StandPointHooks(SceneTag.newBadgetown_whitebox);
		if (UnityEngine.Object.FindObjectOfType<LightingSystem>() == null) LightingRig(SceneTag.newBadgetown_whitebox);
	}

	// The spots a scene's stand points name (the NPCs' schedules stand them at these hooks).
	static void StandPointHooks(SceneTag scene)
	{
		foreach (var sp in SceneInfo.Get(scene).StandPoints())
		{
			var hook = Inactive(sp.name, sp.position);
			AddSceneComponent<InteractionHook>(hook).standType = InteractionHook.StandType.free;
			hook.SetActive(true);
		}
	}

	// A room in town: its camera rig and lighting, scene data with the entrance from town (at
	// entranceZ), and the door back out to town behind it (or none, where the room builds its own way out).
	static void TownInterior(SceneTag scene, string cameraSetting, float entranceZ, bool door = true)
	{
		Interior(scene, cameraSetting, entranceZ, SceneTag.newBadgetown_whitebox, door ? "door_badgetown" : null);
	}

	// A room off the outside scene: the same, with the door (if named) back out to that scene.
	static void Interior(SceneTag scene, string cameraSetting, float entranceZ, SceneTag outside, string door)
	{
		GameCameraRig();
		LightingRig(scene);
		SceneRoot(cameraSetting, new Vector3(0f, 0f, entranceZ));
		UnityEngine.Object.FindObjectOfType<SceneEntrance>().connectedScene = outside;
		if (door != null) SceneDoor(door, new Vector3(0f, 0f, -5.5f), outside, new Vector3(0f, 0f, -1f));
	}

	// The scene's lighting rig with its inspector fields: the sun, the camera whose colour ramp it
	// sets, the ramp it blends into, the scene's skybox it tints and its tag (interior for the scenes
	// whose SceneInfo marks them so); it lights the scene from the day presets for the weather and the time.
	static void LightingRig(SceneTag scene)
	{
		var lights = Inactive("LightingSystem");
		var ls = AddSceneComponent<LightingSystem>(lights);
		ls.tag = SceneInfo.Get(scene).isInteriorScene ? LightingSceneTag.interior : LightingSceneTag.defaultOutdoors;
		ls.primaryLight = Child(lights, "sun").AddComponent<Light>();
		ls.cam = Camera.main;
		if (ls.cam.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionRamp>() == null) ls.cam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.ColorCorrectionRamp>();
		ls.templateRamp = new Texture2D(256, 1) { name = "rampTemplate" };
		RenderSettings.skybox = ls.skybox = new Material { name = "Skybox" };
		lights.SetActive(true);
	}

	// A scene's camera rig: CameraLerp turning a pitch pivot that holds the main camera, with the
	// camera setting it starts from if one is given.
	static void GameCameraRig(string cameraSetting = null)
	{
		var rig = Inactive("CameraRig");
		var lerp = AddSceneComponent<CameraLerp>(rig);
		var pitch = Child(rig, "pitch");
		var cam = Child(pitch, "Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioListener>();
		lerp.pitchController = pitch.transform;
		lerp.cameraTransform = cam.transform;
		if (cameraSetting != null) lerp.cameraSetting = Resources.Load<CameraSetting>(cameraSetting);
		rig.SetActive(true);
	}

	// SceneData with its camera setting and one entrance ("player" child: where the player is made).
	static void SceneRoot(string cameraSetting, Vector3 entrance)
	{
		var root = Inactive("SceneData");
		var data = AddSceneComponent<SceneData>(root);
		data.cameraSetting = Resources.Load<CameraSetting>(cameraSetting);
		var entrances = Child(root, "sceneEntrances");
		var door = Child(entrances, "sceneEntrance_0");
		door.transform.position = entrance;
		AddSceneComponent<SceneEntrance>(door);
		Child(door, "player");
		data.sceneEntrances = entrances.transform;
		root.SetActive(true);
	}

	// An entrance for the way in from the scene it names: the player is made at it ("player" child),
	// facing the way she walks on into the scene.
	static void Entrance(string name, Vector3 at, Vector3 facing, SceneTag from)
	{
		var entrance = Child(UnityEngine.Object.FindObjectOfType<SceneData>().sceneEntrances.gameObject, name);
		entrance.SetActive(false);
		entrance.transform.position = at;
		entrance.transform.rotation = Quaternion.LookRotation(facing);
		AddSceneComponent<SceneEntrance>(entrance).connectedScene = from;
		Child(entrance, "player");
		entrance.SetActive(true);
	}

	// A door of a town building and the town's entrance at it: coming back out, the player walks
	// away from the door.
	static void TownDoor(string name, Vector3 at, SceneTag to)
	{
		SceneDoor(name, at, to, new Vector3(0f, 0f, 1f));
		Entrance("sceneEntrance_" + to, at, Vector3.back, to);
	}

	// A scene object comes out of deserialization: Unity leaves none of its serialized arrays, lists,
	// strings or [Serializable] class fields null (a component added by code keeps them as constructed).
	static T AddSceneComponent<T>(GameObject go) where T : Component
	{
		var c = go.AddComponent<T>();
		JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(c), c);
		return c;
	}

	static GameObject Inactive(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject Inactive(string name, Vector3 at)
	{
		var go = Inactive(name);
		go.transform.position = at;
		return go;
	}

	// The object takes the interact key through its interactor, then wakes.
	static void Interactive(GameObject go, MonoBehaviour interactor)
	{
		AddSceneComponent<Interactable>(go).interactor = interactor;
		go.SetActive(true);
	}

	// A door into another scene: interacting walks the player in from enterFromHere to goIntoHere.
	static void SceneDoor(string name, Vector3 at, SceneTag to, Vector3 goInto)
	{
		var door = Inactive(name, at);
		var toScene = AddSceneComponent<DoorToScene>(door);
		toScene.leadsToScene = to;
		toScene.doors = new Door[0];
		toScene.enterFromHere = Child(door, "enterFromHere").transform;
		toScene.goIntoHere = Child(door, "goIntoHere").transform;
		toScene.goIntoHere.localPosition = goInto;
		Interactive(door, toScene);
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// Where the scene's dance battles happen: SceneData's arena hook.
	static void ArenaBattleHook(Vector3 at)
	{
		var hook = new GameObject("arenaBattleHook");
		hook.transform.position = at;
		UnityEngine.Object.FindObjectOfType<SceneData>().arenaBattleHook = hook.transform;
	}
}
