// The wildlands gate in Badgetown (where ooblets are sent to the wildlands) and the farm's path back to town.
using UnityEngine;

public static partial class GameHost
{
	// North-west of town: the gate to the wildlands (a door into badgetownWilds and the scene's entrance
	// for it), and in front of it the deposit point with its bouncing marker, the spots the ooblet walks
	// from and to and its camera setting.
	static void BadgetownWildlands()
	{
		var gate = Inactive("wildlandsGate", new Vector3(-12f, 0f, 12f));
		var door = AddSceneComponent<DoorToScene>(gate);
		door.leadsToScene = SceneTag.badgetownWilds;
		door.doors = new Door[0];
		door.enterFromHere = Child(gate, "enterFromHere").transform;
		door.goIntoHere = Child(gate, "goIntoHere").transform;
		gate.SetActive(true);

		var entrance = Child(UnityEngine.Object.FindObjectOfType<SceneData>().sceneEntrances.gameObject, "sceneEntrance_wilds");
		entrance.SetActive(false);
		entrance.transform.position = new Vector3(-12f, 0f, 10f);
		AddSceneComponent<SceneEntrance>(entrance).connectedScene = SceneTag.badgetownWilds;
		Child(entrance, "player");
		entrance.SetActive(true);

		var point = Inactive("oobletDeposit", new Vector3(-12f, 0f, 8f));
		var deposit = AddSceneComponent<OobletDepositInteractor>(point);
		Child(point, "marker").AddComponent<SinPositionAnimator>();
		deposit.oobletFrom = Child(point, "oobletFrom").transform;
		deposit.oobletFrom.position = new Vector3(-11f, 0f, 9f);
		deposit.oobletTo = Child(point, "oobletTo").transform;
		deposit.oobletTo.position = new Vector3(-12f, 0f, 12f);
		deposit.cs1 = Resources.Load<CameraSetting>("CameraSettings/Badgetown");
		deposit.tinstleTaskCam = deposit.cs1;
		Interactive(point, deposit);
	}

	// The farm's way back to town, south of where the player walks in.
	static void PlayerFarmTownPath()
	{
		PathToScene("townPath", new Vector3(0f, 0f, -15f), 2f, SceneTag.newBadgetown_whitebox);
	}
}
