// The wildlands gate in Badgetown (where ooblets are sent to the wildlands), the wildlands behind it
// and the farm's path back to town.
using UnityEngine;

public static partial class GameHost
{
	// North-west of town: the gate to the wildlands (a door into badgetownWilds and the scene's entrance
	// for it), and in front of it the deposit point with its bouncing marker, the spots the ooblet walks
	// from and to and its camera setting.
	static void BadgetownWildlands()
	{
		SceneDoor("wildlandsGate", new Vector3(-12f, 0f, 12f), SceneTag.badgetownWilds, new Vector3(0f, 0f, 1f));

		Entrance("sceneEntrance_wilds", new Vector3(-12f, 0f, 10f), Vector3.back, SceneTag.badgetownWilds);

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

	// The farm's way back to town, south of where the player walks in: a trail, which stays shut
	// while the town is blocked (the intro's morning watering).
	static void PlayerFarmTownPath()
	{
		AreaTrail("townPath", new Vector3(0f, 0f, -15f), SceneTag.newBadgetown_whitebox);
	}

	// The wildlands: camera rig, scene data (its entrances come from the scene's connections prefab),
	// the path back to town,
	// the spots deposited ooblets stand at, and the controller with its three areas (spicy scrub,
	// pond, mine), each with the radius the player may not enter while it is shut, the obstacle
	// that blocks it and the traffic cone that tells when it opens.
	static void BuildBadgetownWilds()
	{
		GameCameraRig();
		LightingRig(SceneTag.badgetownWilds);
		var data = Inactive("SceneData");
		AddSceneComponent<SceneData>(data).cameraSetting = Resources.Load<CameraSetting>("CameraSettings/Badgetown");
		data.SetActive(true);
		AreaTrail("townPath", new Vector3(0f, 0f, -10f), SceneTag.newBadgetown_whitebox);

		var hooks = new GameObject("depositedOobletHooksRoot");
		for (int i = 0; i < 4; i++)
			Child(hooks, "hook" + i).transform.position = new Vector3(-3f + 2f * i, 0f, 0f);

		var root = Inactive("WildlandsController");
		var controller = AddSceneComponent<WildlandsController>(root);
		controller.spicy = WildlandsArea(root, "spicy", new Vector3(-8f, 0f, 6f), out controller.spicyArea);
		controller.fishing = WildlandsArea(root, "fishing", new Vector3(0f, 0f, 8f), out controller.fishingArea);
		controller.nurnyMine = WildlandsArea(root, "mine", new Vector3(8f, 0f, 6f), out controller.nurnyArea);
		root.SetActive(true);
	}

	static WildlandsController.WildlandsArea WildlandsArea(GameObject root, string unlock, Vector3 at, out Transform area)
	{
		area = Child(root, unlock + "Area").transform;
		var radius = Child(area.gameObject, "radius").transform;
		radius.position = at;
		radius.localScale = Vector3.one * 3f;
		var obstacle = Child(root, unlock + "Obstacle");
		obstacle.transform.position = at;
		var cone = Inactive(unlock + "Cone", at + new Vector3(0f, 0f, -3f));
		cone.transform.SetParent(root.transform, true);
		AddSceneComponent<WildlandsCone>(cone).unlock = unlock;
		Interactive(cone, cone.GetComponent<WildlandsCone>());
		return new WildlandsController.WildlandsArea { obstacles = new[] { obstacle }, trafficCone = cone };
	}
}
