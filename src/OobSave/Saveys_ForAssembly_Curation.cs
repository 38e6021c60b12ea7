/*
 * Converts several game-state objects to and from flat serializable records that hold only
 * primitives, strings and integer indices. Each Save skips a source already flagged as saved,
 * copies plain values, turns enums into ints, turns object references into indices through SM()
 * and asset references into strings through GetRef, then adds the record to its type's list in
 * SD() and keeps the returned index on the source as savedIndex. Each Load runs once per record,
 * fills the passed object or a new one, resolves indices back through the matching SD() list, and
 * keeps the result in loaded. WorldManager_Save wraps both directions in logged try blocks, and
 * its Load ends by calling OnLoad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static OobSave.SaveyDavey;
using static PlayerOoblet;
using TownProjects;

namespace OobSave
{
    /// <summary>
    /// Flat record of a Tournament: battleWhom entries become NPCName ints and ooblets become
    /// indices into listOfOobletStats.
    /// </summary>
    [Serializable]
    public class Tournament_Save : SaveyDavey
    {
        public bool isNotNull;
        /// <summary>
        /// Holds the same array object as the tournament's state, not a copy, so later changes to
        /// either array show in both.
        /// </summary>
        public int[] state;
        public int[] battleWhom;
        public bool lostABattle;

        /// <summary>
        /// Indices of the tournament's OobletStats records, resolved on load against
        /// SD().listOfOobletStats.
        /// </summary>
        public int[] ooblets;

        public override void Save(SaveableClass source)
        {
            // A source already flagged as saved is not written again, and its existing savedIndex
            // stays in place.
            if (source.isSaved)
                return;

            Tournament a = source as Tournament;

            isNotNull = a.isNotNull;
            state = a.state;

            // A null battleWhom array is stored as an empty one; otherwise each NPCName is written
            // as its enum int in the same order, so three names give three ints.
            battleWhom = a.battleWhom == null ? new int[0]: new int[a.battleWhom.Length];
            for (int i = 0; i < battleWhom.Length; i++)
            {
                battleWhom[i] = (int)a.battleWhom[i];
            }

            lostABattle = a.lostABattle;
            // Each OobletStats is turned into an index by the save manager, so the record holds
            // ints rather than object references.
            ooblets = SM().GetSavedObjects_FromArray(a.ooblets);

            a.savedIndex = SM().SaveThis(SD().listOfTournament, this);

            SM().LogSavedFile(source);
        }

        public override void Load(SaveableClass d = null)
        {
            // A record loads only once; later calls leave the first result in loaded and do
            // nothing.
            if (isLoaded)
                return;

            // The caller may pass an existing Tournament to fill; anything else, including null,
            // gives a new Tournament.
            Tournament a = d as Tournament;
            if (a == null)
                a = new Tournament();

            a.isNotNull = isNotNull;
            a.state = state;

            // Each stored int is cast back to NPCName at the position it was written.
            a.battleWhom = new NPCName[battleWhom.Length];
            for (int i = 0; i < battleWhom.Length; i++)
            {
                a.battleWhom[i] = (NPCName)battleWhom[i];
            }

            a.lostABattle = lostABattle;
            // Indices are resolved against SD().listOfOobletStats with OobletStats_Save as the
            // record type, the reverse of GetSavedObjects_FromArray in Save.
            a.ooblets = SM().GetLoadedObjects_ToArray<OobletStats, OobletStats_Save>(ooblets, SD().listOfOobletStats);

            // loaded and isLoaded are set only after every field is filled.
            loaded = a;
            isLoaded = true;
        }
    }

    /// <summary>
    /// Flat record of a TownProjectState: status and id as enum ints, the associated quest and
    /// trigger time as indices into listOfQuestStatus and listOfOobletsTime.
    /// </summary>
    [Serializable]
    public class TownProjectState_Save : SaveyDavey
    {
        public int status;
        public int id;
        /// <summary>
        /// Shares the source's willBeDoneAt array rather than copying it.
        /// </summary>
        public int[] willBeDoneAt;
        public int associatedQuestIfApplicable;
        public string customStatus;
        public bool waitingToTrigger;
        public int triggerAt;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            TownProjectState a = source as TownProjectState;

            status = (int)a.status;
            id = (int)a.id;
            willBeDoneAt = a.willBeDoneAt;

            // The linked QuestStatus becomes an index through the save manager and is resolved
            // again from listOfQuestStatus on load.
            associatedQuestIfApplicable = SM().GetSaved(a.associatedQuestIfApplicable);
            customStatus = a.customStatus;
            waitingToTrigger = a.waitingToTrigger;

            // triggerAt is an OobletsTime object, so it is saved as an index and restored from
            // listOfOobletsTime.
            triggerAt = SM().GetSaved(a.triggerAt);

            a.savedIndex = SM().SaveThis(SD().listOfTownProjectState, this);
            SM().LogSavedFile(source);
        }

        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            TownProjectState a = d as TownProjectState;
            if (a == null)
                a = new TownProjectState();

            // Casts back to TownProjectStatus and TownProjectTag; stored ints keep their meaning
            // only while those enums keep the same numeric values.
            a.status = (TownProjects.TownProjectStatus)status;
            a.id = (TownProjectTag)id;
            a.willBeDoneAt = willBeDoneAt;

            a.associatedQuestIfApplicable = SM().GetLoadedObject<QuestStatus, QuestStatus_Save>(associatedQuestIfApplicable, SD().listOfQuestStatus);
            a.customStatus = customStatus;
            a.waitingToTrigger = waitingToTrigger;
            a.triggerAt = SM().GetLoadedObject<OobletsTime, OobletsTime_Save>(triggerAt, SD().listOfOobletsTime);

            loaded = a;
            isLoaded = true;
        }
    }

    /// <summary>
    /// Flat record of a WildlandsChallenge: the challenge type and ooblet species are enum ints and
    /// customReward is an index into listOfReward.
    /// </summary>
    [Serializable]
    public class WildlandsChallenge_Save : SaveyDavey
    {
        public int wildlandsChallengeType;
        public int ooblet;
        public int startingAmount;
        public int targetAmount;
        public bool seen;
        public bool fallbackChallenge;
        public int endsOnDay;
        public int levelOoblet;
        public bool done;
        public int customReward;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            WildlandsChallenge a = source as WildlandsChallenge;

            wildlandsChallengeType = (int)a.wildlandsChallengeType;
            ooblet = (int)a.ooblet;
            startingAmount = a.startingAmount;
            targetAmount = a.targetAmount;
            seen = a.seen;
            fallbackChallenge = a.fallbackChallenge;
            endsOnDay = a.endsOnDay;
            levelOoblet = a.levelOoblet;
            done = a.done;
            // customReward is a Reward object, so it becomes a save-manager index instead of a
            // copied value.
            customReward = SM().GetSaved(a.customReward);

            a.savedIndex = SM().SaveThis(SD().listOfWildlandsChallenge, this);
            SM().LogSavedFile(source);
        }

        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            WildlandsChallenge a = d as WildlandsChallenge;
            if (a == null)
                a = new WildlandsChallenge();

            a.wildlandsChallengeType = (WildlandsChallenge.WildlandsChallengeType)wildlandsChallengeType;
            a.ooblet = (OobletSpecies)ooblet;
            a.startingAmount = startingAmount;
            a.targetAmount = targetAmount;
            a.seen = seen;
            a.fallbackChallenge = fallbackChallenge;
            a.endsOnDay = endsOnDay;
            a.levelOoblet = levelOoblet;
            a.done = done;
            a.customReward = SM().GetLoadedObject<Reward, Reward_Save>(customReward, SD().listOfReward);

            loaded = a;
            isLoaded = true;
        }
    }

    /// <summary>
    /// Flat record of the WorldItemManager: placement rotation, farm size and the player's house as
    /// an index into listOfWorldItemManagerPlayerBuildingTemplate.
    /// </summary>
    [Serializable]
    public class WorldItemManager_Save : SaveyDavey
    {
        /// <summary>
        /// The rotation TileData passes to CanIPlaceItemHere and TryToSpawnItemOnTile when the
        /// player places an item.
        /// </summary>
        public int nextPlacedItemRotation;
        public int playerHouse;//: PlayerBuildingTemplate
        public int farmSize;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            WorldItemManager a = source as WorldItemManager;
            nextPlacedItemRotation = a.nextPlacedItemRotation;
            // The house template becomes an index through the save manager, and on load it is
            // rebuilt through WorldItemManagerPlayerBuildingTemplate_Save.
            playerHouse = SM().GetSaved(a.playerHouse);
            farmSize = a.farmSize;

            a.savedIndex = SM().SaveThis(SD().listOfWorldItemManager, this);
            SM().LogSavedFile(source);
        }

        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            WorldItemManager a = d as WorldItemManager;
            // WorldItemManager is a Unity component and cannot be created with new, so when no
            // existing one is passed a new GameObject is made to host it.
            if (a == null)
                a = new GameObject().AddComponent<WorldItemManager>();

            a.nextPlacedItemRotation = nextPlacedItemRotation;
            a.playerHouse = SM().GetLoadedObject<WorldItemManager.PlayerBuildingTemplate, WorldItemManagerPlayerBuildingTemplate_Save>(playerHouse, SD().listOfWorldItemManagerPlayerBuildingTemplate);

            a.farmSize = farmSize;

            loaded = a;
            isLoaded = true;
        }
    }

    /// <summary>
    /// Flat record of a player building template: decorative items are kept as string references
    /// and turned back into DecorativeItem on load.
    /// </summary>
    [Serializable]
    public class WorldItemManagerPlayerBuildingTemplate_Save : SaveyDavey
    {
        public string outerWalls_covering; //: DecorativeItem
        public string innerWalls_covering;//: DecorativeItem
        public string innerFloor;//: DecorativeItem
        public string[] innerDecor; //: DecorativeItem[]
        public string[] outerDecor; //: DecorativeItem[]
        public string outerWalls_base; //: DecorativeItem

        public int buildingSize;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            WorldItemManager.PlayerBuildingTemplate a = source as WorldItemManager.PlayerBuildingTemplate;
            // GetRef turns each DecorativeItem into a string key and Load reverses it with
            // LoadRef, so any field added on one side must be added on the other.
            outerWalls_covering = GetRef(a.outerWalls_covering);//: DecorativeItem
            innerWalls_covering = GetRef(a.innerWalls_covering);//: DecorativeItem
            innerFloor = GetRef(a.innerFloor);//: DecorativeItem

            innerDecor = GetRefs_FromArray(a.innerDecor); //: DecorativeItem[]
            outerDecor = GetRefs_FromArray(a.outerDecor); //: DecorativeItem[]

            outerWalls_base = GetRef(a.outerWalls_base);//: DecorativeItem

            buildingSize = a.buildingSize;

            a.savedIndex = SM().SaveThis(SD().listOfWorldItemManagerPlayerBuildingTemplate, this);
            SM().LogSavedFile(source);
        }

        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            WorldItemManager.PlayerBuildingTemplate a = d as WorldItemManager.PlayerBuildingTemplate;
            if (a == null)
                a = new WorldItemManager.PlayerBuildingTemplate();

            // LoadRef gives back a value that is cast to DecorativeItem here, while the array
            // fields use the typed LoadRefs_ToArray instead.
            a.outerWalls_covering = (DecorativeItem)LoadRef(outerWalls_covering);//: DecorativeItem
            a.innerWalls_covering = (DecorativeItem)LoadRef(innerWalls_covering);//: DecorativeItem
            a.innerFloor = (DecorativeItem)LoadRef(innerFloor);//: DecorativeItem

            a.innerDecor = LoadRefs_ToArray<DecorativeItem>(innerDecor); //: DecorativeItem[]
            a.outerDecor = LoadRefs_ToArray<DecorativeItem>(outerDecor); //: DecorativeItem[]

            a.outerWalls_base = (DecorativeItem)LoadRef(outerWalls_base);//: DecorativeItem

            a.buildingSize = buildingSize;

            loaded = a;
            isLoaded = true;
        }
    }

    /// <summary>
    /// Flat record of the WorldManager: quests, NPC statuses, region logs, town projects, figurine
    /// groups, tournament and research data become indices into their SD() lists, enum lists become
    /// int arrays, and collectable items become string references.
    /// </summary>
    [Serializable]
    public class WorldManager_Save : SaveyDavey
    {
        public int[] currentClubhouseQuests;
        public int[] currentClubhouseQuestIndices; //not a save ref, i'm sure....
        public int[] npcStatuses;
        public int[] discoveryItems;

        public int wildlandsLevel;
        public int wildlandsPoints;

        public int[] regionLogs;

        /// <summary>
        /// scenesWeveBeenIn and oobletTiers share the manager's bool arrays directly.
        /// </summary>
        public bool[] scenesWeveBeenIn;
        public int lastBattleTrack;

        public int[] questBoardQuests;
        public int questBoardTier;
        public int reconstitooterLvl;
        public bool[] oobletTiers;
        public int questBoardPresetNum;
        public int[] blockedScenes;
        public int[] townProjects;

        public int[] figurineGroups;

        public int currentTownProjectBundle;
        public bool currentBundleComplete;

        public int todaysTournament;
        public int[] tournamentPlayStyles;
        public string[] tournamentPrizes;
        public int[] danceBarnPracticeMatches;

        public int[] rugnoliasResearch;

        public int reactionaryDialogueLog;

        public int[] reconstitooters;

        public int[] hankerNPCs;

        public bool figurinesExplained;
        public int figurineMailSent;

        public override void Save(SaveableClass source)
        {
            // The isSaved check has its own try: if source is null the read throws, is logged, and
            // the method goes on; when the source is already saved, the return inside the try
            // still leaves the whole method.
            try
            {
                if (source.isSaved)
                    return;
            }
            catch (Exception e){
                Debug.LogError("Save error (source): " + e);
            }

            try
            {
                // If source is null or not a WorldManager, a is null and the first field read
                // throws, logged as "Save error"; any failure here also skips SaveThis, so no
                // record is added and savedIndex is not set.
                WorldManager a = source as WorldManager;
                currentClubhouseQuests = SM().GetSavedObjects_FromArray(a.currentClubhouseQuests);
                currentClubhouseQuestIndices = a.currentClubhouseQuestIndices;
                npcStatuses = SM().GetSavedObjects_FromArray(a.npcStatuses);
                // discoveryItems, questBoardQuests, rugnoliasResearch and reconstitooters are
                // Lists and go through GetSavedObjects_FromList; the other object collections are
                // arrays.
                discoveryItems = SM().GetSavedObjects_FromList(a.discoveryItems);

                wildlandsLevel = a.wildlandsLevel;
                wildlandsPoints = a.wildlandsPoints;

                regionLogs = SM().GetSavedObjects_FromArray(a.regionLogs);

                scenesWeveBeenIn = a.scenesWeveBeenIn;
                lastBattleTrack = a.lastBattleTrack;

                questBoardQuests = SM().GetSavedObjects_FromList(a.questBoardQuests);
                questBoardTier = a.questBoardTier;
                reconstitooterLvl = a.reconstitooterLvl;
                oobletTiers = a.oobletTiers;
                questBoardPresetNum = a.questBoardPresetNum;

                // blockedScenes is a List of SceneTag, hence Count; null becomes an empty int
                // array, and two blocked scenes give two enum ints in list order.
                blockedScenes = a.blockedScenes == null? new int[0]: new int[a.blockedScenes.Count];
                for (int i = 0; i < blockedScenes.Length; i++)
                {
                    blockedScenes[i] = (int)a.blockedScenes[i];
                }
                townProjects = SM().GetSavedObjects_FromArray(a.townProjects);

                figurineGroups = SM().GetSavedObjects_FromArray(a.figurineGroups);

                currentTownProjectBundle = a.currentTownProjectBundle;
                currentBundleComplete = a.currentBundleComplete;

                todaysTournament = SM().GetSaved(a.todaysTournament);
                // Same pattern for the PlayStyle array: null gives an empty array, otherwise each
                // PlayStyle becomes its int.
                tournamentPlayStyles = a.tournamentPlayStyles == null ? new int[0] : new int[a.tournamentPlayStyles.Length];
                for (int i = 0; i < tournamentPlayStyles.Length; i++)
                {
                    tournamentPlayStyles[i] = (int)a.tournamentPlayStyles[i];
                }

                // Prizes are CollectableItems, kept as string references and restored with
                // LoadRefs_ToArray<CollectableItem>.
                tournamentPrizes = GetRefs_FromArray(a.tournamentPrizes);
                danceBarnPracticeMatches = SM().GetSavedObjects_FromArray(a.danceBarnPracticeMatches);

                rugnoliasResearch = SM().GetSavedObjects_FromList(a.rugnoliasResearch);

                reactionaryDialogueLog = SM().GetSaved(a.reactionaryDialogueLog);

                reconstitooters = SM().GetSavedObjects_FromList(a.reconstitooters);

                // hankerNPCs is a List of NPCName; null becomes an empty array.
                hankerNPCs = a.hankerNPCs == null ? new int[0] : new int[a.hankerNPCs.Count];
                for (int i = 0; i < hankerNPCs.Length; i++)
                {
                    hankerNPCs[i] = (int)a.hankerNPCs[i];
                }

                figurinesExplained = a.figurinesExplained;
                figurineMailSent = a.figurineMailSent;

                // Storing and logging have their own catch, so a failure there is reported as
                // "Save error (end)" after every field has been copied.
                try
                {
                    a.savedIndex = SM().SaveThis(SD().listOfWorldManager, this);
                    SM().LogSavedFile(source);
                }
                catch (Exception e)
                {
                    Debug.LogError("Save error (end): " + e);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Save error: " + e);
            }
        }

        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            try
            {
                WorldManager a = d as WorldManager;
                // A missing or mistyped target gets a new GameObject hosting a fresh WorldManager
                // component.
                if (a == null)
                    a = new GameObject().AddComponent<WorldManager>();

                // Field restoration has its own catch: if any assignment throws, the rest of this
                // block is skipped and logged as "Load error (2)", but the next block still marks
                // the record loaded and calls OnLoad on the partly filled manager.
                try
                {
                    // Each index array is resolved against the SD() list Save wrote it to, paired
                    // with that list's record type, e.g. currentClubhouseQuests with
                    // listOfQuestStatus and QuestStatus_Save.
                    a.currentClubhouseQuests = SM().GetLoadedObjects_ToArray<QuestStatus, QuestStatus_Save>(currentClubhouseQuests, SD().listOfQuestStatus);
                    a.currentClubhouseQuestIndices = currentClubhouseQuestIndices;
                    a.npcStatuses = SM().GetLoadedObjects_ToArray<NPCStatus, NPCStatus_Save>(npcStatuses, SD().listOfNPCStatus);
                    a.discoveryItems = SM().GetLoadedObjects_ToList<RegionData.DiscoveryItem_Data, RegionDataDiscoveryItem_Data_Save>(discoveryItems, SD().listOfRegionDataDiscoveryItem_Data);

                    a.wildlandsLevel = wildlandsLevel;
                    a.wildlandsPoints = wildlandsPoints;

                    a.regionLogs = SM().GetLoadedObjects_ToArray<RegionLog, RegionLog_Save>(regionLogs, SD().listOfRegionLog);

                    a.scenesWeveBeenIn = scenesWeveBeenIn;
                    a.lastBattleTrack = lastBattleTrack;

                    a.questBoardQuests = SM().GetLoadedObjects_ToList<QuestBoardQuest, QuestBoardQuest_Save>(questBoardQuests, SD().listOfQuestBoardQuest);
                    a.questBoardTier = questBoardTier;
                    a.reconstitooterLvl = reconstitooterLvl;
                    a.oobletTiers = oobletTiers;

                    a.questBoardPresetNum = questBoardPresetNum;

                    // Enum lists are rebuilt fresh; a null stored array yields an empty list
                    // rather than a null field.
                    a.blockedScenes = new List<SceneTag>();
                    for (int i = 0; i < (blockedScenes == null ? 0 : blockedScenes.Length); i++)
                    {
                        a.blockedScenes.Add((SceneTag)blockedScenes[i]);
                    }
                    a.townProjects = SM().GetLoadedObjects_ToArray<TownProjectState, TownProjectState_Save>(townProjects, SD().listOfTownProjectState);

                    a.figurineGroups = SM().GetLoadedObjects_ToArray<WorldManager.FigurineGroupStatus, WorldManagerFigurineGroupStatus_Save>(figurineGroups, SD().listOfWorldManagerFigurineGroupStatus);

                    a.currentTownProjectBundle = currentTownProjectBundle;
                    a.currentBundleComplete = currentBundleComplete;

                    a.todaysTournament = SM().GetLoadedObject<Tournament, Tournament_Save>(todaysTournament, SD().listOfTournament);
                    // Each int is cast back to Tournament.PlayStyle at the same position.
                    a.tournamentPlayStyles = new Tournament.PlayStyle[tournamentPlayStyles.Length];
                    for (int i = 0; i < tournamentPlayStyles.Length; i++)
                    {
                        a.tournamentPlayStyles[i] = (Tournament.PlayStyle)tournamentPlayStyles[i];
                    }

                    a.tournamentPrizes = LoadRefs_ToArray<CollectableItem>(tournamentPrizes);
                    a.danceBarnPracticeMatches = SM().GetLoadedObjects_ToArray<DanceBarnPracticeMatch, DanceBarnPracticeMatch_Save>(danceBarnPracticeMatches, SD().listOfDanceBarnPracticeMatch);

                    a.rugnoliasResearch = SM().GetLoadedObjects_ToList<WorldManager.ResearchOoblet, WorldManagerResearchOoblet_Save>(rugnoliasResearch, SD().listOfWorldManagerResearchOoblet);

                    a.reactionaryDialogueLog = SM().GetLoadedObject<ReactionaryDialogueLog, ReactionaryDialogueLog_Save>(reactionaryDialogueLog, SD().listOfReactionaryDialogueLog);

                    a.reconstitooters = SM().GetLoadedObjects_ToList<RegionData.ReconstitooterData, RegionDataReconstitooterData_Save>(reconstitooters, SD().listOfRegionDataReconstitooterData);

                    a.hankerNPCs = new List<NPCName>();
                    for (int i = 0; i < (hankerNPCs == null ? 0 : hankerNPCs.Length); i++)
                    {
                        a.hankerNPCs.Add((NPCName)hankerNPCs[i]);
                    }

                    a.figurinesExplained = figurinesExplained;
                    a.figurineMailSent = figurineMailSent;
                }
                catch (Exception e)
                {
                    Debug.LogError("Load error (2): " + e);
                }

                try
                {
                    // The flags are set before OnLoad, so a throw inside OnLoad, logged as "Load
                    // error (3)", still leaves the record marked loaded.
                    loaded = a;
                    isLoaded = true;
                    a.OnLoad();
                }
                catch (Exception e)
                {
                    Debug.LogError("Load error (3): " + e);
                }
            }
            catch (Exception e)
            {
                // Only failures outside the two inner blocks reach here, such as creating the
                // GameObject.
                Debug.LogError("Load error (1): " + e);
            }
        }
    }

    /// <summary>
    /// Flat record of a figurine group: slotted items as CollectableItem string references, plus
    /// the reward flag and name.
    /// </summary>
    [Serializable]
    public class WorldManagerFigurineGroupStatus_Save : SaveyDavey
    {
        public string[] inSlots;
        public bool rewardGiven;
        public string name;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            WorldManager.FigurineGroupStatus a = source as WorldManager.FigurineGroupStatus;
            inSlots = GetRefs_FromArray(a.inSlots);
            rewardGiven = a.rewardGiven;
            name = a.name;

            a.savedIndex = SM().SaveThis(SD().listOfWorldManagerFigurineGroupStatus, this);
            SM().LogSavedFile(source);
        }

        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            WorldManager.FigurineGroupStatus a = d as WorldManager.FigurineGroupStatus;
            if (a == null)
                a = new WorldManager.FigurineGroupStatus();

            a.inSlots = LoadRefs_ToArray<CollectableItem>(inSlots);
            a.rewardGiven = rewardGiven;
            a.name = name;

            loaded = a;
            isLoaded = true;
        }
    }

    /// <summary>
    /// Flat record of a research ooblet: species and rarity as enum ints, restored by casting to
    /// OobletSpecies and SpeciesVariation.Rarity.
    /// </summary>
    [Serializable]
    public class WorldManagerResearchOoblet_Save : SaveyDavey
    {
        public int species;
        public int rarity;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            WorldManager.ResearchOoblet a = source as WorldManager.ResearchOoblet;
            species = (int)a.species;
            rarity = (int)a.rarity;

            a.savedIndex = SM().SaveThis(SD().listOfWorldManagerResearchOoblet, this);
            SM().LogSavedFile(source);
        }

        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            WorldManager.ResearchOoblet a = d as WorldManager.ResearchOoblet;
            if (a == null)
                a = new WorldManager.ResearchOoblet();

            a.species = (OobletSpecies)species;
            a.rarity = (OobletSpeciesData.SpeciesVariation.Rarity)rarity;

            loaded = a;
            isLoaded = true;
        }
    }
}
