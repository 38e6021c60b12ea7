/*
 * Describes one scene as a ScriptableObject: display text, opening hours, shop data, resource
 * growth points, ooblet herds and named stand points. Instances sit in SceneDataLibrary.sceneInfo
 * at the index of their SceneTag, which the static Get and Current depend on. Runtime helpers
 * report whether the scene is open, where an entrance or stand point is, and which herd applies.
 * StandPoints flattens the groups once and caches the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneInfo : ScriptableObject
{
    public SceneTag sceneTag;

    [Serializable]
    public class GrowthHook
    {
        public Vector3 position;

        public int indexInList;
        public SceneDataLibrary.GrowthPreset newType;

        /// <summary>
        /// Returns 0 to grow, -1 to destroy and -2 to revert. Rainplop grows only while it is
        /// raining and timeOfDayInTicks is below 720. Snowplop grows only on a snowy day; otherwise
        /// it returns -2 when a resource already occupies the slot and -1 when the slot is empty.
        /// Every other preset grows on day one or when PercentBasedChance(8f, 100f) passes. dayOne
        /// does not affect the rain and snow cases.
        /// </summary>
        public int ShouldRegrow(bool dayOne, bool resourceExistsInSlot)
        {
            int growLogic = 0;
            int destroyLogic = -1;
            int revert = -2;

            switch (newType) {
                case SceneDataLibrary.GrowthPreset.justRainplop:
                    if(GameManager.I().IsRaining() && GameManager.I().timeOfDayInTicks < 720) {
                        return growLogic;
                    }
                    return destroyLogic;
                case SceneDataLibrary.GrowthPreset.justSnowplop:
                    if(GameManager.I().todayTag == GameManager.DayTag.snowy) {
                        return growLogic;
                    }

                    //if already exists must be -2
                    //if doesnt exist must be -1

                    if (resourceExistsInSlot) {
                        return revert;
                    }

                    return destroyLogic;
                default:
                    if(HelperMonkey.PercentBasedChance(8f, 100f) || dayOne) {
                        return growLogic;
                    }

                    return destroyLogic;
            }
        }
    }

    public bool hasFancyCutscene;
    public Color colorForMemory;
    public string[] sceneActualNames;
    public string sceneVisualName;
    public string descriptionForTrolleyUI;
    public Sprite spriteForTrolleyUI;

    public GrowthHook[] growthHooks;
    public Vector3[] weedHooks;
    public ShopInventory.PurchaseHookDat[] purchaseHookDatas;

    public float sceneOrientation;
    public float sceneOrientation_maxOffset = 0.25f;

    public GameObject sceneConnectionsPrefab;
    public bool hasOpeningHours;
    public NumberLibrary.MinMaxInt openingHours;

    public MerchantData merchant;
    public bool isShop;

    public int rocks;
    public WorldItemManager.CropTag[] fruitTrees;

    public NumberLibrary.Radius[] wanderRadii;
    public NumberLibrary.Radius[] appropriateZones;
    public Bounds rect;

    public float herdRadius;
    public float herdRepeat;
    public float herdRadiusBuffer;

    public StandPointGroup[] standPointGroups;

    /// <summary>
    /// If SafeFetch yields null for herdIndex, the last herd returned by OobletHerds is used
    /// instead. With no herds at all the result is null.
    /// </summary>
    internal OobletHerdData OobletHerd(int herdIndex)
    {
        OobletHerdData odd = HelperMonkey.SafeFetch<OobletHerdData>(herdIndex, OobletHerds());

        if(odd == null) {
            if(OobletHerds().Length == 0) {
                return null;
            }
            odd = OobletHerds()[OobletHerds().Length - 1];        
        }

        return odd;
    }

    /// <summary>
    /// For badgetownWilds this builds a new array on each call, sized wildlandsLevel + 1 and
    /// clamped to 1..15, with every slot set to oobletHerds[0]. Level 3 gives 4 copies, and level
    /// 20 gives 15. Every other scene returns the serialized array itself.
    /// </summary>
    internal OobletHerdData[] OobletHerds()
    {
        switch (sceneTag) {
            case SceneTag.badgetownWilds:
                OobletHerdData[] herds = new OobletHerdData[Mathf.Clamp(WorldManager.I().wildlandsLevel + 1, 1, 15)];
                for (int i = 0; i < herds.Length; i++) {
                    herds[i] = oobletHerds[0];
                }
                return herds;
            default:
                break;
        }

        return oobletHerds;
    }

    public OobletHerdData[] oobletHerds;
    public Vector3[] preferedPoints;
    public Biome biome;

    /// <summary>
    /// Only points whose squared distance is below 5 are considered, which is a distance under
    /// about 2.24 units. If none qualifies, f_leading stays at its start value, which exceeds 100,
    /// so the method returns false; otherwise it returns true with the nearest qualifying point.
    /// </summary>
    bool GetClosestPrettyPoint(Vector3 src, out Vector3 hit)
    {
        hit = Vector3.zero;
        float f_leading = 999999999;
        foreach (Vector3 item in preferedPoints) {
            float test = (src - item).sqrMagnitude;

            if(test < f_leading && test < 5) {
                f_leading = test;
                hit = item;
            }
        }

        if(f_leading > 10 * 10) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Filled on the first StandPoints call and not serialized, so later edits to standPointGroups
    /// on the same instance are not picked up.
    /// </summary>
    [NonSerialized]
    public SceneInfo.StandPoint[] cachedStandPoints;

    public bool isInteriorScene;

    //mysterycans
    public bool[] mysteryCans_spawnOnDayOne;
    public GameObject[] mysteryCanGroupPrefabs;

    //map
    public Vector3 positionOnMap;

    /// <summary>
    /// notApplicable is never open. A scene without opening hours is always open; otherwise the
    /// current tick must fall inside openingHours.
    /// </summary>
    public static bool SceneIsOpen(SceneTag s)
    {
        if (s == SceneTag.notApplicable) {
            return false;
        }

        return !Get(s).hasOpeningHours || Get(s).IsOpen(GameManager.I().timeOfDayInTicks);
    }

    public bool IsOpen(int time)
    {
        return openingHours.DoesContain(time);
    }

    /// <summary>
    /// Searches the SceneEntrance components under the connections prefab itself, not a scene
    /// instance. Returns null when there is no prefab or no match.
    /// </summary>
    public Transform GetEntranceHookTo(SceneTag s)
    {
        if(sceneConnectionsPrefab == null) {
            return null;
        }

        SceneEntrance seh = SceneData.FindSceneConnection(s, sceneConnectionsPrefab.GetComponentsInChildren<SceneEntrance>());

        if (seh != null) {
            return seh.transform;
        }

        return null;
    }

    public Transform GetStandHook(string s)
    {
        SceneInfo.StandPoint sp = GetStandPoint(s);
        if(sp != null)
            return sp.AsTransform();

        return null;
    }

    /// <summary>
    /// Requires at least one stand point, because indexing [0] on an empty array throws.
    /// </summary>
    public Transform GetAnyStandHook()
    {
        return StandPoints()[0].AsTransform();
    }

    /// <summary>
    /// Returns the first stand point whose name matches exactly, across all groups in the order
    /// StandPoints lists them.
    /// </summary>
    public SceneInfo.StandPoint GetStandPoint(string s)
    {
        if(StandPoints() == null) {
            return null;
        }

        for (int i = 0; i < StandPoints().Length; i++)
        {
            if (StandPoints()[i].name == s)
            {
                return StandPoints()[i];
            }
        }
        return null;
    }



    /// <summary>
    /// Flattens the groups in order, stamping each point with this scene's tag so a point knows its
    /// scene outside the group.
    /// </summary>
    public SceneInfo.StandPoint[] StandPoints()
    {
        if (cachedStandPoints != null) {
            return cachedStandPoints;
        }

        List<SceneInfo.StandPoint> allStandPoints = new List<SceneInfo.StandPoint>();

        for (int i = 0; i < standPointGroups.Length; i++) {
            for (int j = 0; j < standPointGroups[i].standPoints.Length; j++) {
                standPointGroups[i].standPoints[j].scene = sceneTag;
                allStandPoints.Add(standPointGroups[i].standPoints[j]);
            }
        }

        cachedStandPoints = allStandPoints.ToArray();

        return cachedStandPoints;
    }

    /// <summary>
    /// Indexes sceneInfo by the SceneTag's integer value, so the array order must follow the enum.
    /// </summary>
    public static SceneInfo Get(SceneTag scene)
    {
        return SceneDataLibrary.Get().sceneInfo[(int)scene];
    }

    public static SceneInfo Current()
    {
        return Get(GameManager.I().WhatSceneAreWeIn());
    }

    [Serializable]
    public class StandPointGroup
    {
        public string name;
        public SceneInfo.StandPoint[] standPoints;
    }

    [Serializable]
    public class StandPoint
    {
        public string name;
        public Vector3 position;

        public AnimationClip clip_justForMemory;
        public InteractionHook.StandType standType_justForMemory;
        public Vector3 rotation_justForMemory;

        /// <summary>
        /// Runtime-only links that are left unsaved in the asset.
        /// </summary>
        [NonSerialized]
        public InteractionHook loggedHook_special;
        [NonSerialized]
        public InteractionHook interactionHook_cached;
        [NonSerialized]
        public SceneTag scene;

        /// <summary>
        /// Resolves the point through InteractionHook.Find and returns that hook's transform.
        /// </summary>
        public Transform AsTransform()
        {
            return InteractionHook.Find(this).transform;
        }
    }

    /// <summary>
    /// Only the farm and its expansion count as farmable.
    /// </summary>
    public static bool IsFarmableScene(SceneTag scene)
    {
        if (scene == SceneTag.playerFarm) {
            return true;
        }

        if (scene == SceneTag.playerFarmExpansion) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Acts only on the first entry. The statistic is logged only when this scene appears in
    /// badgetownScenes and is also marked as an interior.
    /// </summary>
    public void EnterBehaviour(bool firstTime)
    {
        if (!firstTime) {
            return;
        }

        //STATS inside
        if (HelperMonkey.ArrayToList<SceneTag>(SceneDataLibrary.Get().badgetownScenes).Contains(sceneTag) && isInteriorScene) {
            Stats.Statistics.I().LogAction(Stats.ActionType.badgetownBuildingEntered, 1);
        }
    }
}
