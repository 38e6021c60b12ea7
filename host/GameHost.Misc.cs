// The root objects the developer tools, fishing, mining and badge jobs find in their scenes.
using UnityEngine;

public static partial class GameHost
{
	// The first scene's developer overlay (kept across scenes), with the frame counter it switches.
	static void PreVerifyDebugGUI()
	{
		var dbg = Inactive("DebugGUI");
		AddSceneComponent<FPS>(dbg);
		AddSceneComponent<DebugGUI>(dbg);
		dbg.SetActive(true);
	}

	// Badgetown, east of where the player walks in: the debug box, then the fishing and mining spots.
	static void BadgetownMisc()
	{
		var box = Inactive("debugbox", new Vector3(5f, 0f, -8f));
		Interactive(box, AddSceneComponent<Debugbox>(box));

		BadgetownFishing();
		BadgetownMiningSpot();
	}

	// The mining spot south-west of the entrance: the rock face's interactor with the pickaxe left
	// in it, the hook the miner stands on, where the loose pieces drop and where the dust rises.
	static void BadgetownMiningSpot()
	{
		var rock = Inactive("miningSpot", new Vector3(-5f, 0f, -10f));
		var mine = AddSceneComponent<Pickaxe_Interactor>(rock);
		mine.pickaxePrefab = Resources.Load<GameObject>("World/Mining/Pickaxe");
		var hook = Child(rock, "playerHook");
		hook.transform.position = new Vector3(-5f, 0f, -8.8f);
		hook.transform.rotation = Quaternion.LookRotation(Vector3.back);
		mine.playerHook = hook.transform;
		mine.worldPickaxe = Child(rock, "worldPickaxe").AddComponent<MeshRenderer>();
		mine.dropPosition = Child(rock, "dropPosition").transform;
		mine.dropPosition.position = new Vector3(-5f, 0f, -9.5f);
		mine.particlePosition = Child(rock, "particlePosition").transform;
		Interactive(rock, mine);
	}

	// The pond's fishing spot further east (the player stands on its hook), the bobber's animated
	// rig the rod finds by name ("fishAnim": hook -> big bobber, bobb/end) and the camera's target.
	static void BadgetownFishing()
	{
		var spot = Inactive("fishingSpot", new Vector3(9f, 0f, -8f));
		var fishing = AddSceneComponent<FishingSpot>(spot);
		var hook = Child(spot, "playerHook");
		hook.transform.position = new Vector3(8.2f, 0f, -8f);
		hook.transform.rotation = Quaternion.LookRotation(Vector3.right);
		fishing.playerHook = hook.transform;
		fishing.rodPrefab = Resources.Load<GameObject>("World/Fishing/FishingRod");
		Interactive(spot, fishing);

		var anim = Inactive("fishAnim", new Vector3(11f, 0f, -8f));
		anim.AddComponent<Animation>();
		var bobberHook = Child(anim, "hook");
		Child(bobberHook, "bigBobber").AddComponent<MeshRenderer>();
		Child(Child(bobberHook, "bobb"), "end");
		anim.SetActive(true);

		new GameObject("fishingTarget").transform.position = new Vector3(11f, 0f, -8f);
	}
}
