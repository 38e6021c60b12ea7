// The intro's places: what the arrival by boat hides in Badgetown.
using UnityEngine;

public static partial class GameHost
{
	// Badgetown's dock, south of the square: the boat moored there, which the boat cutscene hides
	// while the player sails in.
	static void BadgetownIntro()
	{
		new GameObject("boatcutsceneDisableMe").transform.position = new Vector3(0f, 0f, -16f);
	}
}
