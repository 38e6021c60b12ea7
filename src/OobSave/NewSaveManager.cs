/*
 * Saves and restores a whole game as one JSON document. SaveGame has each manager singleton save
 * into the shared asd object, whose typed lists work as tables: records are appended with
 * SaveThis, referred to by list index through GetSaved, and resolved back to objects on load
 * through GetLoadedObject. The JSON is written asynchronously through ServiceManager.Service to a
 * numbered file under SaveData, and the table-of-contents file is rewritten only after that write
 * succeeds; failed writes open a save-error panel that can retry. LoadGame reads the latest file,
 * rebuilds asd, loads each manager from the last entry of its list, then runs version-based
 * compatibility fixes before telling WorldManager the game is loaded.
 */
using Glumberland.Services;
using static Glumberland.Services.Services;
using System.Collections.Generic;
using UnityEngine;

namespace OobSave
{
    public class NewSaveManager : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton, filled lazily by I().
        /// </summary>
        public static NewSaveManager instance;

        public const string FOLDER_SAVEDATA = "SaveData";
        /// <summary>
        /// Has no folder part, so the TOC file is not placed under FOLDER_SAVEDATA with the
        /// per-game files.
        /// </summary>
        public const string oobletsTocPath = "ooblets_toc.sav";

        /// <summary>
        /// The tables of the current save or load: SaveGame replaces it with a fresh, initialised
        /// instance each time, and LoadGame replaces it with the parsed file.
        /// </summary>
        public NewSaveManager.AllSaveableData asd;

        /// <summary>
        /// Objects marked saved during the current SaveGame, kept so ClearSavedFiles can reset
        /// their flags. It is null until SaveGame creates it and again after ClearSavedFiles, so
        /// LogSavedFile only works between those two points.
        /// </summary>
        private List<SaveableClass> savedFiles;

        /// <summary>
        /// Returns the cached instance, else one already in the scene, else a new GameObject named
        /// after the type. Only a newly created instance goes through SingletonBehaviour here.
        /// </summary>
        public static NewSaveManager I()
        {
            if (!instance)
                instance = FindObjectOfType<NewSaveManager>();
            if (!instance)
            {
                instance = new GameObject().AddComponent<NewSaveManager>();
                instance.gameObject.name = instance.GetType().ToString();
                instance.SingletonBehaviour();
            }
            return instance;
        }

        void SingletonBehaviour()
        {
            // Keeps the manager alive across scene loads, so the static state below survives them.
            DontDestroyOnLoad(gameObject);

            NewSaveManager[] nsms = FindObjectsOfType<NewSaveManager>();
            // If more than one NewSaveManager exists, this object is destroyed and the other one
            // stays.
            bool persistedSingletonFound = nsms.Length == 1;

            if (!persistedSingletonFound)
                Destroy(gameObject);
        }

        /// <summary>
        /// Marks source as written in this save, so GetSaved returns its savedIndex instead of
        /// saving it again, and records it so the flag can be reset afterwards.
        /// </summary>
        public void LogSavedFile(SaveableClass source)
        {
            if (typeof(QuestManager) == source.GetType())
                Debug.Log("SAVING QUEST MANAGER true");
            source.isSaved = true;
            savedFiles.Add(source);
        }
        /// <summary>
        /// Resets isSaved on every logged object so the next SaveGame writes them afresh instead of
        /// reusing indices from this save's tables; null entries are skipped.
        /// </summary>
        public void ClearSavedFiles()
        {
            foreach (SaveableClass ss in savedFiles)
                if (ss != null)
                    ss.isSaved = false;
            savedFiles = null;
        }

