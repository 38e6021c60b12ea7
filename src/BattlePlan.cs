/*
 * Describes an upcoming battle: which ooblets oppose the player, which of them are spawned only
 * for this battle, and what kind of battle it is. One of the CreateBattlePlan methods fills the
 * plan, first logging the player's position and rebuilding the opponent arrays. Preview methods
 * then instantiate the challenge layout prefab, look for ground positions for its hooks, spawn
 * opponents or walk them onto those hooks, and attach indicator arrows. Opponents brought in
 * through the legacy path have their locations logged, so EveryoneReturn can move them back.
 * Cancel and Cancel_Version2 undo a preview: both end the arrows first, then either send opponents
 * home or destroy the spawned ones.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BattlePlan
{
    /// <summary>
    /// Index 0 is the lead opponent. spawnJustForBattle runs parallel to this array, so entry i
    /// tells whether opponent i was created only for this battle and has to be removed or sent home
    /// on cancel.
    /// </summary>
    public BattleableOoblet[] plannedOpponents;
    public BattleableOoblet[] plannedPlayers;
    public bool[] spawnJustForBattle;
    public BattleType battleType;
    public Tournament.PlayStyle playStyle;
    public Transform previewPositionHooks;
    public NPCController npc;
    public NPCName npcName;
    const bool debug = false;
    /// <summary>
    /// Each plan method starts this list with the player's position. GetOobletController_Legacy
    /// adds each opponent it brings in, so EveryoneReturn can restore all of them.
    /// </summary>
    public List<LocationLogger> locationLogs;
    /// <summary>
    /// Stays -1 until a tournament plan sets it.
    /// </summary>
    public int tournamentStage = -1;
    /// <summary>
    /// Indicator arrows made by CreateArrows, one per opponent. EndSFS stops them.
    /// </summary>
    SimpleFollow[] sfs;

    /// <summary>
    /// When set, the next FindPositionHooks places the layout here instead of searching near the
    /// player, and then clears this field, so each override serves one layout only.
    /// </summary>
    public static Transform overridePositionHook;

    public bool isTutorial;
    public bool shouldBeChallengingBattle;

    public void CreateBattlePlan_Tournament(NPCName npcN, int numberOfParticipants, int stage, Tournament tournament)
    {
        // Each step runs in its own try block, so a failure is logged with its own letter tag and
        // the later steps still run.
        try
        {
            locationLogs = new List<LocationLogger>();
            LocationLogger.LogThis(Player.instance, locationLogs);
        }
        catch (Exception e)
        {
            DebugGUI.OobletsException("tournament exception a", e);
        }
        
        
        try
        {
            battleType = BattleType.tournament;
            tournamentStage = stage;
        }
        catch (Exception e)
        {
            DebugGUI.OobletsException("tournament exception b", e);
        }
        
        try
        {
            // A tournament plan always uses the first entry of the world's tournament play styles.
            this.playStyle = WorldManager.I().tournamentPlayStyles[0];
            StaticNPCData data = StaticNPCData.Get(npcN);
        }
        catch (Exception e)
        {
            DebugGUI.OobletsException("tournament exception c", e);
        }
        
        try
        {
            plannedOpponents = new BattleableOoblet[numberOfParticipants];
            spawnJustForBattle = new bool[plannedOpponents.Length];
        }
        catch (Exception e)
        {
            DebugGUI.OobletsException("tournament exception d", e);
        }

        int[] skipIndexes = null;
        // Each stage draws its opponents from a fixed slice of the tournament lineup: stage 0 uses
        // index 0, stage 1 uses indexes 1 and 2, and stage 2 uses indexes 3, 4 and 5. So the
        // participant count has to equal stage + 1.
        switch (stage)
        {
            case 0:
                skipIndexes = new int[] { 0 };
                break;
            case 1:
                skipIndexes = new int[] { 1, 2 };
                break;
            case 2:
                skipIndexes = new int[] { 3, 4, 5 };
                break;
            default:
                DebugGUI.OobletsException("why is stage: " + stage, null, false);
                break;
        }

        try
        {
            // When the count doesn't match the stage's slice, the method returns at this point,
            // before any opponent is built and before npcName is set.
            if (skipIndexes.Length != numberOfParticipants)
            {
                Debug.LogError("uh oh spaghettio");
                return;
            }
        }
        catch (Exception e)
        {
            DebugGUI.OobletsException("tournament exception e", e);
        }
        

        try
        {
            for (int i = 0; i < skipIndexes.Length; i++)
            {
                int lineupIndex = -1;
                try
                {
                    lineupIndex = skipIndexes[i];
                }
                catch (Exception e)
                {
                    DebugGUI.OobletsException("tournament exception f", e);
                }
                
                try
                {
                    // Worked case: at stage 1, opponent 0 comes from lineup entry 1 and opponent 1
                    // comes from lineup entry 2.
                    plannedOpponents[i] = new BattleableOoblet(tournament.ooblets[lineupIndex], 1, BattleableOoblet.BattleOobletType.npcOoblet);
                }
                catch (Exception e)
                {
                    DebugGUI.OobletsException("tournament exception g", e);
                }
                

                try
                {
                    plannedOpponents[i].oob.level = 0;
                }
                catch (Exception e)
                {
                    DebugGUI.OobletsException("tournament exception h", e);
                }

                try
                {
                    spawnJustForBattle[i] = true;
                }
                catch (Exception e)
                {
                    DebugGUI.OobletsException("tournament exception i", e);
                }
            }
        }
        catch (Exception e)
        {
            DebugGUI.OobletsException("tournament exception j", e);
        }
        

        try
        {
            this.npcName = npcN;
        }
        catch (Exception e)
        {
            DebugGUI.OobletsException("tournament exception k", e);
        }
    }

    internal bool ChallengingBattle()
    {
        // BattleHandler_NewStuff passes this flag to CreateDeck. NPC and tournament battles always
        // count as challenging; other battle types count only when shouldBeChallengingBattle is
        // set.
        return battleType == BattleType.npc || battleType == BattleType.tournament || shouldBeChallengingBattle;
    }

    public void CreateBattlePlan_ForceEvent(int numberOfParticipants, BattleTestHelper.OobletTemplateHelper[] ooblets)
    {
        locationLogs = new List<LocationLogger>();
        LocationLogger.LogThis(Player.instance, locationLogs);
        battleType = BattleType.specialWild;
        plannedOpponents = new BattleableOoblet[numberOfParticipants];
        spawnJustForBattle = new bool[plannedOpponents.Length];
        // The ooblets array needs at least numberOfParticipants templates. Every opponent is
        // spawned for the battle, and the first one leads as primaryAgressor.
        for (int i = 0; i < numberOfParticipants; i++)
        {
            plannedOpponents[i] = new BattleableOoblet(ooblets[i].GetStats(),
                1, i == 0 ? BattleableOoblet.BattleOobletType.primaryAgressor : BattleableOoblet.BattleOobletType.wildFriend);
            plannedOpponents[i].oob.level = 0;
            spawnJustForBattle[i] = true;
        }
    }


    public void CreateBattlePlan(NPCName whom, bool incClone)
    {
        locationLogs = new List<LocationLogger>();
        LocationLogger.LogThis(Player.instance, locationLogs);
        battleType = BattleType.npc;
        // The participant count is capped by the NPC's lineup. For example, if the player owns 5
        // ooblets and the NPC lists 3, the battle has 3 opponents.
        int numberOfParticipants = NumberOfParticipants(whom, null);
        StaticNPCData npcData = StaticNPCData.Get(whom);
        if(numberOfParticipants > npcData.ooblets.Length)
        {
            numberOfParticipants = npcData.ooblets.Length;
        }
        plannedOpponents = new BattleableOoblet[numberOfParticipants];
        spawnJustForBattle = new bool[plannedOpponents.Length];
        for (int i = 0; i < numberOfParticipants; i++)
        {
            plannedOpponents[i] = new BattleableOoblet(npcData.ooblets[i].GetStats(), 1, BattleableOoblet.BattleOobletType.npcOoblet);
            plannedOpponents[i].oob.level = 0;
            spawnJustForBattle[i] = true;
        }
        this.npcName = whom;
        // The cloned NPC is stored in npc, and Cancel_Version2 destroys it.
        if (incClone) { HookCloneNPC(whom); }
    }

    /// <summary>
    /// This overload never assigns npcName, so whatever value it already holds stays in place. The
    /// challenger is already in the world; its friends are spawned just for the battle.
    /// </summary>
    public void CreateBattlePlan(OobletStats srcOoblet, HerdLog herd)
    {
        locationLogs = new List<LocationLogger>();
        LocationLogger.LogThis(Player.instance, locationLogs);
        battleType = BattleType.voluntaryWild;
        OobletStats[] opponents = herd.GetBattleOpponents(srcOoblet);
        plannedOpponents = new BattleableOoblet[opponents.Length];
        spawnJustForBattle = new bool[plannedOpponents.Length];
        for (int i = 0; i < opponents.Length; i++)
        {
            plannedOpponents[i] = new BattleableOoblet(opponents[i],
                1, i == 0 ? BattleableOoblet.BattleOobletType.primaryAgressor : BattleableOoblet.BattleOobletType.wildFriend);
            spawnJustForBattle[i] = i != 0;
        }
    }

    public void CreateBattlePlan_TreabieShrine(OobletStats srcOoblet)
    {
        bool shop = false;
        bool am_trebie = true;

        locationLogs = new List<LocationLogger>();
        LocationLogger.LogThis(Player.instance, locationLogs);
        battleType = BattleType.voluntaryWild;
        int numberOfParticipants = NumberOfParticipants(NPCName.nobody, null);
        // This chance is drawn once per plan, so either every friend comes from the shrine
        // ooblet's species or every friend comes from a random friend species.
        bool sameSpecies = HelperMonkey.PercentBasedChance(30f, 100f);
        plannedOpponents = new BattleableOoblet[numberOfParticipants];
        spawnJustForBattle = new bool[plannedOpponents.Length];
        // am_trebie is fixed at true, so the lead is always primaryWild_fromShrine.
        plannedOpponents[0] = new BattleableOoblet(srcOoblet, 1, am_trebie ? BattleableOoblet.BattleOobletType.primaryWild_fromShrine : BattleableOoblet.BattleOobletType.primaryAgressor);
        // spawnJustForBattle[0] keeps the array default of false, because the lead is the existing
        // shrine ooblet. Friends here start at level 1, whereas the attack plan uses level 0.
        for (int i = 1; i < numberOfParticipants; i++)
        {
            OobletStats stat;
            if (sameSpecies)
            {
                stat = OobletLibrary.Get().GetRandomStarterMobletStats(srcOoblet.oobletType.species, true);
            }
            else
            {
                stat = OobletLibrary.Get().GetRandomStarterMobletStats(GetRandomFriendOf(srcOoblet.oobletType.species), true);
            }
            
            plannedOpponents[i] = new BattleableOoblet(stat, 1, BattleableOoblet.BattleOobletType.wildFriend);
            plannedOpponents[i].oob.level = 1;
            spawnJustForBattle[i] = true;
        }

        // shop is fixed at false, so this plan always goes on to place the layout, send the
        // opponents to it and add arrows.
        if (shop)
        {
            return;
        }
        GetPreviewPositionHooks();

        SendErryone();

        CreateArrows();
    }

    public void EveryoneReturn()
    {
        try
        {
            // If no plan was ever created, the list is null and there is nothing to restore.
            if (locationLogs == null)
            {
                return;
            }
            for (int i = 0; i < locationLogs.Count; i++)
            {
                locationLogs[i].ReturnToOriginal();
            }
        }
        catch(Exception e)
        {
            DebugGUI.OobletsException("cant teleport participants back", e, false);
        }
    }

    public void CreateBattlePlan_Attack(OobletStats srcOoblet)
    {
        locationLogs = new List<LocationLogger>();
        LocationLogger.LogThis(Player.instance, locationLogs);
        battleType = BattleType.aggressiveWild;
        int numberOfParticipants = NumberOfParticipants(NPCName.nobody, null);
        bool sameSpecies = HelperMonkey.PercentBasedChance(30f, 100f);
        plannedOpponents = new BattleableOoblet[numberOfParticipants];
        spawnJustForBattle = new bool[plannedOpponents.Length];
        // The lead is the attacking ooblet itself and is not marked as spawned. Unlike the shrine
        // plan, this method places no layout and creates no arrows.
        plannedOpponents[0] = new BattleableOoblet(srcOoblet, 1, BattleableOoblet.BattleOobletType.primaryAgressor);
        for (int i = 1; i < numberOfParticipants; i++)
        {
            OobletStats stat;
            if (sameSpecies)
            {
                stat = OobletLibrary.Get().GetRandomStarterMobletStats(srcOoblet.oobletType.species, true);
            }
            else
            {
                stat = OobletLibrary.Get().GetRandomStarterMobletStats(GetRandomFriendOf(srcOoblet.oobletType.species), true); ;
            }
            plannedOpponents[i] = new BattleableOoblet(stat, 1, BattleableOoblet.BattleOobletType.wildFriend);
            plannedOpponents[i].oob.level = 0;
            spawnJustForBattle[i] = true;
        }
    }

    public void CreatePreviewScene(Transform hook)
    {
        Transform newGuy = GameObject.Instantiate(BattleLibrary.Get().challengeLayoutPrefab).transform;
        newGuy.transform.position = hook.position;
        // The layout is turned to the scene's orientation so its hook slots line up with the
        // current scene.
        newGuy.transform.eulerAngles = new Vector3(0, SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).sceneOrientation, 0);
        for (int i = 0; i < plannedOpponents.Length; i++)
        {
            // Preview ooblets are set to level 4, which overrides the level the plan methods
            // assigned.
            plannedOpponents[i].oob.level = 4;
            Transform myHook = newGuy.Find("ooblets").GetChild(i);
            OobletController oC = GetOobletController(i, myHook);
            oC.OverrideIdle(OobletLibrary.Get().standardIdles[1], 1);
            oC.NavAgent().speed = 5;
            oC.Teleport(myHook);
        }
        if(npcName != NPCName.nobody)
        {
            HookCloneNPC(npcName);
        }
    }

    public void HookCloneNPC(NPCName npcN)
    {
        InteractionHook hook = null;
        try
        {
            string huntedName = "battlePreview_npc";
            hook = InteractionHook.Find(huntedName);
            // If the lookup returns a hook whose object has a different name, the "fallback" hook
            // is used instead. Any exception is logged rather than thrown.
            if (hook.gameObject.name != huntedName)
            {
                hook = InteractionHook.Find("fallback");
            }
            npc = WorldManager.I().GetDuplicateNPC(npcN, hook.transform);
            npc.Teleport(hook.transform);
            npc.duplicateNPC_interactionHook = hook;
        }
        catch (Exception e)
        {
            DebugGUI.OobletsException("couldn't hook clone npc", e, false);
        }
    }

    public static int NumberOfParticipants(NPCName npc, HerdLog herd)
    {
        // These four NPCs always battle with their full lineup, whatever the player owns.
        if (npc == NPCName.mamoonia_bryter || npc == NPCName.rookie_franklyn || npc == NPCName.rookie_ignis || npc == NPCName.rookie_smol)
        {
            return StaticNPCData.Get(npc).ooblets.Length;
        }
        // A null player list counts as 0 owned ooblets. Worked case: with no herd and 4 owned
        // ooblets, the default of 6 is capped to 4, so the opponent count never exceeds the
        // player's ooblet count.
        int max = OobletManager.I().playerOoblets == null ? 0 : OobletManager.I().playerOoblets.Count;
        int participants = herd == null ? 6 : herd.battleSize; //what's an average herd?
        if (participants >= max)
        {
            participants = max;

        }
        return participants;
    }

    public void CreateArrows()
    {
        sfs = new SimpleFollow[spawnJustForBattle.Length];

        // An arrow follows each opponent's controller, so the controllers have to exist first; the
        // shrine plan calls this only after SendErryone has spawned them.
        for (int i = 0; i < spawnJustForBattle.Length; i++)
        {
            
            SimpleFollow sf = GameObject.Instantiate(BattleLibrary.Get().indicatorArrow).GetComponent<SimpleFollow>();
            sf.target = plannedOpponents[i].oob.OC().transform;
            sf.Snap();
            sfs[i] = sf;
        }
    }

    public void Cancel_Version2()
    {
        // Spawned opponents are destroyed outright, logged positions are restored, and the cloned
        // NPC is removed.
        EndSFS();

        //do a few things for cancelling a battle
        for (int i = 0; i < spawnJustForBattle.Length; i++)
        {
            try
            {
                // Each opponent is handled in its own try block, so one failure does not stop the
                // others from being cleaned up.
                if (spawnJustForBattle[i])
                {
                    if (plannedOpponents[i].oob.OC() != null)
                    {
                        GameObject.Destroy(plannedOpponents[i].oob.OC().gameObject);
                    }
                }
            }
            catch (Exception e)
            {
                DebugGUI.OobletsException("couldn't destroy ooblets created for just this battle", e, false);
            }
        }

        try
        {
            EveryoneReturn();
        }
        catch(Exception e)
        {
            DebugGUI.OobletsException("couldn't return particpants to their original locations", e, false);
        }

        if(npc != null) { GameObject.Destroy(npc.gameObject); }
    }

    public void Cancel()
    {
        EndSFS();

        //do a few things for cancelling a battle
        if (spawnJustForBattle != null)
        {
            for (int i = 0; i < spawnJustForBattle.Length; i++)
            {
                // Spawned opponents run home. The in-world challenger instead has its herder reset
                // to look for a new target.
                if (spawnJustForBattle[i])
                {
                    if (plannedOpponents[i] != null && plannedOpponents[i].oob != null && plannedOpponents[i].oob.OC() != null)
                    {
                        plannedOpponents[i].oob.OC().RunHome();
                    }
                }
                else
                {
                    plannedOpponents[i].oob.GetOobOfType<SimpleHerder>().EnterState(SimpleHerder.State.needTarget);
                }
            }
        }
    }
    public void EndSFS()
    {
        if (sfs == null) return;
        for (int i = 0; i < sfs.Length; i++)
        {
            if (sfs[i] != null)
            {
                sfs[i].End();
            }
        }
    }

    public Transform GetCenter()
    {
        // With 1 or 3 participants, hook 0 is the center. Any other count gets a new object
        // halfway between hooks 0 and 1; for example, 2 opponents stand on either side of that
        // midpoint.
        if(spawnJustForBattle.Length == 1 || spawnJustForBattle.Length == 3)
        {
            return previewPositionHooks.Find("ooblets").GetChild(0);
        }
        Transform center = new GameObject().transform;
        center.rotation = previewPositionHooks.rotation;
        center.position = Vector3.Lerp(previewPositionHooks.Find("ooblets").GetChild(0).position, previewPositionHooks.Find("ooblets").GetChild(1).position, 0.5f);
        return center;
    }

    public void GetPreviewPositionHooks()
    {
        previewPositionHooks = FindPositionHooks();
    }
    public Transform FindPositionHooks()
    {
        Transform newGuy = GameObject.Instantiate(BattleLibrary.Get().challengeLayoutPrefab).transform;
        if(overridePositionHook != null)
        {
            newGuy.transform.position = overridePositionHook.position;
            newGuy.transform.eulerAngles = new Vector3(0, SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).sceneOrientation, 0);
            overridePositionHook = null;
            return newGuy;
        }

        
        // Orientation is set before the search, because FindPosition offsets from the layout's
        // forward direction.
        newGuy.transform.eulerAngles = new Vector3(0, SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).sceneOrientation, 0);
        newGuy.position = Player.instance.transform.position;

        Vector3[] lilPos = FindPosition(newGuy);
        // This retries with a fresh random spot until all three hooks reach the path. After 100
        // spots that fail, the hooks keep their places in the layout.
        int tries = 1;
        while (lilPos == null && tries++ < 100)
        {
            lilPos = FindPosition(newGuy);
        }
        if (lilPos == null) return newGuy;

        for (int i = 0; i < 3; i++)  
        {
            // Only the first three hooks are moved onto the found path points.
            newGuy.Find("ooblets").GetChild(i).position = lilPos[i];
        }
        return newGuy;
    }

    Vector3[] FindPosition( Transform hook)
    {
        Vector3[] exists = new Vector3[3];
        // The layout is dropped at a random point within 1 unit of a spot 1.5 units behind the
        // player along the layout's forward axis.
        hook.position = HelperMonkey.GetRandomPositionInsideRadius(Player.instance.transform.position - hook.forward * 1.5f, 1f);

        for (int i = 0; i < 3; i++)
        {
            Vector3 positionAnchor = hook.transform.Find("ooblets").GetChild(i).position;
            Vector3 downward;
            // If any one of the three hooks finds no path position below it, the whole spot is
            // rejected with null, and FindPositionHooks then tries another spot.
            bool success = HelperMonkey.I().FindDownwardPositionOnPath(positionAnchor, 1000, out downward, .25f);
            if (success)
            {
                exists[i] = downward;
            }
            else
            {
                return null;
            }
        }

        return exists;
    }

    public void SendMeHere(int oobletIndex)
    {
        // This may spawn the ooblet and always logs its location, so it can later be returned.
        OobletController oobC = GetOobletController_Legacy(oobletIndex);
        SimpleHerder herder = oobC.GetComponent<SimpleHerder>();
        if(herder != null)
        {
            // The herder is paused so it does not pull the ooblet away while it walks to its
            // layout slot.
            herder.EnterState(SimpleHerder.State.paused);
        }
        oobC.OverrideIdle(OobletLibrary.Get().standardIdles[1], 1);
        oobC.NavAgent().speed = 5;
        oobC.GoHere(previewPositionHooks.Find("ooblets").GetChild(oobletIndex), true);
    }
    public void SendErryone()
    {
        for (int i = 0; i < plannedOpponents.Length; i++)
        {
            SendMeHere(i);
        }
    }
   
    public OobletController GetOobletController(int index, Transform hook)
    {
        // An ooblet is spawned at the hook only when it has no controller yet, so existing world
        // ooblets are reused in place.
        if (plannedOpponents[index].oob.OC() == null)
        {
            plannedOpponents[index].oob.oobletType.SpawnOoblet(plannedOpponents[index].oob, hook.position, Quaternion.identity);
        }
        return plannedOpponents[index].oob.OC();
    }

    public OobletController GetOobletController_Legacy(int index)
    {
        if (spawnJustForBattle[index])
        {
            // A spawned opponent starts one unit right of layout hook index+2.
            Vector3 spawnPos = previewPositionHooks.Find("ooblets").GetChild(index + 2).position + Vector3.right;
            plannedOpponents[index].oob.oobletType.SpawnOoblet(plannedOpponents[index].oob, spawnPos, Quaternion.identity);
        }

        LocationLogger.LogThis(plannedOpponents[index].oob.OC(), locationLogs);
        return plannedOpponents[index].oob.OC();
    }

    public string GetMsg()
    {
        string msgString = "Dance challenge from [oobletname]!";
        // The lead opponent's visual name is wrapped in a color tag that uses the hex of the first
        // rainbow color, and the result replaces the [oobletname] placeholder.
        string oobName = "<color=CULLER>$</color>".Replace("CULLER", RainbowText.ColorToHex(GraphicsLibrary.Get().rainbowText[0])).Replace("$", plannedOpponents[0].oob.oobletType.visualName);
        return msgString.Replace("[oobletname]", oobName);
    }


    public enum BattleType
    {
        voluntaryWild,
        npc,
        aggressiveWild,
        tournament,
        specialWild
    }

    public static OobletSpecies GetRandomFriendOf(OobletSpecies of)
    {
        var raw = OobletLibrary.Get().GetOobletType(of);
        var friends_list_raw = raw.Friends;
        // A species with no friends gives OobletSpecies.none. Otherwise the integer Random.Range
        // excludes its upper bound, so any index from 0 to Count-1 can be picked.
        if (friends_list_raw.Count == 0) return OobletSpecies.none;

        return friends_list_raw[UnityEngine.Random.Range(0, friends_list_raw.Count)];
    }
}
