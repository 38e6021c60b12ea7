// The root objects the Nullwhere trail's event chain finds: the trail reached by balloon and
// Persimmy's tower room at its end.
using UnityEngine;

public static partial class GameHost
{
	// The Nullwhere trail: camera rig, lighting, scene data with its entrances (the trail's foot and
	// the tower's door), the stand hooks (the balloon spot the balloon lands at, where Gimble and the
	// player step out, and the villagers' spots up the trail), the balloon's bell, the spot east of
	// Nibby where the lost Oogum waits, the spot the trail's dances are danced on, and the door into
	// the tower at the trail's north end. The balloon's arrival snaps the camera before any walk-in
	// sets it, so the rig starts from its setting.
	static void BuildNullwhereTrail()
	{
		GameCameraRig("CameraSettings/Badgetown");
		LightingRig(SceneTag.nullwhereTrail);
		SceneRoot("CameraSettings/Badgetown", new Vector3(0f, 0f, -8f));
		Entrance("sceneEntrance_1", new Vector3(0f, 0f, 64f), Vector3.forward, SceneTag.nullwhere_towerRoom);
		StandPointHooks(SceneTag.nullwhereTrail);
		BalloonBell();
		new GameObject("oogumSpot").transform.position = new Vector3(9f, 0f, 30f);
		ArenaBattleHook(new Vector3(-6f, 0f, 30f));
		SceneDoor("door_nullwhereTower", new Vector3(0f, 0f, 66f), SceneTag.nullwhere_towerRoom, new Vector3(0f, 0f, 1f));
	}

	// Persimmy's tower room: camera rig, lighting (the chain picks its schedule once the lever is
	// pulled), scene data with the entrance from the trail, Persimmy's stand hook, the door back out,
	// the spot the boss's dance is danced on, and the tower's lever.
	static void BuildNullwhereTowerRoom()
	{
		Interior(SceneTag.nullwhere_towerRoom, "CameraSettings/Badgetown", -4f, SceneTag.nullwhereTrail, "door_nullwhereTrail");
		Object.FindObjectOfType<LightingSystem>().sceneIfDefined = SceneTag.nullwhere_towerRoom;
		StandPointHooks(SceneTag.nullwhere_towerRoom);
		ArenaBattleHook(Vector3.zero);
		TowerLever(new Vector3(3f, 0f, 2f), "nullwhere");
	}
}
