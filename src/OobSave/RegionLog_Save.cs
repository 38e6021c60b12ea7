/*
 * Converts a RegionLog and its per-region child data (fruit trees, physics pickups and static
 * pickups) to serializable records and back. RegionLog_Save keeps each child collection as an int
 * array of keys. Load resolves those keys through the matching SD list: herd logs and fruit trees
 * as arrays, pickups and can groups as lists. The three child record classes each copy their
 * fields, turning enums into ints and items into reference strings.
 */
using System;
using UnityEngine;
namespace OobSave
{
	[Serializable]
	public class RegionLog_Save : SaveyDavey
	{
		public int[] herdLogs;
		public bool[] weeds;
		public int scene;
		public int[] staticPickups;
		public int[] physicsPickups;
		public int[] nextHerdTick;
		public int[] backgroundPickups;
		public int[] mysteryCanGroups;
		public bool pickupsEverGenerated;
		public int[] fruitTrees;
		public string name;
		public override void Save(SaveableClass source)
		{
			if (source.isSaved)
			{
				return;
			}
			RegionLog regionLog = source as RegionLog;
			// herdLogs and fruitTrees are arrays on the RegionLog, so they use the _FromArray
			// helper. The pickup and can collections are lists and use _FromList.
			herdLogs = SaveyDavey.SM().GetSavedObjects_FromArray(regionLog.herdLogs);
			weeds = regionLog.weeds;
			// The SceneTag enum is stored as its int.
			scene = (int)regionLog.scene;
			staticPickups = SaveyDavey.SM().GetSavedObjects_FromList(regionLog.staticPickups);
			physicsPickups = SaveyDavey.SM().GetSavedObjects_FromList(regionLog.physicsPickups);
			backgroundPickups = SaveyDavey.SM().GetSavedObjects_FromList(regionLog.backgroundPickups);
			mysteryCanGroups = SaveyDavey.SM().GetSavedObjects_FromList(regionLog.mysteryCanGroups);
			pickupsEverGenerated = regionLog.pickupsEverGenerated;
			fruitTrees = SaveyDavey.SM().GetSavedObjects_FromArray(regionLog.fruitTrees);
			// The cast reaches the UnityEngine.Object name, which Load needs to name a newly
			// created RegionLog.
			name = ((UnityEngine.Object)regionLog).name;
			regionLog.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfRegionLog, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			RegionLog regionLog = d as RegionLog;
			// Comparing as UnityEngine.Object uses Unity's overloaded equality, so a destroyed
			// RegionLog also counts as missing.
			if ((UnityEngine.Object)regionLog == (UnityEngine.Object)null)
			{
				// RegionLog is a ScriptableObject, so it is created with CreateInstance rather
				// than new.
				regionLog = ScriptableObject.CreateInstance<RegionLog>();
				((UnityEngine.Object)regionLog).name = name;
			}
			// Each child collection is resolved with the same pair of runtime and record types
			// that saved it, through that type's SD list.
			regionLog.herdLogs = SaveyDavey.SM().GetLoadedObjects_ToArray<HerdLog, HerdLog_Save>(herdLogs, SaveyDavey.SD().listOfHerdLog);
			regionLog.weeds = weeds;
			regionLog.scene = (SceneTag)scene;
			regionLog.staticPickups = SaveyDavey.SM().GetLoadedObjects_ToList<RegionLog.StaticPickupData, RegionLogStaticPickupData_Save>(staticPickups, SaveyDavey.SD().listOfRegionLogStaticPickupData);
			regionLog.physicsPickups = SaveyDavey.SM().GetLoadedObjects_ToList<RegionLog.PhysicsPickupData, RegionLogPhysicsPickupData_Save>(physicsPickups, SaveyDavey.SD().listOfRegionLogPhysicsPickupData);
			regionLog.backgroundPickups = SaveyDavey.SM().GetLoadedObjects_ToList<RegionData.BackgroundPickupGroup, RegionDataBackgroundPickupGroup_Save>(backgroundPickups, SaveyDavey.SD().listOfRegionDataBackgroundPickupGroup);
			regionLog.mysteryCanGroups = SaveyDavey.SM().GetLoadedObjects_ToList<RegionData.MysteryCanGroup, RegionDataMysteryCanGroup_Save>(mysteryCanGroups, SaveyDavey.SD().listOfRegionDataMysteryCanGroup);
			regionLog.pickupsEverGenerated = pickupsEverGenerated;
			regionLog.fruitTrees = SaveyDavey.SM().GetLoadedObjects_ToArray<RegionLog.FruitTreeData, RegionLogFruitTreeData_Save>(fruitTrees, SaveyDavey.SD().listOfRegionLogFruitTreeData);
			((UnityEngine.Object)regionLog).name = name;
			loaded = regionLog;
			isLoaded = true;
		}
	}
	/// <summary>
	/// Saves and restores one RegionLog.FruitTreeData. Its ints are copied, and the CropTag enum is
	/// stored as an int.
	/// </summary>
	[Serializable]
	public class RegionLogFruitTreeData_Save : SaveyDavey
	{
		public int randID;
		public int fruits;
		public int lastGrow;
		public int cropTag;
		public override void Save(SaveableClass source)
		{
			if (source.isSaved)
			{
				return;
			}
			RegionLog.FruitTreeData fruitTreeData = source as RegionLog.FruitTreeData;
			randID = fruitTreeData.randID;
			fruits = fruitTreeData.fruits;
			lastGrow = fruitTreeData.lastGrow;
			// Load casts this back to WorldItemManager.CropTag.
			cropTag = (int)fruitTreeData.cropTag;
			fruitTreeData.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfRegionLogFruitTreeData, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			RegionLog.FruitTreeData fruitTreeData = d as RegionLog.FruitTreeData;
			if (fruitTreeData == null)
			{
				fruitTreeData = new RegionLog.FruitTreeData();
			}
			fruitTreeData.randID = randID;
			fruitTreeData.fruits = fruits;
			fruitTreeData.lastGrow = lastGrow;
			fruitTreeData.cropTag = (WorldItemManager.CropTag)cropTag;
			loaded = fruitTreeData;
			isLoaded = true;
		}
	}
	/// <summary>
	/// Saves and restores one RegionLog.PhysicsPickupData. The item becomes a reference string,
	/// while position and rotation are stored as Vector3.
	/// </summary>
	[Serializable]
	public class RegionLogPhysicsPickupData_Save : SaveyDavey
	{
		public string item;
		public Vector3 position;
		public Vector3 rotation;
		public override void Save(SaveableClass source)
		{
			if (source.isSaved)
			{
				return;
			}
			RegionLog.PhysicsPickupData physicsPickupData = source as RegionLog.PhysicsPickupData;
			item = GetRef(physicsPickupData.item);
			position = physicsPickupData.position;
			rotation = physicsPickupData.rotation;
			physicsPickupData.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfRegionLogPhysicsPickupData, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			RegionLog.PhysicsPickupData physicsPickupData = d as RegionLog.PhysicsPickupData;
			if (physicsPickupData == null)
			{
				physicsPickupData = new RegionLog.PhysicsPickupData();
			}
			// The cast is direct, so it throws if the reference resolves to something other than a
			// CollectableItem.
			physicsPickupData.item = (CollectableItem)LoadRef(item);
			physicsPickupData.position = position;
			physicsPickupData.rotation = rotation;
			loaded = physicsPickupData;
			isLoaded = true;
		}
	}
	/// <summary>
	/// Saves and restores one RegionLog.StaticPickupData. The PickupType enum becomes an int, the
	/// item becomes a reference string, and the hook fields and Vector3 pose are copied.
	/// </summary>
	[Serializable]
	public class RegionLogStaticPickupData_Save : SaveyDavey
	{
		public int pickupType;
		public string item;
		public bool useHook;
		public int hook;
		public Vector3 pos;
		public Vector3 rot;
		public override void Save(SaveableClass source)
		{
			if (source.isSaved)
			{
				return;
			}
			RegionLog.StaticPickupData staticPickupData = source as RegionLog.StaticPickupData;
			pickupType = (int)staticPickupData.pickupType;
			item = GetRef(staticPickupData.item);
			useHook = staticPickupData.useHook;
			// hook is copied whether or not useHook is set, so both values round-trip unchanged.
			hook = staticPickupData.hook;
			pos = staticPickupData.pos;
			rot = staticPickupData.rot;
			staticPickupData.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfRegionLogStaticPickupData, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			RegionLog.StaticPickupData staticPickupData = d as RegionLog.StaticPickupData;
			if (staticPickupData == null)
			{
				staticPickupData = new RegionLog.StaticPickupData();
			}
			// The int is cast back to RegionLog.StaticPickupData.PickupType.
			staticPickupData.pickupType = (RegionLog.StaticPickupData.PickupType)pickupType;
			staticPickupData.item = (CollectableItem)LoadRef(item);
			staticPickupData.useHook = useHook;
			staticPickupData.hook = hook;
			staticPickupData.pos = pos;
			staticPickupData.rot = rot;
			loaded = staticPickupData;
			isLoaded = true;
		}
	}
}
