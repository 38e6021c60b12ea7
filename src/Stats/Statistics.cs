/*
 * Keeps the player's activity statistics in one scene-persistent singleton. Every counter is
 * stored twice, in a lifetime list and a since-sleep list of LoggedAction entries. Each public Log
 * method writes the same increment into both lists through a private find-or-create helper. That
 * helper keys each entry on action type, a details integer and an item. Other methods record
 * per-species ooblet data, collected items and free-form string markers. The rest compute counts
 * on demand from farm tiles, ooblet data and region logs. LogAction_To also triggers the badge and
 * town-project refreshes after every increment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Badges;
namespace Stats
{
    public class Statistics : MonoBehaviour, SaveableClass
    {
        /// <summary>
        /// Values without a case in GetStatValue, such as oobCoopsBuilt, fall through to return 0.
        /// </summary>
        public enum StatValue
        {
            oobletsInEntourage,
            oobCoopsBuilt,
            oobletAccessoriesWorn,
            numberOfTilesTilled,
            wildlandsLevel_playerFacing,
        }
        /// <summary>
        /// Reads live game state instead of the logged counters, so each result reflects the
        /// current world at the moment of the call.
        /// </summary>
        public int GetStatValue(StatValue s)
        {
            switch (s)
            {
                case StatValue.oobletsInEntourage:
                    return OobletManager.I().GetCurrentFollowBabies().Count;
                case StatValue.oobletAccessoriesWorn:
                    return OobletManager.I().GetNumberOfOobletAccessories();
                case StatValue.numberOfTilesTilled:
                    return CountTilesTilled();
                case StatValue.wildlandsLevel_playerFacing:
                    // Adds one to the stored level, so a stored wildlandsLevel of 0 is reported as
                    // 1.
                    return WorldManager.I().wildlandsLevel + 1;
            }
            return 0;
        }
        /// <summary>
        /// Walks every farm tile and counts those flagged tilled; a null farm list gives 0.
        /// </summary>
        public int CountTilesTilled()
        {
            int count = 0;
            var farms = TileStuff.TileManager.I().farm;
            if (farms == null)
                return 0;
            for (int i = 0; i < farms.Count; i++)
            {
                if (farms[i].tilled)
                    count++;
            }
            return count;
        }
        /// <summary>
        /// The `!instance` test uses Unity's object check, so a destroyed instance also triggers a
        /// fresh search. A new object is created only when no Statistics exists in the scene. Only
        /// that created object gets Init and persistence here; an instance found in the scene is
        /// returned without calling Init.
        /// </summary>
        public static Statistics I()
        {
            if (!instance)
                instance = FindObjectOfType<Statistics>();
            if (instance == null)
            {
                instance = new GameObject().AddComponent<Statistics>();
                instance.name = instance.GetType().ToString();
                instance.Init();

                instance.SingletonBehaviour();
            }
            return instance;
        }

        /// <summary>
        /// Marks the object to survive scene loads, then destroys this object's game object if any
        /// other Statistics component is present.
        /// </summary>
        private void SingletonBehaviour()
        {
            DontDestroyOnLoad(this.gameObject);
            if (FindObjectsOfType<Statistics>().Length != 1)
            {
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// The type tests use exact GetType equality, so subclasses of WearableItem or
        /// OobletAccessory do not count. The clothing and accessory counters grow by amount on
        /// every call, but the item list keeps one entry per item. For example, collecting the same
        /// WearableItem twice gives collectedClothing 2 and one list entry.
        /// </summary>
        public void LogCollectionOfItem(CollectableItem itm, int amount = 1)
        {
            if (itemsPlayerHasCollected == null)
                itemsPlayerHasCollected = new List<CollectableItem>();
            if (itm.GetType() == typeof(WearableItem)) {
                LogAction(ActionType.collectedClothing, amount);
            }
            if (itm.GetType() == typeof(OobletAccessory)) {
                LogAction(ActionType.collectedAccessory, amount);
            }
            if (itemsPlayerHasCollected.Contains(itm))
                return;
            itemsPlayerHasCollected.Add(itm);
        }

        /// <summary>
        /// Returns false before anything has been collected, since the list is only created on the
        /// first collection.
        /// </summary>
        public bool PlayerHasOwnedThis(CollectableItem itm)
        {
            if (itemsPlayerHasCollected == null)
                return false;
            return itemsPlayerHasCollected.Contains(itm);
        }

        /// <summary>
        /// Creates the species record if needed. Rarities behave as a set, while totalCount rises
        /// by one on every call, repeats included.
        /// </summary>
        public void LogOoblet(OobletStats stats)
        {
            var logged = GetLoggedOoblet(stats.oobletType.species, true);
            if (!logged.rarities.Contains(stats.rarity))
            {
                logged.rarities.Add(stats.rarity);
            }
            logged.totalCount++;
        }
        /// <summary>
        /// Checks the four regional forageable counters in the lifetime list and returns how many
        /// are above zero, so the result is 0 to 4.
        /// </summary>
        public int NumberOfRegionsCollectedForageablesFrom()
        {
            int count = 0;
            ActionType[] checkTheseActions = new[] { ActionType.forageableCollected_badgetown, ActionType.forageableCollected_mamoonia, ActionType.forageableCollected_nullwhere, ActionType.forageableCollected_portForward };
            for (int i = 0; i < checkTheseActions.Length; i++)
            {
                if (GetCountOfAction(checkTheseActions[i]) > 0)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Linear search by species. With createIfMissing the new record is appended with an empty
        /// rarity list and totalCount 0. Without it the method returns null, which callers such as
        /// OobletHasOwned test for. loggedOoblets must already exist, which Init ensures.
        /// </summary>
        public LoggedOoblet GetLoggedOoblet(OobletSpecies s, bool createIfMissing)
        {
            for (int i = 0; i < loggedOoblets.Count; i++)
            {
                if (loggedOoblets[i].species == s)
                {
                    return loggedOoblets[i];
                }
            }
            if (createIfMissing)
            {
                LoggedOoblet x = new LoggedOoblet();
                x.species = s;
                x.rarities = new List<OobletSpeciesData.SpeciesVariation.Rarity>();
                loggedOoblets.Add(x);
                return x;
            }
            return null;
        }

        /// <summary>
        /// Stores plantings under plantedSeed_specific with the crop tag as the details key, giving
        /// one counter per crop. Unlike LogAction, this path does not run the badge check.
        /// </summary>
        public void LogPlantOf(WorldItemManager.CropTag ct, int number)
        {
            LogPlantOf_To(ct, number, loggedActions);
            LogPlantOf_To(ct, number, loggedActionsSinceSleep);
        }

        void LogPlantOf_To(WorldItemManager.CropTag ct, int number, List<LoggedAction> toList)
        {
            var la = FindLoggedAction(ActionType.plantedSeed_specific, (int)ct, null, toList);
            if (la == null)
            {
                la = new LoggedAction(ActionType.plantedSeed_specific, (int)ct);
                toList.Add(la);
            }

            la.number += number;
            la.lastChange = OobletsTime.Now();

        }

        /// <summary>
        /// Item-keyed counters always use details -1, so they are read back with
        /// GetCountOfAction(action, -1, itm).
        /// </summary>
        public void LogAction_SpecificItem(ActionType action, CollectableItem itm, int number)
        {
            LogAction_SpecificItem(action, itm, number, loggedActions);
            LogAction_SpecificItem(action, itm, number, loggedActionsSinceSleep);
        }

        void LogAction_SpecificItem(ActionType action, CollectableItem itm, int number, List<LoggedAction> toList)
        {
            var la = FindLoggedAction(action, -1, itm, toList);
            if (la == null)
            {
                la = new LoggedAction(action, -1, itm);
                toList.Add(la);
            }

            la.number += number;
            la.lastChange = OobletsTime.Now();
        }

        /// <summary>
        /// Counters keyed by an arbitrary integer. A plain LogAction of the same action type is a
        /// separate entry, because its details are -1.
        /// </summary>
        public void LogAction_SpecificDetails(ActionType action, int details, int number = 1)
        {
            LogAction_SpecificDetails(action, details, number, loggedActions);
            LogAction_SpecificDetails(action, details, number, loggedActionsSinceSleep);
        }

        void LogAction_SpecificDetails(ActionType action, int details, int number, List<LoggedAction> toList)
        {
            var la = FindLoggedAction(action, details, null, toList);
            if (la == null)
            {
                la = new LoggedAction(action, details);
                toList.Add(la);
            }

            la.number += number;
            la.lastChange = OobletsTime.Now();
        }

        /// <summary>
        /// Draws only when an instance already exists; unlike I(), it never creates one.
        /// </summary>
        static internal void Static_DebugGUI()
        {
            if (instance == null)
            {
                GUILayout.Box("no instance of this class exists yet");
                return;
            }

            instance.Instance_DebugGUI();

        }
        /// <summary>
        /// One row per ActionType. The loop index is cast straight to the enum, so this relies on
        /// the enum values running contiguously from 0. Each button press logs one plain occurrence
        /// through the normal path.
        /// </summary>
        public void Instance_DebugGUI()
        {
            string[] names = Enum.GetNames(typeof(ActionType));
            for (int i = 0; i < names.Length; i++)
            {
                GUILayout.BeginHorizontal();
                if (GUILayout.Button(names[i]))
                {
                    LogAction((ActionType)i, 1);
                }
                GUILayout.Box(GetCountOfAction((ActionType)i).ToString());
                GUILayout.EndHorizontal();
            }
        }

        /// <summary>
        /// Losses log nothing. Every win logs winBattle plus one category counter: wild battles add
        /// wildOobletDefeated, and npc or tournament battles add npcDefeated. Other battle types
        /// add only winBattle.
        /// </summary>
        public void BattleEnded(BattlePlan.BattleType battleType, bool won)
        {
            if (!won)
                return;

            LogAction(ActionType.winBattle, 1);

            if (battleType == BattlePlan.BattleType.aggressiveWild || battleType == BattlePlan.BattleType.voluntaryWild)
            {
                LogAction(ActionType.wildOobletDefeated, 1);
            }
            if (battleType == BattlePlan.BattleType.npc || battleType == BattlePlan.BattleType.tournament)
            {
                LogAction(ActionType.npcDefeated, 1);
            }
        }

        /// <summary>
        /// Plain counter with details -1 and no item. The increment goes to both lists.
        /// </summary>
        public void LogAction(ActionType action, int number = 1)
        {
            LogAction_To(action, loggedActions, number);
            LogAction_To(action, loggedActionsSinceSleep, number);
        }

        /// <summary>
        /// The badge check and town-project refresh run after the count changes, so they see the
        /// new value. Because LogAction calls this once per list, both refreshes run twice per
        /// logged action.
        /// </summary>
        void LogAction_To(ActionType action, List<LoggedAction> toList, int number = 1)
        {
            var la = FindLoggedAction(action, -1, null, toList);
            if (la == null)
            {
                la = new LoggedAction(action);
                toList.Add(la);
            }

            la.number += number;
            la.lastChange = OobletsTime.Now();
            BadgeManager.I().CheckAnyBadgeIsAchieved();
            WorldManager.I().TownProjectsRefresh();
        }

        /// <summary>
        /// All three keys must match exactly. A plain count therefore excludes entries logged with
        /// details or an item, and an unseen action reads 0.
        /// </summary>
        public int GetCountOfAction(ActionType action, int details = -1, CollectableItem itm=null)
        {
            var la = FindLoggedAction(action, details, itm, loggedActions);
            if (la != null)
            {
                return la.number;
            }
            return 0;
        }
        /// <summary>
        /// Same lookup as GetCountOfAction, but against the since-sleep list.
        /// </summary>
        public int GetCountOfAction_SinceSleep(ActionType action, int details = -1, CollectableItem itm = null)
        {
            var la = FindLoggedAction(action, details, itm, loggedActionsSinceSleep);
            if (la != null)
            {
                return la.number;
            }
            return 0;
        }

        /// <summary>
        /// Returns the first entry matching type, details and item (item compared with ==). A null
        /// list returns null, which every caller turns into "create" or 0.
        /// </summary>
        LoggedAction FindLoggedAction(ActionType type, int details = -1, CollectableItem itm = null, List<LoggedAction> fromList = null)
        {
            if (fromList == null)
                return null;

            for (int i = 0; i < fromList.Count; i++)
            {
                if (fromList[i].actionType == type)
                {
                    if (fromList[i].details == details)
                    {
                        if (fromList[i].item == itm)
                        {
                            return fromList[i];
                        }

                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Counts farm tiles holding an ooblet bulb crop whose species and rarity both match.
        /// </summary>
        public int CountTilesPlantedWithOoblet(OobletSpecies species, OobletSpeciesData.SpeciesVariation.Rarity rarity)
        {
            int count = 0;
            var farms = TileStuff.TileManager.I().farm;
            if (farms == null)
                return 0;
            for (int i = 0; i < farms.Count; i++)
            {
                if (farms[i].cropPlanted && farms[i].crop.cropTag == WorldItemManager.CropTag.oobletBulb &&
                    farms[i].rarityIfOoblet == rarity && farms[i].crop.associatedOoblet == species)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// The biome comes from the current scene's SceneInfo. Each call logs the overall total,
        /// the per-item counter and one regional counter. Biomes other than the four listed add
        /// only the first two.
        /// </summary>
        public void LogForageable_CurRegion(int num, CollectableItem itm)
        {
            Biome b = SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).biome;
            LogAction(ActionType.forageableCollected, num);
            LogAction_SpecificItem(ActionType.forageableCollected_specific, itm, num);
            switch (b)
            {
                case Biome.badgetown:
                    LogAction(ActionType.forageableCollected_badgetown, num);
                    break;
                case Biome.mamoonia:
                    LogAction(ActionType.forageableCollected_mamoonia, num);
                    break;
                case Biome.portForward:
                    LogAction(ActionType.forageableCollected_portForward, num);
                    break;
                case Biome.nullwhere:
                    LogAction(ActionType.forageableCollected_nullwhere, num);
                    break;
            }
        }

        public int CountTilesPlantedWith(WorldItemManager.CropTag tag)
        {
            int count = 0;
            var farms = TileStuff.TileManager.I().farm;
            if (farms == null)
                return 0;
            for (int i = 0; i < farms.Count; i++)
            {
                if (farms[i].cropPlanted && farms[i].crop.cropTag == tag)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Sums NumPresent over every mystery can group in the scene's region log. A missing log or
        /// group list yields 0.
        /// </summary>
        public int CountMysteryCansInScene(SceneTag scene)
        {
            var rl = RegionLog.Get(scene);
            int count = 0;
            if (rl != null && rl.mysteryCanGroups != null)
            {
                for (int i = 0; i < rl.mysteryCanGroups.Count; i++)
                {
                    count += rl.mysteryCanGroups[i].NumPresent();
                }
            }
            return count;
        }
        /// <summary>
        /// Counts every entry in playerOoblets whose level is at or above the given level, so the
        /// comparison is inclusive.
        /// </summary>
        public int NumberOfFollowBabiesAtLevel(int level)
        {
            int num = 0;
            var pos = OobletManager.I().playerOoblets;

            if (pos == null)
                return 0;

            for (int i = 0; i < pos.Count; i++)
            {
                if (pos[i].stats.level >= level)
                    num += 1;
            }
            return num;
        }
        /// <summary>
        /// A tile counts only when it is both wet and has a crop planted.
        /// </summary>
        public int CountTilesWateredWithCrop()
        {
            int count = 0;
            var farms = TileStuff.TileManager.I().farm;
            if (farms == null)
                return 0;
            for (int i = 0; i < farms.Count; i++)
            {
                if (farms[i].IsWet() && farms[i].cropPlanted)
                    count++;
            }
            return count;
        }


        /// <summary>
        /// Lifetime counters, read by GetCountOfAction.
        /// </summary>
        public List<LoggedAction> loggedActions;
        /// <summary>
        /// Second copy of every counter, written alongside loggedActions and read by
        /// GetCountOfAction_SinceSleep.
        /// </summary>
        public List<LoggedAction> loggedActionsSinceSleep;
        public List<LoggedOoblet> loggedOoblets;

        /// <summary>
        /// Created lazily by LogCollectionOfItem, which is why readers test it for null.
        /// </summary>
        public List<CollectableItem> itemsPlayerHasCollected;

        public static Statistics instance;


        /// <summary>
        /// Duplicates are appended; StringActionOccured only asks whether a string appears at least
        /// once.
        /// </summary>
        public void LogStringAction(string str)
        {
            if (loggedStringActions == null)
                loggedStringActions = new List<string>();
            loggedStringActions.Add(str);
        }

        public bool StringActionOccured(string str)
        {
            if (loggedStringActions == null)
                return false;
            return loggedStringActions.Contains(str);
        }

        public List<string> loggedStringActions;

        /// <summary>
        /// Replaces the three main lists with empty ones, discarding any existing data.
        /// itemsPlayerHasCollected and loggedStringActions are left alone because they are created
        /// lazily.
        /// </summary>
        public void Init()
        {
            loggedActions = new List<LoggedAction>();
            loggedActionsSinceSleep = new List<LoggedAction>();
            loggedOoblets = new List<LoggedOoblet>();
        }

        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        /// <summary>
        /// Serialization is handed to a dedicated save class; savedIndex and isSaved satisfy
        /// SaveableClass.
        /// </summary>
        public void Save()
        {
            new OobSave.StatsStatistics_Save().Save(this);
        }
        /// <summary>
        /// Only snowy days are counted.
        /// </summary>
        public void NewDay(GameManager.DayTag todayTag)
        {
            if (todayTag == GameManager.DayTag.snowy)
                LogAction(ActionType.snowOccured, 1);
        }
    }


    /// <summary>
    /// One counter keyed by the triple (actionType, details, item), where details -1 and a null
    /// item mean "unspecified".
    /// </summary>
    [System.Serializable]
    public class LoggedAction : SaveableClass
    {
        public int savedIndex { get; set; }
        public bool isSaved { get; set; }


        public void Save()
        {
            new OobSave.StatsLoggedAction_Save().Save(this);
        }
        public ActionType actionType;
        /// <summary>
        /// an integer that the logged action can attach to itself to make itself more specific
        /// </summary>
        public int details = -1;
        public CollectableItem item;
        public int number;
        /// <summary>
        /// Updated on every increment by the Log helpers.
        /// </summary>
        public OobletsTime lastChange;
        public LoggedAction(ActionType a, int d = -1, CollectableItem itm = null)
        {
            actionType = a;
            details = d;
            item = itm;
        }

        /// <summary>
        /// Keeps details at -1 so an entry built this way matches the plain-action key.
        /// </summary>
        public LoggedAction()
        {
            details = -1;
        }

    }

    /// <summary>
    /// Per-species record: the rarities owned, the total logged count, and whether the species has
    /// been sighted.
    /// </summary>
    [System.Serializable]
    public class LoggedOoblet : SaveableClass
    {
        public OobletSpecies species;
        public List<OobletSpeciesData.SpeciesVariation.Rarity> rarities;
        public int totalCount;
        public bool everSeenInWorld;

        static public int numberOfUniques_cached = -1;

        /// <summary>
        /// Ignored while a modal is open or the game is not in its normal state, so such sightings
        /// are not recorded. The alert and sound play only on the first sighting. The call creates
        /// a record if needed, so a seen-but-never-owned species has totalCount 0.
        /// </summary>
        public static void Seen(OobletStats stats)
        {
            if (UIManager.I().modalOpen)
                return;
            if (!GameManager.I().InNormalState())
                return;
            LoggedOoblet ss = Statistics.I().GetLoggedOoblet(stats.oobletType.species, true);
            if (!ss.everSeenInWorld)
            {
                string text = ("New ooblet spotted: [hl]oobname[/hl]").Replace("oobname", stats.oobletType.visualName);
                text = GraphicsLibrary.Highlight(text);
                UIManager.I().GetPanel<UI_BetterLittleAlert>().Go(text, 100, "", 4, 250, 20);
                AudioManager.I().PlaySequence(AudioLibrary.Get().newOobletSeen);
            }
            ss.everSeenInWorld = true;
        }

        /// <summary>
        /// Seen-only records have totalCount 0, so they report false here.
        /// </summary>
        public static bool OobletHasOwned(OobletSpecies species)
        {
            var lo = Statistics.I().GetLoggedOoblet(species, false);
            return lo != null && lo.totalCount != 0;
        }

        /// <summary>
        /// Compares only the rarity of the stats passed in; the species is not checked.
        /// </summary>
        public bool RarityHasOwned(OobletStats stats)
        {
            if (rarities == null)
                return false;
            return rarities.Contains(stats.rarity);
        }

        public static bool OobletHasResearched(OobletStats stats)
        {
            return WorldManager.ResearchOoblet.OobletHasBeenResearched(stats);
        }

        public static bool OobletWasSeen(OobletSpecies species)
        {
            var lo = Statistics.I().GetLoggedOoblet(species, false);
            return lo != null && lo.everSeenInWorld;
        }

        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        public void Save()
        {
            new OobSave.StatsLoggedOoblet_Save().Save(this);
        }
    }
}
