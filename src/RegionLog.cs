/*
 * Keeps the saved state of one region: its ooblet herds, weeds, wild and dropped pickups, mystery
 * can groups, fruit trees and an offering shrine. The state lives in a ScriptableObject, with one
 * log per SceneTag held in WorldManager.regionLogs and looked up by Get. Growth passes
 * (ItsGrowinTime, ResetHerds_Instance, MysteryCanGroups_GrowTime_DayEnd) change only this data.
 * SceneLoaded later turns the data into live objects when the region's scene is entered.
 * ItsGrowinTime spawns new wild pickups at once only when the region is the scene currently
 * loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RegionLog : ScriptableObject, SaveableClass
{
    /// <summary>
    /// One entry per herd slot in the scene's SceneInfo, rebuilt wholesale by ResetHerds_Instance;
    /// slots may be null.
    /// </summary>
    public HerdLog[] herdLogs;

    /// <summary>
    /// One flag per SceneInfo weed hook; true means a weed is growing on that hook.
    /// </summary>
    public bool[] weeds;
    
    public SceneTag scene;
    public List<StaticPickupData> staticPickups;
    public List<PhysicsPickupData> physicsPickups;
    public TreabieShrine shrine;
    public List<RegionData.BackgroundPickupGroup> backgroundPickups;
    public List<RegionData.MysteryCanGroup> mysteryCanGroups;
    /// <summary>
    /// Set by the first ItsGrowinTime call, so InitializeRegion only triggers that first growth
    /// once.
    /// </summary>
    public bool pickupsEverGenerated;
    public FruitTreeData[] fruitTrees;

    /// <summary>
    /// Queues a background pickup group; it is spawned and then discarded by the next
    /// LoadPhysicsPickups call.
    /// </summary>
    public void BackgroundExplosion(RegionData.BackgroundPickupGroup pick)
    {
        if (backgroundPickups == null)
            backgroundPickups = new List<RegionData.BackgroundPickupGroup>();
        backgroundPickups.Add(pick);
    }
    [Serializable]
    public class TreabieShrine
    {
        
        public CollectableItem item;
        public int dayPlaced;
        public int timePlaced;
        public bool oobletsAttracted;
        /// <summary>
        /// Clears the offering only when both the day and the tick are past the placement values.
        /// For example, an item placed on day 3 at tick 500 is cleared on day 4 at tick 600, but
        /// not on day 4 at tick 400.
        /// </summary>
        public void HourlyTick()
        {
            if(GameManager.I().day > dayPlaced && GameManager.I().timeOfDayInTicks > timePlaced)
            {
                item = null;
                oobletsAttracted = false;
            }
        }
        public void PlaceItem(CollectableItem itm)
        {
            item = itm;
            dayPlaced = GameManager.I().day;
            timePlaced = GameManager.I().timeOfDayInTicks;
        }
    }
    /// <summary>
    /// Indexes regionLogs by the enum's integer value and returns null when the array itself has
    /// not been created.
    /// </summary>
    public static RegionLog Get(SceneTag scene)
    {
        if (WorldManager.I().regionLogs != null)
            return WorldManager.I().regionLogs[(int)scene];
        else
            return null;
    }
    public static RegionLog GetCurrent()
    {
        return Get(GameManager.I().WhatSceneAreWeIn());
    }
    /// <summary>
    /// Asks WorldManager to create the log when the lookup finds none, then repeats the lookup so
    /// the caller gets the stored instance.
    /// </summary>
    public static RegionLog Get(SceneTag scene, bool createIfMissing)
    {
        if(Get(scene) == null)
        {
            WorldManager.I().CreateRegionLog(scene);
            
        }
        return Get(scene);
    }
    public void CreateStaticPickup(string json)
    {
        if(staticPickups == null)
        {
            staticPickups = new List<StaticPickupData>();
        }
        StaticPickupData newPickup = JsonUtility.FromJson<StaticPickupData>(json);
        staticPickups.Add(newPickup);
        
        
    }
    
    /// <summary>
    /// Rebuilds the live scene from this log in a fixed order: herds (only when the scene defines
    /// any), mystery cans, static pickups, physics pickups, then fruit trees.
    /// </summary>
    public void SceneLoaded(SceneInfo si)
    {
        if (si.OobletHerds() != null && si.OobletHerds().Length > 0)
            LoadHerds(si);
        
        SceneLoad_MysteryCans(si);
        LoadStaticPickups(si);
        LoadPhysicsPickups(si);
        SceneLoad_FruitTrees();

    }

    public void SceneLoad_MysteryCans(SceneInfo si)
    {

        // A null list is treated as zero groups; groups with no cans present are skipped.
        for (int i = 0; i < (mysteryCanGroups != null ? mysteryCanGroups.Count : 0); i++)
        {
            RegionData.MysteryCanGroup group = mysteryCanGroups[i];
            if (group.NumPresent() < 1)
                continue;
            group.SceneLoad(si);
        }
    }
    public void SceneLoad_FruitTrees()
    {
        // Hands this log to every FruitTree found in the loaded scene so each can read its
        // FruitTreeData.
        FruitTree[] trees = GameObject.FindObjectsOfType<FruitTree>();
        for (int i = 0; i < trees.Length; i++)
        {
            trees[i].Go(this);
        }
    }
    public void LoadPhysicsPickups(SceneInfo si)
    {

        if (physicsPickups != null)
        {
            for (int i = 0; i < physicsPickups.Count; i++)
            {
                PickupSpawner.CreatePickup(physicsPickups[i], true);
            }
        }
        // Background groups are one-shot: they spawn on this load and the list is nulled, while
        // physics pickups stay logged until consumed.
        for (int i = 0; i < (backgroundPickups != null ? backgroundPickups.Count : 0); i++)
        {
            backgroundPickups[i].Spawn();
        }

        backgroundPickups = null;
    }
    public void LoadStaticPickups(SceneInfo si)
    {
        if (staticPickups == null)
            return;
        for (int i = 0; i < staticPickups.Count; i++)
        {
            
            StaticPickup.Spawn(staticPickups[i], si);
        }
    }
   
    int DetermineOobletBehaviour(int index)
    {
        return 1;
    }

    /// <summary>
    /// Herds are created only when no herd array exists yet; an existing array is left untouched.
    /// </summary>
    public void TickHerds(SceneInfo si)
    {
        
        if (herdLogs == null)
        {
            
            ResetHerds_Instance(si);
        }
    }

    /// <summary>
    /// Replaces the herd array with a fresh one sized to the scene's herd count and initializes
    /// every slot. On a gleamy day, if no herd's first ooblet is gleamy, one random herd is forced
    /// gleamy, so there is at least one. This relies on every herd holding at least one ooblet.
    /// </summary>
    public void ResetHerds_Instance(SceneInfo si, bool gleamyDay = false)
    {
        if (si == null)
            return;
        
        herdLogs = new HerdLog[si.OobletHerds().Length];
        for (int i = 0; i < herdLogs.Length; i++)
        {
            EndHerdIfCan(i);
            InitializeHerd(si, i);
        }
        if (herdLogs.Length == 0)
            return;
        if(gleamyDay)
        {
            int gleamyCount = 0;
            for (int i = 0; i < herdLogs.Length; i++)
            {
                if (herdLogs[i].ooblets[0].rarity == OobletSpeciesData.SpeciesVariation.Rarity.gleamy)
                {
                    gleamyCount++;
                }
            }
            if (gleamyCount == 0)
                herdLogs[UnityEngine.Random.Range(0, herdLogs.Length)].ForceGleamy();
        }
    }
    /// <summary>
    /// Picks a random radius group index in [0, rad.Length) and lets the herd react.
    /// </summary>
    public void ChangeRadii(HerdLog hl, NumberLibrary.Radius[] rad)
    {
        hl.radiusGrp = UnityEngine.Random.Range(0, rad.Length);
        hl.RadiiChanged();
    }
    /// <summary>
    /// Treats a missing or empty array, a null slot, or a herdIndex of -1 as no herd. The index is
    /// not range-checked against a non-empty array.
    /// </summary>
    bool HerdIsNull(int index)
    {
        if (herdLogs == null || herdLogs.Length == 0)
            return true;
        if (herdLogs[index] == null || herdLogs[index].herdIndex == -1)
            return true;
        return false;
    }
    /// <summary>
    /// Sends the herd's ooblets home before dropping the slot, so nothing stays spawned without a
    /// log.
    /// </summary>
    public void EndHerdIfCan(int index)
    {
        if (herdLogs[index] == null)
            return;
        herdLogs[index].AllRunHomeBecauseDefeatedOrDayIsOver();
        herdLogs[index] = null;
    }
    /// <summary>
    /// Builds the herd from the scene's herd definition. battleSize is an integer Range, so it is
    /// 4, 5 or 6. The herd is spawned immediately only if this region is the scene now loaded;
    /// otherwise LoadHerds spawns it later.
    /// </summary>
    public HerdLog InitializeHerd(SceneInfo si, int index)
    {
        if (HelperMonkey.OutOfRange(index, si.OobletHerds().Length))
            return null;

        herdLogs[index] = new HerdLog();
        herdLogs[index].ooblets = si.OobletHerd(index).GetOoblets();
        herdLogs[index].sceneIExistIn = si.sceneTag;
        herdLogs[index].herdIndex = index;
        herdLogs[index].battleSize = UnityEngine.Random.Range(4, 7);
        if(herdLogs[index] != null && si.wanderRadii != null)
            herdLogs[index].radiusGrp = UnityEngine.Random.Range(0, si.wanderRadii.Length);
        if (GameManager.I().WhatSceneAreWeIn() == si.sceneTag)
        {
            herdLogs[index].Spawn(si.OobletHerd(index));
        }
        return herdLogs[index];
    }
    /// <summary>
    /// Respawns logged herds on scene load, skipping empty slots and slots beyond the scene's
    /// current herd count.
    /// </summary>
    public void LoadHerds(SceneInfo si)
    {
        
        if (herdLogs == null)
        {
            return;
        }
        for (int i = 0; i < herdLogs.Length; i++)
        {
            if (herdLogs[i] == null)
                continue;
            if(HelperMonkey.OutOfRange(i, si.OobletHerds().Length))
                continue;
            herdLogs[i].Spawn(si.OobletHerd(i));
        }
    }
    
   
    public int savedIndex
    {
        get;
        set;
    }
    public bool isSaved
    {
        get;
        set;
    }
    public void Save()
    {
        OobSave.RegionLog_Save save = new OobSave.RegionLog_Save();
        save.Save(this);
    }
   
    /// <summary>
    /// Called from ItsGrowinTime with a 10 percent chance per free hook.
    /// </summary>
    public void GrowWeed(int index, float percentChance)
    {
        // The weed array is rebuilt, and all existing weeds lost, when it is missing, shorter than
        // the scene's weed hook count, or the index is outside that count.
        int max = SceneInfo.Get(scene).weedHooks.Length;
        if (weeds == null || weeds.Length < max || HelperMonkey.OutOfRange(index, max))
            weeds = new bool[max];
        if (!HelperMonkey.PercentBasedChance(percentChance))
            return;
        weeds[index] = true;
    }
    /// <summary>
    /// Maps the hook's growth preset to a pickup type; item presets roll a random item instead. On
    /// failure nothing is stored and null is returned. Otherwise the data is added to
    /// staticPickups, spawned at once if the scene is loaded, and returned.
    /// </summary>
    public StaticPickupData GrowWildPickup(int index, SceneInfo.GrowthHook hk, bool sceneIsCurrentlyLoaded)
    {
        bool failure = false;
        if (staticPickups == null)
            staticPickups = new List<StaticPickupData>();
        StaticPickupData test = new StaticPickupData();
        StaticPickupData.PickupType type = StaticPickupData.PickupType.justItem;
        test.useHook = true;
        test.hook = index;
        
        switch (hk.newType)
        {
            case SceneDataLibrary.GrowthPreset.fallenBranch:
                type = StaticPickupData.PickupType.fallenBranch;
                break;
            case SceneDataLibrary.GrowthPreset.nurnyrock:
                type = StaticPickupData.PickupType.nurnyRock;
                break;
            case SceneDataLibrary.GrowthPreset.trash:
                type = StaticPickupData.PickupType.trash;
                break;
            case SceneDataLibrary.GrowthPreset.unknown:
                Debug.LogError("not defined " + scene.ToString());
                
                break;
            default:
                ItemLibrary.RandomizationHelper randomizer = RandomizationHelperLibrary.Get().GetGrowthPreset(hk.newType);
                test.item = randomizer == null ? null : (randomizer.GetRandom() as CollectableItem);
                
                // An item roll counts as a failure when it yields nothing or yields the item with
                // this reference id.
                if (test.item == null || test.item.referenceUUID == "8d0dc41ce0b2d3b40b084aa27954021b")
                {
                    test.item = null;
                    failure = true;
                }
                type = StaticPickupData.PickupType.justItem;
                break;
        }
        if (!failure)
        {
            test.pickupType = type;
            staticPickups.Add(test);
            if (sceneIsCurrentlyLoaded)
            {
                StaticPickup.Spawn(test, SceneInfo.Get(scene));
            }
        }
        return failure ? null : test;
        
        
    }
    /// <summary>
    /// Slot 0 and null logs are skipped; each remaining index is cast back to its SceneTag to fetch
    /// the matching SceneInfo.
    /// </summary>
    public static void ResetHerds_STATIC(bool gleamyDay = false)
    {
        for (int i = 0; i < WorldManager.I().regionLogs.Length; i++)
        {
            if (i == 0)
                continue;
            if (WorldManager.I().regionLogs[i] == null)
                continue;
            WorldManager.I().regionLogs[i].ResetHerds_Instance(SceneInfo.Get((SceneTag)i), gleamyDay);

        }
    }
    /// <summary>
    /// Runs the day-one growth pass only for a region that has never generated pickups.
    /// </summary>
    internal void InitializeRegion()
    {
        if (!pickupsEverGenerated)
            ItsGrowinTime(true);
    }
    
    public void TickShrine()
    {
        if (shrine == null)
            return;
        shrine.HourlyTick();
    }
    /// <summary>
    /// Growth pass over every hook of the region. The flag is set first, so a region counts as
    /// generated even when wild growth is switched off or the region is Town. A grow code of 0
    /// means regrow, and -2 forces removal of an existing growth. In both cases an existing pickup
    /// is replaced with 50 percent chance. With -2 it is only removed, not regrown. A hook with no
    /// existing growth grows only on code 0.
    /// </summary>
    public void ItsGrowinTime(bool itsDayOne)
    {
        
        pickupsEverGenerated = true;
        if (!SystemToggle.Get().wildGrowth)
            return;
        if (scene == SceneTag.Town)
            return;
        bool sceneIsLoadedRightNow = GameManager.I().WhatSceneAreWeIn() == scene;
        SceneInfo info = SceneInfo.Get(scene);
        if(info == null)
        {
            Debug.LogError("no scene info for : " + scene.ToString());
            return;
        }
        for (int i = 0; i < info.growthHooks.Length; i++)
        {
            bool addPickup = false;
            bool forceGrow = false;
            StaticPickupData existingGrowth = ExistingWildPickup(i);
            int growCode = info.growthHooks[i].ShouldRegrow(itsDayOne, existingGrowth != null);
            if (growCode == 0)
                addPickup = true;
            //item never existed
            if (growCode == -2)
                forceGrow = true;
            if(addPickup || forceGrow)
            {
                //it already exists, so destroy the old one and make a new one
                if (existingGrowth != null)
                {
                    //50% chance for item to update. so it's not the same day 1 after day ends
                    if (HelperMonkey.PercentBasedChance(50))
                    {
                        // The live object is ended before its data is removed, so no spawned
                        // pickup is left without a record.
                        if (existingGrowth.loadedInWorld != null)
                        {
                            existingGrowth.loadedInWorld.EndSelf();
                        }
                        staticPickups.Remove(existingGrowth);
                        if (addPickup)
                            GrowWildPickup(i, info.growthHooks[i], sceneIsLoadedRightNow);
                    }
                }
                else if (addPickup)
                {
                    GrowWildPickup(i, info.growthHooks[i], sceneIsLoadedRightNow);
                }
            }
        }
        //weeds
        if (info.weedHooks == null)
            return;
        for (int i = 0; i < info.weedHooks.Length; i++)
        {
            if (WeedAlreadyExists(i))
                continue;
            GrowWeed(i, 10);
        }

        FruitTree_GrowTime(info, itsDayOne);

        if (itsDayOne)
            MysteryCanGroups_GrowTime_DayOne(info);
    }
    /// <summary>
    /// Creates one can group per prefab the first time, then spawns every group whose DayOne check
    /// passes, filling it with as many cans as the prefab's "cans" child has children.
    /// </summary>
    void MysteryCanGroups_GrowTime_DayOne(SceneInfo si)
    {
        if (si.mysteryCanGroupPrefabs == null || si.mysteryCanGroupPrefabs.Length == 0)
            return;
        if(mysteryCanGroups == null)
        {
            mysteryCanGroups = new List<RegionData.MysteryCanGroup>();
            for (int i = 0; i < si.mysteryCanGroupPrefabs.Length; i++)
            {
                mysteryCanGroups.Add(new RegionData.MysteryCanGroup().Init(i));
            }
        }
        for (int i = 0; i < mysteryCanGroups.Count; i++)
        {
            if(mysteryCanGroups[i].DayOne(si))
                mysteryCanGroups[i].Spawn(si.mysteryCanGroupPrefabs[i].transform.Find("cans").childCount);
        }
        
    }
    /// <summary>
    /// Refills at most one empty group per call. Indices are shuffled first, so the choice is
    /// random. For example, with three groups shuffled to [2, 0, 1], where group 2 has cans and
    /// group 0 is empty, group 0 is spawned and the method returns.
    /// </summary>
    public void MysteryCanGroups_GrowTime_DayEnd(SceneInfo si)
    {
        
        if (si.mysteryCanGroupPrefabs == null || si.mysteryCanGroupPrefabs.Length == 0)
            return;
        if (mysteryCanGroups == null)
        {
            mysteryCanGroups = new List<RegionData.MysteryCanGroup>();
            for (int i = 0; i < si.mysteryCanGroupPrefabs.Length; i++)
            {
                mysteryCanGroups.Add(new RegionData.MysteryCanGroup().Init(i));
            }
        }
        List<int> remaining = new List<int>();
        for (int i = 0;i < mysteryCanGroups.Count; i++)
        {
            remaining.Add(i);
        }
        HelperMonkey.RandomizeList(remaining);
        for (int i = 0; i < remaining.Count; i++)
        {
            int index = remaining[i];
            if (mysteryCanGroups[index].NumPresent() != 0)
                continue;
            mysteryCanGroups[index].Spawn(si.mysteryCanGroupPrefabs[index].transform.Find("cans").childCount);
            return;
        }
        
        
    }
    /// <summary>
    /// Per-tree fruit state, indexed in step with SceneInfo.fruitTrees.
    /// </summary>
    [Serializable]
    public class FruitTreeData : SaveableClass
    {
        public int randID;
        public int fruits;
        public int lastGrow;
        public WorldItemManager.CropTag cropTag;
        public int savedIndex
        {
            get;
            set;
        }
        public bool isSaved
        {
            get;
            set;
        }
        public void Save()
        {
            OobSave.RegionLogFruitTreeData_Save save = new OobSave.RegionLogFruitTreeData_Save();
            save.Save(this);
        }
    }
    /// <summary>
    /// The array is reallocated whenever its length differs from the scene's tree count, which
    /// drops all saved tree data. New entries start with lastGrow -9999 so they grow on the first
    /// pass. A tree refills when the day reaches lastGrow plus the crop's fruit time; with lastGrow
    /// 10 and a fruit time of 3, it refills on day 13 or later.
    /// </summary>
    void FruitTree_GrowTime(SceneInfo sceneInfo, bool itsDayOne)
    {
        if (sceneInfo.fruitTrees == null || sceneInfo.fruitTrees.Length == 0)
            return;

        if (fruitTrees == null || fruitTrees.Length != sceneInfo.fruitTrees.Length)
        {
            fruitTrees = new FruitTreeData[sceneInfo.fruitTrees.Length];
        }
        for (int i = 0; i < sceneInfo.fruitTrees.Length; i++)
        {
            if(fruitTrees[i] == null)
            {
                fruitTrees[i] = new FruitTreeData();
                fruitTrees[i].lastGrow = -9999;
                fruitTrees[i].randID = UnityEngine.Random.Range(0, 1000);
            }
            CropData crop = FarmingLibrary.Get().GetCropType(sceneInfo.fruitTrees[i]);
            //if day one, grow without checking days
            if (itsDayOne || GameManager.I().day >= fruitTrees[i].lastGrow + crop.FruitTimeInDays())
            {
                fruitTrees[i].fruits = crop.harvestYields;
                fruitTrees[i].lastGrow = GameManager.I().day;
                fruitTrees[i].cropTag = crop.cropTag;
            }
        }
    }
    /// <summary>
    /// Returns the first hook-based pickup on this hook; free-placed pickups are ignored.
    /// </summary>
    StaticPickupData ExistingWildPickup(int index)
    {
        if (staticPickups == null)
            return null;
        for (int i = 0; i < staticPickups.Count; i++)
        {
            if (!staticPickups[i].useHook)
                continue;
            if (staticPickups[i].hook == index)
                return staticPickups[i];

        }
        return null;
    }
    /// <summary>
    /// Returns false for a missing array or an index beyond it, so GrowWeed may then rebuild the
    /// array.
    /// </summary>
    bool WeedAlreadyExists(int index)
    {
        if (weeds == null)
            return false;
        if (HelperMonkey.OutOfRange(index, weeds.Length))
            return false;
        return weeds[index];
    }
    [Serializable]
    public class StaticPickupData : SaveableClass
    {
        
        public enum PickupType { justItem, fallenBranch, trash, nurnyRock}
        public PickupType pickupType;
        public CollectableItem item;

        public bool useHook;
        public int hook;
        public Vector3 pos;
        public Vector3 rot;
        /// <summary>
        /// The spawned component for this data while the scene is loaded; ItsGrowinTime uses it to
        /// remove the live object.
        /// </summary>
        public StaticPickup loadedInWorld;
        public int savedIndex
        {
            get;
            set;
        }
        public bool isSaved
        {
            get;
            set;
        }
        public void Save()
        {
            OobSave.RegionLogStaticPickupData_Save save = new OobSave.RegionLogStaticPickupData_Save();
            save.Save(this);
        }

        public void DebugSet(StaticPickup pickupComponent)
        {
            loadedInWorld = pickupComponent;
            if(pickupComponent == null)
            {
                Debug.LogError("WHATS GOIN ON??");
            }
        }
    }
    [Serializable]
    public class PhysicsPickupData : SaveableClass
    {
        public CollectableItem item;
        public Vector3 position;
        public Vector3 rotation;
        public int itemVariationIfApplicable;
        public int savedIndex
        {
            get;
            set;
        }
        public bool isSaved
        {
            get;
            set;
        }
        public void Save()
        {
            OobSave.RegionLogPhysicsPickupData_Save save = new OobSave.RegionLogPhysicsPickupData_Save();
            save.Save(this);
        }
    }
    
    /// <summary>
    /// Records a dropped pickup's current position, rotation, item and variation. The returned
    /// instance is the handle ConsumePhysicsPickup later removes by reference.
    /// </summary>
    public PhysicsPickupData LogPhysicsPickup(NewPhysicsPickup src)
    {
        PhysicsPickupData data = new PhysicsPickupData();
        data.position = src.transform.position;
        data.rotation = src.transform.eulerAngles;
        data.item = src.item;
        data.itemVariationIfApplicable = src.itemVariation;

        if (physicsPickups == null)
            physicsPickups = new List<PhysicsPickupData>();
        physicsPickups.Add(data);
        return data;
    }
    public void ConsumePhysicsPickup(PhysicsPickupData p)
    {
        if (physicsPickups == null)
            return;
        physicsPickups.Remove(p);
    }
}
