/*
 * Holds the state of one ground tile and routes player interactions on it. DetermineAction checks
 * the button and held item in a fixed order and adds one callback to the PlayerInteraction,
 * handing farm and furniture tiles on to the TileObject_Farm and TileObject_Furniture found
 * through TileManager. Tick grows, ages and spreads weeds on farmable scenes, with weediness -1
 * meaning no weeds. Furniture occupancy lives in furnitureOnMe, four sub-tile slots per placeable
 * layer, and Save hands the tile to TileStuffTileData_Save.
 */
using OobSave;
using UnityEngine;
using static PlayerOoblet;
using static TileStuff.TileObject_Farm;

namespace TileStuff
{
    [System.Serializable]
    public class TileData : SaveableClass
    {
        public TileInteractor tileInWorld;
        public TileStatus status;

        public Vector3 position;
        public bool intPosSet;
        public int pos_x, pos_z;
        /// <summary>
        /// Not serialized, so after a save is read the farm data is fetched again from TileManager
        /// on first use.
        /// </summary>
        [System.NonSerialized]
        private TileObject_Farm cachedFarmData;
        /// <summary>
        /// Four slots per placeable layer, indexed by RelativeToSubtileIndex and sized to
        /// PlaceableItem.LayeredTiles when first occupied.
        /// </summary>
        public TileObject_Furniture[] furnitureOnMe;

        public SceneTag scene;
        /// <summary>
        /// X and Z round position on the first call and cache it in the serialized pos_x, pos_z and
        /// intPosSet, so later changes to position are not reflected; position (3.4, 0, 7.6) gives
        /// X 3 and Z 8.
        /// </summary>
        public int X() { SetIntPos(); return pos_x; }
        public int Z() { SetIntPos(); return pos_z; }
        private void SetIntPos()
        {
            if (intPosSet)
                return;

            intPosSet = true;
            pos_x = Mathf.RoundToInt(position.x);
            pos_z = Mathf.RoundToInt(position.z);
        }

        /// <summary>
        /// Not serialized; the ooblet job on this tile, cleared by CancelOobletJob.
        /// </summary>
        [System.NonSerialized]
        public OobletJob oobletJobOnThisTile;

        public int furniture_wallTile;

        /// <summary>
        /// -1 means no weeds; BecomeWeedy sets 0 and each Tick adds one while weedsRocksAndJunk is
        /// on.
        /// </summary>
        public int weediness = -1;//>= this is "weedy", > 720 is "super weedy"

        public static void CantInteract_Job(PlayerInteraction i)
        {
            DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "An ooblet is doing something here!", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
        }

        public void DetermineAction(PlayerInteraction i)
        {
            // Checks run in priority order and the first match returns: rotate on button 2 with a
            // placeable item, then the job block, placing, weeding, hoeing, then farm and
            // furniture handling.
            if (i.btnPress == 2 && i.hotbarItem.IsPlaceable())
            {
                i.completeAction += RotateObject;
                return;
            }

            // A tile with an ooblet job blocks every later action; only button 0 gets a thought
            // line, other buttons do nothing.
            if (OobletJobHandler.TileHasJob(this))
            {
                if (i.btnPress == 0)
                {
                    i.completeAction += CantInteract_Job;
                    return;
                }
                else { return; }
            }

            if(i.btnPress == 0 && i.hotbarItem.IsPlaceable())
            {
                i.completeAction += TryToPlaceItemHere;
                return;
            }

            // Weeding sets the harvest energy cost, the harvesting animation and the plantDuration
            // delay on the interaction, with BecomeNotWeedy as its callback.
            if (IsWeedy() && i.btnPress == 0 && SystemToggle.Get().removeWeeds)
            {
                i.completeAction += BecomeNotWeedy;
                i.energyCost = JobLibrary.Get().energyCost_harvest;
                i.animationTag = "harvesting";
                i.SetDelay(JobLibrary.Get().plantDuration);
                return;
            }

            // Only an empty tile can be hoed, and FarmData fetches or creates the farm entry
            // before HoeAction runs.
            if (status == TileStatus.empty && i.btnPress == 0 && i.hotbarItem.ItemNameIs("hoe"))
            {
                FarmData().HoeAction(i);
                return;
            }

            if (status == TileStatus.farm)
            {
                FarmData().DetermineAction(i);
                return;
            }

            if (status == TileStatus.furniture)
            {
                FurnitureData().DetermineAction(i);
                return;
            }
        }

