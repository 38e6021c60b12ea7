// The farm: the path out of town to it and the farm scene's objects (tiles, water hose).
using UnityEngine;

public static partial class GameHost
{
	// The path out of Badgetown to the player's farm, west of the square: a trail, which the
	// intro's chains block (AreaTriggerToScene3.BlockThisScene); east of it the scene's first
	// entrance, the one SceneData takes for the farm's (and for a way in that has none), facing into town.
	static void BadgetownFarmPath()
	{
		AreaTrail("farmPath", new Vector3(-8f, 0f, -5f), SceneTag.playerFarm);
		var farm = GameObject.Find("sceneEntrance_0");
		farm.transform.rotation = Quaternion.LookRotation(Vector3.right);
		farm.GetComponent<SceneEntrance>().connectedScene = SceneTag.playerFarm;
	}

	// A way into another scene: walking into its radius (of the given size) and on through it loads the scene.
	static void PathToScene(string name, Vector3 at, float radiusSize, SceneTag to)
	{
		var path = Inactive(name, at);
		var trigger = AddSceneComponent<AreaTriggerToScene2>(path);
		var radius = Child(path, "radius");
		radius.transform.localScale = Vector3.one * radiusSize;
		trigger.radii = new[] { radius.transform };
		trigger.leadsToScene = to;
		trigger.playerArrivesInsideTrigger = false;
		trigger.distanceToTrigger = 1f;
		path.SetActive(true);
	}

	// The player's farm: camera rig, scene data with the entrance from town, one tile interactor on
	// each farm tile (SceneDataLibrary.farmTiles_0), the water hose by the entrance and the hook the
	// player's house is rendered at.
	static void BuildPlayerFarm()
	{
		GameCameraRig();
		LightingRig(SceneTag.playerFarm);
		SceneRoot("CameraSettings/Farm", new Vector3(0f, 0f, -6f));
		PlayerFarmTilesAndHose();
		PlayerFarmHouseDoor();
		PlayerFarmMailbox();
		PlayerFarmTownPath();
	}

	static void PlayerFarmTilesAndHose()
	{
		foreach (var p in SceneDataLibrary.Get().farmTiles_0)
		{
			var tile = Inactive("tile_" + p.x + "_" + p.z, p);
			Interactive(tile, AddSceneComponent<TileInteractor>(tile));
		}

		// Where WorldItemManager renders the player's house on the farm.
		new GameObject("playerHouseHook").transform.position = new Vector3(-5f, 0f, 3f);

		var hose = Inactive("waterHose", new Vector3(1f, 0f, -2f));
		var waterHose = AddSceneComponent<WaterHose>(hose);
		waterHose.sys = Child(hose, "particles").AddComponent<ParticleSystem>();
		var hook = Child(hose, "playerHook");
		hook.transform.position = new Vector3(1f, 0f, -2.8f);
		waterHose.playerHook = hook.transform;
		Interactive(hose, waterHose);
	}
}
