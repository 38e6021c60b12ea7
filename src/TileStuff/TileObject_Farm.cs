/*
 * Holds the state of one farm tile: tilling, a wetness counter, crop growth, wilting, freezing and
 * harvesting. Player input goes through DetermineAction, which looks at the held hotbar item and
 * subscribes a handler such as Till, UnTill, WaterInteraction, PlantSeed, Fertilize or Harvest to
 * the PlayerInteraction's completeAction, along with energy cost, animation and delays; the
 * handler runs when the interaction completes. Tick moves the time-based state forward by one step
 * per call, draining wetness, growing or wilting the crop, and starting or ending freezes.
 * Neighbouring tiles are looked up once through TileManager and cached, for the connected-tile
 * flood fill and for refreshing oobcoop bonuses after planting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TileStuff
{
    /// <summary>
    /// The fields marked NonSerialized are left out of serialization, so after a load
    /// neighborsCached is false and the neighbour cache is filled again on first use.
    /// </summary>
    [Serializable]
    public class TileObject_Farm : SaveableClass
    {
        //what it is
        public TileData tile; //the tiledata that calls the tileobject
        //data
        public bool tilled; // whether the farmland is tilled or not
        /// <summary>
        /// IsWet treats zero and above as wet. Tick subtracts one on every non-bonus tick, watering
        /// sets 1440 (or 5 from a sprinkler), and at -1440 or below the tile counts as super dry.
        /// </summary>
        public int wetness; // value that declares how wet the tile is | MORE THAN ZERO MEANS WET
        public bool cropPlanted; //is a crop planted on this tile?
        public bool cropWilted; //is the planted crop withering?
        public bool cropFrozen; //is the planted crop frozen?
        /// <summary>
        /// Warm sets this to 1 and each non-bonus Tick subtracts one, but ShouldBeFrozen needs it
        /// below zero. One Warm call therefore blocks freezing for the next two non-bonus ticks: 1,
        /// then 0, then -1 allows freezing.
        /// </summary>
        public int beingWarmed; //number of ticks being warmed
        /// <summary>
        /// Compared against crop.growTime. Each wet, weed-free Tick adds one, fertilizer adds 1440
        /// per unit, and CompleteHarvest lowers it again for crops that give more than one harvest.
        /// </summary>
        public int cropGrowthProgress; //how far along is the crop in growing to harvest?
        public int numberOfHarvests; //How many times have I harvested this crop?
        public CropData crop; //what crop is planted here?
        public OobletSpeciesData.SpeciesVariation.Rarity rarityIfOoblet; // if the crop creates an ooblet, this keeps track of how rare it should be
        /// <summary>
        /// Set to 360 when a crop wilts and to 120 on every tick that freezes it. Tick only counts
        /// it down while Recovering is true.
        /// </summary>
        public int cropRecoveryTimer; // ticks left before a wilted or frozen crop recovers
        /// <summary>
        /// FetchHeaders reads this as a whole-number percentage that shortens the displayed
        /// remaining time: a value of 25 multiplies it by 0.75.
        /// </summary>
        public int bonus; //farm:  maximum percentage of growtime a crop can save after all the bonuses are applied
        public bool ignoreOobletBonus; // if this is true, the effects of an oobcoop we're on don't work
        /// <summary>
        /// Set by an antifreeze item in Fertilize. It stops ShouldBeFrozen from returning true, and
        /// it makes CanAntifreeze return -2 so the item can't be applied twice.
        /// </summary>
        public bool antiFreeze; // when true, the tile does not freeze
        /// <summary>
        /// Lazy cache of the eight surrounding tiles, filled by CacheNeighbors on the first call to
        /// any accessor below.
        /// </summary>
        [NonSerialized] bool neighborsCached;
        [NonSerialized] TileData rightNeighbor;
        [NonSerialized] TileData leftNeighbor;
        [NonSerialized] TileData forwardNeighbor;
        [NonSerialized] TileData backNeighbor;
        [NonSerialized] TileData frontRightNeighbor;
        [NonSerialized] TileData frontLeftNeighbor;
        [NonSerialized] TileData backRightNeighbor;
        [NonSerialized] TileData backLeftNeighbor;
        /// <summary>
        /// Order is right, left, forward, back, then the four diagonals. Entries may be null where
        /// FindTile finds nothing, so callers null-check them.
        /// </summary>
        TileData[] allNeighbours;
        TileData RightNeighbour()
        {
            CacheNeighbors();
            return rightNeighbor;
        }
        TileData LeftNeighbour()
        {
            CacheNeighbors();
            return leftNeighbor;
        }
        TileData ForwardNeighbour()
        {
            CacheNeighbors();
            return forwardNeighbor;
        }
        TileData BackNeighbour()
        {
            CacheNeighbors();
            return backNeighbor;
        }
        TileData FrontRightNeighbour()
        {
            CacheNeighbors();
            return frontRightNeighbor;
        }
        TileData FrontLeftNeighbour()
        {
            CacheNeighbors();
            return frontLeftNeighbor;
        }
        TileData BackRightNeighbour()
        {
            CacheNeighbors();
            return backRightNeighbor;
        }
        TileData BackLeftNeighbour()
        {
            CacheNeighbors();
            return backLeftNeighbor;
        }
        TileData[] GetNeighbours()
        {
            CacheNeighbors();
            return allNeighbours;
        }
        /// <summary>
        /// Looks up the four orthogonal and four diagonal positions one unit away on the x/z plane.
        /// Nothing in this class clears neighborsCached, so the lookups run once per instance.
        /// </summary>
        void CacheNeighbors()
        {
            if (neighborsCached) return;
            rightNeighbor = TileManager.I().FindTile(tile.scene, tile.position + Vector3.right);
            leftNeighbor = TileManager.I().FindTile(tile.scene, tile.position + Vector3.left);
            forwardNeighbor = TileManager.I().FindTile(tile.scene, tile.position + Vector3.forward);
            backNeighbor = TileManager.I().FindTile(tile.scene, tile.position + Vector3.back);
            frontRightNeighbor = TileManager.I().FindTile(tile.scene, tile.position + Vector3.right + Vector3.forward);
            frontLeftNeighbor = TileManager.I().FindTile(tile.scene, tile.position + Vector3.left + Vector3.forward);
            backRightNeighbor = TileManager.I().FindTile(tile.scene, tile.position + Vector3.right + Vector3.back);
            backLeftNeighbor = TileManager.I().FindTile(tile.scene, tile.position + Vector3.left + Vector3.back);

            allNeighbours = new TileData[8] { rightNeighbor, leftNeighbor, forwardNeighbor, backNeighbor, frontRightNeighbor, frontLeftNeighbor, backRightNeighbor, backLeftNeighbor };
            neighborsCached = true;
        }
        public void CalculateBonus()
        {
        }
        /// <summary>
        /// Counts the tilled tiles reachable through orthogonal steps. This tile is counted only if
        /// the search reaches it again through a neighbour. An isolated tilled tile gives 0; two
        /// adjacent tilled tiles A and B give 2, because A adds B and B's search then adds A.
        /// </summary>
        int NumberOfConnectedTiles()
        {
            List<IntVector3> listChecked = new List<IntVector3>();
            List<IntVector3> tilledTiles = new List<IntVector3>();
            GetAllConnectedTiles(listChecked, tilledTiles);
            return tilledTiles.Count;
        }
        /// <summary>
        /// Depth-first flood fill over the four orthogonal neighbours, shared across the recursion
        /// through the two lists. A position goes into tilesLookedAt before it is tested, so each
        /// tile is examined at most once and the recursion ends. Recursion depth grows with the
        /// size of the connected patch.
        /// </summary>
        public void GetAllConnectedTiles(List<IntVector3> tilesLookedAt, List<IntVector3> tilesTilled)
        {
            TileData[] neighbours = new TileData[4] { LeftNeighbour(), RightNeighbour(), ForwardNeighbour(), BackNeighbour() };
            for (int i = 0; i < neighbours.Length; i++)
            {
                if (neighbours[i] != null)
                {
                    IntVector3 thisPos = new IntVector3(neighbours[i].position);
                    if (!tilesLookedAt.Contains(thisPos))
                    {

                        tilesLookedAt.Add(thisPos);
                        // An untilled neighbour is still recorded as looked at, so other branches
                        // won't test it again.
                        if (!tilesTilled.Contains(thisPos) && NeighbourTilled(neighbours[i]))
                        {
                            tilesTilled.Add(thisPos);
                            neighbours[i].FarmData().GetAllConnectedTiles(tilesLookedAt, tilesTilled);
                        }
                    }
                }


            }
        }
        /// <summary>
        /// Tiles with empty status return false before FarmData() is read.
        /// </summary>
        bool NeighbourTilled(TileData tile) // returns false if theres a null tile or untilled farm tile, returns true if we have a tilled farm tile
        {
            if (tile == null) return false;
            if (tile.status == TileStatus.empty) return false;
            return tile.FarmData().tilled;
        }
        /// <summary>
        /// Edge tiles with a missing neighbour count as having an untilled neighbour, because
        /// NeighbourTilled returns false for null.
        /// </summary>
        bool OneNeighbourUntilled()
        {
            if (!NeighbourTilled(RightNeighbour()) ||
                !NeighbourTilled(ForwardNeighbour()) ||
                !NeighbourTilled(LeftNeighbour()) ||
                !NeighbourTilled(BackNeighbour()))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only prepares the interaction: Till runs later through completeAction. When the global
        /// till toggle is off or an ooblet job is on the tile, only a refusal handler is attached
        /// and no energy cost, animation or delay is set.
        /// </summary>
        public void HoeAction(PlayerInteraction i)
        {
            if (!SystemToggle.Get().till)
            {
                i.completeAction += CantTill;
                return;
            }
            if (OobletJobHandler.TileHasJob(tile))
            {
                i.completeAction += TileData.CantInteract_Job;
                return;
            }
            i.completeAction += Till;
            i.energyCost = JobLibrary.Get().energyCost_hoe;
            i.useTool = true;
            i.audioSequence = AudioLibrary.Get().hoeingSound;
            i.animationTag = "hoeing_pull";
            i.SetDelay(JobLibrary.Get().hoeDuration);
            i.SetEndDelay(JobLibrary.Get().hoeDuration2);
        }
        public void ValidateUnTill(PlayerInteraction i)
        {
            // UnTill is attached to the dialog's action through the parameterless overload, which
            // matches that delegate's shape.
            UIManager.I().GetPanel<UI_ConfirmationDialog>().Init("Tilling this land will remove the growing crop here, are you sure you want to do this?");
            UI_ConfirmationDialog.instance.action += UnTill;
        }
        public void CantUntill(PlayerInteraction i)
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("There's an ooblet growing here!", -1, false, true);
        }
        /// <summary>
        /// A growing ooblet bulb can never be dug up, any other crop first goes through
        /// ValidateUnTill, and only a tilled tile with no crop untills directly, with the full hoe
        /// cost and animation.
        /// </summary>
        public void UnTillAction(PlayerInteraction i)
        {
            if (cropPlanted && crop.cropTag == WorldItemManager.CropTag.oobletBulb)
            {
                i.completeAction += CantUntill;
                return;
            }
            if (cropPlanted)
            {
                i.completeAction += ValidateUnTill;
                return;
            }
            i.completeAction += UnTill;
            i.energyCost = JobLibrary.Get().energyCost_hoe;
            i.useTool = true;
            i.animationTag = "hoeing_pull";
            i.audioSequence = AudioLibrary.Get().hoeingSound;
            i.SetDelay(JobLibrary.Get().hoeDuration);
            i.SetEndDelay(JobLibrary.Get().hoeDuration2);
        }
        bool WiltedOrFrozen()
        {
            return cropWilted || cropFrozen;
        }
        /// <summary>
        /// Returns the meter style, the crop's display name and a status text, or an empty array
        /// when nothing is planted. When the crop is wet and healthy, the status is the remaining
        /// days scaled by the bonus: with 4 grow days, progress 0.5 and bonus 20, the remaining
        /// time is 4 × 0.5 = 2, then 2 × 0.8 = 1.6.
        /// </summary>
        public string[] FetchHeaders()
        {
            if (cropPlanted)
            {
                string name = "";
                if (crop.cropTag == WorldItemManager.CropTag.oobletBulb)
                {
                    name = OobletLibrary.Get().GetOobletType(crop.associatedOoblet).visualName;
                }
                else name = FullItemLibrary.Get().GetCropItem(crop.cropTag).DisplayName(false);
                if (IsWet() && !WiltedOrFrozen())
                {
                    string s1 = "progressMeter_wet";
                    //get time to grow
                    float maxGrowthPoint = Mathf.Clamp(crop.GrowTimeInDays() * (1 - GetProgress()), 0, 10000);
                    float percentBonus = (float)bonus * 0.01f;
                    percentBonus = 1 - percentBonus;
                    string s2 = NumberLibrary.PrettyFloat(maxGrowthPoint * percentBonus);
                    return new string[3] { s1, name, s2 };
                }
                else
                {
                    if (WiltedOrFrozen())
                    {
                        // Recovering is checked before the plain labels, so a frozen crop on a day
                        // that no longer freezes shows MELTING instead of FROZEN.
                        if (Recovering())
                        {
                            return new string[3] { "progressMeter_dry", name, cropFrozen ? "MELTING" : "RECOVERING" };
                        }
                        else
                        {
                            if (cropWilted)
                            {
                                return new string[3] { "progressMeter_dry", name, "WILTED" };
                            }
                            if (cropFrozen)
                            {
                                return new string[3] { "progressMeter_dry", name, "FROZEN" };
                            }
                        }
                    }

                    // Also reached by a healthy crop whose tile has dried out.
                    return new string[3] { "progressMeter_dry", name, "DRY" };
                }
            }
            return new string[0];
        }
        /// <summary>
        /// The ratio is not clamped, so fertilizer can push it above 1. The float casts avoid
        /// integer division.
        /// </summary>
        public float GetProgress()
        {
            if (cropPlanted)
            {
                return (float)cropGrowthProgress / (float)crop.growTime;

            }
            return 0;
        }
        public void DetermineAction(PlayerInteraction i)
        {

            // Only the primary button is handled; other buttons attach nothing.
            if (i.btnPress == 0)
            {
                // A grown crop takes priority over whatever item is held.
                if (CropIsGrown())
                {
                    if (InventoryCanAcceptHavest())
                    {
                        i.completeAction += Harvest;
                        i.audioSequence = AudioLibrary.Get().harvestingSound;
                        i.energyCost = JobLibrary.Get().energyCost_harvest_farm;
                        i.animationTag = "harvesting";
                        i.SetDelay(0.4f);
                        return;
                    }
                    else
                    {
                        // Full ooblet capacity gets its own message; a full inventory for any
                        // other crop uses the generic pickup refusal.
                        if (crop.cropTag == WorldItemManager.CropTag.oobletBulb)
                        {
                            i.completeAction += NoRoom;
                            return;
                        }
                        i.completeAction += StaticPickup.CantGet;
                        return;
                    }
                }
                else
                {
                    if (i.hotbarItem == null)
                    {
                        i.NoAction();
                        return;
                    }
                    if (tilled && i.hotbarItem.ItemNameIs("hoe"))
                    {
                        // No return follows, so the item checks below still run against the same
                        // held item.
                        UnTillAction(i);
                    }
                    if (i.hotbarItem.ItemTagged(ItemTag.wateringCan))
                    {
                        if (!tilled)
                        {
                            i.NoAction();
                            return;
                        }
                        // Ten units is the amount WaterInteraction removes from the can, so a can
                        // holding fewer than that can't start watering.
                        if (InventoryManager.I().GetWateringCanLevel() >= 10)
                        {
                            i.energyCost = JobLibrary.Get().energyCost_water;
                            i.animationTag = "watering";
                            i.useTool = true;
                            i.audioSequence = AudioLibrary.Get().wateringSound;
                            i.completeAction += WaterInteraction;
                            i.SetDelay(JobLibrary.WCP().actionDelay);
                            i.SetEndDelay(JobLibrary.WCP().endActionDelay);
                            return;
                        }
                        else
                        {
                            i.animationTag = "noWater";
                            i.completeAction += NoWaterInteraction;
                            return;
                        }
                    }

                    if (i.hotbarItem.ItemTagged(ItemTag.fertilizer) || i.hotbarItem.ItemTagged(ItemTag.wetnessFertilizer))
                    {
                        // Both fertilizer kinds need a planted crop that isn't fully grown yet.
                        if (CanFertilize())
                        {
                            i.animationTag = "useFert";
                            i.completeAction += this.Fertilize;
                            i.audioSequence = AudioLibrary.Get().fertilizingSound;
                            return;
                        }
                        else
                        {
                            i.NoAction();
                            return;
                        }
                    }
                    if (i.hotbarItem.ItemTagged(ItemTag.antiFreeze))
                    {
                        // 0 means it can be applied, -1 means there is no crop or the crop is
                        // grown, and -2 means meltilizer is already on the tile.
                        int antifreezeReason = CanAntifreeze();
                        if (antifreezeReason == 0)
                        {
                            i.animationTag = "useFert";
                            i.completeAction += Meltilize;
                            i.audioSequence = AudioLibrary.Get().fertilizingSound;
                            return;
                        }
                        else
                        {
                            if (antifreezeReason == -1)
                            {
                                i.NoAction();
                                return;
                            }
                            if (antifreezeReason == -2)
                            {
                                i.completeAction += CantMeltilize;
                                return;
                            }
                        }
                    }
                    // Planting needs a tilled tile with no crop on it. PlantSeed checks the seed
                    // and tilling again when it runs.
                    if (i.hotbarItem.IsSeed())
                    {
                        if (!tilled)
                        {
                            i.NoAction();
                            return;
                        }
                        if (cropPlanted)
                        {
                            i.NoAction();
                            return;
                        }
                        i.completeAction += PlantSeed;
                        i.audioSequence = AudioLibrary.Get().plantingSound;
                        i.energyCost = JobLibrary.Get().energyCost_plant;
                        i.animationTag = "plant";
                        i.SetDelay(JobLibrary.Get().plantDuration2);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Only reached when CanAntifreeze returned -2. The weather decides which of the two lines
        /// the player thinks.
        /// </summary>
        void CantMeltilize(PlayerInteraction i)
        {
            if (GameManager.I().todayTag != GameManager.DayTag.snowy)
            {
                DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "It's not even cold today!", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
                return;
            }
            DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "There's already Meltilizer here!", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
        }
        void NoRoom(PlayerInteraction i)
        {
            DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "There isn't any space for more ooblets. I should build or upgrade some oobcoops!", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
        }
        /// <summary>
        /// An ooblet bulb is limited by the ooblet cap of 12 plus the coop slots: with 8 slots the
        /// cap is 20, and at 20 ooblets the harvest is refused. Other crops check for inventory
        /// room for one item.
        /// </summary>
        public bool InventoryCanAcceptHavest()
        {
            CollectableItem harvestItem;
            if (crop.cropTag == WorldItemManager.CropTag.oobletBulb)
            {
                int max = 12 + TileManager.I().NumberOfCoopSlots();
                return (OobletManager.I().playerOoblets.Count < max);
            }
            else harvestItem = FullItemLibrary.Get().GetCropItem(crop.cropTag);
            return InventoryManager.PlayerInv().CanAcceptItem(harvestItem, 1);
        }
        /// <summary>
        /// Sends the yield onto the ground at the tile instead of into the inventory, and needs no
        /// PlayerInteraction.
        /// </summary>
        public void Harvest_Drop()
        {

            HarvestCrop(null, true);
            CompleteHarvest();
        }
        /// <summary>
        /// An ooblet bulb becomes a level 1 ooblet, and any other crop goes to the player's
        /// inventory. CompleteHarvest then counts the harvest either way.
        /// </summary>
        public void Harvest(PlayerInteraction i)
        {
            if (crop.cropTag != WorldItemManager.CropTag.oobletBulb)
            {
                HarvestCrop(null);
            }
            else HarvestCreature(1);
            CompleteHarvest();
        }
        /// <summary>
        /// Spawns the ooblet at vOffset above the tile from the species' first default stats, using
        /// the rarity stored when the seed was planted. A HomeBuddy component is added to the
        /// spawned object before WorldItemManager replaces the plant.
        /// </summary>
        void HarvestCreature(int level)
        {
            Vector3 sp = tile.position + (Vector3.up * crop.vOffset);
            OobletSpecies creatureSpecies = crop.associatedOoblet;
            OobletStats creatureStats = OobletLibrary.Get().GetOobletType(creatureSpecies).defaultStats[0];
            PlayerOoblet baby = OobletManager.I().MakePlayerOoblet(creatureStats, true, false, rarityIfOoblet);
            baby.stats.level = level;
            HomeBuddy buddy = baby.stats.oobletType.SpawnOoblet(baby.stats, sp, Quaternion.identity).AddComponent<HomeBuddy>();
            Interactable.DefaultAll();
            WorldItemManager.I().HarvestCreature(buddy, crop.cropHarvestReplacementPrefab, sp);
            Stats.Statistics.I().LogAction(Stats.ActionType.raiseOoblet, 1);
            Stats.Statistics.I().LogAction_SpecificDetails(Stats.ActionType.raiseOoblet_specific, (int)creatureSpecies, 1);

            if (creatureStats.rarity == OobletSpeciesData.SpeciesVariation.Rarity.gleamy) Stats.Statistics.I().LogAction(Stats.ActionType.raiseOoblet_gleamy, 1);
        }
        public void CantTill(PlayerInteraction i)
        {
            DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "That's enough...", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
        }
        /// <summary>
        /// Every tile in the scene recalculates its bonus, because tilling changes neighbouring
        /// farm layouts. The optional parameter lets code call it without an interaction.
        /// </summary>
        public void Till(PlayerInteraction i = null)
        {                
            Stats.Statistics.I().LogAction(Stats.ActionType.tileTilled, 1);
            tilled = true;
            tile.status = TileStatus.farm;
            TileManager.I().EveryTileCalculateBonus(tile.scene);
            RefreshInteractor();
        }
        /// <summary>
        /// A wetness of -1 leaves the tile just below the wet threshold. Empty status makes
        /// NeighbourTilled report this tile as untilled without reading its data.
        /// </summary>
        public void UnTill(PlayerInteraction i)
        {
            tilled = false;
            wetness = -1;
            RemoveCrop();
            tile.status = TileStatus.empty;
            TileManager.I().EveryTileCalculateBonus(tile.scene);
            RefreshInteractor();

        }
        public void UnTill()
        {
            UnTill(null);
        }
        /// <summary>
        /// Ooblet bulbs return early, so they are neither harvested nor counted here.
        /// </summary>
        public void HarvestToContainer(InventoryContainer c)
        {
            if (crop.cropTag != WorldItemManager.CropTag.oobletBulb)
            {
                HarvestCrop(c);
            }
            else return;
            CompleteHarvest();
        }
        /// <summary>
        /// When the harvest count reaches the crop's limit the crop is removed. Otherwise progress
        /// drops back to growTime × recurringReturnToValue: with growTime 5760 and 0.75 it becomes
        /// 4320, so another 1440 growth steps are needed.
        /// </summary>
        void CompleteHarvest()
        {
            numberOfHarvests++;
            if (numberOfHarvests >= crop.numberOfHarvests)
            {
                RemoveCrop();
                return;
            }
            float t = crop.growTime * crop.recurringReturnToValue;
            cropGrowthProgress = Mathf.RoundToInt(t);
        }
        /// <summary>
        /// The destination is the container if one is given, otherwise the ground when justDrop is
        /// set, otherwise the player's inventory with a fly-to-inventory effect. A failed ground
        /// spill is caught and reported, and the harvest statistics are still logged afterwards.
        /// </summary>
        void HarvestCrop(InventoryContainer c = null, bool justDrop = false)
        {

            // A planted tile without crop data is cleared so the bad state doesn't persist.
            if (crop == null)
            {
                RemoveCrop();
                DebugGUI.OobletsException("crop is null");
                return;
            }
            CollectableItem item = FullItemLibrary.Get().GetCropItem(crop.cropTag);
            if (item == null)
            {
                DebugGUI.OobletsException("harvest crop - item is null" + crop.cropTag.ToString()); return;
            }
            int yieldAmount = crop.harvestYields;
            if (c == null)
            {
                if (justDrop)
                {
                    try
                    {
                        PickupSpawner.I().ItemExplosion_New(item, yieldAmount, tile.position + (Vector3.up * 0.2f), 3.0f, tile.scene);
                    }
                    catch (Exception e)
                    {
                        DebugGUI.OobletsException("couldn't perform explosion", e);
                    }
                }
                else
                {
                    InventoryManager.PlayerInv().Add(item, yieldAmount);
                    HelperMonkey.ShootInventoryItem(false, item.Sprite, tile.position);
                }

            }
            else c.Add(item, yieldAmount);
            Stats.Statistics.I().LogAction(Stats.ActionType.harvestCrop, 1);
            Stats.Statistics.I().LogAction_SpecificItem(Stats.ActionType.harvestCrop_specific, item, yieldAmount);
        }
        /// <summary>
        /// Returns true only when a crop was actually planted. Tilling is not checked here.
        /// </summary>
        public bool PlantSeed_Simple(SeedItem seedItem)
        {
            bool b = false;
            if (!cropPlanted)
            {
                Stats.Statistics.I().LogAction(Stats.ActionType.plantedSeed_all, 1);
                Stats.Statistics.I().LogPlantOf(seedItem.associatedCrop, 1);
                if (seedItem.associatedCrop == WorldItemManager.CropTag.oobletBulb)
                {
                    Stats.Statistics.I().LogAction(Stats.ActionType.plantedOobletSeed, 1);
                    rarityIfOoblet = seedItem.oobletRarity;
                }
                cropPlanted = true;
                crop = FarmingLibrary.Get().GetCropForSeed(seedItem);
                // Any negative wetness is reset to -1. A tile dried to -2000 would otherwise count
                // as super dry, and Tick would wilt the new crop straight away.
                if (wetness < 0)
                {
                    wetness = -1;
                }
                b = true;

            }

            RefreshInteractor();
            return b;

        }
        /// <summary>
        /// The seed is used up only when planting succeeds. After that, furniture on all eight
        /// surrounding tiles refreshes its oobcoop bonus, whether or not a crop was planted.
        /// </summary>
        public void PlantSeed(PlayerInteraction i)
        {
            InventoryCell seedCell = i.hotbarItem;
            if (seedCell == null || !seedCell.IsSeed() || !tilled) return;
            if (PlantSeed_Simple(seedCell.template as SeedItem))
            {
                seedCell.ConsumeOne();
            }
            foreach (TileData td in GetNeighbours())
            {
                if (td != null)
                {
                    if (td.furnitureOnMe != null)
                    {
                        for (int k = 0; k < td.furnitureOnMe.Length; k++)
                        {
                            if (!TileObject_Furniture.CheckNull(td.furnitureOnMe[k]))
                                td.furnitureOnMe[k].RefreshOobcoopBonus();
                        }
                    }
                }

            }
        }
        void RefreshInteractor()
        {
            tile.RefreshInteractor();
        }
        public void WaterInteraction(PlayerInteraction i = null)
        {

            // Uses the same ten units that DetermineAction checked for. Passing waterAction lets
            // Water log the statistic only when the tile was dry.
            if (i.hotbarItem.ItemTagged(ItemTag.wateringCan))
            {
                InventoryManager.I().DepleteCan(i.hotbarItem.template as WateringCanItem, 10);
                UI_HotBar.RefreshIfInstanced();
                Water(false, false, true);

            }
            else
            {
                return;
            }

        }
        /// <summary>
        /// Sprinkler watering does nothing on a tile that is already wet and otherwise sets only 5.
        /// Any other watering sets 1440, even if the tile was already wetter.
        /// </summary>
        public void Water(bool fromSprinkler = false, bool fromOoblet = false, bool waterAction = false)
        {
            bool wasWet = IsWet();
            if (fromSprinkler & wasWet)
            {
                return;
            }
            wetness = fromSprinkler ? 5 : 1440;
            if (!wasWet & waterAction) Stats.Statistics.I().LogAction(Stats.ActionType.wateredTile, 1);
            RefreshInteractor();
        }
        public void Warm()
        {
            beingWarmed = 1;
        }
        /// <summary>
        /// Maps progress onto the crop's meshes. With 5 meshes, growTime 1000 and progress 600, the
        /// index is floor(4 × 0.6) = 2; at or past full growth it is 4, the last mesh. Returns -1
        /// when nothing is planted, and draws a debug sphere when a crop is flagged but has no crop
        /// data.
        /// </summary>
        public int GetCropGrowthIndex()
        {
            if (!cropPlanted) return -1;
            if (crop == null)
            {
                HelperMonkey.DrawSphere(tile.position, Color.cyan, 1f, -1);
                return -1;
            }
            float realGrowth = Mathf.Clamp(cropGrowthProgress, 0, crop.growTime);
            int gIndex = Mathf.FloorToInt((crop.meshes.Length - 1) * (realGrowth / (float)crop.growTime));
            return gIndex;
        }
        public bool LivingCrop()
        {
            return cropPlanted && (!cropWilted && !cropFrozen);
        }
        /// <summary>
        /// Reached 1440 non-bonus ticks after wetness passes below zero, unless the tile is watered
        /// or it rains.
        /// </summary>
        public bool IsSuperDry()
        {
            return (wetness <= -1440);
        }
        public bool IsRaining()
        {
            return GameManager.I().todayTag == GameManager.DayTag.rainy || GameManager.I().todayTag == GameManager.DayTag.stormy;
        }
        public bool IsWet()
        {
            return wetness >= 0;
        }
        /// <summary>
        /// Freezing needs a snowy day, no recent Warm call and no meltilizer.
        /// </summary>
        public bool ShouldBeFrozen()
        {
            return GameManager.I().todayTag == GameManager.DayTag.snowy && beingWarmed < 0 && !antiFreeze;
        }
        /// <summary>
        /// Leaves cropFrozen, wetness, antiFreeze and rarityIfOoblet as they were.
        /// </summary>
        void RemoveCrop(PlayerInteraction i = null)
        {
            cropPlanted = false;
            cropWilted = false;
            cropGrowthProgress = 0;
            crop = null;
            numberOfHarvests = 0;
            RefreshInteractor();
        }
        public void NoWaterInteraction(PlayerInteraction i = null)
        {
            UIManager.I().GetPanel<UI_FarmingIndicators>().ShowNoWater();
            AudioManager.I().PlaySequence(AudioLibrary.Get().watercanEmptySound);
        }
        public bool CanFertilize()
        {
            if (!cropPlanted || CropIsGrown())
            {
                return false;
            }
            return true;
        }
        public int CanAntifreeze()
        {
            if (!cropPlanted || CropIsGrown())
            {
                return -1;
            }
            else if (antiFreeze)
            {
                return -2;
            }
            else return 0;
        }
        public bool CropIsGrown()
        {
            if (!cropPlanted) return false;
            else return cropGrowthProgress >= crop.growTime;
        }
        /// <summary>
        /// Fertilize applies the antifreeze effect; Water with default arguments then sets wetness
        /// to 1440.
        /// </summary>
        public void Meltilize(PlayerInteraction i)
        {
            Fertilize(i);
            Water();
        }
        /// <summary>
        /// Reads integerProperty as a number of 1440-step units: a value of 2 gives 2880. Growth
        /// fertilizer adds that much progress, and wetness fertilizer only raises wetness up to it,
        /// never lowers it. An item with several tags applies each effect.
        /// </summary>
        public void Fertilize(PlayerInteraction i)
        {
            CollectableItem item = i.hotbarItem.template;

            Player.instance.PA().DropFertilizerAnimation(i.target.transform, item);
            i.hotbarItem.ConsumeOne();
            int amount = i.hotbarItem.template.handyProperties.integerProperty;
            int amountInMinuteCounts = 1440 * amount;
            if (item.IsTaggedAs(ItemTag.fertilizer)) cropGrowthProgress += amountInMinuteCounts;
            if (item.IsTaggedAs(ItemTag.wetnessFertilizer) && wetness < amountInMinuteCounts) wetness = amountInMinuteCounts;
            if (item.IsTaggedAs(ItemTag.antiFreeze))
            {
                antiFreeze = true;
                cropFrozen = false; //to give the player an immediate response that the tile is no longer frozen
            }
        }
        /// <summary>
        /// Bonus ticks still grow and heal the crop but don't drain wetness or warmth. The growth
        /// and wilt checks run before wetness is reduced in the same call.
        /// </summary>
        public void Tick(bool doTickBonusTicks = false, bool isABonusTick = false)
        {
            if (LivingCrop())
            {
                if (IsWet() && !tile.IsWeedy())
                {
                    cropGrowthProgress++;
                }

                // The crop wilts when the tile is super dry or super weedy, and the recovery timer
                // restarts only when it first wilts.
                if ((IsSuperDry() || tile.IsSuperWeedy()) && !cropWilted)
                {
                    cropWilted = true;
                    cropRecoveryTimer = 360;
                }
            }
            else if (cropWilted || cropFrozen)
            {
                if (Recovering())
                {
                    cropRecoveryTimer--;
                }
                // A wilted or frozen crop recovers once its timer runs out. Both flags are cleared
                // together.
                if (cropRecoveryTimer <= 0)
                {
                    cropWilted = false;
                    cropFrozen = false;
                }
            }
            if (!isABonusTick) wetness--;
            // Rain keeps wetness at 720 or more, so a crop doesn't dry out on a rainy or stormy
            // day.
            if (IsRaining() && wetness <= 720)
            {
                wetness = 720;
            }
            // This is checked on every tick, so on a freezing day the timer keeps being reset to
            // 120. It only counts down after the freezing conditions end.
            if (ShouldBeFrozen())
            {
                cropFrozen = true;
                cropRecoveryTimer = 120;
            }
            if (!isABonusTick) beingWarmed--;
        }
        /// <summary>
        /// A frozen crop recovers as soon as freezing conditions end. A wilted crop needs the tile
        /// wet and free of weeds.
        /// </summary>
        public bool Recovering()
        {
            if (cropFrozen) return !ShouldBeFrozen();
            else return cropWilted && (IsWet() && !tile.IsWeedy());

        }
        #region save
        public int savedIndex { get; set; }
        public bool isSaved { get; set; }

        /// <summary>
        /// Builds the save record and hands this object to it; the record isn't kept here.
        /// </summary>
        public void Save()
        {
            OobSave.TileStuffTileObject_Farm_Save farmData = new OobSave.TileStuffTileObject_Farm_Save();
            farmData.Save(this);
        }
        #endregion
        /// <summary>
        /// Rounded integer grid position for the flood fill. List.Contains uses the default struct
        /// equality, which compares all three fields.
        /// </summary>
        public struct IntVector3
        {
            int x, y, z;
            public IntVector3(int xx, int yy, int zz)
            {
                x = xx;
                y = yy;
                z = zz;
            }
            /// <summary>
            /// Rounding absorbs floating-point drift: (2.9999, 0, -1.0001) becomes (3, 0, -1), so
            /// the same tile always produces equal keys.
            /// </summary>
            public IntVector3(Vector3 v)
            {
                x = Mathf.RoundToInt(v.x);
                y = Mathf.RoundToInt(v.y);
                z = Mathf.RoundToInt(v.z);
            }
        }

    }
}
