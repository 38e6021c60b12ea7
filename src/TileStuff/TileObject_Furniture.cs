/*
 * Represents one placed item in a scene: its position, quarter-turn rotation and the state used by
 * containers, ooblet coops, processors and shopping stands. DetermineAction attaches the right
 * handlers to a PlayerInteraction: deposit into a container, break a branch or rock, or remove the
 * item. Removal first checks for assigned ooblets, seeds or processor items, then frees the
 * footprint tiles, optionally returns the item to inventory, cancels nearby jobs and drops the
 * object from TileManager's furniture list. Tick drives sprinklers, warmers and harvesters, while
 * ProcessorTick advances recipe progress. Surrounding-tile arrays are computed on first use and
 * cached.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


namespace TileStuff
{
    [System.Serializable]
    public class TileObject_Furniture : SaveableClass
    {
        /// <summary>
        /// Set true only by the full constructor; CheckNull treats false as "no object", so
        /// RenderInWorld skips it.
        /// </summary>
        public bool isAssignedTo = false;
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
            new OobSave.TileStuffTileObject_Furniture_Save().Save(this);
        }

        public int[] surfaceItemRotations;
        public PlaceableItem item;
        public SceneTag scene;
        public Vector3 position;
        /// <summary>
        /// Number of quarter turns. Tile lookups map a negative value into 0–3 by adding 4, so rot
        /// -1 is treated as 3.
        /// </summary>
        public int rot;
        public InventoryContainer contents;
        /// <summary>
        /// Fixed slots where a null entry means empty; NoOobletsAssigned relies on this.
        /// </summary>
        public OobletStats[] oobcoop_assignedOoblets;

        public ItemLibrary.ItemAndAmount[] oobcoop_assignedSeeds;

        public PlacedItemInteractor interactor;

        public int shoppingStand_priceMultiplier;

        public ItemLibrary.ItemAndAmount processor_inputItems;
        public ItemLibrary.ItemAndAmount processor_outputItems;
        public float processor_progress;
        [NonSerialized] public GameObject renderedObject;

        public TileObject_Furniture(PlaceableItem item, SceneTag scene, Vector3 position, int rot)
        {
            this.item = item;
            this.scene = scene;
            this.position = position;
            this.rot = rot;
            isAssignedTo = true;
        }

        public TileObject_Furniture()
        {
        }

        public bool HasContents()
        {
            if (contents == null)
                return false;
            return contents.HasStuffInside();
        }

        public List<OobletJobType> PossibleJobs()
        {
            if (item != null)
            {
                return HelperMonkey.ArrayToList<OobletJobType>(item.possibleJobs);
            }
            return null;
        }

        /// <summary>
        /// A secondary press (btnPress 1) on a container with a non-empty hotbar adds a deposit
        /// handler. A primary press (btnPress 0) counts only in precision mode. Branches and rocks
        /// get tap handlers and an energy cost of 6, unless pickup is switched off, in which case
        /// nothing is attached. Their completion handlers are empty, and the breaking happens on
        /// the final tap. Any other item gets the remove handler.
        /// </summary>
        public void DetermineAction(PlayerInteraction i)
        {
            if (i.btnPress == 1 && item.IsTaggedAs(ItemTag.container) && !i.hotbarItem.IsEmpty())
                i.completeAction += new PlayerInteraction.InteractionDelegate(DirectDeposit);

            if (i.btnPress == 0 && InputController.I().inPrecisionMode)
            {
                if (item.IsTaggedAs(ItemTag.farmBranch))
                {
                    if (!SystemToggle.Get().pickupStuff)
                        return;
                    i.completeAction += SnapBranch;
                    i.tapAction += SnapBranch_Tap;
                    StaticPickup.SetupAction_Branch(i);
                    i.energyCost = 6f;
                } else if (item.IsTaggedAs(ItemTag.farmRock))
                {
                    if (!SystemToggle.Get().pickupStuff)
                        return;
                    i.completeAction += SmashRock;
                    i.tapAction += SmashRock_Tap;
                    StaticPickup.SetupAction_Rock(i);
                    i.energyCost = 6f;
                } else
                {
                    i.completeAction += RemoveInteraction;
                }
            }


        }

        /// <summary>
        /// Coop levels 1–5 give bonuses of 5, 10, 20, 40 and 45; any other level, forceZero, or no
        /// assigned ooblet gives 0. The value overwrites the bonus on every farm tile in
        /// NearbyTiles. For example, a level-3 coop with one ooblet sets 20 on each farm tile in
        /// range.
        /// </summary>
        public void RefreshOobcoopBonus(bool forceZero = false)
        {
            int bonus = 0;

            if (!forceZero)
            if (item.IsTaggedAs(ItemTag.oobcoop) && !NoOobletsAssigned())
            {
                switch (item.oobcoopLevel)
                {
                    case 1:
                        bonus = 5; break;
                    case 2:
                        bonus = 10; break;
                    case 3:
                        bonus = 20; break;
                    case 4:
                        bonus = 40; break;
                    case 5:
                        bonus = 45; break;
                    default:
                        break;
                }
                    
            }

            var tiles = NearbyTiles();
            for (int i = 0; i < tiles.Length; i++)
            {
                if (tiles[i] != null && tiles[i].status == TileStatus.farm)
                { 
                    tiles[i].FarmData().bonus = bonus;
                }
            }
        }

        /// <summary>
        /// The capacity check runs only when contents already exist; otherwise the container is
        /// created on first deposit.
        /// </summary>
        void DirectDeposit(PlayerInteraction i)
        {
            if (contents != null && !contents.CanAcceptItem(i.hotbarItem.template, 1))
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init_CenterOfScreen("it's full!", false);
                return;
            }

            if (contents == null)
                InitContents();

            // The template is read before ConsumeOne, so the item added is the one taken from the
            // hotbar.
            var t = i.hotbarItem.template;
            i.hotbarItem.ConsumeOne();
            contents.Add(t, 1, false);
        }
        /// <summary>
        /// Job-system path. The rock is broken with byPlayer false, so no breakRock counter is
        /// logged.
        /// </summary>
        public void SnapBranchOrRock_JobSystem()
        {
            if (item.IsTaggedAs(ItemTag.farmRock))
                SmashRockAction(false);
            if (item.IsTaggedAs(ItemTag.farmBranch))
            {
                SnapBranch_FinalTap();
            }
        }


        /// <summary>
        /// Effects play on every tap; only the final tap schedules SnapBranch_FinalTap through
        /// InputController's wait.
        /// </summary>
        public void SnapBranch_Tap(PlayerInteraction i, bool finalTap)
        {
            StaticPickup.SnapBranchSoundAndEffects(finalTap, i.target.transform);
            if (finalTap)
                InputController.I().FinalTapWait(SnapBranch_FinalTap, i.GetRepeatActionHelper());
        }
        /// <summary>
        /// Drops two planklets half a unit above the object. Remove(false) keeps the branch itself
        /// out of the inventory.
        /// </summary>
        public void SnapBranch_FinalTap()
        {
            PickupSpawner.I().ItemExplosion_New(FullItemLibrary.Get().GetItem("planklet"), 2, position + Vector3.up * 0.5f, 0.55f, scene);
            Remove(false);
        }
        public void SnapBranch(PlayerInteraction i)
        {

        }
        public void SmashRock_Tap(PlayerInteraction i, bool finalTap)
        {
            StaticPickup.SmashRockSoundAndEffects(finalTap, i.target.transform);
            if (finalTap)
                InputController.I().FinalTapWait(SmashRock_FinalTap, i.GetRepeatActionHelper());
        }
        /// <summary>
        /// Resets progress and the animation flag only; input and output items stay in place.
        /// </summary>
        public void CancelProcess()
        {
            processor_progress = 0.0f;
            currentlyProcessing = false;
        }
        public void SmashRock_FinalTap()
        {
            SmashRockAction();
        }
        /// <summary>
        /// PercentBasedChance is called with 97 of 100. On success it drops nurny with
        /// Random.Range(2, 5), which has an exclusive upper bound, so 2 to 4. Otherwise it drops a
        /// single oobsidian. Only player breaks log breakRock.
        /// </summary>
        public void SmashRockAction(bool byPlayer = true)
        {
            var pc = HelperMonkey.PercentBasedChance(97f, 100f);

            PickupSpawner.I().ItemExplosion_New(
                pc ? FullItemLibrary.Get().GetItem("nurny") : FullItemLibrary.Get().GetItem("oobsidian"),
                pc ? UnityEngine.Random.Range(2, 5) : 1,
                position + Vector3.up * 0.5f, 0.55f, scene);
            Remove(false);
            if (byPlayer)
                Stats.Statistics.I().LogAction(Stats.ActionType.breakRock);
        }
        public void SmashRock(PlayerInteraction i)
        {

        }
        /// <summary>
        /// Sized from the item's ContainerSize; calling it again replaces any existing container
        /// and its contents.
        /// </summary>
        public void InitContents()
        {
            contents = new InventoryContainer();
            contents.SetSizeTo(item.ContainerSize());
        }

        /// <summary>
        /// Does nothing until an interactor exists. Processing is switched off once input runs out
        /// or no ooblet is assigned, and the result drives the prefab animation.
        /// </summary>
        public void RefreshWorld()
        {
            if (interactor == null)
                return;

            
            if (currentlyProcessing)
            {
                if (InputEmpty() || NoOobletsAssigned())
                    currentlyProcessing = false;
             
            }

            interactor.AnimatePrefab(currentlyProcessing, item);
                
                
         
        }
        public void RenderInWorld()
        {
            if (CheckNull(this))
                return;
           
            renderedObject = item.RenderInWorld(position, rot, this);

        }

        //for when the player presses the button to remove it
        public void RemoveInteraction(PlayerInteraction i)
        {
            Remove();
        }

        /// <summary>
        /// The blocking checks run in order: coop ooblets, coop seeds, processor ooblets, processor
        /// input, processor output. Each failure plays a sound, shows a tip and returns with
        /// nothing changed. A coop's bonus is zeroed before the tiles are freed.
        /// </summary>
        public void Remove(bool addToInv = true)
        {
            if (item.IsTaggedAs(ItemTag.oobcoop))
            {
                if (!NoOobletsAssigned())
                {
                    AudioManager.I().PlaySequence(AudioLibrary.Get().cannotRemoveItemSound);
                    UIManager.I().GetPanel<UI_ErrorTip>().Init("Remove ooblet first!");
                    return;
                }
                else if (HasSeeds())
                {
                    AudioManager.I().PlaySequence(AudioLibrary.Get().cannotRemoveItemSound);
                    UIManager.I().GetPanel<UI_ErrorTip>().Init("Remove seeds first!");
                    return;
                }
            }

            if (item.IsTaggedAs(ItemTag.processor))
            {
                if (!NoOobletsAssigned())
                {
                    AudioManager.I().PlaySequence(AudioLibrary.Get().cannotRemoveItemSound);
                    UIManager.I().GetPanel<UI_ErrorTip>().Init("Remove ooblet first!");
                    return;
                } else if (processor_inputItems != null && !processor_inputItems.IsEmpty())
                {
                    AudioManager.I().PlaySequence(AudioLibrary.Get().cannotRemoveItemSound);
                    UIManager.I().GetPanel<UI_ErrorTip>().Init("Remove items!");
                    return;
                } else if (processor_outputItems != null && !processor_outputItems.IsEmpty())
                {
                    AudioManager.I().PlaySequence(AudioLibrary.Get().cannotRemoveItemSound);
                    UIManager.I().GetPanel<UI_ErrorTip>().Init("Remove items!");
                    return;
                }
            }    
          

            if (item.IsTaggedAs(ItemTag.oobcoop))
                RefreshOobcoopBonus(true);
            DeOccupyTiles();
            if (addToInv)
                InventoryManager.PlayerInv().Add(item);
            if (interactor != null)
                interactor.DestroySelf();

            ClearAllJobsIfApplicable();


            TileManager.I().furniture.Remove(this);

        }

        /// <summary>
        /// Cancels the job on every nearby tile, but only for coops and processors.
        /// </summary>
        private void ClearAllJobsIfApplicable()
        {
            if (item.IsTaggedAs(ItemTag.oobcoop) || item.IsTaggedAs(ItemTag.processor))
            {
                var tiles = NearbyTiles();
                for (int i = 0; i < tiles.Length; i++)
                {
                    if (tiles[i] == null) continue;
                    tiles[i].CancelOobletJob();
                }
            }

        }
        static internal bool CheckNull(TileObject_Furniture t)
        {
            return t == null || t.isAssignedTo == false;
        }
        /// <summary>
        /// Footprint offsets are 2D (x, y) mapped to world (x, z) and rotated 90° per rot step
        /// about Y. For example, with rot 1 the offset (1, 0) becomes (0, 0, -1) before position is
        /// added. Offsets with no tile are skipped.
        /// </summary>
        public void DeOccupyTiles()
        {
            var rotation = Quaternion.Euler(0, 90 * rot, 0);
            var fp = ItemLibrary.Get().GetFootprint(item.size_n);
            Vector3[] array = new Vector3[fp.relativeTilePositions.Length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = (rotation * new Vector3(fp.relativeTilePositions[i].x, 0, fp.relativeTilePositions[i].y));
                array[i] += position;

                TileData td = TileManager.I().FindTile(scene, array[i]);
                if (td != null)
                {
                    td.DeOccSubTile(array[i], item.layer);
                }

            }

        }

        /// <summary>
        /// Tiles are occupied one at a time. A missing tile throws after earlier offsets have
        /// already been occupied and marked as furniture.
        /// </summary>
        public void OccupyAppropriateTiles()
        {

            var rotation = Quaternion.Euler(0, 90 * rot, 0);
            var fp = ItemLibrary.Get().GetFootprint(item.size_n);
            Vector3[] array = new Vector3[fp.relativeTilePositions.Length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = (rotation * new Vector3(fp.relativeTilePositions[i].x, 0, fp.relativeTilePositions[i].y));
                array[i] += position;

                TileData td = TileManager.I().FindTile(scene, array[i]);
                if (td == null)
                {
                    throw new System.Exception("TileObject_Furniture | OccupyAppropraiteTile | Failed to find TileData. Scene: " + scene.ToString() + " Cell: " + array[i].ToString("F2"));
                }
                

                td.OccSubTile(array[i], this, item.layer);
                td.status = TileStatus.furniture;

            }

        }

        /// <summary>
        /// True when any seed slot has an item with amount 1 or more; a null array gives false.
        /// </summary>
        public bool HasSeeds()
        {
            for (int i = 0; i < (oobcoop_assignedSeeds == null ? 0 : oobcoop_assignedSeeds.Length); i++)
            {
                if (oobcoop_assignedSeeds[i].itm != null && oobcoop_assignedSeeds[i].amount >= 1)
                    return true;
            }
            return false;
        }


        [NonSerialized] private TileData[] cache_forSprinkler = null;


        /// <summary>
        /// The three checks are independent, so one item can sprinkle, warm and harvest in the same
        /// tick.
        /// </summary>
        public void Tick()
        {
            if (item.IsSprinkler())
                SprinklerWater();
            if (item.IsTaggedAs(ItemTag.autoWarmer))
                AutoWarmer();
            if (item.IsTaggedAs(ItemTag.autoHarvester))
                TileManager.I().HarvestTilesAround(scene, position, item.areaOfEffect, rot < 0 ? rot + 4 : rot, this);
        }

        [NonSerialized] private bool currentlyProcessing;

        /// <summary>
        /// Progress grows by multiplier / craftDuration and converts only when it exceeds 1. Any
        /// excess is discarded by the reset to 0. With craftDuration 4 and multiplier 1, progress
        /// reaches 1.0 after four ticks and converts on the fifth. Output of a different item logs
        /// an error and keeps the input. The input amount drops only on a successful conversion.
        /// </summary>
        public void ProcessorTick(float multiplier)
        {
            if (InputEmpty())
            {
                currentlyProcessing = false;
                return;
            }
            var recipe = ItemLibrary.GetProcessorRecipeForItem(processor_inputItems.itm);
            currentlyProcessing = true;

            processor_progress += (1f / recipe.craftDuration) * multiplier;
            if (processor_progress > 1.0f)
            {
                processor_progress = 0f;
                var outItem = recipe.outItem.itm;
                bool successfulConversion = false;
                if (OutputEmpty())
                {
                    processor_outputItems = new ItemLibrary.ItemAndAmount();
                    processor_outputItems.itm = outItem;
                    processor_outputItems.amount = 1;
                    successfulConversion = true;
                }
                else
                {
                    if (processor_outputItems.itm != outItem)
                    {
                        Debug.LogError("how did this happen");
                    } else
                    {
                        processor_outputItems.amount++;
                        successfulConversion = true;
                    }
                }

                if (successfulConversion)
                {
                    processor_inputItems.amount--;
                }
                    
            }

            UI_Processor.RefreshIfInstanced();
            RefreshWorld();
        }

        public bool OutputEmpty()
        {
            return processor_outputItems == null || processor_outputItems.IsEmpty();
        }
        public bool InputEmpty()
        {
            return processor_inputItems == null || processor_inputItems.IsEmpty();
        }
        /// <summary>
        /// True when the array is null or every slot is null.
        /// </summary>
        public bool NoOobletsAssigned()
        {
            if (oobcoop_assignedOoblets == null)
                return true;
            for (int i = 0; i < oobcoop_assignedOoblets.Length; i++)
            {
                if (oobcoop_assignedOoblets[i] != null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Computed on first use from scene, position, area and rot, and not recomputed here.
        /// </summary>
        [NonSerialized] private TileData[] cache_nearby_forJobSystem = null;
        public TileData[] NearbyTiles()
        {
            if (cache_nearby_forJobSystem == null)
            {
                cache_nearby_forJobSystem = TileManager.I().GetTilesAround(scene, position, item.areaOfEffect, rot < 0 ? rot + 4 : rot);
            }
            return cache_nearby_forJobSystem;
        }
        /// <summary>
        /// Uses its own cache, shared with AutoWarmer, separate from NearbyTiles; the two flags to
        /// WaterOrWarmTiles select watering rather than warming.
        /// </summary>
        void SprinklerWater()
        {
            if (cache_forSprinkler == null)
            {
                cache_forSprinkler = TileManager.I().GetTilesAround(scene, position, item.areaOfEffect, rot < 0 ? rot + 4 : rot);
            }
            TileManager.I().WaterOrWarmTiles(cache_forSprinkler, true, false);
        }

        void AutoWarmer()
        {
            if (cache_forSprinkler == null)
            {
                cache_forSprinkler = TileManager.I().GetTilesAround(scene, position, item.areaOfEffect, rot < 0 ? rot + 4 : rot);
            }
            // Same tiles as the sprinkler, with the flags swapped to warm instead of water.
            TileManager.I().WaterOrWarmTiles(cache_forSprinkler, false, true);
        }
    }
}