        public float GetProgress()
        {
            // Non-farm tiles report 0 progress and an empty header list.
            if (status == TileStatus.farm)
            {
                return FarmData().GetProgress();
            }

            return 0;
        }

        public string[] FetchHeaders()
        {
            if (status == TileStatus.farm)
            {
                return FarmData().FetchHeaders();
            }

            return new string[0];
        }

        public TileObject_Farm FarmData()
        {
            // The first lookup is cached, so later calls skip TileManager.
            if(cachedFarmData != null)
            {
                return cachedFarmData;
            }

            cachedFarmData = TileManager.I().FindOrCreateFarmTile(this);
            return cachedFarmData;
        }

        public TileObject_Furniture FurnitureData()
        {
            // Not cached, so each call asks TileManager again.
            return TileManager.I().FindFurnitureData(this);
        }

        public void RefreshInteractor()
        {
            if (tileInWorld == null) { return; }
            tileInWorld.Render();
        }

        public void Tick()
        {
            if (!SceneInfo.IsFarmableScene(scene))
                return;

            // Every 20 ticks of the day the tile may turn weedy; after day 3 the chance value
            // triples from .012 to .036.
            if (GameManager.I().timeOfDayInTicks % 20 == 0)
            {
                float percentBased = .012f;
                if (GameManager.I().day > 3)
                    percentBased *= 3;

                if (HelperMonkey.PercentBasedChance(percentBased, 100))
                {
                    BecomeWeedy();
                }
            }

            // Weediness ages by one per tick while the toggle is on; starting from 0 it passes 720
            // on the 721st increment and counts as super weedy.
            if (IsWeedy() && SystemToggle.Get().weedsRocksAndJunk)
            {
                weediness++;
            }

            // Also every 20 ticks, a weedy tile may call SpreadWeediness with its scene and
            // position.
            if (GameManager.I().timeOfDayInTicks % 20 == 0)
            {
                if (IsWeedy())
                {
                    if (HelperMonkey.PercentBasedChance(.24f, 100))
                    {
                        TileManager.I().SpreadWeediness(scene, position);
                    }
                }
            }
        }

        public bool IsWeedy()
        {
            return weediness >= 0;
        }

        public bool IsSuperWeedy()
        {
            // 15 * 3 * 2 * 8 is 720, the super-weedy threshold on weediness.
            return weediness > (15 * 3 * 2 * 8);
        }

        public void BecomeWeedy(bool forceDespiteSystemToggle = false)
        {
            // Furniture tiles never become weedy; forceDespiteSystemToggle only overrides the
            // toggle check, and an already weedy tile keeps its current weediness.
            if (status == TileStatus.furniture)
            {
                return;
            }

            if (!SystemToggle.Get().weedsRocksAndJunk && !forceDespiteSystemToggle)
                return;

            if (IsWeedy())
                return;

            weediness = 0;
        }

        public void BecomeNotWeedy(PlayerInteraction i = null)
        {
            // Resets to -1 and re-renders; the effect and weed goodies appear only when the player
            // is in this tile's scene, and sound and statistics only when a PlayerInteraction
            // triggered it.
            if (IsWeedy())
            {
                weediness = -1;
                RefreshInteractor();

                if (GameManager.I().WhatSceneAreWeIn() == scene)
                {
                    GameObject.Instantiate(GraphicsLibrary.Get().deWeedFX, position, Quaternion.identity);

                    WorldItemManager.I().WeedGoodies(position, scene);
                }


                if (i != null)
                {
                    AudioManager.I().PlaySequence(AudioLibrary.Get().harvestWeed);
                    Stats.Statistics.I().LogAction(Stats.ActionType.tileWeeded);
                }
            }
        }

        private void RotateObject(PlayerInteraction i)
        {

        }

        public void TryToPlaceItemHere(PlayerInteraction i)
        {
            // The item and the current rotation are checked again when the action completes, and
            // one item is consumed only if CanIPlaceItemHere allows the placement.
            if (i.hotbarItem.IsPlaceable() && (TileManager.I().CanIPlaceItemHere(this, i.hotbarItem.template as PlaceableItem, WorldItemManager.I().nextPlacedItemRotation)))
            {
                TileManager.I().TryToSpawnItemOnTile(this, i.hotbarItem.template as PlaceableItem, WorldItemManager.I().nextPlacedItemRotation);
                i.hotbarItem.ConsumeAmt(1);
            }
        }

        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        public void Save()
        {
            // Writing is done by a new TileStuffTileData_Save, which receives this tile as its
            // source.
            new TileStuffTileData_Save().Save(this);
        }

