// The root objects the figurine and Oobnet tower jobs find in their rooms (their doors are among
// Badgetown's shops).
using UnityEngine;

public static partial class GameHost
{
	// The figurine room: camera rig, scene data with the entrance from Badgetown, the door back out
	// and the shelf of the "shrumbos" figurine group, one slot a species of the group.
	static void BuildFigurineRoom()
	{
		TownInterior(SceneTag.figurineRoom, "CameraSettings/House", -4f);

		var shelf = Inactive("figurineShelf", new Vector3(0f, 0f, 1f));
		var group = AddSceneComponent<FigurineGroup>(shelf);
		group.figurineGroup = "shrumbos";
		group.emptySlotMesh = Resources.Load<Mesh>("Art/Meshes/figurineBase");
		group.cameraSetting = Resources.Load<CameraSetting>("CameraSettings/House");
		group.slots = Child(shelf, "slots").transform;
		var slot = Child(group.slots.gameObject, "slot0");
		slot.transform.localPosition = new Vector3(0f, 1f, 0f);
		slot.AddComponent<MeshFilter>();
		slot.AddComponent<MeshRenderer>();
		Interactive(shelf, group);
	}

	// The Oobnet tower's room: camera rig, scene data with the entrance from Badgetown, the way back
	// out (a trail behind the entrance, which a won tower battle blocks until the lever is pulled),
	// the tower's lever (its first child is the arm that swings down), the signal the camera
	// turns to once it is pulled, and the spot the tower's ooblets are shown at and where they dance.
	static void BuildTowerRoom()
	{
		TownInterior(SceneTag.badgetownTowerRoom, "CameraSettings/Badgetown", -4f, false);
		AreaTrail("townPath", new Vector3(0f, 0f, -7.5f), SceneTag.newBadgetown_whitebox);

		TowerLever(new Vector3(2f, 0f, 1f), "badgetown");
		new GameObject("signal1").transform.position = new Vector3(0f, 8f, 4f);
		new GameObject("oobletSpotThing").transform.position = new Vector3(0f, 0f, 2f);
		ArenaBattleHook(Vector3.zero);
	}

	// A tower's lever, tagged with its tower: its first child is the arm that swings down.
	static void TowerLever(Vector3 at, string tower)
	{
		var lever = Inactive("oobnetLever", at);
		Child(lever, "arm");
		var oobnetLever = AddSceneComponent<OobnetLever>(lever);
		oobnetLever.leverTag = tower;
		Interactive(lever, oobnetLever);
	}
}
