/*
 * Fills a ring of hook points around the battle arena with randomly generated spectator ooblets.
 * Each hook's GameObject name holds its state: "available" until Tick picks it, "ready" until
 * TryToSpawn fills it, then "done". Update spawns at ready hooks every frame and calls Tick every
 * 0.7 s to mark one more random hook ready. Every 10 s, Tick also picks shared dance animation
 * indices. Battle moves reach every spawned spectator through the static SpectatorsReact, and
 * debug keys and buttons send spectators away, bring them back, pause the disco and set idles or
 * faces.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleSpectatorSystem : MonoBehaviour
{
    private static BattleSpectatorSystem instance;

    /// <summary>
    /// Hook states are stored in each entry's GameObject name, not in a separate field.
    /// </summary>
    public GameObject[] spectatorHooks;
    /// <summary>
    /// Created on the first spawn. Entries are added per spawn and never removed here.
    /// </summary>
    private List<SpectatorOoblet> spectators;

    /// <summary>
    /// Hooks sit between 3.8 and 5.5 units from the root, picked at random for each hook.
    /// </summary>
    const float specMinDist = 3.8f;
    const float specMaxDist = 5.5f;

    /// <summary>
    /// 80 hooks spaced 360/80 = 4.5 degrees apart.
    /// </summary>
    public const int numberOfSpectators = 80;


    /// <summary>
    /// Set when spectators leave and cleared when they arrive. While it is set, Update neither
    /// spawns nor ticks.
    /// </summary>
    private bool suspendSpectators;
    bool ended;
    float lastTick;

    /// <summary>
    /// Chosen at random on the first spawn from four item ids, then shared by every spectator that
    /// gets an accessory until End clears it.
    /// </summary>
    OobletAccessory wand;

    float lastAnimationChange;

    public static BattleSpectatorSystem I()
    {
        if (!instance)
            instance = FindObjectOfType<BattleSpectatorSystem>();

        if (!instance)
        {
            instance = new GameObject().AddComponent<BattleSpectatorSystem>();
            instance.gameObject.name = "BattleSpectatorSystem";
        }

        return instance;
    }

    /// <summary>
    /// Requires an object named "spectators" in the scene. Every child is reset to "available",
    /// then 50 Ticks mark up to 50 random hooks ready, and the next Update spawns them.
    /// </summary>
    public void Go()
    {
        Transform root = GameObject.Find("spectators").transform;

        CreateSpectatorHooks(root);

        spectatorHooks = new GameObject[root.childCount];
        for (int i = 0; i < spectatorHooks.Length; i++)
        {
            spectatorHooks[i] = root.GetChild(i).gameObject;
            spectatorHooks[i].name = "available";
        }

        for (int i = 0; i < 50; i++)
            Tick();
    }

    /// <summary>
    /// Affects every SpectatorOoblet in the scene, not only those in the list. Suspending
    /// afterwards stops Update from replacing them, and the hooks keep their "done" names.
    /// </summary>
    public void AllSpectatorsLeave()
    {
        SpectatorOoblet[] specoobs = FindObjectsOfType<SpectatorOoblet>();
        foreach (SpectatorOoblet spooblet in specoobs)
            spooblet.LeaveNow();

        suspendSpectators = true;
    }

    /// <summary>
    /// Unlike the gradual Tick path, this marks every hook ready and spawns at each one at once,
    /// even when on screen, so all hooks fill in a single call.
    /// </summary>
    public void AllSpectatorsArrive()
    {
        if (spectatorHooks == null || spectatorHooks.Length == 0)
            Go();

        suspendSpectators = false;
        for (int i = 0; i < spectatorHooks.Length; i++)
        {
            GameObject hook = spectatorHooks[i];
            hook.name = "ready";
            TryToSpawn(hook, false);

        }

    }

    public void End()
    {
        // Setting ended blocks Update at once, since Destroy only takes effect at the end of the
        // frame.
        ended = true;
        wand = null;
        Destroy(gameObject);
    }

    public void NUmpadDebug()
    {
        KeyCode[] kCodes = new KeyCode[]
        {
            KeyCode.F1,
            KeyCode.F2,
            KeyCode.F3,
            KeyCode.F4,
            KeyCode.F5,
            KeyCode.F6,
            KeyCode.F7,
            KeyCode.F8,
            KeyCode.F9,
            KeyCode.F10
        };

        for (int i = 0; i < kCodes.Length; i++)
        {
            // Maps F1 to F9 onto digits 1 to 9 and F10 onto 0. For example, F3 gives i = 2 and
            // digit 3, and F10 gives i = 9 and digit 0.
            int digit = i;
            digit++;
            if (i == 9)
                digit = 0;

            if (Input.GetKeyDown(kCodes[i]))
                Numpad(digit);

        }

    }

    /// <summary>
    /// Each digit selects one debug action; the checks are separate ifs, but a given value matches
    /// only one.
    /// </summary>
    private void Numpad(int i)
    {
        if (i == 1)
            AllSpectatorsLeave();
        if (i == 2)
            AllSpectatorsArrive();
        if (i == 3)
        {
            DiscoLightSystem dls = DiscoLightSystem.BattleArena();
            dls.Pause();
            Transform boombox = GameObject.Find("animatedBoombox (1)").transform;
            // Both boomboxes move to y = -20 when the lights report paused after the call, and
            // back to y = 0.06 otherwise.
            boombox.position = new Vector3(boombox.position.x, dls.paused ? -20 : 0.06f, boombox.position.z);

            boombox = GameObject.Find("animatedBoombox").transform;
            boombox.position = new Vector3(boombox.position.x, dls.paused ? -20 : 0.06f, boombox.position.z);

            GameObject[] musicalNotes = { GameObject.Find("musicalNotesA"), GameObject.Find("musicalNotesB"), GameObject.Find("musicalNotesC") };
            foreach (GameObject g in musicalNotes)
            {
                // Note objects that are not found are skipped, so a scene without them still
                // works.
                if (g == null)
                    continue;

                var emission = g.GetComponent<ParticleSystem>().emission;
                emission.enabled = !dls.paused;

            }


        }
        if (i == 4)
        {
            // Digits 4 to 7 override the idle of every OobletController in the scene, spectators
            // included. Digits 8, 9 and 0 set a face on each, passing 5 as the second argument.
            OobletController[] ooblets = FindObjectsOfType<OobletController>();
            foreach (OobletController e in ooblets)
                e.OverrideIdle(OobletLibrary.Get().standardIdles[0], 1);
        }
        if (i == 5)
        {
            OobletController[] ooblets = FindObjectsOfType<OobletController>();
            foreach (OobletController e in ooblets)
                e.OverrideIdle(OobletLibrary.Get().standardIdles[1], 1);
        }
        if (i == 6)
        {
            OobletController[] ooblets = FindObjectsOfType<OobletController>();
            foreach (OobletController e in ooblets)
                e.OverrideIdle(OobletLibrary.Get().danceIdles[0], 1);
        }
        if (i == 7)
        {
            OobletController[] ooblets = FindObjectsOfType<OobletController>();
            foreach (OobletController e in ooblets)
                e.OverrideIdle(OobletLibrary.Get().danceIdles[1], 1);
        }
        if (i == 8)
        {
            OobletController[] ooblets = FindObjectsOfType<OobletController>();
            foreach (OobletController e in ooblets)
                e.AnimateFaceAndThenRevert(e.stats.oobletType.happyFace, 5);
        }
        if (i == 9)
        {
            OobletController[] ooblets = FindObjectsOfType<OobletController>();
            foreach (OobletController e in ooblets)
                e.AnimateFaceAndThenRevert(e.stats.oobletType.perturbedFace, 5);
        }
        if (i == 0)
        {
            OobletController[] ooblets = FindObjectsOfType<OobletController>();
            foreach (OobletController e in ooblets)
                e.AnimateFaceAndThenRevert(e.stats.oobletType.neutralFace, 5);
        }
    }

    /// <summary>
    /// Uses GUILayout, so it has to be called from an OnGUI pass. Each button maps to the same
    /// Numpad digit as its key.
    /// </summary>
    public void DebugGUI()
    {
        if (GUILayout.Button("spectators all leave (F1)"))
        {
            Numpad(1);
        }
        if (GUILayout.Button("spectators arrive (F2)"))
        {
            Numpad(2);
        }
        if (GUILayout.Button("pause disco lights (F3)"))
        {
            Numpad(3);
        }
        if (GUILayout.Button("idle a (F4)"))
        {
            Numpad(4);
        }
        if (GUILayout.Button("idle b (F5)"))
        {
            Numpad(5);
        }
        if (GUILayout.Button("idle c (F6)"))
        {
            Numpad(6);
        }
        if (GUILayout.Button("idle d (F7"))
        {
            Numpad(7);
        }
        if (GUILayout.Button("happy face (F8)"))
        {
            Numpad(8);
        }
        if (GUILayout.Button("perturbed face (F9)"))
        {
            Numpad(9);
        }
        if (GUILayout.Button("neutral face (F10)"))
        {
            Numpad(0);
        }
    }

    public void _SpectatorsReact(BattleMove_New move, int team)
    {
        if (spectators == null) return;

        for (int i = 0; i < spectators.Count; i++)
        {
            // Destroyed spectators compare equal to null under Unity's check and are skipped.
            if (spectators[i] == null)
                continue;
            else
                spectators[i].React(move, team);
        }

    }

    public static void SpectatorsReact(BattleMove_New move, int team)
    {
        // Does nothing when no instance exists; unlike I(), it never creates one.
        if (instance)
            instance._SpectatorsReact(move, team);
    }

    public void CreateSpectatorHooks(Transform root)
    {
        // A root with more than one child is treated as already populated, and nothing is added.
        if (root.childCount > 1) return;

        float evenBetterSeparationSection = 360f / (float)numberOfSpectators;
        for (int i = 0; i < numberOfSpectators; i++)
        {
            // Hook i is turned i × 4.5 degrees about y and pushed backwards along its forward
            // axis. For example, i = 20 gives 90 degrees, whose forward is +x, so the hook lands
            // 3.8 to 5.5 units on the -x side of the root.
            float thisRotWithOffset = evenBetterSeparationSection * (float)i;
            Transform p = new GameObject().transform;
            p.rotation = Quaternion.Euler(0, thisRotWithOffset, 0);
            p.transform.localScale = Vector3.one * 0.2f;
            p.position -= p.forward * UnityEngine.Random.Range(specMinDist, specMaxDist);
            p.position += root.position;
            p.parent = root;
            // Each new hook goes to index 0, so sibling order is the reverse of creation order.
            // TryToSpawn splits hooks into sides by this index.
            p.SetAsFirstSibling();
        }

    }

    private void Update()
    {
        if (suspendSpectators)
            return;

        if (ended) return;
        if (spectatorHooks == null) return;


        // Spawning at ready hooks happens every frame; marking new hooks ready is throttled to
        // once per 0.7 s.
        CheckPoints();

        if (Time.time > lastTick + 0.7f)
        {
            lastTick = Time.time;
            Tick();
        }

    }

    void CheckPoints()
    {
        if (spectatorHooks == null)
            return;

        for (int i = 0; i < spectatorHooks.Length; i++)
        {
            if (spectatorHooks[i].name == "ready")
                TryToSpawn(spectatorHooks[i], false);
        }
    }

    void TryToSpawn(GameObject hook, bool requireoffscreen = true)
    {
        int sib = hook.transform.GetSiblingIndex();

        // The hook was placed behind the root along its forward axis, so stepping another 3 units
        // back spawns the ooblet 3 units further out from the arena than its hook.
        Vector3 spawnPos = hook.transform.position - hook.transform.forward * 3;

        if (requireoffscreen)
        {
            // When the on-screen check is required, an on-screen spawn point leaves the hook
            // "ready" so a later pass can retry it.
            if (HelperMonkey.PositionIsOnScreen(spawnPos))
                return;
        }

        if (wand == null)
            wand = FullItemLibrary.Get().GetItem(new string[] { "beachySunglasses", "oobglasses2", "heartWand" , "oobglasses4" }[UnityEngine.Random.Range(0, 4)]) as OobletAccessory;

        // Picks a random species for the current scene's biome, then works on a clone of its first
        // default stats entry.
        OobletSpeciesData randomType = OobletLibrary.Get().GetOobletType(OobletLibrary.RandomOobletForBiome(SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).biome, true));
        OobletStats stats = randomType.defaultStats[0];
        stats = stats.Clone();
        // A 30-in-100 chance replaces the accessory list with the shared wand alone.
        if (HelperMonkey.PercentBasedChance(30, 100))
        {
            stats.accessories = new List<OobletAccessory>();
            stats.accessories.Add(wand);
        }
        stats.RandomizeVariation(false, true);
        stats.level = 3;

        SpectatorOoblet specc = randomType.SpawnOoblet(stats, spawnPos, Quaternion.identity).AddComponent<SpectatorOoblet>();

        // Hooks at sibling index 0 to 39 get side 0 and the rest get side 1. The shuffle in
        // GetRandomAvailableSpectatorPoint reorders the array but not the sibling indices.
        bool side = sib < 40 ? false : true;
        specc.Go(hook, side ? 1 : 0);

        if (spectators == null)
            spectators = new List<SpectatorOoblet>();

        spectators.Add(specc);

        // Marking the hook "done" keeps CheckPoints and GetRandomAvailableSpectatorPoint from
        // using it again.
        hook.name = "done";

    }

    void Tick()
    {
        // lastAnimationChange starts at 0, so the first pick happens once Time.time passes 10.
        // Both indices come from an integer Random.Range over [0, danceIdles.Length), which never
        // reaches the length.
        if(Time.time > lastAnimationChange + 10)
        {
            lastAnimationChange = Time.time;

            SpectatorOoblet.globalAnimation = new int[2];
            SpectatorOoblet.globalAnimation[0] = UnityEngine.Random.Range(0, OobletLibrary.Get().danceIdles.Length);
            SpectatorOoblet.globalAnimation[1] = UnityEngine.Random.Range(0, OobletLibrary.Get().danceIdles.Length);

        }



        MakeOoblet();
    }

    void MakeOoblet()
    {
        GameObject g = GetRandomAvailableSpectatorPoint();
        if (g != null)
            g.name = "ready";


    }

    GameObject GetRandomAvailableSpectatorPoint()
    {
        // Shuffles the array in place, so returning the first "available" entry gives a random
        // one. When none is left it returns null, and MakeOoblet then does nothing.
        HelperMonkey.RandomizeBuiltinArray<GameObject>(spectatorHooks);

        for (int i = 0; i < spectatorHooks.Length; i++)
        {

            if (spectatorHooks[i].name == "available")
                return spectatorHooks[i];

        }

        

        return null;
    }

}
