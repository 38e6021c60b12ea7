// The creature jobs' places: the dance barn's door and the treabie shrine in Badgetown, the ooblet scanner in the
// laboratory, the dance barn (tournament sign-up sheet, practice spots) and the oobcoop's inside.
using UnityEngine;
using UnityEngine.Playables;

public static partial class GameHost
{
	// Badgetown: the dance barn's door, north-east of the square, and the entrance the player comes
	// back out by; the treabie shrine.
	static void BadgetownCreatures()
	{
		SceneDoor("door_danceBarn", new Vector3(10f, 0f, 4f), SceneTag.danceBarn, new Vector3(0f, 0f, 1f));
		Entrance("sceneEntrance_danceBarn", new Vector3(10f, 0f, 2.5f), Vector3.back, SceneTag.danceBarn);

		// The treabie shrine, north of the square: where the player stands to place a treabie, the
		// hook it is shown on, where the ooblets it draws come from, and the camera move it plays.
		var altar = Inactive("treabieShrine", new Vector3(2f, 0f, 11f));
		var shrine = AddSceneComponent<TreabieShrine>(altar);
		Child(altar, "standHook").transform.localPosition = new Vector3(0f, 0f, -1f);
		shrine.treabieHook = Child(altar, "treabieHook").transform;
		shrine.hidePosition = Child(altar, "hidePosition").transform;
		shrine.hidePosition.localPosition = new Vector3(0f, 0f, 5f);
		shrine.sizeMult = 0.5f;
		Interactive(altar, shrine);
		var cam = Inactive("TreabieCam");
		AddSceneComponent<FancyCameraMovement>(cam).movementSteps = new[] { new FancyCameraMovement.MovementStep {
			hook = altar.transform, setting = Resources.Load<CameraSetting>("CameraSettings/Badgetown"), time = 0.5f, speed = 1f } };
		cam.SetActive(true);
	}

	// Rugnolia's ooblet scanner in her laboratory: the hook she talks from, the hook the
	// scanned ooblet stands on, where the player stands, its particles and its camera setting.
	static void LaboratoryScanner()
	{
		var scanner = Inactive("oobletScanner", new Vector3(3f, 0f, 1f));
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

	// The dance barn: camera rig, scene data with the entrance from town and the door back out, the
	// hooks its stand points name (the tournament's spot, the practice spots), the tournament's
	// sign-up sheet, the spot its battles are previewed and danced at and where the dancer stands then.
	static void BuildDanceBarn()
	{
		TownInterior(SceneTag.danceBarn, "CameraSettings/House", -4f);
		StandPointHooks(SceneTag.danceBarn);
		var sheet = Inactive("tournamentSignup", new Vector3(3f, 0f, -2f));
		Interactive(sheet, AddSceneComponent<TournamentInteractor>(sheet));
		new GameObject("oobletSpotThing").transform.position = new Vector3(0f, 0f, 1f);
		ArenaBattleHook(new Vector3(0f, 0f, 1f));
		var npcHook = Inactive("battlePreview_npc", new Vector3(0f, 0f, 4f));
		AddSceneComponent<InteractionHook>(npcHook).standType = InteractionHook.StandType.free;
		npcHook.SetActive(true);
	}

	// The inside of an oobcoop: camera rig, scene data with the entrance the player comes in by,
	// and the system that plays the way in (its director) and opens the coop's panel.
	static void BuildOobCoop()
	{
		GameCameraRig();
		LightingRig(SceneTag.oobcoop);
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
