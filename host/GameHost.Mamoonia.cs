// The root objects Mamoonia's event chain finds: Mamoonia reached by balloon and its tower's room.
using UnityEngine;

public static partial class GameHost
{
	// Mamoonia: camera rig, lighting, scene data with its entrance, the villagers' spots (their
	// schedules name these hooks), where its dance battles happen (the keycaps are won there, an
	// open spot in the middle), and the balloon spot with its bell where the balloon lands.
	static void BuildMamoonia()
	{
		GameCameraRig("CameraSettings/Badgetown");
		LightingRig(SceneTag.mamoonia);
		SceneRoot("CameraSettings/Badgetown", new Vector3(0f, 0f, -8f));
		StandPointHooks(SceneTag.mamoonia);
		ArenaBattleHook(new Vector3(0f, 0f, 4f));
		BalloonBell();
	}

	// The tower's room (the chain's cutscene brings the player in): camera rig, lighting, scene data
	// with its entrance, the door back out to Mamoonia behind it and the tower's lever.
	static void BuildMamooniaTowerRoom()
	{
		Interior(SceneTag.mamoonia_towerRoom, "CameraSettings/Badgetown", -4f, SceneTag.mamoonia, "door_mamoonia");
		TowerLever(new Vector3(2f, 0f, 1f), "mamoonia");
	}
}
