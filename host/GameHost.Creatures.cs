// The creature jobs' places: the ooblet scanner in Badgetown and the oobcoop's inside.
using UnityEngine;
using UnityEngine.Playables;

public static partial class GameHost
{
	// Badgetown's ooblet scanner, east of the square: the hook Rugnolia talks from, the hook the
	// scanned ooblet stands on, where the player stands, its particles and its camera setting.
	static void BadgetownCreatures()
	{
		var scanner = Inactive("oobletScanner", new Vector3(10f, 0f, -2f));
		var s = AddSceneComponent<OobletScanner>(scanner);
		var talk = Child(scanner, "dialogueHook");
		talk.transform.localPosition = new Vector3(1.5f, 0f, -1f);
		AddSceneComponent<InteractionHook>(talk).standType = InteractionHook.StandType.free;
		s.dialogueHook = talk.transform;
		s.oobletHook = Child(scanner, "oobletHook").transform;
		Child(scanner, "playerHook").transform.localPosition = new Vector3(0f, 0f, -1.5f);
		s.woosh = Child(scanner, "woosh").AddComponent<ParticleSystem>();
		s.cameraSetting = Resources.Load<CameraSetting>("CameraSettings/Badgetown");
		Interactive(scanner, s);
	}

	// The inside of an oobcoop: camera rig, scene data with the entrance the player comes in by,
	// and the system that plays the way in (its director) and opens the coop's panel.
	static void BuildOobCoop()
	{
		GameCameraRig();
		SceneRoot("CameraSettings/House", new Vector3(0f, 0f, -2f));
		var root = Inactive("OobCoopInteriorSystem");
		var coop = AddSceneComponent<OobCoopInteriorSystem>(root);
		coop.director = Child(root, "director").AddComponent<RuntimeDirectorAssistant>();
		coop.director.directors = new[] { coop.director.gameObject.AddComponent<PlayableDirector>() };
		coop.fromHook = Child(root, "fromHook").transform;
		coop.toHook = Child(root, "toHook").transform;
		root.SetActive(true);
	}
}
