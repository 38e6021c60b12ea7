// The root objects the wardrobe and hair salon jobs find in their scenes.
using UnityEngine;

public static partial class GameHost
{
	// Badgetown, south of where the player walks in: the salon chair (the player sits on its hook,
	// the camera looks at its camera hook and the player stands up at its stand hook).
	static void BadgetownSalonChair()
	{
		SalonChair("salonChair", new Vector3(0f, 0f, -11f), false);
	}

	// A salon chair; a colour chair opens the hair-colour chooser instead of the hair chooser.
	static void SalonChair(string name, Vector3 at, bool colour)
	{
		var chair = Inactive(name, at);
		var launcher = AddSceneComponent<HairLauncher>(chair);
		launcher.colour = colour;
		launcher.sitHook = Child(chair, "sitHook").transform;
		launcher.cameraHook = Child(chair, "cameraHook").transform;
		launcher.cameraHook.localPosition = new Vector3(0f, 1.5f, 2f);
		launcher.standHook = Child(chair, "standHook").transform;
		launcher.standHook.localPosition = new Vector3(0f, 0f, 1.2f);
		Interactive(chair, launcher);
	}

	// The farm: the player's house door (rendered at the farm's house hook): walking into it loads
	// the house; coming out of the house the player stands in front of it, facing the farm.
	static void PlayerFarmHouseDoor()
	{
		PathToScene("houseDoor", new Vector3(-5f, 0f, 1f), 1.5f, SceneTag.playerHouse);
		Entrance("sceneEntrance_house", new Vector3(-5f, 0f, -0.5f), Vector3.back, SceneTag.playerHouse);
	}

	// The player's house, a scene for each size the shop sells (playerHouse, playerHouse_1,
	// playerHouse_2): camera rig, scene data with the entrance by the door (south wall), the
	// door out to the farm behind it and the hook the interior is rendered at
	// (WorldItemManager.RenderPlayerHouseInterior).
	static void BuildPlayerHouse()
	{
		GameCameraRig();
		LightingRig(SceneTag.playerHouse);
		SceneRoot("CameraSettings/House", new Vector3(0f, 0f, -2f));
		SceneDoor("door_playerFarm", new Vector3(0f, 0f, -3f), SceneTag.playerFarm, new Vector3(0f, 0f, -1f));
		new GameObject("buildingHook");
	}
}
