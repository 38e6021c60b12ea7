// The shop scenes' root objects: the door that leads into a shop and the shop's own objects.
using System.Linq;
using UnityEngine;

public static partial class GameHost
{
	// Badgetown: the cafe's door, a few steps ahead of where the player walks in, the furniture
	// shop's and the figurine room's doors to the west, the Oobnet tower's to the east, and the
	// wishy well.
	static void BadgetownShops()
	{
		TownDoor("door_cafe", new Vector3(0f, 0f, -3.5f), SceneTag.cafe);
		TownDoor("door_furnitureShop", new Vector3(-12f, 0f, 2f), SceneTag.furnitureShop);
		TownDoor("door_figurineRoom", new Vector3(-8f, 0f, 3f), SceneTag.figurineRoom);
		TownDoor("door_tower", new Vector3(16f, 0f, -4f), SceneTag.badgetownTowerRoom);

		// The wishy well, south-west of the entrance, where zowies buy wishes.
		var well = Inactive("wishyWell", new Vector3(-6f, 0f, -13f));
		Interactive(well, AddSceneComponent<WishyWellInteractor>(well));
	}

	// The cafe: camera rig, scene data with the entrance from Badgetown, and the shelf's purchase
	// hooks (named "<shelf>_hk<index>") that the cafe's goods are put on.
	static void BuildCafe()
	{
		GameCameraRig();
		SceneRoot("CameraSettings/Badgetown", new Vector3(0f, 0f, -4f));
		Object.FindObjectOfType<SceneEntrance>().connectedScene = SceneTag.newBadgetown_whitebox;
		CafeDoor();

		for (int i = 0; i < 2; i++)
		{
			var hook = Inactive("shelf_hk" + i, new Vector3(-1.5f * i, 0f, 0.2f));
			AddSceneComponent<PurchaseHook>(hook).hookData.displayType = PurchaseDisplayType.simple;
			hook.SetActive(true);
		}

		// The counter where Dubble buys the player's goods.
		var counter = Inactive("merchantCounter", new Vector3(3f, 0f, -1.2f));
		var merchant = AddSceneComponent<MerchantInteractor>(counter);
		merchant.merchant = NPCName.dubble;
		Interactive(counter, merchant);

		// The fabricuter by the wall, a crafting station with its player spot and output spot.
		var station = Inactive("fabricuter", new Vector3(-3f, 0f, -1.2f));
		var crafting = AddSceneComponent<StaticCraftingMachine>(station);
		crafting.visualName = "Fabricuter";
		crafting.recipeGroup = Items.RecipeGroup.fabricuter;
		var oven = AddSceneComponent<OvenMachine>(station);
		oven.ovenType = OvenMachine.OvenType.fabricuter;
		oven.playerHook = Child(station, "playerHook").transform;
		oven.playerHook.localPosition = new Vector3(1.2f, 0f, 0f);
		oven.playerHook.rotation = Quaternion.LookRotation(Vector3.left);
		oven.itemAppear = Child(station, "itemAppear").transform;
		oven.itemAppear.localPosition = new Vector3(0f, 1f, 0f);
		oven.puff = Resources.Load<GameObject>("FX/DialogueFX");
		oven.cameraSetting = Resources.Load<CameraSetting>("CameraSettings/Badgetown");
		Interactive(station, crafting);

		// The gotsapon in the corner: a token buys one of its prizes.
		var gotsapon = Inactive("gotsapon", new Vector3(-3f, 0f, 2.5f));
		var machine = AddSceneComponent<Gotsapon>(gotsapon);
		machine.possibleItems = new[] { "Items/Crafted/SunbellSyrup", "Items/Shop/Cupcake" }
			.Select(p => Resources.Load<CollectableItem>(p)).ToArray();
		Child(gotsapon, "capsules").AddComponent<Animation>();
		Interactive(gotsapon, machine);

		// The spots named by the cafe's stand points (Dubble's schedule stands her at one) and
		// the lighting rig the NPCs count themselves into.
		StandPointHooks(SceneTag.cafe);
		LightingRig(SceneTag.cafe);
	}

	// The furniture shop: camera rig, scene data with the entrance from Badgetown, the door back out
	// and the shelf's purchase hooks that the shop's goods (the house upgrades) are put on.
	static void BuildFurnitureShop()
	{
		TownInterior(SceneTag.furnitureShop, "CameraSettings/Badgetown", -4f);
		for (int i = 0; i < 2; i++)
		{
			var hook = Inactive("shelf_hk" + i, new Vector3(-1.5f + 3f * i, 0f, 0.2f));
			AddSceneComponent<PurchaseHook>(hook).hookData.displayType = PurchaseDisplayType.simple;
			hook.SetActive(true);
		}
	}
}
