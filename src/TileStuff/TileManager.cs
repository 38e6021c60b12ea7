/*
 * Keeps the tile grid for every scene: a flat list of TileData found by scene plus rounded x and
 * z, with farm records and placed furniture records kept in separate lists. Other systems reach
 * the single instance through I(), which finds or creates it. Placement goes through
 * PlaceItem_New, which registers a furniture record, lets it occupy tiles, and renders it only
 * when its scene is the one loaded. Tick advances tiles, then farm records, then furniture, then
 * refreshes tile interactors, and last makes a random rock and branch spawn attempt. All lookups
 * are linear scans over these lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TileStuff
{
    /// <summary>
    /// This is the manager for all the tiles and furnishings and stuff. Basically everything that isn't usually granular enough for the usable scene
    /// </summary>
    public class TileManager : MonoBehaviour, SaveableClass
    {
        public Vector3 offset; //use this to adjust the position of the grid for OOC5
        /// <summary>
        /// Cached singleton that I() fills lazily. Static_DebugGUI reads it directly, so that
        /// method never creates a manager.
        /// </summary>
        static TileManager instance;
        /// <summary>
        /// Returns the cached instance. Failing that it returns one already in the scene. If there
        /// is none it builds a new GameObject named TileManager and marks it to survive scene
        /// loads.
        /// </summary>
        public static TileManager I()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TileManager>();
            }
            if (instance == null)
            {
                instance = new GameObject().AddComponent<TileManager>();
                instance.gameObject.name = "TileManager";
                GameObject.DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }

        //START SECTION FOR INSTANCE MEMBERS

        public List<TileData> tiles; //ALL OF THE TILE DATA
        public List<TileObject_Furniture> furniture; //all of the furniture data
        public List<TileObject_Farm> farm; //all of the farm data
        private Transform cursorHelper;

        /// <summary>
        /// Debug entry point that draws only a message when no manager exists yet, rather than
        /// calling I() and creating one.
        /// </summary>
        public static void Static_DebugGUI()
        {
            if (instance == null)
            {
                GUILayout.Box("no instance of this class exists yet");
                return;
            }
            instance.Instance_DebugGUI();
        }

        /// <summary>
        /// Draws debug info and cheat buttons with immediate-mode GUI, so it must be called from a
        /// GUI pass. Each button acts during the frame it is clicked.
        /// </summary>
        public void Instance_DebugGUI()
        {
            //DISPLAY INFO ABOUT WHATEVER THE PLAYER IS LOOKING AT
            if (InputController.I().lookingAt != null)
            {
                if (InputController.I().lookingAt.interactor != null)
                {
                    // Exact type comparison, so a subclass of TileInteractor would not show its
                    // debug panel here.
                    if (InputController.I().lookingAt.interactor.GetType() == typeof(TileInteractor))
                    {
                        TileInteractor tInteractor = (TileInteractor)InputController.I().lookingAt.interactor;
                        tInteractor.DebugGUI();
                    }
                }
            }

            //BEAUTIFUL FARM HELPER
            if (GUILayout.Button("beautiful farm helper"))
            {
                InventoryManager.PlayerInv().Add(FullItemLibrary.Get().GetItem("woodenPath"), 1000, false);
                InventoryManager.PlayerInv().Add(FullItemLibrary.Get().GetItem("1_MediumSprinkler"), 1000, false);
            }
            //SPAWN ROCKS
            if (GUILayout.Button("debug spawn rocks"))
            {
                // Returns from the whole method, so the buttons below are not drawn on that frame
                // while on the player farm.
                if (GameManager.I().WhatSceneAreWeIn() == SceneTag.playerFarm)
                {
                    UIManager.I().GetPanel<UI_ErrorTip>().Init("nothing will spawn while you're on the farm");
                    return;
                }
                // Raising the static flag makes TryToSpawnRocks use a chance of 100 for these 100
                // attempts. It is lowered right after so normal ticks go back to the day-based
                // chance.
                DebugGUI.debugHigherChance = true;
                for (int i = 0; i < 100; i++)
                {
                    TryToSpawnRocks();
                }
                DebugGUI.debugHigherChance = false;
            }
            if (GUILayout.Button("remove rocks and branches"))
            {
                // Scans every tile in all scenes. Only furniture tagged as farm branch or farm
                // rock is removed.
                for (int i = 0; i < tiles.Count; i++)
                {
                    TileData data = tiles[i];
                    if (data.status == TileStatus.furniture)
                    {
                        PlaceableItem furnitureItem = data.FurnitureData().item;
                        if (furnitureItem != null)
                        {
                            if (furnitureItem.IsTaggedAs(ItemTag.farmBranch) || furnitureItem.IsTaggedAs(ItemTag.farmRock))
                            {
                                data.FurnitureData().Remove();
                            }
                        }
                    }
                }
            }
            if (GUILayout.Button("remove weeds"))
            {
                for (int i = 0; i < tiles.Count; i++)
                {
                    TileData data = tiles[i];
                    if (data.IsWeedy())
                    {
                        // Sets weediness to -1 to clear the weeds on each weedy tile.
                        data.weediness = -1;
                    }
                }
            }

            if (GUILayout.Button("dry farm"))
            {
                for (int i = 0; i < tiles.Count; i++)
                {
                    // Unlike DryOutFarm, this goes through each tile's FarmData() rather than the
                    // farm list.
                    tiles[i].FarmData().wetness = 0;
                }
            }
        }

        //FOR COLLECTABLE ITEMS ONLY!!!!!
        public bool TilesContainThis(CollectableItem itm)
        {
            for (int i = 0; i < (tiles == null ? 0 : tiles.Count); i++)
            {
                TileData it = tiles[i];
                if (it != null)
                {
                    for (int j = 0; j < (it.furnitureOnMe == null ? 0 : it.furnitureOnMe.Length); j++)
                    {
                        if (it.furnitureOnMe[j] != null)
                        {
                            if (it.furnitureOnMe[j].item == itm)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reference search in the tiles list. It gives -1 when either the list or the argument is
        /// null, or when there is no match.
        /// </summary>
        public int IndexOfTile(TileData tile)
        {
            if (tiles == null)
            {
                return -1;
            }
            if (tile == null)
            {
                return -1;
            }
            for (int i = 0; i < tiles.Count; i++)
            {
                if (tiles[i] == tile)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Same reference search as IndexOfTile, over the farm list.
        /// </summary>
        public int IndexOfFarmData(TileObject_Farm f)
        {
            if (farm == null)
            {
                return -1;
            }
            if (f == null)
            {
                return -1;
            }
            for (int i = 0; i < farm.Count; i++)
            {
                if (farm[i] == f)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Picks one of the four neighbours one unit away and makes it weedy. Random.Range with int
        /// bounds excludes the top value, so num is 0 to 3: 0 is right, 1 is left, 2 is back, and 3
        /// keeps forward. Nothing happens if that neighbour has no tile or holds furniture.
        /// </summary>
        public void SpreadWeediness(SceneTag s, Vector3 pos)
        {
            //can't make weeds appear if weedsrocksandjunk is turnned off
            if (!SystemToggle.Get().weedsRocksAndJunk)
            {
                return;
            }

            int num = UnityEngine.Random.Range(0, 4);
            Vector3 dir = Vector3.forward;
            if (num == 0)
            {
                dir = Vector3.right;
            }
            if (num == 1)
            {
                dir = Vector3.left;
            }
            if (num == 2)
            {
                dir = Vector3.back;
            }
            TileData t = FindTile(s, pos + dir);
            if (t == null)
            {
                return;
            }
            if (t.status == TileStatus.furniture)
            {
                return;
            }
            t.BecomeWeedy();
        }

        //HELPERS!!!!!!!
        public bool OnPath(Vector3 pos)
        {
            TileData data = FindTile(SceneTag.playerFarm, pos);
            if (data == null)
            {
                return false;
            }
            return (data.status == TileStatus.furniture);
        }

        //PUBLIC STANDARD METHODS BELOW THIS!!!!

        public void SceneWasLoaded()
        {
            SceneTag curScene = GameManager.I().WhatSceneAreWeIn();
            List<TileObject_Furniture> uniqueFurnitureOnThisScene = new List<TileObject_Furniture>();
            for (int i = 0; i < (tiles == null ? 0 : tiles.Count); i++)
            {
                TileData t = tiles[i];
                if (t != null)
                {
                    if (t.scene == curScene)
                    {
                        //find furniture
                        for (int j = 0; j < (t.furnitureOnMe == null ? 0 : t.furnitureOnMe.Length); j++)
                        {
                            TileObject_Furniture f = t.furnitureOnMe[j];
                            if (f != null && !uniqueFurnitureOnThisScene.Contains(f))
                            {
                                uniqueFurnitureOnThisScene.Add(f);
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < uniqueFurnitureOnThisScene.Count; i++)
            {
                uniqueFurnitureOnThisScene[i].RenderInWorld();
            }
        }
        /// <summary>
        /// Sets wetness to 0 on every non-null farm record.
        /// </summary>
        public void DryOutFarm()
        {
            for (int i = 0; i < (farm == null ? 0 : farm.Count); i++)
            {
                if (farm[i] != null)
                {
                    farm[i].wetness = 0;
                }
            }
        }
        /// <summary>
        /// Calls itm.OnPlace, builds the furniture record, starts container contents for container
        /// items, adds the record to the furniture list and lets it occupy its tiles. The placement
        /// check runs only when doubleCheck is true, so callers that skip it must have checked
        /// first, as TryToSpawnItemOnTile does. Any exception in the try block is logged with item,
        /// position, rotation and scene, and the method returns false.
        /// </summary>
        public bool PlaceItem_New(PlaceableItem itm, Vector3 position, int rotation, SceneTag s, bool doubleCheck = false)
        {
            if (doubleCheck)
            {
                if (!PlaceItemHelper.CanIPlaceThisObjectAtRootPoint(itm, rotation, s, position))
                {
                    return false;
                }
            }
            itm.OnPlace();
            TileObject_Furniture f = new TileObject_Furniture(itm, s, position, rotation);
            //we also want to call other onplace methods
            try
            {
                if (itm.IsTaggedAs(ItemTag.container))
                {
                    f.InitContents();
                }
                if (furniture == null)
                {
                    furniture = new List<TileObject_Furniture>();
                }
                furniture.Add(f);

                f.OccupyAppropriateTiles();
            }
            catch (Exception e)
            {
                DebugGUI.OobletsException("TileManager | OccupyAppropraiteTile", e);
                Debug.Log(itm.name + " " + position.ToString("F2") + " " + rotation.ToString() + " " + s.ToString());
                return false;
            }
            // Records for scenes that are not loaded are only stored here. SceneWasLoaded renders
            // them later.
            if (GameManager.I().WhatSceneAreWeIn() == s)
            {
                f.RenderInWorld();
            }
            return true;
        }

        /// <summary>
        /// Returns the tile at the rounded x and z for this scene, or creates it. A new tile keeps
        /// the given x and z but gets y set to 0, and the tiles list is created on first use.
        /// </summary>
        public TileData FindOrCreateTile(SceneTag scene, Vector3 position)
        {
            //try to find existing tile
            TileData found = FindTile(scene, position);
            if (found == null)
            {
                found = new TileData();
                found.position = new Vector3(position.x, 0, position.z);
                found.scene = scene;
                if (tiles == null)
                {
                    tiles = new List<TileData>();
                }
                tiles.Add(found);
            }
            return found;
        }

        //fake a dictionary!
        public delegate bool TileFilter(TileData tile);
        public TileData FindTile(TileFilter filter)
        {
            for (int i = 0; i < (tiles == null ? 0 : tiles.Count); i++)
            {
                if (tiles[i] == null)
                {
                    continue;
                }
                if (filter(tiles[i]))
                {
                    return tiles[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Rounds x and z to the nearest integer before matching, so (2.6, 5, -1.4) looks up x = 3,
        /// z = -1 and ignores y.
        /// </summary>
        public TileData FindTile(SceneTag s, Vector3 position)
        {
            int x = Mathf.RoundToInt(position.x);
            int z = Mathf.RoundToInt(position.z);
            return FindTile(s, x, z);
        }
        /// <summary>
        /// Returns the first tile in the list with this scene and whole-number coordinates, or null
        /// when the list is null or nothing matches.
        /// </summary>
        public TileData FindTile(SceneTag s, int x, int z)
        {
            for (int i = 0; i < (tiles == null ? 0 : tiles.Count); i++)
            {
                if (tiles[i].scene == s)
                {
                    if (tiles[i].X() == x && tiles[i].Z() == z)
                    {
                        return tiles[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Works on a shuffled copy of the list, so the match is random while the order of the
        /// tiles list stays the same.
        /// </summary>
        public TileData FindTile_Random(TileFilter filter)
        {
            TileData[] d = tiles.ToArray();
            HelperMonkey.RandomizeBuiltinArray(d);
            for (int i = 0; i < (d == null ? 0 : d.Length); i++)
            {
                if (d[i] == null)
                {
                    continue;
                }
                if (filter(d[i]))
                {
                    return d[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Shuffles the caller's array in place before searching, so the caller sees its order
        /// change.
        /// </summary>
        public TileData FindTile_FromThese(TileFilter filter, TileData[] fromThese)
        {

            HelperMonkey.RandomizeBuiltinArray(fromThese);
            for (int i = 0; i < (fromThese == null ? 0 : fromThese.Length); i++)
            {
                if (fromThese[i] == null)
                {
                    continue;
                }
                if (filter(fromThese[i]))
                {
                    return fromThese[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the farm record linked to this tile by reference, or creates and registers one.
        /// This keeps one record per tile as long as records are only added here.
        /// </summary>
        public TileObject_Farm FindOrCreateFarmTile(TileData tile)
        {
            if (farm == null)
            {
                farm = new List<TileObject_Farm>();
            }
            for (int i = 0; i < farm.Count; i++)
            {
                if (farm[i].tile == tile)
                {
                    return farm[i];
                }
            }
            TileObject_Farm added = new TileObject_Farm();
            added.tile = tile;
            farm.Add(added);
            return added;
        }
        /// <summary>
        /// Returns the furniture in the lowest layer of the tile, checking layers 0 up to
        /// LayeredTiles - 1. It returns null when every layer is empty.
        /// </summary>
        public TileObject_Furniture FindFurnitureData(TileData tile)
        {
            for (int i = 0; i < PlaceableItem.LayeredTiles; i++)
            {
                TileObject_Furniture f = HelperMonkey.SafeFetch(i, tile.furnitureOnMe);
                if (TileObject_Furniture.CheckNull(f) == false)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// Swaps x and z, then negates x and/or z, to turn a facing-forward offset into another
        /// facing. Example: (1, 0, 2) with switchAxis and flipz gives (2, 0, 1) and then (2, 0,
        /// -1).
        /// </summary>
        private Vector3 RotateDirection(bool switchAxis, bool flipx, bool flipz, Vector3 src)
        {
            Vector3 r = src;
            if (switchAxis)
            {
                r = new Vector3(r.z, r.y, r.x);
            }
            if (flipx)
            {
                r = new Vector3(r.x * -1, r.y, r.z);
            }
            if (flipz)
            {
                r = new Vector3(r.x, r.y, r.z * -1);
            }
            return r;
        }
        /// <summary>
        /// Turns each offset to match the harvester's facing, then adds pos and harvests any grown
        /// crop on that tile into the harvester's contents. Direction 1 maps (1, 0, 2) to (2, 0,
        /// -1), 2 maps it to (-1, 0, -2), 3 maps it to (-2, 0, 1), and any other value leaves it
        /// unchanged.
        /// </summary>
        public void HarvestTilesAround(SceneTag s, Vector3 pos, Vector3[] tilesToHarvest, int direction, TileObject_Furniture harvester)
        {
            for (int i = 0; i < tilesToHarvest.Length; i++)
            {
                Vector3 h = tilesToHarvest[i];
                if (direction == 1)
                {
                    h = RotateDirection(true, false, true, h);
                }
                if (direction == 2)
                {
                    h = RotateDirection(false, true, true, h);
                }
                if (direction == 3)
                {
                    h = RotateDirection(true, true, false, h);
                }
                h += pos;
                TileData t = FindTile(s, h);
                if (t != null)
                {
                    if (t.FarmData().CropIsGrown())
                    {
                        t.FarmData().HarvestToContainer(harvester.contents);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same facing rotation as HarvestTilesAround. The result has one slot per offset,
        /// kept in the same order, and the slot is null where no tile exists.
        /// </summary>
        public TileData[] GetTilesAround(SceneTag s, Vector3 pos, Vector3[] positions, int direction)
        {
            TileData[] t = new TileData[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                Vector3 h = positions[i];
                if (direction == 1)
                {
                    h = RotateDirection(true, false, true, h);
                }
                if (direction == 2)
                {
                    h = RotateDirection(false, true, true, h);
                }
                if (direction == 3)
                {
                    h = RotateDirection(true, true, false, h);
                }
                h += pos;
                TileData tile = FindTile(s, h);
                t[i] = tile;
            }
            return t;
        }

        /// <summary>
        /// Warming on a snowy day also waters. Example: water false and warm true on a snowy day
        /// calls Water(true) and then Warm(). On other days only Warm() runs. Null entries are
        /// skipped. The parameter named tiles hides the field.
        /// </summary>
        public void WaterOrWarmTiles(TileData[] tiles, bool water = false, bool warm = false)
        {
            bool snowy = GameManager.I().todayTag == GameManager.DayTag.snowy;
            bool warm_only = warm && snowy; //warming on a snowy day also waters the tile
            for (int i = 0; i < tiles.Length; i++)
            {
                if (tiles[i] != null)
                {
                    if (water || warm_only)
                    {
                        tiles[i].FarmData().Water(true);
                    }
                    if (warm)
                    {
                        tiles[i].FarmData().Warm();
                    }
                }
            }
        }

        /// <summary>
        /// The order matters here: tiles, then farm records, then furniture, then every tile's
        /// interactor is refreshed so it reflects this tick's changes. Spawning comes last.
        /// </summary>
        public void Tick(int tick)
        {
            for (int i = 0; i < (tiles == null ? 0 : tiles.Count); i++)
            {
                tiles[i].Tick();
            }
            for (int i = 0; i < (farm == null ? 0 : farm.Count); i++)
            {
                farm[i].Tick();
                // Runs on every 20th tick, including tick 0. Extra ticks are bonus / 5 in integer
                // division, so a bonus of 12 adds 2 and any bonus below 5 adds none.
                if (tick % 20 == 0)
                {//the following pertains to farm bonus.
                    int num_times_to_tick = farm[i].bonus / 5;
                    for (int j = 0; j < num_times_to_tick; j++)
                    {
                        farm[i].Tick(false, true);
                    }
                }
            }
            for (int i = 0; i < (furniture == null ? 0 : furniture.Count); i++)
            {
                furniture[i].Tick();
            }
            for (int i = 0; i < (tiles == null ? 0 : tiles.Count); i++)
            {
                tiles[i].RefreshInteractor();
            }
            TryToSpawnRocks();
        }

        /// <summary>
        /// Makes two independent rolls, one for a rock and one for a branch. The chance is 0.07 up
        /// to day 3, 0.2 from day 4 to 10 and 0.5 after that, or 100 while the debug flag is set.
        /// </summary>
        public void TryToSpawnRocks()
        {
            if (!SystemToggle.Get().weedsRocksAndJunk)
            {
                return;
            }

            bool intrinsically_boosted = GameManager.I().day > 3;
            bool even_more_boost = GameManager.I().day > 10;
            float floatingSpawnChanceOutOfOnHundred = intrinsically_boosted ? even_more_boost ? 0.5f : 0.2f : 0.07f;
            if (DebugGUI.debugHigherChance)
            {
                floatingSpawnChanceOutOfOnHundred = 100;
            }
            if (HelperMonkey.PercentBasedChance(floatingSpawnChanceOutOfOnHundred, 100))
            {
                TileData rockPoint = FindRandomEmptyTile();
                if (rockPoint == null)
                {
                    // When no tile qualifies the whole method returns, so the branch roll is
                    // skipped too.
                    return;
                }
                // A tilled but unplanted farm tile is untilled before the rock goes on it. Planted
                // tiles were already excluded by FindRandomEmptyTile.
                if (rockPoint.status == TileStatus.farm)
                {
                    if (rockPoint.FarmData().tilled)
                    {
                        rockPoint.FarmData().UnTill();
                    }
                }
                //dont worry about checking if we can place the object, we already check this in FindRandomEmptyTile
                PlaceItemHelper.placingRocksAndStuff = true;
                // The static placingRocksAndStuff flag stays raised only for this one placement
                // call. The rotation is random, from 0 to 3.
                TryToSpawnItemOnTile(rockPoint, ItemLibrary.Get().rocks[UnityEngine.Random.Range(0, ItemLibrary.Get().rocks.Length)], UnityEngine.Random.Range(0, 4));
                PlaceItemHelper.placingRocksAndStuff = false;
            }
            if (HelperMonkey.PercentBasedChance(floatingSpawnChanceOutOfOnHundred, 100))
            {
                TileData branchPoint = FindRandomEmptyTile();
                if (branchPoint == null)
                {
                    return;
                }
                if (branchPoint.status == TileStatus.farm)
                {
                    if (branchPoint.FarmData().tilled)
                    {
                        branchPoint.FarmData().UnTill();
                    }
                }
                PlaceItemHelper.placingRocksAndStuff = true;
                TryToSpawnItemOnTile(branchPoint, ItemLibrary.Get().branches[UnityEngine.Random.Range(0, ItemLibrary.Get().branches.Length)], UnityEngine.Random.Range(0, 4));
                PlaceItemHelper.placingRocksAndStuff = false;
            }
        }
        /// <summary>
        /// Places the item only when PlaceItemHelper allows it at the tile's position and rotation.
        /// That is why PlaceItem_New is called without its own doubleCheck.
        /// </summary>
        public void TryToSpawnItemOnTile(TileData tile, PlaceableItem itm, int rot)
        {
            if (tile == null)
            {
                return;
            }
            if (PlaceItemHelper.CanIPlaceThisObjectAtRootPoint(itm, rot, tile.scene, tile.position))
            {
                PlaceItem_New(itm, tile.position, rot, tile.scene);
            }
        }

        /// <summary>
        /// Gives false for a null tile, and otherwise the same placement check used before
        /// spawning.
        /// </summary>
        public bool CanIPlaceItemHere(TileData tile, PlaceableItem itm, int rot)
        {
            if (tile == null)
            {
                return false;
            }
            return PlaceItemHelper.CanIPlaceThisObjectAtRootPoint(itm, rot, tile.scene, tile.position);
        }


        /// <summary>
        /// Looks up the tile by rounded position. A position with no tile does nothing.
        /// </summary>
        public void TryToSpawnItemOnTile(Vector3 tile, PlaceableItem itm, int rot, SceneTag scene)
        {
            TileData t = FindTile(scene, tile);
            TryToSpawnItemOnTile(t, itm, rot);
        }

        /// <summary>
        /// Walks a shuffled copy of all tiles and returns the first that passes these checks. The
        /// tile must not be in the scene the player is in now, must have no ooblet job, must be in
        /// a farmable scene, must not hold a planted crop, must be empty or farm status, and must
        /// not be weedy. It returns null when none qualifies.
        /// </summary>
        private TileData FindRandomEmptyTile()
        {
            //System toggles
            bool noRocksInNonFarmScenes = true;
            bool noRocksInFarmableSoil = true;
            TileData spawnPoint = null;
            TileData[] potentialTiles = tiles.ToArray();
            HelperMonkey.RandomizeBuiltinArray(potentialTiles);

            for (int i = 0; i < potentialTiles.Length; i++)
            {
                if (potentialTiles[i] == null)
                {
                    continue;
                }
                if (potentialTiles[i].scene == GameManager.I().WhatSceneAreWeIn())
                {
                    continue;
                }
                if (OobletJobHandler.TileHasJob(potentialTiles[i]))
                {
                    continue;
                }
                if (noRocksInNonFarmScenes)
                {
                    if (!SceneInfo.IsFarmableScene(potentialTiles[i].scene))
                    {
                        continue;
                    }
                }
                if (noRocksInFarmableSoil)
                {
                    TileData d = potentialTiles[i];
                    if (d.status == TileStatus.farm)
                    {
                        if (d.FarmData().cropPlanted)
                        {
                            continue;
                        }
                    }
                }
                if (potentialTiles[i].status == TileStatus.empty || (noRocksInFarmableSoil && potentialTiles[i].status == TileStatus.farm))
                {
                    if (!potentialTiles[i].IsWeedy())
                    {
                        return potentialTiles[i];
                    }
                }
            }
            return spawnPoint;
        }

        /// <summary>
        /// On any day that is not snowy, antiFreeze is cleared on every farm record. On a snowy day
        /// it is left unchanged.
        /// </summary>
        public void NewDay(GameManager.DayTag dayTag)
        {
            if (dayTag != GameManager.DayTag.snowy)
            {
                for (int i = 0; i < (farm == null ? 0 : farm.Count); i++)
                {
                    if (farm[i] != null)
                    {
                        farm[i].antiFreeze = false;
                    }
                }
            }
        }
        /// <summary>
        /// Has no body, so calling it changes nothing.
        /// </summary>
        public void EveryTileCalculateBonus(SceneTag s)
        {
            //it's not practical to iterate over every tile, every time the bonus is recalculated
        }

        /// <summary>
        /// Looks at each child of hkRoot by name, in this order: a name containing "rock" spawns a
        /// random rock, one containing "branch" spawns a random branch, one containing "weed" makes
        /// the player-farm tile at that spot weedy. A name matching more than one takes the first
        /// branch. Placement still goes through the placement check, so blocked spots get nothing.
        /// </summary>
        public static void PlaceNatureJunk(GameObject hkRoot)
        {
            //spawn items at specific places on the farm.
            for (int i = 0; i < hkRoot.transform.childCount; i++)
            {
                string gameObjName = hkRoot.transform.GetChild(i).gameObject.name;
                Vector3 ogPos = hkRoot.transform.GetChild(i).position;
                PlaceableItem itm = null;
                if (gameObjName.Contains("rock"))
                {
                    itm = ItemLibrary.Get().rocks[UnityEngine.Random.Range(0, ItemLibrary.Get().rocks.Length)];
                    I().TryToSpawnItemOnTile(ogPos, itm, UnityEngine.Random.Range(0, 4), SceneTag.playerFarm);
                }
                else if (gameObjName.Contains("branch"))
                {
                    itm = ItemLibrary.Get().branches[UnityEngine.Random.Range(0, ItemLibrary.Get().branches.Length)];
                    I().TryToSpawnItemOnTile(ogPos, itm, UnityEngine.Random.Range(0, 4), SceneTag.playerFarm);
                }
                else if (gameObjName.Contains("weed"))
                {
                    TileData w = I().FindTile(SceneTag.playerFarm, ogPos);
                    if (w != null)
                    {
                        w.BecomeWeedy(true);
                    }
                }
            }
        }

        /// <summary>
        /// Adds up oobcoopLevel over all coops, so two coops of level 3 and 5 give 8 slots.
        /// </summary>
        public int NumberOfCoopSlots()
        {
            int total = 0;
            List<TileObject_Furniture> coops = AllCoops();
            for (int i = 0; i < coops.Count; i++)
            {
                total += coops[i].item.oobcoopLevel;
            }
            return total;
        }

        /// <summary>
        /// Builds a new list each call, holding every furniture record whose item has the oobcoop
        /// tag.
        /// </summary>
        public List<TileObject_Furniture> AllCoops()
        {
            List<TileObject_Furniture> found = new List<TileObject_Furniture>();
            for (int i = 0; i < (furniture == null ? 0 : furniture.Count); i++)
            {
                if (furniture[i].item.IsTaggedAs(ItemTag.oobcoop))
                {
                    found.Add(furniture[i]);
                }
            }
            return found;
        }

        /// <summary>
        /// Creates tiles from the preset positions for the house, or for the farm at size 0 or 1.
        /// Other scenes or sizes give no positions and nothing happens. FindOrCreateTile skips
        /// positions that already have a tile, so calling this again does not add duplicates.
        /// </summary>
        public void PrewarmTiles(SceneTag scene)
        {
            //use scene data library tiles
            //each tile starts with information that we care about
            Vector3[] positions = null;
            if (scene == SceneTag.playerHouse)
            {
                positions = SceneDataLibrary.Get().houseTiles_0;
            }
            if (scene == SceneTag.playerFarm)
            {
                int size = WorldItemManager.I().farmSize;
                if (size == 0)
                {
                    positions = SceneDataLibrary.Get().farmTiles_0;
                }
                if (size == 1)
                {
                    positions = SceneDataLibrary.Get().farmTiles_1;
                }
            }

            for (int i = 0; i < (positions == null ? 0 : positions.Length); i++)
            {
                FindOrCreateTile(scene, positions[i]);
            }
        }
        //the following are associated with SaveableClass:
        public int savedIndex { get; set; }
        /// <summary>
        /// True if this has been saved to disk AND no changes have been made since then
        /// </summary>
        public bool isSaved { get; set; }
        /// <summary>
        /// Hands this manager to the matching OobSave writer, which does the actual saving.
        /// </summary>
        public void Save()
        {
            new OobSave.TileStuffTileManager_Save().Save(this);
        }
    }
}
