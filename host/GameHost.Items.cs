// The root objects the item jobs find in their scenes: the salon's colour chair, the reconstitooter,
// the town's fruit tree, sign, lore item and the spots where recipe pieces lie.
using UnityEngine;

public static partial class GameHost
{
	// Badgetown, beside the salon chair (west of it): the salon's colour chair, which opens the hair-colour
	// chooser (the player sits on its hook and stands up at its stand hook).
	static void BadgetownItems()
	{
		SalonChair("salonColourChair", new Vector3(-2.5f, 0f, -11f), true);

		BadgetownForaging();

		// Far west of the fountain: the reconstitooter (its town project opens it), the spot the player
		// stands at while using it, its top (where the HUD points) and where its baits drop.
		var machine = Inactive("reconstitooter", new Vector3(-14f, 0f, 3f));
		var recon = AddSceneComponent<NewReconstitooter>(machine);
		recon.camSetting = Resources.Load<CameraSetting>("CameraSettings/Badgetown");
		recon.top = Child(machine, "top").transform;
		recon.top.localPosition = new Vector3(0f, 2f, 0f);
		recon.pickupHook = Child(machine, "pickupHook").transform;
		recon.pickupHook.localPosition = new Vector3(1f, 0f, -1f);
		recon.playerHook = Child(machine, "playerHook").transform;
		recon.playerHook.localPosition = new Vector3(0f, 0f, -1.2f);
		Interactive(machine, recon);
	}

	// Badgetown, its south-east corner: the fruit tree (the scene's fruit tree 0, its fruits hang in
	// its foliage), the town sign and the founding stone (a lore item); and the recipe pieces lying
	// about town (resource discoveries).
	static void BadgetownForaging()
	{
		var tree = Inactive("fruitTree", new Vector3(16f, 0f, -8f));
		var fruitTree = AddSceneComponent<FruitTree>(tree);
		fruitTree.id = 0;
		var foliage = Child(tree, "foliage");
		foliage.transform.localPosition = new Vector3(0f, 1f, 0f);
		for (int i = 0; i < 3; i++) Child(foliage, "fruit" + i).transform.localPosition = new Vector3(0.5f * i - 0.5f, 0f, 0f);
		Interactive(tree, fruitTree);

		var sign = Inactive("townSign", new Vector3(15f, 0f, -11f));
		var readable = AddSceneComponent<ReadableSign>(sign);
		readable.textToRead = "Welcome to Badgetown! Please wipe your boots.";
		readable.cameraHook = Child(sign, "cameraHook").transform;
		Interactive(sign, readable);

		Discovery("badgetownFoundingStone", new Vector3(17f, 0f, -11f), "foundingStone");
		var pieces = new[] { new Vector3(-14f, 0f, -2f), new Vector3(-14f, 0f, -8f), new Vector3(14f, 0f, -14f), new Vector3(18f, 0f, -14f) };
		for (int i = 0; i < pieces.Length; i++) Discovery("recipePiece" + i, pieces[i], null);
	}

	// A discovery (its id names its record in the discovery library) with its (blank) mesh, if it has one.
	static void Discovery(string id, Vector3 at, string mesh)
	{
		var spot = Inactive(id, at);
		if (mesh != null)
		{
			spot.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = mesh };
			spot.AddComponent<MeshRenderer>();
		}
		var discovery = AddSceneComponent<DiscoveryItem_Interactable>(spot);
		discovery.tag = id;
		Interactive(spot, discovery);
	}
}
