// The farm: the path out of town to it and the farm scene's objects (tiles, water hose).
using UnityEngine;

public static partial class GameHost
{
	// The path out of Badgetown to the player's farm, west of the entrance: walking into its radius
	// and on through it loads the farm.
	static void BadgetownFarmPath()
	{
		var path = Inactive("farmPath");
		path.transform.position = new Vector3(-8f, 0f, -5f);
		var trigger = AddSceneComponent<AreaTriggerToScene2>(path);
		var radius = Child(path, "radius");
		radius.transform.localScale = new Vector3(3f, 3f, 3f);
		trigger.radii = new[] { radius.transform };
		trigger.leadsToScene = SceneTag.playerFarm;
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
		SceneRoot("CameraSettings/Farm", new Vector3(0f, 0f, -6f));
		PlayerFarmTilesAndHose();
		PlayerFarmHouseDoor();
	}

	static void PlayerFarmTilesAndHose()
	{
		foreach (var p in SceneDataLibrary.Get().farmTiles_0)
		{
			var tile = Inactive("tile_" + p.x + "_" + p.z);
			tile.transform.position = p;
			var interactor = AddSceneComponent<TileInteractor>(tile);
			AddSceneComponent<Interactable>(tile).interactor = interactor;
			tile.SetActive(true);
		}

		// Where WorldItemManager renders the player's house on the farm.
		new GameObject("playerHouseHook").transform.position = new Vector3(-5f, 0f, 3f);

		var hose = Inactive("waterHose");
		hose.transform.position = new Vector3(1f, 0f, -2f);
		var waterHose = AddSceneComponent<WaterHose>(hose);
		waterHose.sys = Child(hose, "particles").AddComponent<ParticleSystem>();
		var hook = Child(hose, "playerHook");
		hook.transform.position = new Vector3(1f, 0f, -2.8f);
		waterHose.playerHook = hook.transform;
		AddSceneComponent<Interactable>(hose).interactor = waterHose;
		hose.SetActive(true);
	}
}