        public static void WriteFile_Game(string gameName, int index, string json, bool logSave = true, System.Action successAction = null)
        {
            // For gameName "farm" and index 3 this gives "SaveData/farm/3.sav".
            string path = FOLDER_SAVEDATA + "/" + gameName + "/" + index.ToString() + ".sav";

            // A retry writes to the same path with the same JSON and the same successAction, so
            // the index is written when the retry succeeds.
            System.Action retryAction = () =>
            {
                WriteFile_Game(gameName, index, json, logSave, successAction);
            };

            // The callback runs when the service finishes. Only Success runs successAction; every
            // failure shows the error panel with retryAction instead.
            ServiceManager.Service.SaveFileAsync(path, json, (saveResult) =>
            {
                switch (saveResult)
                {
                    case SaveResult.Success:
                        Debug.Log("saved to " + path);
                        if (successAction != null)
                            successAction();
                        break;
                    case SaveResult.OutOfQuota:
                        UIManager.I().GetPanel<UI_PlatformSaveError>().SetErrorType(UI_PlatformSaveError.SaveErrorType.OutOfQuota, retryAction);
                        break;
                    case SaveResult.OutOfSpace:
                        UIManager.I().GetPanel<UI_PlatformSaveError>().SetErrorType(UI_PlatformSaveError.SaveErrorType.OutOfSpace, retryAction);
                        break;
                    case SaveResult.UnknownError:
                    case SaveResult.Error:
                    // Any result not listed above also gets the generic error.
                    default:
                        UIManager.I().GetPanel<UI_PlatformSaveError>().SetErrorType(UI_PlatformSaveError.SaveErrorType.Generic, retryAction);
                        break;
                }
            });
        }
        /// <summary>
        /// Serialises the table of contents with pretty printing and writes it to oobletsTocPath.
        /// onComplete runs on every outcome: at once if serialisation throws, in which case nothing
        /// is written, otherwise after the write callback, including after an error panel was
        /// shown.
        /// </summary>
        public static void WriteFile_TOC(System.Action onComplete = null)
        {
            string json = "";
            try
            {
                json = JsonUtility.ToJson(OobletsTOC.Get(), true);
            }
            catch (System.Exception e)
            {
                DebugGUI.OobletsException("could not produce json", e, true);
                if (onComplete != null)
                    onComplete();
                return;
            }

            string path = oobletsTocPath;

            // The retry passes the same onComplete, so onComplete runs again when the retry
            // finishes.
            System.Action retryAction = () =>
            {
                WriteFile_TOC(onComplete);
            };

            ServiceManager.Service.SaveFileAsync(path, json, (saveResult) =>
            {
                switch (saveResult)
                {
                    case SaveResult.Success:
                        Debug.Log("saved to " + path);
                        break;
                    case SaveResult.OutOfQuota:
                        UIManager.I().GetPanel<UI_PlatformSaveError>().SetErrorType(UI_PlatformSaveError.SaveErrorType.OutOfQuota, retryAction);
                        break;
                    case SaveResult.OutOfSpace:
                        UIManager.I().GetPanel<UI_PlatformSaveError>().SetErrorType(UI_PlatformSaveError.SaveErrorType.OutOfSpace, retryAction);
                        break;
                    case SaveResult.UnknownError:
                    case SaveResult.Error:
                    default:
                        UIManager.I().GetPanel<UI_PlatformSaveError>().SetErrorType(UI_PlatformSaveError.SaveErrorType.Generic, retryAction);
                        break;
                }
                // Runs after the switch, so it fires whether the write succeeded or not.
                if (onComplete != null)
                    onComplete();
            });
        }

