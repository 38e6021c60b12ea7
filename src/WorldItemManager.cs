/*
 * Keeps one persistent manager for the player's house, the farm's size and the Oobay shop, and
 * reacts to scene loads, game ticks and player interactions. Scene loads render the house exterior
 * or interior from the nested PlayerBuildingTemplate. AddDecor, RemoveDecor and the upgrade
 * helpers change that template and move items through the player inventory. Tick seeds and resets
 * the Oobay listing and drives wild growth and shrine ticks. HarvestCreatureRoutine plays a timed
 * harvest sequence for a creature, and the debug GUI calls tile helpers that till, untill and grow
 * farm tiles around the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TileStuff;
using OobSave;

using static HelperMonkey;


/// <summary>
/// Also a SaveableClass, so Save together with savedIndex and isSaved carry its state into the save
/// system.
/// </summary>
public class WorldItemManager : MonoBehaviour, SaveableClass {
    /// <summary>
    /// Filled lazily by I(), which every static helper in this class reaches through, including the
    /// nested template's upgrade methods.
    /// </summary>
    public static WorldItemManager instance;

    /// <summary>
    /// A null list means the shop has never been seeded; Tick uses this to add the starting
    /// indefinite item once.
    /// </summary>
    public List<OobayItem> itemsOnOobay;
    public List<OobayItem> playerItemsOnOobay;

    public PlayerBuildingTemplate playerHouse;

    public int nextPlacedItemRotation = 0;


    /// <summary>
    /// Serves as the farm's override index in GetSceneOverrideIndex and as the index into the
    /// farm's nature-junk table in UpgradeFarmToSize_1.
    /// </summary>
    public int farmSize;
    public const bool showFurnitureTutorial = false;


    /// <summary>
    /// Length in seconds of the first pause in HarvestCreatureRoutine, after the harvest prefab
    /// spawns and before its animator is enabled.
    /// </summary>
    private float debug_waitTime = 0.75f;
    #region resource references

    #endregion

    #region singleton
    /// <summary>
    /// Prefers an existing scene object; only a freshly created one gets Init and
    /// SingletonBehaviour, so a found instance keeps whatever playerHouse it already had.
    /// </summary>
    public static WorldItemManager I() {
        if (instance == null) {
            instance = FindObjectOfType<WorldItemManager>();
        }
        if (instance == null) {
            instance = new GameObject().AddComponent<WorldItemManager>();
            // Names the new GameObject after the type, so it shows as "WorldItemManager" in the
            // hierarchy.
            instance.gameObject.name = instance.GetType().ToString();
            instance.Init();
            instance.SingletonBehaviour();
        }
        return instance;
    }
    /// <summary>
    /// Marks this object to survive scene loads, then destroys it if any other WorldItemManager
    /// exists, so a duplicate does not linger.
    /// </summary>
    void SingletonBehaviour() {
        DontDestroyOnLoad(gameObject);
        if (FindObjectsOfType<WorldItemManager>().Length != 1) {
            Destroy(gameObject);
        }
    }
    #endregion
    #region mirror
    public void OpenMirror(PlayerInteraction i) {
        UIManager.I().GetPanel<UI_Wardrobe>().Init();
    }
    #endregion
    #region scene related
    /// <summary>
    /// Interactable.InitAll runs before either render. The farm scene builds the house exterior and
    /// the house scene builds the interior, both from playerHouse.
    /// </summary>
    public void SceneWasLoaded() {
        Interactable.InitAll();
        SceneTag scene = GameManager.I().WhatSceneAreWeIn();

        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.playerFarm) {
            RenderPlayerHouse();
        }

        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.playerHouse) {
            RenderPlayerHouseInterior();

            Stats.Statistics s = Stats.Statistics.I();

            int num_buyFurnitureActions = s.GetCountOfAction(Stats.ActionType.buyFurniture, -1);
            if (num_buyFurnitureActions > 0) {
                int num_placeFurnitureActions = s.GetCountOfAction(Stats.ActionType.placedFurniture, -1);

            }
        }
    }
    #endregion
    #region weed goodies
    /// <summary>
    /// Uses two nested PercentBasedChance rolls. If both pass, one or two nurny drop and the method
    /// returns. If only the outer roll passes, a seed from coolWeeds drops instead. If the outer
    /// roll fails, nothing drops.
    /// </summary>
    public void WeedGoodies(Vector3 position, SceneTag scene) {
        if (PercentBasedChance(9f)) {
            if (PercentBasedChance(35f)) {
                //EEp Nurnys
                PickupSpawner.I().ItemExplosion_New(FullItemLibrary.Get().GetItem("nurny"), Random.Range(1, 3), position + Vector3.up * 0.5f, 0.55f, scene);
                return;
            }
            // clothplant fills three of the six slots, so a uniform index picks it for half of the
            // outcomes.
            CropTag[] coolWeeds = new CropTag[] {
                CropTag.clothplant, CropTag.clothplant,CropTag.clothplant, CropTag.pompadoot, CropTag.flooti, CropTag.sweetiebeetie
            };
            SeedItem seed = FullItemLibrary.Get().GetSeedItem(coolWeeds[Random.Range(0, coolWeeds.Length)]);
            // Random.Range with ints excludes its upper bound, so clothplant seeds drop 3 or 4 at
            // a time and every other seed drops once.
            PickupSpawner.I().ItemExplosion_New(seed, seed.associatedCrop == CropTag.clothplant ? Random.Range(3, 5) : 1, position + Vector3.up * 0.5f, 0.55f, scene);

        }
    }
    #endregion
    #region player building

    /// <summary>
    /// Members take integer values by position, starting at notApplicable = 0, so inserting or
    /// reordering a member shifts every later value.
    /// </summary>
    public enum CropTag {
        notApplicable,
        plamp,
        reetroot,
        dennisobell,
        crumberry,
        quib,
        rhubulb,
        d,
        e,
        f,
        g,
        fdsfs,
        ddddd,
        aaa,
        gggg,
        ffffff,
        rrrr,
        fdsfdsfds,
        pddd,
        oobletBulb,
        flurmbit,
        lopauliflower,
        thimbi,
        muz,
        fartichoke,
        pletelie,
        planklet,
        bubblesprouts,
        kuiyama,
        cakeorn,
        hyperglob,
        melontim,
        cellulettuce,
        caroot,
        sweetiebeetie,
        flooti,
        springbean,
        sparkflower,
        pompadoot,
        freep,
        zinooka,
        dregplant,
        clothplant
    }

    /// <summary>
    /// Returns the house's buildingSize for the house scene, farmSize for the farm scene and 0 for
    /// any other scene.
    /// </summary>
    public int GetSceneOverrideIndex(SceneTag s) {
        if (s == SceneTag.playerHouse) {
            return playerHouse.buildingSize;
        }
        if (s == SceneTag.playerFarm) {
            return farmSize;
        }
        return 0;
        
    }

    /// <summary>
    /// Both render methods fall back to the stored playerHouse when no template is passed. They
    /// look up a named hook object in the current scene, so they belong only in scenes that contain
    /// it.
    /// </summary>
    public void RenderPlayerHouse(PlayerBuildingTemplate house = null) {
        Transform hook  = GameObject.Find("playerHouseHook").transform;
        PlayerBuildingLibrary.RenderBuilding(house == null ? playerHouse : house, hook);
    }
    public void RenderPlayerHouseInterior(PlayerBuildingTemplate house = null) {
        Transform hook = GameObject.Find("buildingHook").transform;
        PlayerBuildingLibrary.RenderInterior(house == null ? playerHouse : house, hook);
    }

    #endregion

    public void HarvestCreature(HomeBuddy bud, GameObject animatedPrefab, Vector3 pos) {
        StartCoroutine(HarvestCreatureRoutine(bud, animatedPrefab, pos, Quaternion.identity));
    }

    /// <summary>
    /// Fixed waits add up to 3.5 seconds: 0.75, 0.25, 1.25, 1 and 0.25, plus single frames, before
    /// the get-panel opens. The previous music track is saved first and restored after the panel
    /// closes.
    /// </summary>
    IEnumerator HarvestCreatureRoutine(HomeBuddy bud, GameObject animatedPrefab, Vector3 pos, Quaternion rot) {
        GraphicsLibrary graphics = GraphicsLibrary.Get(); ;
        OobletLibrary oobletLibrary = OobletLibrary.Get();

        MusicTag oldMusic = MusicManager.I().currentMusic;
        MusicManager.I().TransitionToThisMusic(MusicTag.none, 0.1f, 0f);

        AudioManager.I().PlaySequence(AudioLibrary.Get().harvestingOobletSound);

        float wait = debug_waitTime;
        yield return null;

        // Movement control is switched off before the creature is moved, so the parked position
        // below is not overridden while the prefab plays.
        bud.OC().DisableForBeingMovedInCode();

        /// throw ooblet in a dying position off the side of the oobay
        bud.transform.position = new Vector3(-1000, -1000, -1000);

        GameObject inst = Instantiate(animatedPrefab, pos, rot);
        CinematicEvent ce = inst.GetComponent<CinematicEvent>();

        yield return new WaitForSeconds(wait);

        inst.GetComponentInChildren<Animator>().enabled = true;


        Animation bounceMaster = Instantiate(OobletLibrary.Get().rootBouncer).GetComponent<Animation>();
        HelperMonkey.I().Bounce(OobletLibrary.Get().clips[5], bounceMaster, inst.transform);
        ce.PlayParticleEffects();
        yield return new WaitForSeconds(0.25f);

        // Puts the creature back a quarter unit above the spawn point, facing 180 degrees, once
        // the prefab's bounce and particles have started.
        bud.OC().Teleport(pos + (Vector3.up * 0.25f), Quaternion.Euler(0, 180, 0), false);
        bud.OC().Bounce();

        MusicManager.I().TransitionToThisMusic(AudioLibrary.Get().oobletGetMusic, 0.01f, 0.5f);
        bud.OC().AnimateFaceAndThenRevert(bud.Stats().oobletType.happyFace, 2f);


        bud.OC().PlayHappy();
        bud.OC().Lovehearts();
        yield return new WaitForSeconds(1.25f);

        AudioLibrary.Get().RandomOobletJibber().Play();
        yield return new WaitForSeconds(1f);

        bud.OC().Bounce();


        yield return new WaitForSeconds(0.25f);

        UIManager.I().GetPanel<UI_OobletGet>().Go(bud.Stats());
        // Polls once per frame until the get-panel clears its static instance, so the rest of the
        // sequence waits for the player to close it.
        while(UI_OobletGet.instance != null) {
            yield return null;
        }
        
        MusicManager.I().TransitionToThisMusic(oldMusic, 0.5f, 1f);

        bud.OC().ResumeNavMeshAgentControl();
        // With fewer than 8 follow babies, for example 7, the creature becomes another one
        // following the player. At 8 or more it gets a plain Init instead.
        int maxHappyOoblets = 8;
        if (OobletManager.I().NumberOfFollowBabies() < maxHappyOoblets) {
            bud.OC().BecomeFollowBaby().Init(true, Player.instance);
        } else {
            bud.Init();
        }

        // Tells the cinematic event that the sequence is over; this is the last step.
        ce.RoutineEnded();
    }





    #region other handy stuff
    /// <summary>
    /// Gives the manager an empty house template. Only I() calls it, and only for an instance it
    /// created itself.
    /// </summary>
    public void Init() {
        playerHouse = new PlayerBuildingTemplate();
    }
    #endregion
    #region main

    /// <summary>
    /// The index must be inside itemsOnOobay, or the List indexer throws before anything changes.
    /// The item is added and the gummies are charged before the listing is removed, whether or not
    /// the listing is indefinite.
    /// </summary>
    public void BuyOobayItem(int index) {
        OobayItem i = itemsOnOobay[index];
        InventoryManager.I().playerInventory.Add(i.itemForSale, i.quantity);
        InventoryManager.I().DepleteMoney(i.TotalCost(), PurchaseHook.Currency.gummies);
        itemsOnOobay.Remove(i);
    }
    #endregion

    #region player building
    /// <summary>
    /// Holds the player's house: one slot each for outer wall covering, inner wall covering and
    /// floor, inner and outer decor arrays, a fallback outer wall and the upgrade level. It is
    /// serializable, and the debug GUI prints it with JsonUtility.
    /// </summary>
    [System.Serializable]
    public class PlayerBuildingTemplate : SaveableClass {
        public DecorativeItem outerWalls_covering;
        public DecorativeItem innerWalls_covering;
        public DecorativeItem innerFloor;
        public DecorativeItem[] innerDecor;
        public DecorativeItem[] outerDecor;

        public DecorativeItem outerWalls_base;
        public int buildingSize;

        public bool HasThisItem(DecorativeItem dec) {
            return AllDecorAsList("all").Contains(dec);
        }

        /// <summary>
        /// Any mode other than "innerOnly" or "outerOnly" returns both halves. Single slots are
        /// added even when null, so the list can hold null entries, while null decor arrays add
        /// nothing.
        /// </summary>
        public List<CollectableItem> AllDecorAsList(string mode = "all") {
            List<CollectableItem> results = new List<CollectableItem>();

            if (mode != "innerOnly") {
                results.Add(outerWalls_covering);
                if (outerDecor != null) {
                    foreach (DecorativeItem dec in outerDecor) {
                        results.Add(dec);
                    }
                }
            }

            if (mode != "outerOnly") {


                results.Add(innerWalls_covering);
                results.Add(innerFloor);
                if (innerDecor != null) {
                    foreach (DecorativeItem dec in innerDecor) {
                        results.Add(dec);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Used in the PlayerBuildingLibrary to Render the building instance. For saving sake, we allow for the outerWalls slots fo contain null.
        /// Returns either the non-null walls from the left inventory slot or the base wall style
        /// </summary>
        /// <returns></returns>
        public DecorativeItem ToRender_GetOuterWalls() {
            if (outerWalls_covering != null) {
                return outerWalls_covering;
            }
            if (outerWalls_base != null) {
                return outerWalls_base;
            } else {
                // Caches the library fallback in outerWalls_base, so later calls return it without
                // looking it up again.
                outerWalls_base = PlayerBuildingLibrary.Get().fallbackOuterWalls;
                return outerWalls_base;
            }

        }

        #region save

        public int savedIndex { get; set; }
        public bool isSaved { get; set; }

        /// <summary>
        /// Hands the whole template to a new save object, which does the actual writing.
        /// </summary>
        public void Save() {
            OobSave.WorldItemManagerPlayerBuildingTemplate_Save newFile = new OobSave.WorldItemManagerPlayerBuildingTemplate_Save();
            newFile.Save(this);
        }
        #endregion


        /// <param name="item">must be referencing down in the library</param>
        /// <returns>0 means isPossible; -1 means the house is already this size or bigger; -2 means the previous upgrade is needed first; -3 means decorating is not available; -4 means the item is no house upgrade</returns>
        public static int CanBuyThisUpgrade(CollectableItem item) {
            // The decorating toggle is checked before the item, so -3 takes priority over every
            // other code.
            if (!SystemToggle.CanDecorate()) {
                return -3;
            }
            if (item.referenceUUID == "db1c97f61a11f2c4cb60acd7a5e23b87") {
                if (WorldItemManager.I().playerHouse.buildingSize == 0) {
                    return 0;
                }
                if (WorldItemManager.I().playerHouse.buildingSize >= 1) {
                    return -1;
                }
            }
            // Example: with buildingSize 1, this second upgrade returns 0. With buildingSize 0 it
            // returns -2, because the first upgrade has not been bought.
            if (item.referenceUUID == "9b7c6d75128afea4fa285fdca20f7180") {
                if (WorldItemManager.I().playerHouse.buildingSize == 1) {
                    return 0;
                }
                if (WorldItemManager.I().playerHouse.buildingSize >= 2) {
                    return -1;
                }
                if (WorldItemManager.I().playerHouse.buildingSize == 0) {
                    return -2;
                }
            }
            return -4;
        }

        /// <summary>
        /// Sets the size to an absolute 1 or 2 rather than adding to it, and logs one
        /// increasedHouseSize action. It does not call CanBuyThisUpgrade, and an unknown id leaves
        /// the house unchanged.
        /// </summary>
        public static void UpgradeHouse(CollectableItem item) {
            switch (item.referenceUUID) {
                case "db1c97f61a11f2c4cb60acd7a5e23b87":
                    WorldItemManager.I().playerHouse.buildingSize = 1;
                    Stats.Statistics.I().LogAction(Stats.ActionType.increasedHouseSize, 1);
                    return;
                case "9b7c6d75128afea4fa285fdca20f7180":
                    WorldItemManager.I().playerHouse.buildingSize = 2;
                    Stats.Statistics.I().LogAction(Stats.ActionType.increasedHouseSize, 1);
                    return;
            }
        }
    }
    #endregion
    #region decor on house
    /// <summary>
    /// Clears every slot that holds dec, then always returns one copy of dec to the player
    /// inventory, whether or not a slot held it.
    /// </summary>
    public void RemoveDecor(DecorativeItem dec) {
        if (ArrayContains(playerHouse.innerDecor, dec)) {
            RemoveFromArray(playerHouse.innerDecor, dec);
        }
        if (ArrayContains(playerHouse.outerDecor, dec)) {
            RemoveFromArray(playerHouse.outerDecor, dec);
        }
        if (playerHouse.innerWalls_covering == dec) {
            playerHouse.innerWalls_covering = null;
        }
        if (playerHouse.innerFloor == dec) {
            playerHouse.innerFloor = null;
        }
        if (playerHouse.outerWalls_covering == dec) {
            playerHouse.outerWalls_covering = null;
        }
        InventoryManager.PlayerInv().Add(dec, 1);
    }
    /// <summary>
    /// Swaps dec into the slot its decor type selects and keeps the previous occupant in output.
    /// Only when fromInventory is true is dec taken from the inventory and the old occupant, if
    /// any, handed back. Other decor types change no slot.
    /// </summary>
    public void AddDecor(DecorativeItem dec, bool fromInventory = false) {
        DecorativeItem output = null;
        switch (dec.decorData.type) {
            case PlayerBuildingDecor.DecorType.flooring:
                output = playerHouse.innerFloor;
                playerHouse.innerFloor = dec;
                break;
            case PlayerBuildingDecor.DecorType.innerWalls:
                output = playerHouse.innerWalls_covering;
                playerHouse.innerWalls_covering = dec;
                break;
            case PlayerBuildingDecor.DecorType.outerWalls:
                output = playerHouse.outerWalls_covering;
                playerHouse.outerWalls_covering = dec;
                break;

        }
        if (fromInventory) {
            InventoryManager.PlayerInv().ConsumeThis(dec, 1);
            if (output != null) {
                InventoryManager.PlayerInv().Add(output, 1);
            }
        }
    }

    #endregion

    #region debug
    /// <summary>
    /// Shows a placeholder box instead of calling I(), so opening the debug GUI never creates the
    /// manager.
    /// </summary>
    public static void Static_DebugGUI() {
        if (instance == null) {
            GUILayout.Box("no instance of this class exists yet");
            return;
        }


        instance.Instance_DebugGUI();
    }

    /// <summary>
    /// The target must carry a PlacedItemInteractor. A container is created on first open and sized
    /// from the item. An item tagged both oven and container initialises both panels.
    /// </summary>
    public void OpenContainer(PlayerInteraction i) {
        PlacedItemInteractor pii = i.target.GetComponent<PlacedItemInteractor>();
        TileObject_Furniture tof = pii.pwi2;
        if (tof.contents == null) {
            tof.contents = new InventoryContainer();
            tof.contents.SetSizeTo(tof.item.ContainerSize());
        }
        if (tof.item.IsTaggedAs(ItemTag.oven)) {
            UIManager.I().GetPanel<UI_Oven>().Init(tof);
        }
        if (tof.item.IsTaggedAs(ItemTag.container)) {
            UIManager.I().GetPanel<UI_NewContainer>().Init(tof);
        }
    }

    /// <summary>
    /// Must run inside an OnGUI pass, since GUILayout buttons only report clicks there.
    /// </summary>
    public void Instance_DebugGUI() {
        if (GUILayout.Button("auto grow a bunch of crops")) {
            AutoGrow();
        }
        if (GUILayout.Button("auto grow (plus ooblet bulbs)")) {
            AutoGrow(true);
        }
        if (GUILayout.Button("untill")) {
            Untill_Auto();
        }
        if (GUILayout.Button("auto till x")) {
            AutoTill(true);
        }
        if (GUILayout.Button("auto till z ")) {
            AutoTill(false);
        }
        if (GUILayout.Button("auto till rect")) {
            AutoTillRect();
        }
        if (GUILayout.Button("upgrade farm")) {
            UpgradeFarmToSize_1();
        }
        GUILayout.Label(JsonUtility.ToJson(playerHouse));
    }

    /// <summary>
    /// farmSize is set before tiles are prewarmed and before indexing farmTilesNatureJunk, so both
    /// use size 1.
    /// </summary>
    public void UpgradeFarmToSize_1() {
        farmSize = 1;
        TileManager.I().PrewarmTiles(SceneTag.playerFarm);
        TileManager.PlaceNatureJunk(SceneDataLibrary.Get().farmTilesNatureJunk[farmSize]);

    }

    void Untill_Auto() {
        List<TileData> allTiles = TileManager.I().tiles;
        // Mathf.RoundToInt rounds a halfway value to the even integer, so a player at x 2.5 maps
        // to tile 2 and at 3.5 to tile 4.
        int x = Mathf.RoundToInt(Player.instance.transform.position.x);
        int z = Mathf.RoundToInt(Player.instance.transform.position.z);
        Vector2 coords = new Vector2(x, z);
        TileData currentTile = TileManager.I().FindTile(SceneTag.playerFarm, new Vector3(coords.x, 0, coords.y));
        currentTile.FarmData().UnTill();
    }

    /// <summary>
    /// Tills every empty farm tile whose rounded x (when x is true) or rounded z matches the
    /// player's rounded position, giving a full line through the player.
    /// </summary>
    void AutoTill(bool x) {
        List<TileData> allTiles = TileManager.I().tiles;
        float pos = Mathf.RoundToInt((x ? Player.instance.transform.position.x : Player.instance.transform.position.z));

        if (allTiles == null) {
            return;
        }
        for (int i = 0; i < allTiles.Count; i++) {
            if (Mathf.RoundToInt((x ? allTiles[i].position.x : allTiles[i].position.z)) == pos && allTiles[i].status == TileStatus.empty && allTiles[i].scene == SceneTag.playerFarm) {
                allTiles[i].FarmData().Till();
            }
        }
    }

    /// <summary>
    /// Covers the eight tiles around the player, not the tile underneath. A player at (3.4, 7.6)
    /// rounds to (3, 8), and the tiles run from (2, 7) to (4, 9), skipping (3, 8).
    /// </summary>
    void AutoTillRect() {
        List<TileData> allTiles = TileManager.I().tiles;
        int x = Mathf.RoundToInt((Player.instance.transform.position.x));
        int z = Mathf.RoundToInt((Player.instance.transform.position.z));

        List<Vector2> coordsListed = new List<Vector2>();
        coordsListed.Add(new Vector2(x, z) + Vector2.right);
        coordsListed.Add(new Vector2(x, z) + Vector2.right + Vector2.up);
        coordsListed.Add(new Vector2(x, z) + Vector2.up);
        coordsListed.Add(new Vector2(x, z) + Vector2.left + Vector2.up);
        coordsListed.Add(new Vector2(x, z) + Vector2.left);
        coordsListed.Add(new Vector2(x, z) + Vector2.left + Vector2.down);
        coordsListed.Add(new Vector2(x, z) + Vector2.down);
        coordsListed.Add(new Vector2(x, z) + Vector2.right + Vector2.down);

        for (int i = 0; i < coordsListed.Count; i++) {
            TileData currentTile = TileManager.I().FindTile(SceneTag.playerFarm, new Vector3(coordsListed[i].x, 0, coordsListed[i].y));
            if (currentTile.status == TileStatus.empty) {
                currentTile.FarmData().Till();
            }

        }
    }

    /// <summary>
    /// Only tilled farm tiles are touched, and any tile where PercentBasedChance(70) returns true
    /// is skipped. Unplanted tiles get a random crop from DeveloperSettings.autoFillCrops first.
    /// </summary>
    void AutoGrow(bool plusOobletCrops = false) {
        List<TileData> allTiles = TileManager.I().tiles;
        if (allTiles == null) {
            return;
        }
        for (int i = 0; i < allTiles.Count; i++) {
            if (allTiles[i].scene != SceneTag.playerFarm) {
                continue;
            }
            TileObject_Farm tiled = allTiles[i].FarmData();
            if (tiled == null) {
                continue;
            }
            if (!tiled.tilled) {
                continue;
            }
            if (PercentBasedChance(70f)) {
                continue;
            }

            if (!tiled.cropPlanted) {
                CropTag cp = DeveloperSettings.Get().autoFillCrops[Random.Range(0, DeveloperSettings.Get().autoFillCrops.Length)];
                tiled.crop = FarmingLibrary.Get().GetCropType(cp);
                tiled.cropPlanted = true;
            }

            // Sets progress to between a quarter of growTime and the full growTime, cut to an int.
            // For growTime 10 and scale 0.43, progress becomes 4.
            float scale = Random.Range(0.25f, 1f);
            float newTimeToGrowIn = tiled.crop.growTime * scale;
            tiled.cropGrowthProgress = (int)newTimeToGrowIn;
            tiled.Water(false);
        }
    }
    #endregion

    #region ticks

    /// <summary>
    /// The midnight tick (timeOfDayInTicks 0) resets the Oobay, every 60th tick ticks shrines, and
    /// every 240th tick grows wild objects once the game has run more than 20 ticks.
    /// </summary>
    public void Tick(int tick) {
        if (GameManager.I().ticksGameRunning > 20) // these tick things are messing up the intro cutscene
        {
            if (GameManager.I().timeOfDayInTicks % 240 == 0) {
                WorldManager.I().GrowNewWildObjects();
            }
        }


        #region oobay stuff
        if (itemsOnOobay == null) {

            // AddIndefiniteItemToOobay also creates the list, so the backpack is added once, not
            // on every tick.
            AddIndefiniteItemToOobay(FullItemLibrary.Get().GetItem("black_backpack"));

        }

        if (GameManager.I().timeOfDayInTicks == 0) {
            PopulateOobay();
        }
        #endregion

        if (GameManager.I().timeOfDayInTicks % 60 == 0) {
            WorldManager.I().TickShrines();
        }

    }

    /// <summary>
    /// Indefinite entries survive PopulateOobay. They are listed as one unit at a price multiplier
    /// of 1.
    /// </summary>
    public void AddIndefiniteItemToOobay(CollectableItem itm) {
        if (itemsOnOobay == null) {
            itemsOnOobay = new List<OobayItem>();
        }
        OobayItem newItem = new OobayItem();
        newItem.itemForSale = itm;
        newItem.quantity = 1;
        newItem.priceMultiplier = 1f;
        newItem.indefiniteItem = true;
        itemsOnOobay.Add(newItem);
    }

    /// <summary>
    /// Rebuilds the listing from the indefinite entries only, so each other entry is dropped at the
    /// daily reset. A null list becomes an empty one.
    /// </summary>
    public void PopulateOobay() {
        int maxItems = Random.Range(1, 5);

        List<OobayItem> replacementItems = new List<OobayItem>();

        if (itemsOnOobay != null) {
        for (int i = 0; i < itemsOnOobay.Count; i++) {
            if (itemsOnOobay[i].indefiniteItem) {
                replacementItems.Add(itemsOnOobay[i]);
                maxItems--;
            }
        }
        }

        itemsOnOobay = replacementItems;
    }
    #endregion

    #region save

    public int savedIndex { get; set; }
    public bool isSaved { get; set; }

    /// <summary>
    /// Passes the whole manager to a new save object, which does the writing.
    /// </summary>
    public void Save() {
        OobSave.WorldItemManager_Save newFile = new OobSave.WorldItemManager_Save();
        newFile.Save(this);
    }
    #endregion
}
