// The root objects the mail and travel jobs find in their scenes.
using UnityEngine;

public static partial class GameHost
{
	// Badgetown: the town map board by the entrance, with the town's corner markers the map places
	// what it shows between; east of the square the balloon spot: the bell that calls the balloon
	// down from high above onto its landing place, with the spot the player boards from.
	static void BadgetownTravel()
	{
		var board = Inactive("townMap", new Vector3(3f, 0f, -10f));
		Interactive(board, AddSceneComponent<TownMap_Interactor>(board));
		new GameObject("badgetown_topLeft").transform.position = new Vector3(-20f, 0f, 20f);
		new GameObject("badgetown_bottomRight").transform.position = new Vector3(20f, 0f, -20f);

		BalloonBell();
	}

	// A balloon spot (town's and each place the balloon flies to): the bell east of the scene's
	// middle that calls the balloon down from high above onto its landing place, with the spot
	// the player boards from.
	static void BalloonBell()
	{
		var bell = Inactive("balloonCaller", new Vector3(12f, 0f, 0f));
		var caller = AddSceneComponent<HotAirBalloonCaller>(bell);
		caller.balloon_groundTarget = Child(bell, "groundTarget").transform;
		caller.balloon_groundTarget.position = new Vector3(14f, 0f, 3f);
		caller.balloonStart = Child(bell, "balloonStart").transform;
		caller.balloonStart.position = new Vector3(14f, 40f, 3f);
		caller.enterFromHere = Child(bell, "enterFromHere").transform;
		caller.enterFromHere.position = new Vector3(13f, 0f, 1.5f);
		caller.lowerTime = 4f;
		caller.time1 = 1.5f;
		caller.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		Interactive(bell, caller);
	}

	// The farm, by the path up to the house: the player's mailbox; it glows (animation and
	// sparkles) while a letter waits.
	static void PlayerFarmMailbox()
	{
		var box = Inactive("mailbox", new Vector3(-2f, 0f, -1f));
		var mailBox = AddSceneComponent<MailBox>(box);
		mailBox.animationComponent = box.AddComponent<Animation>();
		Interactive(box, mailBox);
	}

	// Badgetown, south-east: the street up to the north houses (walking near it turns the camera
	// down the street, walking on into its end loads the street), and the entrance back from it.
	static void BadgetownNorthStreet()
	{
		AreaTrail("street_residentialNorth", new Vector3(8f, 0f, -18f), SceneTag.residential_north);
		Entrance("sceneEntrance_residentialNorth", new Vector3(8f, 0f, -14.5f), Vector3.forward, SceneTag.residential_north);
	}

	// North Street: camera rig, scene data with the entrance from town, and the way back to town
	// behind it.
	static void BuildResidentialNorth()
	{
		GameCameraRig();
		LightingRig(SceneTag.residential_north);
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
	static void CafeDoor()
	{
		SceneDoor("door_badgetown", new Vector3(0f, 0f, -5.5f), SceneTag.newBadgetown_whitebox, new Vector3(0f, 0f, -1f));
	}
}
