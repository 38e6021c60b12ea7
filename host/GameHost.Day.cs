// The root objects the sleep, clock, mail and travel jobs find in their scenes.
using UnityEngine;

public static partial class GameHost
{
	// Badgetown, south of where the player walks in: a bed to sleep in, with the hooks the player
	// lies down on, wakes up at and stands at afterwards, and the mailbox.
	static void BadgetownDay()
	{
		var bed = Inactive("bed", new Vector3(-5f, 0f, -12f));
		var sleeper = AddSceneComponent<SleeperBed>(bed);
		var hook = new SleeperBed.SleepHook();
		hook.sleepHook = Child(bed, "sleepHook").transform;
		hook.wakeupHook = Child(bed, "wakeupHook").transform;
		hook.wakeupHook.localPosition = new Vector3(0.8f, 0f, 0f);
		hook.finalPositionHook = Child(bed, "finalPositionHook").transform;
		hook.finalPositionHook.localPosition = new Vector3(0f, 0f, -1.2f);
		sleeper.hooks = new[] { hook };
		Interactive(bed, sleeper);

		// The player's mailbox, beside the bed: it glows (animation and sparkles) while a letter waits.
		var box = Inactive("mailbox", new Vector3(1f, 0f, -14f));
		var mailBox = AddSceneComponent<MailBox>(box);
		mailBox.animationComponent = box.AddComponent<Animation>();
		Interactive(box, mailBox);
	}

	// Badgetown, south-east: the street up to the north houses (walking near it turns the camera
	// down the street, walking on into its end loads the street).
	static void BadgetownNorthStreet()
	{
		AreaTrail("street_residentialNorth", new Vector3(8f, 0f, -18f), SceneTag.residential_north);
	}

	// North Street: camera rig, scene data with the entrance from town, and the way back to town
	// behind it.
	static void BuildResidentialNorth()
	{
		GameCameraRig();
		SceneRoot("CameraSettings/Badgetown", new Vector3(0f, 0f, -6f));
		Object.FindObjectOfType<SceneEntrance>().connectedScene = SceneTag.newBadgetown_whitebox;
		AreaTrail("street_badgetown", new Vector3(0f, 0f, -12f), SceneTag.newBadgetown_whitebox);
	}

	// A walking way to another area: the wide radius around it retargets the camera, the small one
	// at its end switches the scene.
	static void AreaTrail(string name, Vector3 at, SceneTag to)
	{
		var trail = Inactive(name, at);
		var trigger = AddSceneComponent<AreaTriggerToScene3>(trail);
		var near = Child(trail, "indicationRadius");
		near.transform.localScale = Vector3.one * 6f;
		var end = Child(trail, "switchRadius");
		end.transform.localScale = Vector3.one * 2f;
		trigger.indicationRadii = new[] { near.transform };
		trigger.switchRadii = new[] { end.transform };
		trigger.camSet = Resources.Load<CameraSetting>("CameraSettings/Trail");
		trigger.camTarget = Child(trail, "camTarget").transform;
		trigger.leadsToScene = to;
		trail.SetActive(true);
	}

	// The cafe: the door back out to town, behind where the player walks in.
	static void CafeDay()
	{
		SceneDoor("door_badgetown", new Vector3(0f, 0f, -5.5f), SceneTag.newBadgetown_whitebox, new Vector3(0f, 0f, -1f));
	}
}
