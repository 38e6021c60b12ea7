// The root objects the item jobs find in their scenes: the salon's colour chair.
using UnityEngine;

public static partial class GameHost
{
	// Badgetown, beside the salon chair: the salon's colour chair, which opens the hair-colour
	// chooser (the player sits on its hook and stands up at its stand hook).
	static void BadgetownItems()
	{
		var chair = Inactive("salonColourChair", new Vector3(2.5f, 0f, -11f));
		var launcher = AddSceneComponent<HairLauncher>(chair);
		launcher.colour = true;
		launcher.sitHook = Child(chair, "sitHook").transform;
		launcher.cameraHook = Child(chair, "cameraHook").transform;
		launcher.cameraHook.localPosition = new Vector3(0f, 1.5f, 2f);
		launcher.standHook = Child(chair, "standHook").transform;
		launcher.standHook.localPosition = new Vector3(0f, 0f, 1.2f);
		Interactive(chair, launcher);
	}
}
