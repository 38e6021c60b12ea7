// The root objects the Nullwhere trail's event chain finds: the trail reached by balloon.
using UnityEngine;

public static partial class GameHost
{
	// The Nullwhere trail: camera rig, lighting, scene data with its entrance, the balloon spot the
	// balloon lands at (the stand hook Gimble and the player step out to) and its bell. The balloon's
	// arrival snaps the camera before any walk-in sets it, so the rig starts from its setting.
	static void BuildNullwhereTrail()
	{
		GameCameraRig("CameraSettings/Badgetown");
		LightingRig(SceneTag.nullwhereTrail);
		SceneRoot("CameraSettings/Badgetown", new Vector3(0f, 0f, -8f));
		StandPointHooks(SceneTag.nullwhereTrail);
		BalloonBell();
	}
}