        /// <summary>
        /// Unscaled time of the last save that passed SafeToSave; SafeToSave refuses any save
        /// within 0.25 s of it. Starting at 0 also refuses saves while unscaled time is at or below
        /// 0.25.
        /// </summary>
        static float lastTimeSaveAttempted = 0;
        public void SaveGame()
        {
            if (!SafeToSave())
                return;
            // Stamped before any work, so a save that fails below still blocks another attempt for
            // 0.25 s.
            lastTimeSaveAttempted = Time.unscaledTime;

            // A game with no name gets a new save file before its first save.
            if (MetaManager.I().gameName == "")
                MetaManager.I().CreateNewSaveFile();
            // The index moves forward before saving and is moved back if any manager fails, so a
            // failed attempt leaves it unchanged.
            MetaManager.I().saveIndex++;
            MetaManager.I().versionSavedOn = DeveloperSettings.Get().VersionString(false, false);

            // Each save starts from empty tables, so indices from an earlier save never carry
            // over; savedFiles must exist before anything calls LogSavedFile.
            asd = new NewSaveManager.AllSaveableData();
            asd.Init();
            savedFiles = new List<SaveableClass>();

            // Each manager is saved in its own try, so one failure is logged and the others still
            // run, and every failure of this attempt reaches the log.
            bool s_fail = false;
            try { WorldItemManager.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 0: ", e, true); }
            try { InventoryManager.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 1: ", e, true); }
            try { OobletManager.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 2: ", e, true); }
            try { WorldManager.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 3: ", e, true); }
            try { GameManager.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 4: ", e, true); }
            try { MetaManager.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 5: ", e, true); }
            try { QuestManager.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 6: ", e, true); }
            try { ShopManager.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 7: ", e, true); }
            try { Badges.BadgeManager.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 8: ", e, true); }
            try { Stats.Statistics.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 9: ", e, true); }
            try { TileStuff.TileManager.I().Save(); } catch (System.Exception e) { s_fail = true; DebugGUI.OobletsException("save failed 10: ", e, true); }

            // Any failure abandons the save: nothing is written, saveIndex returns to its previous
            // value and the isSaved flags are reset.
            if (s_fail)
            {
                MetaManager.I().saveIndex--;
                ClearSavedFiles();
                return;
            }

            // Compact JSON, unlike the pretty-printed TOC.
            string saveText = JsonUtility.ToJson(asd);

            try
            {
                // The in-memory TOC is updated before the game file write starts; the TOC file
                // itself is written only in finishAction.
                OobletsTOC.LogSave(MetaManager.I().gameName, MetaManager.I(), InventoryManager.I(), GameManager.I());

                // Passed as successAction of WriteFile_Game, so the TOC file is rewritten only
                // after the game file is saved, including after a successful retry.
                System.Action finishAction = () =>
                {
                    WriteFile_TOC(null);
                };

                WriteFile_Game(MetaManager.I().gameName, MetaManager.I().saveIndex_capped, saveText, true, finishAction);
                // Runs as soon as the asynchronous write is started, not when it completes; the
                // JSON is already built, so the write no longer depends on the flags.
                ClearSavedFiles();
            }
            catch
            {
                // Flags are reset before the exception propagates, so objects are not left marked
                // as saved.
                ClearSavedFiles();
                throw;
            }
        }

        /// <summary>
        /// Full version string stored in the file being loaded.
        /// </summary>
        public static string versionBeingLoaded;
        /// <summary>
        /// The part of versionBeingLoaded before the first "_", with its first character dropped.
        /// </summary>
        public static string versionBeingLoaded_platformAgnostic;
        /// <summary>
        /// Sortable form built by ConvertVersionStringToSortableInt; compared against thresholds in
        /// BackwardsCompatability and GetLoadedObject.
        /// </summary>
        public static int versionBeingLoaded_asSortableInt;
        /// <summary>
        /// BackwardsCompatability applies no fix while this is false.
        /// </summary>
        public static bool versionKnown = false;
        /// <summary>
        /// Packs major.minor.patch as major*10000 + minor*1000 + patch, so "0.3.40" gives 3040 and
        /// "0.6.0" gives 6000. A string without exactly three parts logs an error and leaves
        /// versionKnown unchanged.
        /// </summary>
        void ConvertVersionStringToSortableInt()
        {
            string[] split = versionBeingLoaded_platformAgnostic.Split(".");
            if (split.Length != 3)
                Debug.LogError("version error");
            else
            {
                bool s0 = int.TryParse(split[0], out int result0);
                bool s1 = int.TryParse(split[1], out int result1);
                bool s2 = int.TryParse(split[2], out int result2);

                // All three parts must parse before the sortable value is computed.
                if ((s0 && s1 && s2) == false)
                    Debug.LogError("version error");
                else
                    versionBeingLoaded_asSortableInt = result0 * 10000 + result1 * 1000 + result2;

                versionKnown = true;
            }
        }
        /// <summary>
        /// Requires asd to hold parsed data. The version comes from the last MetaManager record,
        /// the same slot SingletonLoad reads for MetaManager.
        /// </summary>
        public void LoadGame_ASD()
        {
            versionBeingLoaded = asd.listOfMetaManager[asd.listOfMetaManager.Count - 1].versionSavedOn;
            // For a stored "v1.2.3_abc" the split keeps "v1.2.3" and the Substring leaves "1.2.3".
            versionBeingLoaded_platformAgnostic = versionBeingLoaded.Split("_")[0];
            versionBeingLoaded_platformAgnostic = versionBeingLoaded_platformAgnostic.Substring(1);

            // GetLoadedObject reads the sortable version, so it is set before any manager loads.
            ConvertVersionStringToSortableInt();

            // Each manager is loaded from the last record in its list.
            SingletonLoad(asd.listOfWorldItemManager, WorldItemManager.I());
            SingletonLoad(asd.listOfInventoryManager, InventoryManager.I());
            SingletonLoad(asd.listOfOobletManager, OobletManager.I());
            SingletonLoad(asd.listOfWorldManager, WorldManager.I());
            SingletonLoad(asd.listOfGameManager, GameManager.I());
            SingletonLoad(asd.listOfMetaManager, MetaManager.I());
            SingletonLoad(asd.listOfQuestManager, QuestManager.I());
            SingletonLoad(asd.listOfShopManager, ShopManager.I());
            SingletonLoad(asd.listOfBadgesBadgeManager, Badges.BadgeManager.I());
            SingletonLoad(asd.listOfStatsStatistics, Stats.Statistics.I());
            SingletonLoad(asd.listOfTileStuffTileManager, TileStuff.TileManager.I());


            // Fixes run only after every manager has loaded; then WorldManager is told the load is
            // complete.
            BackwardsCompatability();

            WorldManager.I().GameLoaded();
        }
        /// <summary>
        /// Autosave adds one rule to SafeToSave: at least 4 seconds since GameManager's last state
        /// change.
        /// </summary>
        public static bool SafeToSave_ViaAutoSave()
        {
            if (GameManager.instance.GetTimeSinceLastStateChange() >= 4f)
                if (SafeToSave())
                    return true;
            return false;
        }
        public static bool SafeToSave()
        {
            // Uses unscaled time, so pausing through timeScale does not affect the gap; after an
            // attempt at 10.0 s, saves are refused until after 10.25 s.
            if (Time.unscaledTime <= lastTimeSaveAttempted + 0.25f)
                return false;
            if (GameManager.instance == null)
                return false;
            if (GameManager.instance.temporarySaveDisable)
                return false;
            if (GameManager.instance.InNonGameScene())
                return false;
            if (!GameManager.instance.InNormalState())
                return false;
            // Saving also needs the table of contents to be loaded, since SaveGame updates and
            // rewrites it.
            if (!OobletsTOCHolder.Loaded())
                return false;
            return true;
        }
        /// <summary>
        /// The checks are independent, so an older save gets every fix that applies, in this order.
        /// A save from 0.3.50 (3050) skips the first fix but gets the ShopManager fix and the 0.6.0
        /// fix.
        /// </summary>
        void BackwardsCompatability()
        {
            if (versionBeingLoaded_asSortableInt < 3040 && versionKnown)
                WorldManager.I().BackwardsCompatabilityIssue_0_3_40();
            if (versionBeingLoaded_asSortableInt < 3059 && versionKnown)
                ShopManager.I().BackwardsCompatabilityIssue_0_3_59();
            if (versionBeingLoaded_asSortableInt < 6000 && versionKnown)
                WorldManager.I().BackwardsCompatabilityIssue_0_6_0();
        }
        void SingletonLoad<T1, T2>(List<T1> listHoldingSingleton, T2 loadTo) where T1 : SaveyDavey where T2 : SaveableClass
        {
            // The singleton's record is the last entry, after the placeholder SaveThis puts at
            // index 0; an empty list throws here.
            listHoldingSingleton[listHoldingSingleton.Count - 1].Load(loadTo);
        }
        /// <summary>
        /// onComplete and onDoesNotExist are invoked without a null check, so callers must pass
        /// both. A read error only logs and runs neither callback.
        /// </summary>
        public void LoadGame(string path, System.Action onComplete, System.Action onDoesNotExist)
        {
            string gamePath = MetaManager.I().GetLatestFromDirectory(path);

            // Used when the file was read but holds no usable JSON; hands over to
            // TocRepairHandler.
            System.Action journeyToRepair = () =>
            {
                Debug.LogError("json not valid " + gamePath);
                TocRepairHandler.AskRepair();
            };

            Debug.Log("loading " + gamePath);
            ServiceManager.Service.LoadFileAsync(gamePath, (result, contents) =>
            {
                switch (result)
                {
                    case LoadResult.Success:
                        bool success = true;
                        // Empty contents and JSON that fails to parse take the same repair path.
                        if (string.IsNullOrEmpty(contents))
                            success = false;
                        if (success)
                            try { asd = JsonUtility.FromJson<NewSaveManager.AllSaveableData>(contents); }
                            catch { success = false; }
                        if (success)
                        {
                            // Exceptions thrown while applying the data to the managers are not
                            // caught here, and onComplete runs only if none is thrown.
                            LoadGame_ASD();
                            onComplete();
                        }
                        else
                            journeyToRepair();
                        break;

                    case LoadResult.Error:
                        Debug.LogError("could not read file " + gamePath);
                        break;

                    case LoadResult.FileDoesNotExist:
                        Debug.LogError("file does not exist " + gamePath);
                        onDoesNotExist();
                        break;
                }
            });
        }
        /// <summary>
        /// Appends saveData and returns its index, reserving index 0 with a default placeholder the
        /// first time. In an empty list the first call gives [placeholder, data] and returns 1, the
        /// next returns 2; index 0 is never a real record.
        /// </summary>
        public int SaveThis<T>(List<T> list, T saveData) where T : SaveyDavey
        {
            if (list.Count == 0)
                list.Add(default(T));
            list.Add(saveData);
            return list.Count - 1;
        }

        /// <summary>
        /// A null list yields an empty array, never null.
        /// </summary>
        public int[] GetSavedObjects_FromList<T>(List<T> srcList) where T : SaveableClass
        {
            if (srcList == null)
                return new int[0];
            return GetSavedObjects_FromArray(srcList.ToArray());
        }
        /// <summary>
        /// Keeps element order; a null element becomes -1.
        /// </summary>
        public int[] GetSavedObjects_FromArray<T>(T[] srcList) where T : SaveableClass
        {
            if (srcList == null)
                return new int[0];

            int[] ints = new int[srcList.Length];

            for (int i = 0; i < srcList.Length; i++)
            {
                ints[i] = GetSaved(srcList[i]);
            }
            return ints;
        }
        /// <summary>
        /// Null maps to -1. An object not yet saved in this save is saved now; once isSaved is set
        /// by LogSavedFile its existing savedIndex is returned instead of saving it again.
        /// </summary>
        public int GetSaved(SaveableClass obj)
        {
            if (obj == null)
                return -1;
            if (obj.isSaved == false)
                obj.Save();
            return obj.savedIndex;
        }
        /// <summary>
        /// Returns null if ids or listOfSaves is null. Elements can be null, for -1 ids or for 0
        /// ids in newer saves.
        /// </summary>
        public List<TLoad> GetLoadedObjects_ToList<TLoad, TSave>(int[] ids, List<TSave> listOfSaves) where TLoad : class, SaveableClass where TSave : SaveyDavey
        {
            if (ids == null || listOfSaves == null)
                return null;
            List<TLoad> list = new List<TLoad>();

            for (int i = 0; i < ids.Length; i++)
            {
                int id = ids[i];
                list.Add(GetLoadedObject<TLoad, TSave>(id, listOfSaves));
            }
            return list;
        }
        /// <summary>
        /// Null ids give null rather than an empty array.
        /// </summary>
        public TLoad[] GetLoadedObjects_ToArray<TLoad, TSave>(int[] ids, List<TSave> listOfSaves) where TLoad : class, SaveableClass where TSave : SaveyDavey
        {
            if (ids == null)
                return null;
            return GetLoadedObjects_ToList<TLoad, TSave>(ids, listOfSaves).ToArray();
        }
        /// <summary>
        /// Turns an index from GetSaved back into an object: -1 means null, any other value indexes
        /// listOfSaves and must be in range.
        /// </summary>
        public TLoad GetLoadedObject<TLoad, TSave>(int id, List<TSave> listOfSaves) where TLoad : class, SaveableClass where TSave : SaveyDavey
        {
            // For versions above 3025, index 0 is the placeholder slot SaveThis reserves, so it is
            // reported and treated as no object; at or below 3025 it is read like any other index.
            if (versionBeingLoaded_asSortableInt > 3025 && id == 0)
            {
                Debug.LogError("new node must have been added to json, otherwise why is this 0?");
                return null;
            }

            if (id == -1)
                return null;
            TSave save = listOfSaves[id];
            // The record is loaded first, then its loaded object is taken.
            save.Load(null);
            // The cast goes through object, so a record whose loaded object is not a TLoad throws
            // InvalidCastException.
            TLoad o = (TLoad)(object)save.loaded;
            return o;
        }

        /// <summary>
        /// One list per record type, each serialised by JsonUtility as a JSON array. References
        /// between records are indices into these lists, and index 0 of each non-empty list is
        /// SaveThis's placeholder.
        /// </summary>
        [System.Serializable]
        public class AllSaveableData
        {
            public List<WorldItemManager_Save> listOfWorldItemManager;
            public List<WorldItemManagerPlayerBuildingTemplate_Save> listOfWorldItemManagerPlayerBuildingTemplate;
            public List<TileStuffTileObject_Furniture_Save> listOfTileStuffTileObject_Furniture;
            public List<TileStuffTileManager_Save> listOfTileStuffTileManager;
            public List<TileStuffTileObject_Farm_Save> listOfTileStuffTileObject_Farm;
            public List<InventoryContainer_Save> listOfInventoryContainer;
            public List<OobletStats_Save> listOfOobletStats;
            public List<InventoryManager_Save> listOfInventoryManager;
            public List<InventoryCell_Save> listOfInventoryCell;
            public List<OobletManager_Save> listOfOobletManager;
            public List<PlayerOoblet_Save> listOfPlayerOoblet;
            public List<SentMail_Save> listOfSentMail;
            public List<GameManager_Save> listOfGameManager;
            public List<TileStuffTileData_Save> listOfTileStuffTileData;
            public List<WorldManager_Save> listOfWorldManager;
            public List<NPCStatus_Save> listOfNPCStatus;
            public List<DialogueHandlerDialogueStatus_Save> listOfDialogueHandlerDialogueStatus;
            public List<MetaManager_Save> listOfMetaManager;
            public List<QuestStatus_Save> listOfQuestStatus;
            public List<SubQuest_Save> listOfSubQuest;
            public List<QuestStatusQuestReward_Save> listOfQuestStatusQuestReward;
            public List<QuestManager_Save> listOfQuestManager;
            public List<EventTemplateAssignableDialogue_Save> listOfEventTemplateAssignableDialogue;


            public List<ShopManager_Save> listOfShopManager;
            public List<ShopInventory_Save> listOfShopInventory;
            public List<NumberLibraryPlayerCharacterProperties_Save> listOfNumberLibraryPlayerCharacterProperties;
            public List<TownProjectState_Save> listOfTownProjectState;
            public List<StatsStatistics_Save> listOfStatsStatistics;
            public List<StatsLoggedAction_Save> listOfStatsLoggedAction;
            public List<RegionLog_Save> listOfRegionLog;
            public List<HerdLog_Save> listOfHerdLog;
            public List<BattleMoveSet_Save> listOfBattleMoveSet;
            public List<BattleMoveSetSetMove_Save> listOfBattleMoveSetSetMove;
            public List<WorldManagerResearchOoblet_Save> listOfWorldManagerResearchOoblet;
            public List<RegionLogStaticPickupData_Save> listOfRegionLogStaticPickupData;
            public List<RegionLogPhysicsPickupData_Save> listOfRegionLogPhysicsPickupData;
            public List<StatsLoggedOoblet_Save> listOfStatsLoggedOoblet;
            public List<QuestStatusSubQuestStatus_Save> listOfQuestStatusSubQuestStatus;
            public List<ShopInventoryShopItem_Save> listOfShopInventoryShopItem;
            public List<Reward_Save> listOfReward;
            public List<QuestBoardQuest_Save> listOfQuestBoardQuest;
            public List<BadgesBadgeState_Save> listOfBadgesBadgeState;
            public List<BadgesBadgeManager_Save> listOfBadgesBadgeManager;
            public List<RegionLogFruitTreeData_Save> listOfRegionLogFruitTreeData;
            public List<SystemToggle_Save> listOfSystemToggle;
            public List<Tournament_Save> listOfTournament;
            public List<DanceBarnPracticeMatch_Save> listOfDanceBarnPracticeMatch;
            public List<ItemLibraryItemAndAmountGroup_Save> listOfItemLibraryItemAndAmountGroup;
            public List<ItemLibraryItemAndAmount_Save> listOfItemLibraryItemAndAmount;
            public List<ReactionaryDialogueLog_Save> listOfReactionaryDialogueLog;
            public List<RegionDataBackgroundPickupGroup_Save> listOfRegionDataBackgroundPickupGroup;
            public List<OobletsTime_Save> listOfOobletsTime;
            public List<RegionDataMysteryCanGroup_Save> listOfRegionDataMysteryCanGroup;
            public List<RegionDataReconstitooterData_Save> listOfRegionDataReconstitooterData;
            public List<HarvestedItemPlayerEffect_Save> listOfHarvestedItemPlayerEffect;
            public List<RegionDataDiscoveryItem_Data_Save> listOfRegionDataDiscoveryItem_Data;
            public List<QuestManagerDailyChallenge_Save> listOfQuestManagerDailyChallenge;
            public List<WorldManagerFigurineGroupStatus_Save> listOfWorldManagerFigurineGroupStatus;
            public List<WildlandsChallenge_Save> listOfWildlandsChallenge;

            /// <summary>
            /// Gives every list an empty instance, since SaveThis adds to these lists directly and
            /// SaveGame calls Init before any manager saves.
            /// </summary>
            public void Init()
            {
                listOfWorldItemManager = new List<WorldItemManager_Save>();
                listOfWorldItemManagerPlayerBuildingTemplate = new List<WorldItemManagerPlayerBuildingTemplate_Save>();
                listOfTileStuffTileManager = new List<TileStuffTileManager_Save>();
                listOfTileStuffTileObject_Furniture = new List<TileStuffTileObject_Furniture_Save>();
                listOfTileStuffTileObject_Farm = new List<TileStuffTileObject_Farm_Save>();
                listOfInventoryContainer = new List<InventoryContainer_Save>();
                listOfOobletStats = new List<OobletStats_Save>();
                listOfInventoryManager = new List<InventoryManager_Save>();
                listOfInventoryCell = new List<InventoryCell_Save>();
                listOfOobletManager = new List<OobletManager_Save>();
                listOfPlayerOoblet = new List<PlayerOoblet_Save>();
                listOfSentMail = new List<SentMail_Save>();
                listOfGameManager = new List<GameManager_Save>();
                listOfTileStuffTileData = new List<TileStuffTileData_Save>();
                listOfWorldManager = new List<WorldManager_Save>();
                listOfNPCStatus = new List<NPCStatus_Save>();
                listOfDialogueHandlerDialogueStatus = new List<DialogueHandlerDialogueStatus_Save>();
                listOfMetaManager = new List<MetaManager_Save>();
                listOfQuestStatus = new List<QuestStatus_Save>();
                listOfSubQuest = new List<SubQuest_Save>();
                listOfQuestStatusQuestReward = new List<QuestStatusQuestReward_Save>();
                listOfQuestManager = new List<QuestManager_Save>();
                listOfEventTemplateAssignableDialogue = new List<EventTemplateAssignableDialogue_Save>();
                listOfShopManager = new List<ShopManager_Save>();
                listOfShopInventory = new List<ShopInventory_Save>();
                listOfNumberLibraryPlayerCharacterProperties = new List<NumberLibraryPlayerCharacterProperties_Save>();
                listOfTownProjectState = new List<TownProjectState_Save>();
                listOfStatsStatistics = new List<StatsStatistics_Save>();
                listOfStatsLoggedAction = new List<StatsLoggedAction_Save>();
                listOfRegionLog = new List<RegionLog_Save>();
                listOfHerdLog = new List<HerdLog_Save>();
                listOfBattleMoveSet = new List<BattleMoveSet_Save>();
                listOfBattleMoveSetSetMove = new List<BattleMoveSetSetMove_Save>();
                listOfWorldManagerResearchOoblet = new List<WorldManagerResearchOoblet_Save>();
                listOfRegionLogStaticPickupData = new List<RegionLogStaticPickupData_Save>();
                listOfRegionLogPhysicsPickupData = new List<RegionLogPhysicsPickupData_Save>();
                listOfStatsLoggedOoblet = new List<StatsLoggedOoblet_Save>();
                listOfQuestStatusSubQuestStatus = new List<QuestStatusSubQuestStatus_Save>();
                listOfShopInventoryShopItem = new List<ShopInventoryShopItem_Save>();
                listOfReward = new List<Reward_Save>();
                listOfQuestBoardQuest = new List<QuestBoardQuest_Save>();
                listOfBadgesBadgeState = new List<BadgesBadgeState_Save>();
                listOfBadgesBadgeManager = new List<BadgesBadgeManager_Save>();
                listOfRegionLogFruitTreeData = new List<RegionLogFruitTreeData_Save>();
                listOfSystemToggle = new List<SystemToggle_Save>();
                listOfTournament = new List<Tournament_Save>();
                listOfDanceBarnPracticeMatch = new List<DanceBarnPracticeMatch_Save>();
                listOfItemLibraryItemAndAmountGroup = new List<ItemLibraryItemAndAmountGroup_Save>();
                listOfItemLibraryItemAndAmount = new List<ItemLibraryItemAndAmount_Save>();
                listOfReactionaryDialogueLog = new List<ReactionaryDialogueLog_Save>();
                listOfRegionDataBackgroundPickupGroup = new List<RegionDataBackgroundPickupGroup_Save>();
                listOfOobletsTime = new List<OobletsTime_Save>();
                listOfRegionDataMysteryCanGroup = new List<RegionDataMysteryCanGroup_Save>();
                listOfRegionDataReconstitooterData = new List<RegionDataReconstitooterData_Save>();
                listOfHarvestedItemPlayerEffect = new List<HarvestedItemPlayerEffect_Save>();
                listOfRegionDataDiscoveryItem_Data = new List<RegionDataDiscoveryItem_Data_Save>();
                listOfQuestManagerDailyChallenge = new List<QuestManagerDailyChallenge_Save>();
                listOfWorldManagerFigurineGroupStatus = new List<WorldManagerFigurineGroupStatus_Save>();
                listOfWildlandsChallenge = new List<WildlandsChallenge_Save>();

            }
        }
    }
}
