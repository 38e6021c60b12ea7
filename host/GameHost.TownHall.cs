// The root objects the town projects find: the town hall and Rugnolia's lab, with their doors in town.
using UnityEngine;

public static partial class GameHost
{
	// Badgetown: the town hall's door behind Tinstle's desk, and the lab's door west of it; beside
	// the treabie shrine its world unlock, set to the altar's project (paying its cost restores the
	// shrine; it removes itself once the project is done).
	static void BadgetownTownHall()
	{
		TownDoor("door_townhall", new Vector3(4f, 0f, 2f), SceneTag.townhall);
		TownDoor("door_laboratory", new Vector3(-3f, 0f, 3f), SceneTag.laboratory);
		var unlockSpot = Inactive("treabieShrineUnlock", new Vector3(-1f, 0f, 11f));
		var unlock = AddSceneComponent<WorldUnlock>(unlockSpot);
		Interactive(unlockSpot, unlock);
		unlock.Init(TownProjectState.Get(TownProjects.TownProjectTag.legacy_treabieAltar));
	}

	// The town hall: camera rig, scene data with the entrance from town, the door back out behind
	// it, the spot the hall's ooblets line up at to challenge the player and where the dance happens.
	// The project's walk-in goes straight into a cutscene, so the rig starts from its setting.
	static void BuildTownhall()
	{
		GameCameraRig("CameraSettings/House");
		LightingRig(SceneTag.townhall);
		SceneRoot("CameraSettings/House", new Vector3(0f, 0f, -3f));
		Object.FindObjectOfType<SceneEntrance>().connectedScene = SceneTag.newBadgetown_whitebox;
		SceneDoor("door_badgetown", new Vector3(0f, 0f, -5.5f), SceneTag.newBadgetown_whitebox, new Vector3(0f, 0f, -1f));
		new GameObject("oobletSpotThing").transform.position = new Vector3(0f, 0f, 0f);
		ArenaBattleHook(Vector3.zero);
	}

	// Rugnolia's lab: camera rig, scene data with the entrance from town, the door back out behind
	// it, and her Hanker Bot at the back wall.
	static void BuildLaboratory()
	{
		TownInterior(SceneTag.laboratory, "CameraSettings/House", -3f);
		var bot = Inactive("hankerbot", new Vector3(0f, 0f, 2f));
		Interactive(bot, AddSceneComponent<Hankerbot>(bot));
		LaboratoryScanner();
	}
}