        internal void OccSubTile(Vector3 vector3, TileObject_Furniture with, PlaceableItem.PlaceableLayer layer)
        {
            // The world point is taken relative to position and mapped to a slot; the array is
            // sized to LayeredTiles before the index check, so even a point that maps to no slot
            // leaves it resized.
            Vector3 relative = vector3 - position;
            int index = RelativeToSubtileIndex(relative, layer);

            if(furnitureOnMe == null || furnitureOnMe.Length != PlaceableItem.LayeredTiles)
            {
                furnitureOnMe = HelperMonkey.ResizeArray(furnitureOnMe, PlaceableItem.LayeredTiles);
            }

            if (index == -1)
            {
                Debug.LogError("something wrong here");
                return;
            }

            furnitureOnMe[index] = with;
        }

        internal void DeOccSubTile(Vector3 vector3, PlaceableItem.PlaceableLayer layer)
        {
            Vector3 relative = vector3 - position;
            int index = RelativeToSubtileIndex(relative, layer);

            // Unlike OccSubTile, a wrong-length array is replaced with an empty one rather than
            // resized.
            if(furnitureOnMe == null || furnitureOnMe.Length != PlaceableItem.LayeredTiles)
            {
                furnitureOnMe = new TileObject_Furniture[PlaceableItem.LayeredTiles];
            }

            if (index == -1)
            {
                Debug.LogError("something has gone goofy here");
            }
            else
            {
                furnitureOnMe[index] = null;
            }

            // weLeftEmpty turns true when any slot still holds furniture; status becomes empty
            // only when every slot is clear, so removing the last piece frees the tile.
            bool weLeftEmpty = false;
            for (int i = 0; i < furnitureOnMe.Length; i++)
            {
                if (!TileObject_Furniture.CheckNull(furnitureOnMe[i]))
                    weLeftEmpty = true;
            }
            if (!weLeftEmpty)
            {
                status = TileStatus.empty;
            }
        }

        private int RelativeToSubtileIndex(Vector3 relative, PlaceableItem.PlaceableLayer layer)
        {
            // Each layer owns four slots starting at layer * 4, and offsets of about ±0.25 pick
            // the quadrant: (+x,+z) 0, (+x,-z) 1, (-x,+z) 2, (-x,-z) 3. For example relative
            // (0.25, 0, -0.25) on layer 1 gives 1 + 4 = 5; any other offset gives -1.
            int layerOff = (int)layer;

            if(Mathf.RoundToInt(relative.x * 4) == 1)
            {
                if(Mathf.RoundToInt(relative.z * 4) == 1)
                {
                    return (layerOff * 4);
                }
                else if(Mathf.RoundToInt(relative.z * 4) == -1)
                {
                    return 1 + (layerOff * 4);
                }
            }
            if (Mathf.RoundToInt(relative.x * 4) == -1)
            {
                if (Mathf.RoundToInt(relative.z * 4) == 1)
                {
                    return 2 + (layerOff * 4);
                }
                else if (Mathf.RoundToInt(relative.z * 4) == -1)
                {
                    return 3 + (layerOff * 4);
                }
            }

            return -1;
        }

        public bool SubTileIsOcc(Vector3 tile, PlaceableItem.PlaceableLayer layer)
        {
            // A tile with no furniture array is treated as free, and unlike OccSubTile it is not
            // resized here.
            if (furnitureOnMe == null || furnitureOnMe.Length == 0)
                return false;

            Vector3 relative = tile - position;

            int index = RelativeToSubtileIndex(relative, layer);
            if(index == -1)
            {
                Debug.LogError("something wrong");
                return false;
            }

            return !TileObject_Furniture.CheckNull(furnitureOnMe[index]);
        }

        public void CancelOobletJob()
        {
            // The job's owner loses its job link before the tile drops its reference, so neither
            // side keeps pointing at the cancelled job.
            OobletJob j = oobletJobOnThisTile;
            if (j == null)
                return;

            if (j.belongsTo != null)
                j.belongsTo.job = null;

            oobletJobOnThisTile = null;
        }
    }
}
