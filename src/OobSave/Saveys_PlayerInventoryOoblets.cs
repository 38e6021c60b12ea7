/*
 * Converts live game objects to flat serializable records and back. Each class here handles one
 * game type. Save copies plain values directly and turns enums into ints. It turns asset
 * references into strings through GetRef or GetRefs_*, and nested saveable objects into ints
 * through SM().GetSaved or GetSavedObjects_*. It then stores the record with SM().SaveThis in that
 * type's SD() list and writes the returned int into the source's savedIndex. Load reverses this.
 * It fills the object it is given, or a new one, and resolves each int against the matching SD()
 * list before setting loaded and isLoaded. The isSaved and isLoaded checks make repeat calls on
 * the same object or record return at once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using System.Linq;

namespace OobSave
{
    /// <summary>
    /// Record for a MetaManager: name, file date, scene, position and rotation, index, scenario and
    /// version. The Serializable attribute, like the one on every record here, lets the record be
    /// written by runtime serializers.
    /// </summary>
    [System.Serializable]
    public class MetaManager_Save : SaveyDavey
    {
        public string gameName;
        public long saveFileDate;
        /// <summary>
        /// Holds the scene enum as its int value. Load casts it back to SceneTag, so renumbering
        /// that enum changes which scene an old save restores.
        /// </summary>
        public int lastKnownScene;
        public Vector3 lastKnownPosition;
        public Quaternion lastKnownRotation;
        public int saveIndex;
        /// <summary>
        /// Holds the string that GetRef produced for the scenario object, not the object itself.
        /// Load turns it back with LoadRef.
        /// </summary>
        public string currentScenario;
        public string versionSavedOn;
        public Color test;
        /// <summary>
        /// Returns without changes when the source is already flagged as saved. A source that is
        /// not a MetaManager makes the cast yield null, and the first field read then throws.
        /// </summary>
        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            MetaManager castedSource = source as MetaManager;

            gameName = castedSource.gameName;
            saveFileDate = castedSource.saveFileDate;
            lastKnownScene = (int)castedSource.lastKnownScene;
            lastKnownPosition = castedSource.lastKnownPosition;
            lastKnownRotation = castedSource.lastKnownRotation;
            saveIndex = castedSource.saveIndex;
            currentScenario = GetRef(castedSource.currentScenario);
            versionSavedOn = castedSource.versionSavedOn;
            test = castedSource.test;
            // Runs only after every field is filled, so the stored record is complete. The
            // returned int goes onto the live source, which ties that object to this record's slot
            // in the list.
            castedSource.savedIndex = SM().SaveThis(SD().listOfMetaManager, this);
            SM().LogSavedFile(source);
        }
        /// <summary>
        /// Fills d when it is a MetaManager. Otherwise it builds a new component. Setting loaded
        /// and isLoaded last means an exception partway leaves the record unloaded, so a later call
        /// tries again.
        /// </summary>
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            MetaManager casted = d as MetaManager;

            if (casted == null)
                casted = new GameObject().AddComponent<MetaManager>();

            casted.gameName = gameName;
            casted.saveFileDate = saveFileDate;
            casted.lastKnownScene = (SceneTag)lastKnownScene;
            casted.lastKnownPosition = lastKnownPosition;
            casted.lastKnownRotation = lastKnownRotation;
            casted.saveIndex = saveIndex;
            // A direct cast, so a string that resolves to an object of another type throws
            // InvalidCastException instead of yielding null.
            casted.currentScenario = (StartingScenario)LoadRef(currentScenario);
            casted.versionSavedOn = versionSavedOn;
            casted.test = test;
            loaded = casted;
            isLoaded = true;
        }
    }
    /// <summary>
    /// Record for one item entry: the item as a reference string and its count.
    /// </summary>
    [System.Serializable]
    public class ItemLibraryItemAndAmount_Save : SaveyDavey
    {
        public string itm;
        public int amount;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            ItemLibrary.ItemAndAmount castedSource = source as ItemLibrary.ItemAndAmount;

            itm = GetRef(castedSource.itm);
            amount = castedSource.amount;
            castedSource.savedIndex = SM().SaveThis(SD().listOfItemLibraryItemAndAmount, this);
            SM().LogSavedFile(source);
        }
        /// <summary>
        /// A null or wrong-type d gives a fresh ItemAndAmount built with a plain constructor. The
        /// item comes back through LoadRef and must resolve to a CollectableItem or the cast
        /// throws.
        /// </summary>
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            ItemLibrary.ItemAndAmount casted = d as ItemLibrary.ItemAndAmount;

            if (casted == null)
                casted = new ItemLibrary.ItemAndAmount();

            casted.itm = (CollectableItem)LoadRef(itm);
            casted.amount = amount;
            loaded = casted;
            isLoaded = true;
        }
    }
    /// <summary>
    /// Record for a group of item entries. The entries themselves are kept as ints, not copied
    /// inline.
    /// </summary>
    [System.Serializable]
    public class ItemLibraryItemAndAmountGroup_Save : SaveyDavey
    {
        public int[] items;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            ItemLibrary.ItemAndAmountGroup castedSource = source as ItemLibrary.ItemAndAmountGroup;

            // Converts the source's item array into ints with SM(). On Load those ints are
            // resolved against SD().listOfItemLibraryItemAndAmount, so both sides name that same
            // list.
            items = SM().GetSavedObjects_FromArray<ItemLibrary.ItemAndAmount>(castedSource.items);
            castedSource.savedIndex = SM().SaveThis(SD().listOfItemLibraryItemAndAmountGroup, this);
            SM().LogSavedFile(source);
        }
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            ItemLibrary.ItemAndAmountGroup casted = d as ItemLibrary.ItemAndAmountGroup;

            if (casted == null)
                casted = new ItemLibrary.ItemAndAmountGroup();

            // Resolves the saved ints against listOfItemLibraryItemAndAmount and rebuilds an array
            // of entries, with ItemLibraryItemAndAmount_Save passed as the record type stored
            // there.
            casted.items = SM().GetLoadedObjects_ToArray<ItemLibrary.ItemAndAmount, ItemLibraryItemAndAmount_Save>(items, SD().listOfItemLibraryItemAndAmount);
            loaded = casted;
            isLoaded = true;
        }
    }
    /// <summary>
    /// Record for the player's inventory manager. It covers level and XP, money, appearance,
    /// recipes, energy, watering can, several containers, mail, deposits, effect slots and sparkle
    /// points.
    /// </summary>
    [System.Serializable]
    public class InventoryManager_Save : SaveyDavey
    {
        public bool newFurnitureAlert;
        public bool newClothingAlert;
        public int playerLevel;
        public int playerXP;
        /// <summary>
        /// The int that SM().GetSaved returned for the player's BattleMoveSet. Load resolves it
        /// against listOfBattleMoveSet.
        /// </summary>
        public int playerMoveSet;
        public int selectedItem;
        public int money;
        /// <summary>
        /// Like the clubhouse token, furniture and decor fields below, this holds an int for an
        /// InventoryContainer. All four resolve against the same listOfInventoryContainer on Load.
        /// </summary>
        public int playerInventory;
        /// <summary>
        /// Reference strings from GetRefs_FromList. Load rebuilds a List of WearableItem from them
        /// with LoadRefs_ToList.
        /// </summary>
        public string[] wornItems;
        public int playerSkinIndex;
        public string hair;
        public string facialHair;
        public int hairColor;
        public int eyebrowColour;
        public int facialHairColour;
        public string[] otugs;
        public int playerClub;
        public string[] unlockedRecipes;
        public float stamina;
        public float currentPlayerEnergy;
        public bool exhausted;
        public int timeSinceSlept;
        public string playerName;
        public int clubhouseTokenInventory;
        public int wateringCanLevel;
        public int water_fillLevel;
        public int furnitureInventory;
        public int decorInventory;
        public string[] clothingInventory;
        public int playerCharacterProperties;
        /// <summary>
        /// Ints for the SentMail list, resolved against listOfSentMail on Load.
        /// </summary>
        public int[] mail2;
        /// <summary>
        /// Plain strings copied from the source list. A null array means the source list was null.
        /// </summary>
        public string[] depositIDs;
        public int[] deposits;
        public int[] playerEffectSlots;
        /// <summary>
        /// Stored as the InventoryCell value itself, not as an int into a list, so it is written
        /// inside this record.
        /// </summary>
        public InventoryCell sparklePoints;
        /// <summary>
        /// Copies each member in the same order as the fields are declared. Single nested objects
        /// go through SM().GetSaved, lists and arrays of nested objects through
        /// GetSavedObjects_FromList or _FromArray, and asset lists through GetRefs_FromList.
        /// </summary>
        public override void Save(SaveableClass source)
        {
            // A null source throws here. The exception is logged, and execution carries on into
            // the next block, where the cast result is null and the first field read throws again.
            // That second exception is logged and passed on to the caller.
            try
            {
                if (source.isSaved)
                    return;
            }
            catch (Exception er)
            {
                Debug.LogError("Save error (source): " + er);
            }

            try
            {
                // Any exception while copying fields skips SaveThis below. The record is then
                // never stored, and the source keeps its old savedIndex. The exception is logged
                // and rethrown to the caller.
                InventoryManager castedSource = source as InventoryManager;

                newFurnitureAlert = castedSource.newFurnitureAlert;
                newClothingAlert = castedSource.newClothingAlert;
                playerLevel = castedSource.playerLevel;
                playerXP = castedSource.playerXP;
                // Returns an int for the move set, which Load later resolves against
                // listOfBattleMoveSet.
                playerMoveSet = SM().GetSaved(castedSource.playerMoveSet);
                selectedItem = castedSource.selectedItem;
                money = castedSource.money;
                playerInventory = SM().GetSaved(castedSource.playerInventory);
                wornItems = GetRefs_FromList<WearableItem>(castedSource.wornItems);
                playerSkinIndex = castedSource.playerSkinIndex;
                hair = GetRef(castedSource.hair);
                facialHair = GetRef(castedSource.facialHair);
                hairColor = castedSource.hairColor;
                eyebrowColour = castedSource.eyebrowColour;
                facialHairColour = castedSource.facialHairColour;
                otugs = GetRefs_FromList<OtugItem>(castedSource.otugs);
                // The Clubhouse enum is stored as its int value and cast back on Load.
                playerClub = (int)castedSource.playerClub;
                unlockedRecipes = GetRefs_FromList<CraftingRecipe>(castedSource.unlockedRecipes);
                stamina = castedSource.stamina;
                currentPlayerEnergy = castedSource.currentPlayerEnergy;
                exhausted = castedSource.exhausted;
                timeSinceSlept = castedSource.timeSinceSlept;
                playerName = castedSource.playerName;
                clubhouseTokenInventory = SM().GetSaved(castedSource.clubhouseTokenInventory);
                wateringCanLevel = castedSource.wateringCanLevel;
                water_fillLevel = castedSource.water_fillLevel;
                furnitureInventory = SM().GetSaved(castedSource.furnitureInventory);
                decorInventory = SM().GetSaved(castedSource.decorInventory);
                clothingInventory = GetRefs_FromList<WearableItem>(castedSource.clothingInventory);
                playerCharacterProperties = SM().GetSaved(castedSource.playerCharacterProperties);
                mail2 = SM().GetSavedObjects_FromList<SentMail>(castedSource.mail2);
                // A null list stays null and is not turned into an empty array. Load then leaves
                // the target's list unchanged in that case.
                depositIDs = castedSource.depositIDs == null ? null : castedSource.depositIDs.ToArray();
                deposits = SM().GetSavedObjects_FromList<InventoryContainer>(castedSource.deposits);
                // playerEffectSlots is an array on the source, so the array form of the helper is
                // used. Load rebuilds an array from listOfHarvestedItemPlayerEffect.
                playerEffectSlots = SM().GetSavedObjects_FromArray<HarvestedItem.PlayerEffect>(castedSource.playerEffectSlots);
                // Assigned as it stands, with no conversion to an int.
                sparklePoints = castedSource.sparklePoints;
                // The inner try lets a store or log failure be reported separately from a
                // field-copy failure. A store or log failure is only logged.
                try
                {
                    castedSource.savedIndex = SM().SaveThis(SD().listOfInventoryManager, this);
                    SM().LogSavedFile(source);
                }
                catch (Exception er)
                {
                    Debug.LogError("Save error (end): " + er);
                }
            }
            catch (Exception er)
            {
                Debug.LogError("Save error: " + er);
                throw;
            }
        }
        /// <summary>
        /// Three nested try blocks. The outer one logs failures in finding or creating the target.
        /// The middle one logs field-copy failures and carries on, so fields after the failing line
        /// keep their previous values. The last one sets the loaded state and calls OnLoad. No
        /// exception leaves this method. For example, if resolving playerInventory throws,
        /// wornItems and everything after it are skipped, yet the object is still marked loaded and
        /// OnLoad still runs.
        /// </summary>
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            try
            {
                InventoryManager casted = d as InventoryManager;

                if (casted == null)
                    casted = new GameObject().AddComponent<InventoryManager>();

                try
                {
                    casted.newFurnitureAlert = newFurnitureAlert;
                    casted.newClothingAlert = newClothingAlert;
                    casted.playerLevel = playerLevel;
                    casted.playerXP = playerXP;
                    // Takes the int saved for the move set and returns the matching BattleMoveSet,
                    // using BattleMoveSet_Save as the record type stored in listOfBattleMoveSet.
                    casted.playerMoveSet = SM().GetLoadedObject<BattleMoveSet, BattleMoveSet_Save>(playerMoveSet, SD().listOfBattleMoveSet);
                    casted.selectedItem = selectedItem;
                    casted.money = money;
                    casted.playerInventory = SM().GetLoadedObject<InventoryContainer, InventoryContainer_Save>(playerInventory, SD().listOfInventoryContainer);
                    casted.wornItems = LoadRefs_ToList<WearableItem>(wornItems);
                    casted.playerSkinIndex = playerSkinIndex;
                    casted.hair = (HairMeshItem)LoadRef(hair);
                    casted.facialHair = (HairMeshItem)LoadRef(facialHair);
                    casted.hairColor = hairColor;
                    casted.eyebrowColour = eyebrowColour;
                    casted.facialHairColour = facialHairColour;
                    casted.otugs = LoadRefs_ToList<OtugItem>(otugs);
                    casted.playerClub = (Clubhouse)playerClub;
                    casted.unlockedRecipes = LoadRefs_ToList<CraftingRecipe>(unlockedRecipes);
                    casted.stamina = stamina;
                    casted.currentPlayerEnergy = currentPlayerEnergy;
                    casted.exhausted = exhausted;
                    casted.timeSinceSlept = timeSinceSlept;
                    casted.playerName = playerName;
                    casted.clubhouseTokenInventory = SM().GetLoadedObject<InventoryContainer, InventoryContainer_Save>(clubhouseTokenInventory, SD().listOfInventoryContainer);
                    casted.wateringCanLevel = wateringCanLevel;
                    casted.water_fillLevel = water_fillLevel;
                    casted.furnitureInventory = SM().GetLoadedObject<InventoryContainer, InventoryContainer_Save>(furnitureInventory, SD().listOfInventoryContainer);
                    casted.decorInventory = SM().GetLoadedObject<InventoryContainer, InventoryContainer_Save>(decorInventory, SD().listOfInventoryContainer);
                    casted.clothingInventory = LoadRefs_ToList<WearableItem>(clothingInventory);
                    casted.playerCharacterProperties = SM().GetLoadedObject<NumberLibrary.PlayerCharacterProperties, NumberLibraryPlayerCharacterProperties_Save>(playerCharacterProperties, SD().listOfNumberLibraryPlayerCharacterProperties);
                    casted.mail2 = SM().GetLoadedObjects_ToList<SentMail, SentMail_Save>(mail2, SD().listOfSentMail);
                    // When the record holds null, the target's depositIDs is left as it was
                    // instead of being cleared.
                    if (depositIDs != null)
                    {
                        // A new list replaces any existing one, so IDs already on the target are
                        // discarded, not merged.
                        casted.depositIDs = new System.Collections.Generic.List<string> { };
                        for (int i = 0; i < depositIDs.Length; i++)
                        {
                            casted.depositIDs.Add(depositIDs[i]);
                        }
                    }
                    casted.deposits = SM().GetLoadedObjects_ToList<InventoryContainer, InventoryContainer_Save>(deposits, SD().listOfInventoryContainer);
                    casted.playerEffectSlots = SM().GetLoadedObjects_ToArray<HarvestedItem.PlayerEffect, HarvestedItemPlayerEffect_Save>(playerEffectSlots, SD().listOfHarvestedItemPlayerEffect);
                    casted.sparklePoints = sparklePoints;
                }
                catch (Exception er)
                {
                    Debug.LogError("Load error (2): " + er);
                }

                // Assign the new loaded object
                try
                {
                    // The record is marked loaded before OnLoad runs, so an exception from OnLoad
                    // is only logged and does not cause a second load of this record.
                    loaded = casted;
                    isLoaded = true;

                    casted.OnLoad();
                }
                catch (Exception er)
                {
                    Debug.LogError("Load error (3): " + er);
                }
            }
            catch (Exception er)
            {
                Debug.LogError("Load error (1): " + er);
            }
        }
    }
    /// <summary>
    /// Record for a day and time pair. NPCStatus and QuestBoardQuest records refer to these by int
    /// in listOfOobletsTime.
    /// </summary>
    [System.Serializable]
    public class OobletsTime_Save : SaveyDavey
    {
        public int day;
        public int time;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            OobletsTime castedSource = source as OobletsTime;

            day = castedSource.day;
            time = castedSource.time;
            castedSource.savedIndex = SM().SaveThis(SD().listOfOobletsTime, this);
            SM().LogSavedFile(source);
        }
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            OobletsTime casted = d as OobletsTime;

            // Built with a plain constructor when no target of this type is given.
            if (casted == null)
                casted = new OobletsTime();

            casted.day = day;
            casted.time = time;
            loaded = casted;
            isLoaded = true;
        }
    }
    /// <summary>
    /// Record for the ooblet manager's player-owned list, deposited list, species history and two
    /// flags.
    /// </summary>
    [System.Serializable]
    public class OobletManager_Save : SaveyDavey
    {
        public bool oobletsAreImmortal;
        public bool disableCooldowns;
        public bool opponentsAlwaysSkip;
        public bool skipFatigue;
        public bool disableCriticalMissAndDodge;
        public bool playerWonLastBattle;
        /// <summary>
        /// Ints for PlayerOoblet objects, resolved against listOfPlayerOoblet on Load.
        /// </summary>
        public int[] playerOoblets;
        public int[] depositedOobletsInWildlands;
        /// <summary>
        /// Species enum values stored as ints, in the same order as the source list.
        /// </summary>
        public int[] wildlandsHistory;
        public bool rehomeIntroductionOccured;
        public bool wildlandsUIOpened;

        /// <summary>
        /// Same layout as the InventoryManager save. The final catch here logs without rethrowing,
        /// so a field-copy failure returns normally to the caller and the record is not stored.
        /// </summary>
        public override void Save(SaveableClass source)
        {
            try
            {
                if (source.isSaved)
                    return;
            }
            catch (Exception er)
            {
                Debug.LogError("Save error (source): " + er);
            }

            try
            {
                OobletManager castedSource = source as OobletManager;

                playerWonLastBattle = castedSource.playerWonLastBattle;
                playerOoblets = SM().GetSavedObjects_FromList<PlayerOoblet>(castedSource.playerOoblets);
                depositedOobletsInWildlands = SM().GetSavedObjects_FromList<OobletStats>(castedSource.depositedOobletsInWildlands);
                // A null source list gives an empty array, not null. For example, a history of
                // three species gives an int array of length 3, filled by the loop below.
                wildlandsHistory = castedSource.wildlandsHistory == null ? new int[0] : new int[castedSource.wildlandsHistory.Count];
                for (int i = 0; i < wildlandsHistory.Length; i++)
                {
                    wildlandsHistory[i] = (int)castedSource.wildlandsHistory[i];
                }
                rehomeIntroductionOccured = castedSource.rehomeIntroductionOccured;
                wildlandsUIOpened = castedSource.wildlandsUIOpened;
                try
                {
                    castedSource.savedIndex = SM().SaveThis(SD().listOfOobletManager, this);
                    SM().LogSavedFile(source);
                }
                catch (Exception er)
                {
                    Debug.LogError("Save error (end): " + er);
                }
            }
            catch (Exception er)
            {
                Debug.LogError("Save error: " + er);
            }
        }
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            try
            {
                OobletManager casted = d as OobletManager;

                if (casted == null)
                    casted = new GameObject().AddComponent<OobletManager>();

                try
                {
                    casted.playerWonLastBattle = playerWonLastBattle;
                    casted.playerOoblets = SM().GetLoadedObjects_ToList<PlayerOoblet, PlayerOoblet_Save>(playerOoblets, SD().listOfPlayerOoblet);
                    casted.depositedOobletsInWildlands = SM().GetLoadedObjects_ToList<OobletStats, OobletStats_Save>(depositedOobletsInWildlands, SD().listOfOobletStats);
                    // Always starts a new list. A null array and an empty array both end as an
                    // empty list.
                    casted.wildlandsHistory = new System.Collections.Generic.List<OobletSpecies> { };

                    // Guards against a null array, which can only come from a record not written
                    // by Save, because Save never stores null here.
                    for (int i = 0; i < (wildlandsHistory == null ? 0 : wildlandsHistory.Length); i++)
                    {
                        casted.wildlandsHistory.Add((OobletSpecies)wildlandsHistory[i]);
                    }

                    casted.rehomeIntroductionOccured = rehomeIntroductionOccured;
                    casted.wildlandsUIOpened = wildlandsUIOpened;
                }
                catch (Exception er)
                {
                    Debug.LogError("Load error (2): " + er);
                }

                // Assign the new loaded object
                try
                {
                    loaded = casted;
                    isLoaded = true;

                    // Runs only after loaded and isLoaded are set, so a failure inside it is
                    // logged and the record stays loaded.
                    casted.OnLoad();
                }
                catch (Exception er)
                {
                    Debug.LogError("Load error (3): " + er);
                }
            }
            catch (Exception er)
            {
                Debug.LogError("Load error (1): " + er);
            }
        }
    }
    /// <summary>
    /// Record for a player ooblet, holding its stats as an int into listOfOobletStats.
    /// </summary>
    [System.Serializable]
    public class PlayerOoblet_Save : SaveyDavey
    {
        public int stats;
        public int happiness;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            PlayerOoblet castedSource = source as PlayerOoblet;

            // Converts the nested OobletStats to an int through SM().GetSaved.
            stats = SM().GetSaved(castedSource.stats);
            castedSource.savedIndex = SM().SaveThis(SD().listOfPlayerOoblet, this);
            SM().LogSavedFile(source);
        }
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            PlayerOoblet casted = d as PlayerOoblet;

            if (casted == null)
                casted = new PlayerOoblet();

            // Resolves the int against listOfOobletStats, with OobletStats_Save as the record
            // type, and assigns the result to the new or given PlayerOoblet.
            casted.stats = SM().GetLoadedObject<OobletStats, OobletStats_Save>(stats, SD().listOfOobletStats);
            loaded = casted;
            isLoaded = true;
        }
    }
    /// <summary>
    /// Record for an ooblet's stats: species reference, level and XP, move set, flags, rarity and
    /// status, nickname, accessories, work done, size state and object name.
    /// </summary>
    [System.Serializable]
    public class OobletStats_Save : SaveyDavey
    {
        public bool hasBeenInstanced;
        public string oobletType;
        public int level;
        public int XP;
        public int moveSet;
        public bool dead;
        public int rarity;
        public int status;
        public string nickName;
        public string[] accessories;
        /// <summary>
        /// Holds the array taken from the source. The record and the source share one array until
        /// the record is serialized.
        /// </summary>
        public int[] workDone;
        public int embiggened_state;
        public string name;

        public override void Save(SaveableClass source)
        {
            try
            {
                if (source.isSaved)
                    return;
            }
            catch (Exception er)
            {
                Debug.LogError("Save error (source): " + er);
            }

            try
            {
                OobletStats castedSource = source as OobletStats;

                hasBeenInstanced = castedSource.hasBeenInstanced;
                // The species object becomes a string through GetRef. Load expects it to resolve
                // to OobletSpeciesData.
                oobletType = GetRef(castedSource.oobletType);
                level = castedSource.level;
                XP = castedSource.XP;
                moveSet = SM().GetSaved(castedSource.moveSet);
                dead = castedSource.dead;
                // Rarity and status enums stored as ints. Load casts them back to the same enum
                // types.
                rarity = (int)castedSource.rarity;
                status = (int)castedSource.status;
                nickName = castedSource.nickName;
                accessories = GetRefs_FromList<OobletAccessory>(castedSource.accessories);
                workDone = castedSource.workDone;
                embiggened_state = castedSource.embiggened_state;
                name = castedSource.name;
                try
                {
                    castedSource.savedIndex = SM().SaveThis(SD().listOfOobletStats, this);
                    SM().LogSavedFile(source);
                }
                catch (Exception er)
                {
                    Debug.LogError("Save error (end): " + er);
                }
            }
            catch (Exception er)
            {
                // Logs without rethrowing, like OobletManager_Save, so the caller continues even
                // when the record was never stored.
                Debug.LogError("Save error: " + er);
            }
        }
        /// <summary>
        /// Same three-part error handling as the InventoryManager load: field failures are logged,
        /// and the object is still marked loaded and given OnLoad.
        /// </summary>
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            try
            {
                OobletStats casted = d as OobletStats;

                if (casted == null)
                {
                    // OobletStats is created through ScriptableObject.CreateInstance instead of a
                    // constructor. The name is set at once, so the instance has its saved name
                    // even if a later field assignment throws.
                    casted = ScriptableObject.CreateInstance<OobletStats>();
                    casted.name = name;
                }

                try
                {
                    casted.hasBeenInstanced = hasBeenInstanced;
                    casted.oobletType = (OobletSpeciesData)LoadRef(oobletType);
                    casted.level = level;
                    casted.XP = XP;
                    casted.moveSet = SM().GetLoadedObject<BattleMoveSet, BattleMoveSet_Save>(moveSet, SD().listOfBattleMoveSet);
                    casted.dead = dead;
                    casted.rarity = (OobletSpeciesData.SpeciesVariation.Rarity)rarity;
                    casted.status = (OobletStats.Status)status;
                    casted.nickName = nickName;
                    casted.accessories = LoadRefs_ToList<OobletAccessory>(accessories);
                    // Assigns the record's own array, so the loaded object and this record share
                    // one array.
                    casted.workDone = workDone;
                    casted.embiggened_state = embiggened_state;
                    // Sets the name again so a target passed in through d also receives the saved
                    // name.
                    casted.name = name;
                }
                catch (Exception er)
                {
                    Debug.LogError("Load error (2): " + er);
                }

                // Assign the new loaded object
                try
                {
                    loaded = casted;
                    isLoaded = true;

                    casted.OnLoad();
                }
                catch (Exception er)
                {
                    Debug.LogError("Load error (3): " + er);
                }
            }
            catch (Exception er)
            {
                Debug.LogError("Load error (1): " + er);
            }
        }
    }
    /// <summary>
    /// Record for an NPC's state. It covers identity, friendship, dialogue and story progress,
    /// scene, schedule, stickers, the item it wants and the object name.
    /// </summary>
    [System.Serializable]
    public class NPCStatus_Save : SaveyDavey
    {
        public int npc;
        public int friendshipPoints;
        public bool met;
        public string overridenPrimaryDialogue;
        public bool canDanceBarn;
        public bool dailyoDoneToday;
        /// <summary>
        /// This field and the next hold ints for OobletsTime objects, both resolved against
        /// listOfOobletsTime on Load.
        /// </summary>
        public int lastTimeSpokenTo_logged;
        public int lastTimeSpokenTo;
        public string[] storyProgress;
        public int[] dialogueStatuses;
        public int currentScene;
        public int dialogueRunningMode;
        public string currentSchedule;
        public int[] stickers;
        public bool disableFollowBabies;
        public string hanker;
        public bool hankerRecieved;
        public string name;

        /// <summary>
        /// No try blocks here, so any exception, including one from a null or wrong-type source,
        /// goes straight to the caller and the record is not stored.
        /// </summary>
        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            NPCStatus castedSource = source as NPCStatus;

            npc = (int)castedSource.npc;
            friendshipPoints = castedSource.friendshipPoints;
            met = castedSource.met;
            overridenPrimaryDialogue = GetRef(castedSource.overridenPrimaryDialogue);
            canDanceBarn = castedSource.canDanceBarn;
            dailyoDoneToday = castedSource.dailyoDoneToday;
            lastTimeSpokenTo_logged = SM().GetSaved(castedSource.lastTimeSpokenTo_logged);
            lastTimeSpokenTo = SM().GetSaved(castedSource.lastTimeSpokenTo);
            // Null stays null. A list is copied into a new array, so later changes to the source
            // list do not reach this record.
            storyProgress = castedSource.storyProgress == null ? null : castedSource.storyProgress.ToArray();
            // The array form is used because dialogueStatuses is an array on the source. Load
            // rebuilds it from listOfDialogueHandlerDialogueStatus.
            dialogueStatuses = SM().GetSavedObjects_FromArray<DialogueHandler.DialogueStatus>(castedSource.dialogueStatuses);
            currentScene = (int)castedSource.currentScene;
            dialogueRunningMode = (int)castedSource.dialogueRunningMode;
            // This field and hanker become reference strings. Load expects them to resolve to
            // NPCSchedule and CollectableItem.
            currentSchedule = GetRef(castedSource.currentSchedule);
            stickers = castedSource.stickers;
            disableFollowBabies = castedSource.disableFollowBabies;
            hanker = GetRef(castedSource.hanker);
            hankerRecieved = castedSource.hankerRecieved;
            name = castedSource.name;
            castedSource.savedIndex = SM().SaveThis(SD().listOfNPCStatus, this);
            SM().LogSavedFile(source);
        }
        /// <summary>
        /// Creates an NPCStatus through ScriptableObject.CreateInstance when no target is given,
        /// then sets every field in declaration order. With no error handling, any failed cast or
        /// lookup throws before loaded and isLoaded are set.
        /// </summary>
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            NPCStatus casted = d as NPCStatus;

            if (casted == null)
            {
                casted = ScriptableObject.CreateInstance<NPCStatus>();
                casted.name = name;
            }

            casted.npc = (NPCName)npc;
            casted.friendshipPoints = friendshipPoints;
            casted.met = met;
            casted.overridenPrimaryDialogue = (DialogueGroup)LoadRef(overridenPrimaryDialogue);
            casted.canDanceBarn = canDanceBarn;
            casted.dailyoDoneToday = dailyoDoneToday;
            casted.lastTimeSpokenTo_logged = SM().GetLoadedObject<OobletsTime, OobletsTime_Save>(lastTimeSpokenTo_logged, SD().listOfOobletsTime);
            casted.lastTimeSpokenTo = SM().GetLoadedObject<OobletsTime, OobletsTime_Save>(lastTimeSpokenTo, SD().listOfOobletsTime);
            // A null array leaves the target's storyProgress unchanged. Otherwise a new list holds
            // the strings in saved order.
            if (storyProgress != null)
            {
                casted.storyProgress = new System.Collections.Generic.List<string> { };
                for (int i = 0; i < storyProgress.Length; i++)
                {
                    casted.storyProgress.Add(storyProgress[i]);
                }
            }
            casted.dialogueStatuses = SM().GetLoadedObjects_ToArray<DialogueHandler.DialogueStatus, DialogueHandlerDialogueStatus_Save>(dialogueStatuses, SD().listOfDialogueHandlerDialogueStatus);
            casted.currentScene = (SceneTag)currentScene;
            casted.dialogueRunningMode = (NPCStatus.DialogueRunningMode)dialogueRunningMode;
            casted.currentSchedule = (NPCSchedule)LoadRef(currentSchedule);
            // The record's array is assigned directly, so the NPCStatus and this record share it.
            casted.stickers = stickers;
            casted.disableFollowBabies = disableFollowBabies;
            casted.hanker = (CollectableItem)LoadRef(hanker);
            casted.hankerRecieved = hankerRecieved;
            casted.name = name;
            loaded = casted;
            isLoaded = true;
        }
    }
    /// <summary>
    /// Record for the player character's properties. Every field is a plain value, so Save and Load
    /// copy each one directly.
    /// </summary>
    [System.Serializable]
    public class NumberLibraryPlayerCharacterProperties_Save : SaveyDavey
    {
        public int invSize;
        public int hotbarSize;
        public int energy;
        public int hotbarSizeModifier;
        public int invSizeModifier;
        public bool walkSpeedModifier1;
        public bool walkSpeedModifier2;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            NumberLibrary.PlayerCharacterProperties castedSource = source as NumberLibrary.PlayerCharacterProperties;

            invSize = castedSource.invSize;
            hotbarSize = castedSource.hotbarSize;
            energy = castedSource.energy;
            hotbarSizeModifier = castedSource.hotbarSizeModifier;
            invSizeModifier = castedSource.invSizeModifier;
            walkSpeedModifier1 = castedSource.walkSpeedModifier1;
            walkSpeedModifier2 = castedSource.walkSpeedModifier2;
            castedSource.savedIndex = SM().SaveThis(SD().listOfNumberLibraryPlayerCharacterProperties, this);
            SM().LogSavedFile(source);
        }
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            NumberLibrary.PlayerCharacterProperties casted = d as NumberLibrary.PlayerCharacterProperties;

            // Built with a plain constructor when no target of this type is given.
            if (casted == null)
                casted = new NumberLibrary.PlayerCharacterProperties();

            casted.invSize = invSize;
            casted.hotbarSize = hotbarSize;
            casted.energy = energy;
            casted.hotbarSizeModifier = hotbarSizeModifier;
            casted.invSizeModifier = invSizeModifier;
            casted.walkSpeedModifier1 = walkSpeedModifier1;
            casted.walkSpeedModifier2 = walkSpeedModifier2;
            loaded = casted;
            isLoaded = true;
        }
    }
    /// <summary>
    /// Record for a quest-board order: wanted items and amounts, acceptance, payment, linked quest
    /// status, requester, tier and expiry time.
    /// </summary>
    [System.Serializable]
    public class QuestBoardQuest_Save : SaveyDavey
    {
        public string[] wanted_itm;
        public int[] wanted_amt;
        public bool accepted;
        public int payment;
        public int generatedQuest;
        public string orderFrom;
        public int orderTier;
        public int expireTime;

        public override void Save(SaveableClass source)
        {
            if (source.isSaved)
                return;

            QuestBoardQuest castedSource = source as QuestBoardQuest;

            // Item references come from an array on the source, so the array helper is used.
            // Amounts are kept as the source's own int array.
            wanted_itm = GetRefs_FromArray<CollectableItem>(castedSource.wanted_itm);
            wanted_amt = castedSource.wanted_amt;
            accepted = castedSource.accepted;
            payment = castedSource.payment;
            // Ints for the linked QuestStatus and the expiry OobletsTime, resolved against
            // listOfQuestStatus and listOfOobletsTime on Load.
            generatedQuest = SM().GetSaved(castedSource.generatedQuest);
            orderFrom = castedSource.orderFrom;
            orderTier = castedSource.orderTier;
            expireTime = SM().GetSaved(castedSource.expireTime);
            castedSource.savedIndex = SM().SaveThis(SD().listOfQuestBoardQuest, this);
            SM().LogSavedFile(source);
        }
        public override void Load(SaveableClass d = null)
        {
            if (isLoaded)
                return;

            QuestBoardQuest casted = d as QuestBoardQuest;

            if (casted == null)
                casted = new QuestBoardQuest();

            // Rebuilds an array of CollectableItem from the saved strings in their saved order.
            casted.wanted_itm = LoadRefs_ToArray<CollectableItem>(wanted_itm);
            casted.wanted_amt = wanted_amt;
            casted.accepted = accepted;
            casted.payment = payment;
            casted.generatedQuest = SM().GetLoadedObject<QuestStatus, QuestStatus_Save>(generatedQuest, SD().listOfQuestStatus);
            casted.orderFrom = orderFrom;
            casted.orderTier = orderTier;
            casted.expireTime = SM().GetLoadedObject<OobletsTime, OobletsTime_Save>(expireTime, SD().listOfOobletsTime);
            loaded = casted;
            isLoaded = true;
        }
    }
}
