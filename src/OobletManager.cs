/*
 * Keeps the player's roster of ooblets and spawns them into each scene, choosing what to spawn
 * from the status stored on each ooblet's stats. I() finds or creates the single manager.
 * SceneWasLoaded and LoadTheBabies then turn roster entries into in-world objects: followers at
 * the player, home and coop ooblets on the farm, and deposited ooblets in the wilds. The petting
 * cutscene first places three lazily created helper transforms, then moves the player and the
 * ooblet onto them. Portraits are rendered once per portrait ID and kept in two parallel lists,
 * and saving is handed to OobSave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Stats;

public class OobletManager : MonoBehaviour, SaveableClass {
    /// <summary>
    /// Set by I(), either to a manager already in the scene or to one it creates.
    /// </summary>
    public static OobletManager instance;

    //This may or may not be more trouble than it's worth
    public bool playerWonLastBattle;
    public bool playerCancelledBattle;

    /// <summary>
    /// The roster, where each entry's stats.status decides where it spawns. ForcePlayerOoblets and
    /// Debug_ClearHomeBuddies replace the whole list, so any list reference held elsewhere stops
    /// tracking the roster.
    /// </summary>
    public List<PlayerOoblet> playerOoblets;
    /// <summary>
    /// Spawned at shuffled hooks when the badgetownWilds scene loads; OnLoad forces each entry's
    /// status to inWildlands.
    /// </summary>
    public List<OobletStats> depositedOobletsInWildlands;
    public List<OobletSpecies> wildlandsHistory;

    /// <summary>
    /// Entourage cap used by Followbabies_SpaceInEntourage: with 8 followers there is no more room.
    /// </summary>
    public const int standardEntSize = 8;
    public const int maxOobletNumber_total = 12;

    /// <summary>
    /// Lazily created scene objects that GetPettingHooks repositions before every petting cutscene:
    /// the player's spot, the ooblet's spot, and the midpoint between them.
    /// </summary>
    Transform pettingHelper, pettingHelper_oob, pettingHelper_hw;

    /// <summary>
    /// Parallel to mobletPortraitIDs: the texture at index i belongs to the ID at index i.
    /// SavePortrait creates and appends to both lists together.
    /// </summary>
    List<Texture> mobletPortraits;
    List<string> mobletPortraitIDs;
    Camera portraitCam;
    /// <summary>
    /// Vertical offset for the portrait camera and its drawing hook. It grows by 10 per new
    /// portrait and wraps from above 500 back to -500, so successive portraits are drawn at
    /// different heights.
    /// </summary>
    int portraitOffsetIterator;

    //One time messages
    public bool rehomeIntroductionOccured;
    public bool wildlandsUIOpened;

    #region Core
    /// <summary>
    /// Returns an existing manager if the scene has one; otherwise it builds a new GameObject named
    /// after the class. Init and SingletonBehaviour run only on that created instance, so a manager
    /// found in the scene keeps its own lists.
    /// </summary>
    public static OobletManager I() {
        if (!instance) {
            instance = FindObjectOfType<OobletManager>();
        }
        if (!instance) {
            instance = new GameObject().AddComponent<OobletManager>();
            instance.gameObject.name = instance.GetType().ToString();
            instance.Init();
            instance.SingletonBehaviour();
        }
        return instance;
    }
    /// <summary>
    /// Keeps the manager across scene loads, and destroys this object again if another manager
    /// already exists.
    /// </summary>
    void SingletonBehaviour() {
        DontDestroyOnLoad(gameObject);
        if (FindObjectsOfType<OobletManager>().Length != 1) {
            Destroy(this.gameObject);
        }
    }
    public void Init() {
        playerOoblets = new List<PlayerOoblet>();
    }
    /// <summary>
    /// Counts roster entries whose status is following. It skips null entries and returns 0 when
    /// the roster is null.
    /// </summary>
    public int NumberOfFollowBabies(bool excludeTooSad = false) {
        if (playerOoblets == null) return 0;
        int r = 0;
        for (int i = 0; i < playerOoblets.Count; i++) {
            if (playerOoblets[i] == null) continue;
            if (playerOoblets[i].stats.status == OobletStats.Status.following) {
                r++;
            }
        }
        return r;
    }
    /// <summary>
    /// Forwards whole ticks only. Each ooblet's first argument is true only on tick 100.
    /// </summary>
    public void Tick(bool wholeTick, int tick) {
        if (!wholeTick) return;
        for (int i = 0; i < playerOoblets.Count; i++) {
            playerOoblets[i].Tick(tick == 100, tick);
        }
    }
    /// <summary>
    /// Farm scenes spawn home and coop ooblets; the wilds scene spawns deposited ooblets. Other
    /// scenes spawn nothing from here.
    /// </summary>
    public void SceneWasLoaded(SceneTag s) {
        if (s == SceneTag.playerFarm) LoadHomeBuddies();
        if (s == SceneTag.badgetownWilds) LoadDepositedOoblets();
    }
    #endregion
    #region Petting

    //Expensive methods this should probably be using free functions
    Transform PettingHelper() {
        // Unity's == null also holds for a destroyed object, so the helper is rebuilt after a
        // scene unload destroys it.
        if (pettingHelper == null) {
            pettingHelper = new GameObject().transform;
            pettingHelper.gameObject.name = "pettinghelper";
        }
        return pettingHelper;
    }
    public Transform PettingHelper_Oob() {
        if (pettingHelper_oob == null) {
            pettingHelper_oob = new GameObject().transform;
            pettingHelper_oob.gameObject.name = "pettinghelper_oob";
        }
        return pettingHelper_oob;
    }
    Transform PettingHelper_Halfway() {
        if (pettingHelper_hw == null) {
            pettingHelper_hw = new GameObject().transform;
            pettingHelper_hw.gameObject.name = "pettinghelper_halfway";
        }
        return pettingHelper_hw;
    }
    /// <summary>
    /// Runs the coroutine on this persistent manager so it keeps going after the Grumboire UI
    /// closes.
    /// </summary>
    public void PetFromGrumboire(PlayerOoblet ooblet) {
        this.StartCoroutine(PetFromGrumboire_Routine(ooblet));
    }
    //A slightly different cutscene, where the ooblet sort of stays still, and the player hunches over
    IEnumerator PetFromGrumboire_Routine(PlayerOoblet pettingOoblet) {
        UI_GrumboireNewOoblets.instance.CloseGrumboire();

        // Following is switched off during the cutscene so the ooblet does not walk after the
        // player while being moved to its spot. The original doFollow value is restored
        // afterwards.
        FollowBaby fb = pettingOoblet.FollowBaby();
        bool origFollowState = false;
        if (fb != null) {
            origFollowState = fb.doFollow;
            fb.doFollow = false;
        }
        // Waits for the whole petting routine to finish before the UI is reopened.
        yield return StartCoroutine(PetOobletRoutine(pettingOoblet.stats.OC()));
        if (fb != null) {
            fb.doFollow = origFollowState;
        }

        UIManager.I().GetPanel<UI_GrumboireModal>().OpenLast();
        // Waits one frame after reopening the modal before checking for the panel instance and
        // selecting the petted ooblet in it.
        yield return null;
        if (UI_GrumboireNewOoblets.instance != null) {
            UI_GrumboireNewOoblets.instance.ChooseOoblet(pettingOoblet.stats);
            FindObjectOfType<UI_OobletInfoNew>().ForceMenu();
        }
    }
    public void GetPettingHooks(OobletController oc) {
        // The midpoint between the ooblet and the player, including height, rotated to the scene's
        // orientation. Example: with the midpoint at the origin facing +z, the ooblet spot is
        // (0,0,-0.5) and the player spot is (-0.5,0,0.25), turned to face the ooblet spot.
        PettingHelper_Halfway().position = Vector3.Lerp(oc.transform.position, Player.instance.transform.position, 0.5f);
        PettingHelper_Halfway().rotation = Quaternion.Euler(0, SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).sceneOrientation, 0);

        PettingHelper_Oob().transform.position = PettingHelper_Halfway().transform.position - PettingHelper_Halfway().transform.forward * 0.5f;
        PettingHelper_Oob().rotation = PettingHelper_Halfway().rotation;

        PettingHelper().position = PettingHelper_Halfway().transform.position + PettingHelper_Halfway().transform.forward * 0.25f - PettingHelper_Halfway().transform.right * 0.5f;
        PettingHelper().LookAt(PettingHelper_Oob());
    }
    public IEnumerator PetOobletRoutine(OobletController oc) {
        // The camera setting and target are captured first so they can be restored after the
        // cutscene.
        CameraSetting oldSetting = CameraLerp.instance.cameraSetting;
        Transform oldTarget = CameraLerp.instance.cameraTarget;

        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0f);
        GetPettingHooks(oc);
        // Stops the nav agent and clears its velocity before sending the ooblet to its petting
        // spot, so leftover motion does not carry it past the spot.
        oc.NavAgent().isStopped = true;
        oc.NavAgent().velocity = Vector3.zero;
        oc.GoHere(PettingHelper_Oob(), false);
        

        if (!StartingScenario.CustomDevSettings.Get().disableCameraMovementDuringPettingCutscene) {
            CameraLerp.instance.ChangeTarget(oc.transform, false);
            CameraLerp.instance.SwitchState("cutsceneZommedInCam4");
            CameraLerp.instance.InstantSnapToState();
        }
        Player.instance.SetPathTargetWithFixedOrientation(PettingHelper().transform.position, PettingHelper().transform.position + PettingHelper().transform.forward);
        Timeout tm = new Timeout();
        // Waits until both the player and the ooblet reach their spots, or until 6 seconds of
        // unscaled time pass, so a blocked path cannot stall the cutscene.
        while ((!Player.instance.ReachedTarget() || !oc.ReachedTarget()) && !tm.TimedOut(6f)) {
            yield return null;
        }
        yield return new WaitForSeconds(0.3f);
        Player.instance.PA().PlayClip("pettingOoblet", 1.0f);
        yield return new WaitForSeconds(1f);
        oc.AnimateFaceAndThenRevert(oc.stats.oobletType.happyFace, 2f);
        oc.PlayPetting();
        oc.Lovehearts();
        yield return new WaitForSeconds(1f);
        // Only player-owned ooblets that are found in the roster register the petting through
        // BePet; wild ones just play the animation.
        if (oc.stats.belongsToPlayer) {
            PlayerOoblet p = GetPlayerOobletByStats(oc.stats);
            if (p != null) p.BePet();
        }
        // The camera is restored only under the same dev setting that let it move, so a cutscene
        // that never moved the camera leaves it alone.
        GameManager.I().TransitionState(GameManager.GameState.normal, 0f);
        if (!StartingScenario.CustomDevSettings.Get().disableCameraMovementDuringPettingCutscene) {
            CameraLerp.instance.SwitchState(oldSetting);
            CameraLerp.instance.ChangeTarget(oldTarget, false);
        }
    }
    #endregion
    #region Debug
    /// <summary>
    /// Pages 1, 2 and 4 draw debug GUIs; any other page draws nothing.
    /// </summary>
    public static void Static_DebugGUI(int page = 1) {
        if(instance == null) {
            GUILayout.Box("no instance of this class exists yet");
            return;
        }
        if (page == 1)
            instance.Instance_DebugGUI();
        if (page == 2)
            instance.Instance_DebugGUI_ChooseOoblets();
        if (page == 4)
            instance.Instance_DebugGUI_ManageOoblets();
    }
    void Instance_DebugGUI_ManageOoblets() {
        for (int i = 0; i < playerOoblets.Count; i++) {
            GUILayout.BeginHorizontal();
            GUILayout.Box(playerOoblets[i].stats.oobletType.species.ToString());
            GUILayout.Box(playerOoblets[i].stats.status.ToString());
            // Returns right after removing an entry so the loop never indexes into the changed
            // list during this GUI pass.
            if (GUILayout.Button("delete")) {
                playerOoblets.Remove(playerOoblets[i]);
                return;
            }
            GUILayout.EndHorizontal();
        }
    }
    /// <summary>
    /// A null list counts as 0, and null entries are skipped before the filter is called.
    /// </summary>
    public int CountOobletsInList(List<OobletStats> list, OobletFilterDelegate filter) {
        int r = 0;
        for (int i = 0; i < (list == null ? 0 : list.Count); i++) {
            if (list[i] != null && filter(list[i]))
                r++;
        }
        return r;
    }
    public delegate bool OobletFilterDelegate(OobletStats oob);
    public Transform OobExit() {
        return SceneData.GetOobEntranceHook();
    }
    /// <summary>
    /// All three overloads end in the InventoryCell version. The cell overload returns on an empty
    /// cell before anything is logged or consumed.
    /// </summary>
    public void FeedOoblet(CollectableItem itm, OobletStats oob, bool inWorld = false) {
        InventoryCell s = InventoryManager.PlayerInv().GetCellContainingItem(itm);
        FeedOoblet(s, oob, inWorld);
    }
    public void FeedOoblet(int cellIndex, OobletStats oob, bool inWorld = false) {
        InventoryCell s = InventoryManager.PlayerInv().itms[cellIndex];
        FeedOoblet(s, oob, inWorld);
    }
    public void FeedOoblet(InventoryCell c, OobletStats oob, bool inWorld = false) {
        if (c.IsEmpty()) return;
        Statistics.I().LogAction(ActionType.fedOoblet);
        AudioManager.I().Play2D(AudioLibrary.Get().gulp,1);
        // The cell's template is cast to HarvestedItem, so the fed item must be a harvested item.
        HarvestedItem food = (HarvestedItem)c.template;
        c.ConsumeOne();
        // inWorld picks the spawned ooblet's controller for effects; otherwise the UI ooblet plays
        // the eating animation and particles.
        if (inWorld) {
            oob.OC().PlayHappy();
            Instantiate(GraphicsLibrary.Get().eatEffect, oob.OC().transform.position, Quaternion.identity);
        }
        else {
            oob.UIOoblet().PlayAnimation(OobletLibrary.Get().eatAnimations_perRig);
            oob.UIOoblet().ParticleEffect(GraphicsLibrary.Get().eatEffect);
        }
    }
    /// <summary>
    /// True while fewer than standardEntSize ooblets follow: 7 gives true, 8 gives false.
    /// </summary>
    public bool Followbabies_SpaceInEntourage() {
        int maximumOobletsInEntourage = standardEntSize;
        return (I().NumberOfFollowBabies(false) < maximumOobletsInEntourage);
    }

    public void ForcePlayerOoblets(BattleTestHelper.OobletTemplateHelper[] oobs, bool doSpawnNow = true) {
        // Discards the current roster. MakePlayerOoblet appends each new ooblet to the fresh list
        // and keeps the template's level, since forceLevelOne is false.
        playerOoblets = new List<PlayerOoblet>();
        for (int i = 0; i < oobs.Length; i++) {
            PlayerOoblet p = null;
            p = MakePlayerOoblet(oobs[i].GetStats(false), false);
            p.stats.status = OobletStats.Status.following;
            if (doSpawnNow) {
                p.InstanceAsFollowBaby(OobExit());
            }
        }
    }
    public void Instance_DebugGUI_ChooseOoblets() {
        GUILayout.Space(30);
        // Each index is cast to OobletSpecies, which assumes the enum values run 0..N-1 with no
        // gaps.
        int numberOfSpecies = Enum.GetNames(typeof(OobletSpecies)).Length;
        for (int i = 0; i < numberOfSpecies; i++) {
            // Lays buttons out in rows of 10, closing a row at index 9, 19 and so on, or at the
            // last species. With 23 species the rows are 0-9, 10-19 and 20-22.
            if (i % 10 == 0) GUILayout.BeginHorizontal();
            OobletSpecies s = (OobletSpecies)i;
            if (GUILayout.Button(s.ToString())) {
                RandomFollowBaby(true, s);
            }
            if (GUILayout.Button("u")) {
                RandomFollowBaby(true, s, OobletSpeciesData.SpeciesVariation.Rarity.unusual);
            }
            if (GUILayout.Button("g")) {
                RandomFollowBaby(true, s, OobletSpeciesData.SpeciesVariation.Rarity.gleamy);
            }
            GUILayout.Space(10);

            if (i % 10 == 9 || i == numberOfSpecies - 1) {
                GUILayout.EndHorizontal();
                GUILayout.Space(15);
            }
        }
    }
    public void Debug_ClearHomeBuddies() {
        // Keeps only following ooblets; every other entry is dropped from the roster.
        List<PlayerOoblet> allFollowers = new List<PlayerOoblet>();
        foreach(PlayerOoblet p in playerOoblets) {
            if (p.stats.status == OobletStats.Status.following) {
                allFollowers.Add(p);
                continue;
            }
        }
        playerOoblets = allFollowers;
    }
    public void Instance_DebugGUI() {
        if (GUILayout.Button("random follow baby"))
            RandomFollowBaby();
        if (GUILayout.Button("clear all homebuddies"))
            Debug_ClearHomeBuddies();
        if (GUILayout.Button("send all player moblets home"))
            SendAllPlayerOobletsHome();
        if (GUILayout.Button("all appropriate follow babies"))
            Debug_AllAppropriateFollowBabies();
    }
    #endregion
    #region Position
    /// <summary>
    /// atHome ooblets become HomeBuddies at the TileInteractor position. Coop and nursery ooblets
    /// become work ooblets placed by HomebuddyPosition. Any other status is not spawned.
    /// </summary>
    public void LoadHomeBuddies() {
        for (int i = 0; i < playerOoblets.Count; i++) {
            OobletStats s = playerOoblets[i].stats;
            switch (s.status) {
                case OobletStats.Status.atHome:
                    LoadHomeBuddy(s);
                    break;

                case OobletStats.Status.oobcoop:
                case OobletStats.Status.nursery:
                    LoadHomeBuddy2(s, OobletLibrary.Get().homebuddyHerd);
                    break;

                default:
                    continue;
            }
        }
    }

    public void LoadDepositedOoblets() {
        if (depositedOobletsInWildlands == null) return;

        // Needs a scene object named depositedOobletHooksRoot with at least one child, because the
        // hook index below is taken modulo the child count.
        GameObject r = GameObject.Find("depositedOobletHooksRoot");
        Transform[] HKs = new Transform[r.transform.childCount];
        for (int i = 0; i < HKs.Length; i++) {
            HKs[i] = r.transform.GetChild(i);
        }
        HKs = HelperMonkey.RandomizeBuiltinArray(HKs, true);

        // Cycles through the shuffled hooks, so several ooblets can share a hook. With 5 ooblets
        // and 3 hooks, they use hooks 0,1,2,0,1.
        for (int i = 0; i < depositedOobletsInWildlands.Count; i++) {
            int h = i % HKs.Length;
            OobletStats stats = depositedOobletsInWildlands[i];
            LoadDepositedOoblet(stats, HKs[h]);
        }
    }
    public void LoadDepositedOoblet(OobletStats stats, Transform hk) {
        //this is silly but +/- necessary because of the marketplace
        OobletController c = stats.oobletType.SpawnOoblet(stats, hk.position, Quaternion.identity).GetComponent<OobletController>();
        // The spawned ooblet is converted into a DepositedOoblet, then given its hook and an
        // interactor.
        DepositedOoblet d = c.BecomeOobletOfType<DepositedOoblet>();
        d.Init(hk);
        d.SetupInteractor();
    }

    //either hooktransform or position? shrug
    Vector3 HomebuddyPosition(OobletStats stats, OobletHerdData herd) {
        // Chooses a position in priority order: the tile of a real job, then the first non-null
        // tile near the ooblet's coop, then a random point inside the herd's trigger radii.
        if (stats.job != null && stats.job.jobType != OobletJobType.none && stats.job.jobLocation_tile != null) {
            return stats.job.jobLocation_tile.position;
        }
        if (stats.MyCoop() != null) {
            TileStuff.TileData[] tiles = stats.MyCoop().NearbyTiles();
            if (tiles != null) {
                for (int i = 0; i < tiles.Length; i++) {
                    if (tiles[i] != null) return tiles[i].position;
                }
            }
        }
        return HelperMonkey.GetRandomPositionInsideRadii(herd.triggerRadii);
    }

    public void LoadHomeBuddy2(OobletStats stats, OobletHerdData herd) {
        Vector3 p = HomebuddyPosition(stats, herd);

        LoadWorkOoblet(stats, p);
    }
    void LoadWorkOoblet(OobletStats stats, Vector3 position) {
        // Spawns the ooblet and converts it into a WorkOoblet at the given position.
        OobletController c = stats.oobletType.SpawnOoblet(stats, position, Quaternion.identity).GetComponent<OobletController>();
        WorkOoblet w = c.BecomeOobletOfType<WorkOoblet>();
    }
    public void LoadHomeBuddy(OobletStats stats, Vector3 position) {
        GameObject g = stats.oobletType.SpawnOoblet(stats, position, Quaternion.identity);
        HomeBuddy h = g.AddComponent<HomeBuddy>();
        h.Init();
    }
    public void LoadHomeBuddy(OobletStats stats, Transform hook = null) {
        // With no hook, the position comes from the first TileInteractor found in the scene.
        Vector3 position = hook == null ? FindObjectOfType<TileInteractor>().transform.position : hook.position;
        LoadHomeBuddy(stats, position);
    }
    /// <summary>
    /// Sets every roster entry to atHome, followers included. Entries already spawned in the world
    /// are told to run home.
    /// </summary>
    public void SendAllPlayerOobletsHome() {
        for (int i = 0; i < playerOoblets.Count; i++) {
            OobletGoToHomeLocation(playerOoblets[i].stats, OobletStats.Status.atHome);
        }
    }
    /// <summary>
    /// Returns the stats objects themselves, not copies, so changes through the list affect the
    /// roster.
    /// </summary>
    public List<OobletStats> GetCurrentFollowBabies_Stats() {
        List<OobletStats> followbabies = new List<OobletStats>();
        for (int i = 0; i < playerOoblets.Count; i++) {
            if (playerOoblets[i].stats.status == OobletStats.Status.following) {
                followbabies.Add(playerOoblets[i].stats);
            }
        }

        return followbabies;
    }
    public List<PlayerOoblet> GetCurrentFollowBabies() {
        List<PlayerOoblet> followbabies = new List<PlayerOoblet>();
        for (int i = 0; i < playerOoblets.Count; i++) {
            if (playerOoblets[i].stats.status == OobletStats.Status.following) {
                followbabies.Add(playerOoblets[i]);
            }
        }

        return followbabies;
    }
    /// <summary>
    /// Everything not in a coop, which includes followers and ooblets at home.
    /// </summary>
    public List<PlayerOoblet> GetUncoopedOobs() {
        List<PlayerOoblet> r = new List<PlayerOoblet>();
        foreach(PlayerOoblet o in playerOoblets) {
            if (o.stats.status == OobletStats.Status.oobcoop) continue;
            r.Add(o);
        }
        return r;
    }
    #endregion
    #region Instantiation
    /// <summary>
    /// Counts only entries whose status is atHome.
    /// </summary>
    public int NumberOfBarnMoblets() {
        int r = 0;
        for (int i = 0; i < playerOoblets.Count; i++) {
            if (playerOoblets[i].stats.status == OobletStats.Status.atHome)
                r++;
        }
        return r;
    }
    public bool PlayerHasFollowBabies(bool excludeDead = false) {
        return NumberOfFollowBabies(excludeDead) > 0;
    }
    /// <summary>
    /// Returns -1 when nobody is following.
    /// </summary>
    public int HighestLevelFollowBaby() {
        int r = -1;
        for (int i = 0; i < playerOoblets.Count; i++) {
            var p = playerOoblets[i].stats;
            if (p.status == OobletStats.Status.following && p.level > r)
                r = p.level;
        }
        return r;
    }
    public OobletStats RandomOobletWithRandomAccessory(OobletAccessory overrideAcc, List<OobletSpecies> exclude) {
        OobletStats o = OobletLibrary.Get().GetRandomStarterMobletStats();
        // Redraws up to 1000 times to avoid excluded species. If every draw hits an excluded
        // species, the last one is kept anyway.
        for (int i = 0; i < 1000; i++) {
            if (!exclude.Contains(o.oobletType.species)) break;
            o = OobletLibrary.Get().GetRandomStarterMobletStats();
        }
        // Random.Range with ints excludes the upper bound, so rarity is 0, 1 or 2.
        o.rarity = (OobletSpeciesData.SpeciesVariation.Rarity)UnityEngine.Random.Range(0, 3);

        CollectableItem[] accs = FullItemLibrary.Get().GetOobletAccessories();
        // A null override picks a random accessory; the as cast yields null if that item is not an
        // OobletAccessory.
        OobletAccessory rAcc = overrideAcc == null ? accs[UnityEngine.Random.Range(0, accs.Length)] as OobletAccessory : overrideAcc;
        o.ToggleAccessory_Debug(rAcc);
        return o;
    }
    public OobletController CreateRandomOoblet(Vector3 pos, Quaternion rot) {
        OobletStats o = OobletLibrary.Get().GetRandomStarterMobletStats().RandomizeAccessories();
        return o.oobletType.SpawnOoblet(o, pos, rot).GetComponent<OobletController>();
    }
    public FollowBaby RandomFollowBaby(bool specify = false, OobletSpecies species = OobletSpecies.chickadingding, OobletSpeciesData.SpeciesVariation.Rarity rarity = OobletSpeciesData.SpeciesVariation.Rarity.common, int level = -1) {
        // When a species is specified but has no data, nothing is created and null is returned.
        if (specify && OobletLibrary.Get().GetOobletType(species) == null) {
            Debug.Log("uuuuh that ooblet doesn't exist");
            return null;
        }
        OobletStats macaron;
        if (specify) {
            macaron = OobletLibrary.Get().GetRandomStarterMobletStats(species).RandomizeAccessories();
            macaron.rarity = rarity;
        }
        else {
            macaron = OobletLibrary.Get().GetRandomStarterMobletStats().RandomizeAccessories();
        }

        // The roster entry is created at level 1 and then overwritten: level -1 gives a random 1
        // to 3, since the int upper bound is excluded.
        PlayerOoblet totallyNotAlistOfPlayerOoblets = MakePlayerOoblet(macaron, true, false, macaron.rarity);
        totallyNotAlistOfPlayerOoblets.stats.level = level == -1 ? UnityEngine.Random.Range(1, 4) : level;
        return totallyNotAlistOfPlayerOoblets.InstanceAsFollowBaby(OobExit());
    }
    public void Debug_AllAppropriateFollowBabies() {
        List<OobletSpecies> apps = OobletLibrary.Get().AppropriateOoblets();
        for (int i = 0; i < apps.Count; i++) {
            RandomFollowBaby(true, apps[i], OobletSpeciesData.SpeciesVariation.Rarity.common, 1);
        }
    }
    public PlayerOoblet MakePlayerOoblet(OobletStats template, bool forceLevelOne = true, bool upgradeMoves = false, OobletSpeciesData.SpeciesVariation.Rarity rarity = OobletSpeciesData.SpeciesVariation.Rarity.common) {
        // Works on a clone, so the template stays unchanged. The moveset is rebuilt for the final
        // level.
        OobletStats o = template.Clone();
        if (forceLevelOne)
            o.level = 1;
        o.moveSet = OobletLibrary.Get().GetOobletType(o.oobletType.species).ClonedMovesetForLevel(o.level, upgradeMoves);
        PlayerOoblet p = new PlayerOoblet(o);

        playerOoblets.Add(p);
        // The rarity argument always overwrites the clone's rarity, defaulting to common, so
        // callers must pass the template's rarity to keep it.
        o.rarity = rarity;
        Statistics.I().LogOoblet(o);
        return p;
    }
    public PlayerOoblet MakePlayerOoblet_Existing(OobletStats existingOoblet) {
        // Adds the given stats object itself, without cloning, so the roster and the caller share
        // it.
        PlayerOoblet p = new PlayerOoblet(existingOoblet);

        playerOoblets.Add(p);
        return p;
    }
    #endregion
    #region Helpers
    public void OobletGoToHomeLocation(OobletStats stats, OobletStats.Status status) {
        // The status changes even when the ooblet is not spawned; only spawned ooblets are told to
        // run home.
        stats.status = status;

        if (stats.oobletInWorld == null) {
            return;
        }

        stats.oobletInWorld.GetComponent<OobletController>().RunHome();
    }
    public PlayerOoblet GetPlayerOobletByStats(OobletStats m) {
        for (int i = 0; i < playerOoblets.Count; i++) {
            // Matches by reference, so a cloned stats object will not be found.
            if (playerOoblets[i].stats == m)
                return playerOoblets[i];
        }
        return null;
    }
    #endregion
    #region Instantiating full babies
    /// <summary>
    /// hooks must be at least as long as oobs. Null stats leave a null slot in the result, and only
    /// FollowBaby and HomeBuddy are initialised here.
    /// </summary>
    public T[] LoadOobletsAsType<T>(OobletStats[] oobs, Vector3[] hooks) where T : OobletBehaviour {
        T[] ooblets = new T[oobs.Length];
        for (int i = 0; i < oobs.Length; i++) {
            if (oobs[i] != null) {
                T y = oobs[i].oobletType.SpawnOoblet(oobs[i], hooks[i], Quaternion.identity).AddComponent<T>();

                if (typeof(T) == typeof(FollowBaby))
                    (y as FollowBaby).Init(false, null);
                if (typeof(T) == typeof(HomeBuddy))
                    (y as HomeBuddy).Init();
                ooblets[i] = y;
            }
        }
        return ooblets;
    }
    public void LoadTheBabies(SceneTransition st) {
        // Followers spawn at the player's transform and are stored back on their roster entries.
        if (!st.doLoadFollowBabies) return;
        Transform spawnPos = Player.instance.transform;

        if (playerOoblets == null) {
            return;
        }

        for (int i = 0; i < playerOoblets.Count; i++) {
            if (playerOoblets[i].stats.status == OobletStats.Status.following) {
                playerOoblets[i].followBaby = InstanceFollowBaby(playerOoblets[i].stats, spawnPos);
            }
        }
    }
    public FollowBaby InstanceFollowBaby(OobletStats m, Transform entranceObject) {
        GameObject g = m.oobletType.SpawnOoblet(m, entranceObject.position, entranceObject.rotation);
        FollowBaby f = g.AddComponent<FollowBaby>();

        // Followers are initialised to follow Player.instance.
        f.Init(true, Player.instance);
        return f;
    }
    public HomeBuddy InstanceHomeBuddy(OobletStats m, Transform entranceObject) {
        GameObject g = m.oobletType.SpawnOoblet(m, entranceObject.position, entranceObject.rotation);
        HomeBuddy f = g.AddComponent<HomeBuddy>();

        f.Init();
        return f;
    }
    #endregion

    #region Portraits
    public Texture MakePortrait(OobletStats stats) {
        // Returns the cached texture when this ID was rendered before. Only a cache miss advances
        // the offset and renders a new 256x256 texture.
        string id = stats.GetPortraitID();
        Texture check = GetPortraitByID(id);
        if (check != null) return check;
        else portraitOffsetIterator += 10;
        // 500 becomes 510, which passes the limit and wraps to -500.
        if(portraitOffsetIterator > 500) {
            portraitOffsetIterator = -500;
        }

        RenderTexture r = new RenderTexture(256, 256, 24);
        r.antiAliasing = 8;
        r.filterMode = FilterMode.Trilinear; //ooh myy

        // Created once and kept disabled, so it renders only through the explicit Render call.
        if (portraitCam == null) {
            portraitCam = new GameObject().AddComponent<Camera>();
            portraitCam.cullingMask = DataLibrary.Get().renderUIMask;
            portraitCam.orthographic = true;
            portraitCam.enabled = false;
            portraitCam.clearFlags = CameraClearFlags.Depth;
        }
        portraitCam.orthographicSize = 0.67f;
        // The camera's height uses the same offset as PortraitHook, so it frames the ooblet drawn
        // at that height.
        portraitCam.transform.position = new Vector3(-100f, 0.65f + portraitOffsetIterator,100);
        portraitCam.targetTexture = r;

        var uio = stats.UIOoblet();
        uio.BeDrawn(uio.PortraitHook(portraitOffsetIterator));

        // The lighting state is saved, forced to three sunny days at a fixed time for the render,
        // then restored and recalculated. This way portraits look the same at any time of day.
        var d = LightingSystem.instance.days;
        var f = LightingSystem.instance.manualControl;
        var m = LightingSystem.instance.newTime;
        LightingSystem.instance.days = new DaySchedule[] {
            GraphicsLibrary.Get().sunnyDay,
            GraphicsLibrary.Get().sunnyDay,
            GraphicsLibrary.Get().sunnyDay,
        };
        LightingSystem.instance.manualControl = true;
        LightingSystem.instance.newTime = 720;
        LightingSystem.instance.NewCalculate();
        portraitCam.Render();

        LightingSystem.instance.days = d;
        LightingSystem.instance.manualControl = f;
        LightingSystem.instance.newTime = m;
        LightingSystem.instance.NewCalculate();

        SavePortrait(r, id);
        // The camera is detached from the texture after rendering so the next portrait cannot draw
        // into it.
        portraitCam.targetTexture = null;
        return r;
    }
    void SavePortrait(Texture texture, string id) {
        if(mobletPortraitIDs == null) {
            mobletPortraitIDs = new List<string>();
            mobletPortraits = new List<Texture>();
        }
        mobletPortraitIDs.Add(id);
        mobletPortraits.Add(texture);
    }
    Texture GetPortraitByID(string id) {
        // Linear search by ID; null when nothing has been cached yet.
        if (mobletPortraitIDs == null) return null;
        for (int i = 0; i < mobletPortraitIDs.Count; i++) {
            if (mobletPortraitIDs[i] == id) return mobletPortraits[i];
        }
        return null;
    }
    #endregion

    public List<PlayerOoblet> GetHomeBuddies() {
        List<PlayerOoblet> s = new List<PlayerOoblet>();
        // A null roster yields an empty list.
        for (int i = 0; i < (playerOoblets == null ? 0 : playerOoblets.Count); i++) {
            if (playerOoblets[i].AtHome())
                s.Add(playerOoblets[i]);
        }
        return s;
    }
    public List<OobletStats> GetHomeBuddies_Stats() {
        List<OobletStats> s = new List<OobletStats>();
        for (int i = 0; i < (playerOoblets == null ? 0 : playerOoblets.Count); i++) {
            if (playerOoblets[i].AtHome())
                s.Add(playerOoblets[i].stats);
        }
        return s;
    }
    /// <summary>
    /// Each call resizes the tier array to the OobletTier count and forces tiers 0 and 1 unlocked
    /// before reading the species' tier.
    /// </summary>
    public bool TierUnlocked(OobletSpecies species) {
        OobletSpeciesData data = OobletLibrary.Get().GetOobletType(species);
        WorldManager.I().oobletTiers = HelperMonkey.ResizeArray(WorldManager.I().oobletTiers, Enum.GetNames(typeof(OobletTier)).Length);
        WorldManager.I().oobletTiers[0] = true;
        WorldManager.I().oobletTiers[1] = true;

        return WorldManager.I().oobletTiers[(int)data.tier];
    }

    public int savedIndex {
        get;
        set;
    }

    public bool isSaved {
        get;
        set;
    }

    /// <summary>
    /// All saving is handed to OobSave.
    /// </summary>
    public void Save() {
        new OobSave.OobletManager_Save().Save(this);
    }

    /// <summary>
    /// Total accessory count across the whole roster.
    /// </summary>
    public int GetNumberOfOobletAccessories() {
        int n = 0;
        for (int i = 0; i < playerOoblets.Count; i++) {
            n += playerOoblets[i].stats.accessories.Count;
        }
        return n;
    }

    /// <summary>
    /// After loading, every non-null deposited ooblet is given status inWildlands.
    /// </summary>
    internal void OnLoad() {
        if (depositedOobletsInWildlands != null) {
            for (int i = 0; i < depositedOobletsInWildlands.Count; i++) {
                if (depositedOobletsInWildlands[i] == null) continue;
                if (depositedOobletsInWildlands[i].status == OobletStats.Status.inWildlands) continue;
                depositedOobletsInWildlands[i].status = OobletStats.Status.inWildlands;
            }
        }
    }

    /// <summary>
    /// Measures elapsed unscaled time, so time scale changes do not stretch it. It times out only
    /// once strictly more than the given seconds have passed.
    /// </summary>
    public class Timeout {
        float began;
        public Timeout() {
            began = Time.unscaledTime;
        }
        public bool TimedOut(float time) {
            return Time.unscaledTime - began > time;
        }
    }
}
