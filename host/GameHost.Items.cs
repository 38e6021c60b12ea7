// The root objects the item jobs find in their scenes: the salon's colour chair, the town's fruit
// tree, sign, lore item and the spots where recipe pieces lie.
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

		BadgetownForaging();
	}

	// Badgetown, east of the entrance: the fruit tree (the scene's fruit tree 0, its fruits hang in
	// its foliage), the town sign and the founding stone (a lore item); and the recipe pieces lying
	// about town (resource discoveries).
	static void BadgetownForaging()
	{
		var tree = Inactive("fruitTree", new Vector3(9f, 0f, -3f));
		var fruitTree = AddSceneComponent<FruitTree>(tree);
		fruitTree.id = 0;
		var foliage = Child(tree, "foliage");
		foliage.transform.localPosition = new Vector3(0f, 1f, 0f);
		for (int i = 0; i < 3; i++) Child(foliage, "fruit" + i).transform.localPosition = new Vector3(0.5f * i - 0.5f, 0f, 0f);
		Interactive(tree, fruitTree);

		var sign = Inactive("townSign", new Vector3(5f, 0f, -1f));
		var readable = AddSceneComponent<ReadableSign>(sign);
		readable.textToRead = "Welcome to Badgetown! Please wipe your boots.";
		readable.cameraHook = Child(sign, "cameraHook").transform;
		Interactive(sign, readable);

		Discovery("badgetownFoundingStone", new Vector3(7f, 0f, -1f), "Art/Nature/foundingStone");
		var pieces = new[] { new Vector3(3f, 0f, 3f), new Vector3(-2f, 0f, 3f), new Vector3(13f, 0f, -3f), new Vector3(-3f, 0f, -6f) };
		for (int i = 0; i < pieces.Length; i++) Discovery("recipePiece" + i, pieces[i], null);
	}

	// A discovery (its id names its record in the discovery library) with its mesh, if it has one.
	static void Discovery(string id, Vector3 at, string mesh)
	{
		var spot = Inactive(id, at);
		if (mesh != null)
		{
			spot.AddComponent<MeshFilter>().sharedMesh = Resources.Load<Mesh>(mesh);
			spot.AddComponent<MeshRenderer>();
		}
		var discovery = AddSceneComponent<DiscoveryItem_Interactable>(spot);
		discovery.tag = id;
		Interactive(spot, discovery);
	}
}
