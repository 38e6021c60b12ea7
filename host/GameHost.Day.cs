// The root objects the mail and travel jobs find in their scenes.
using UnityEngine;

public static partial class GameHost
{
	// Badgetown: the ways to travel the town has (filled in below).
	static void BadgetownDay()
	{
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
