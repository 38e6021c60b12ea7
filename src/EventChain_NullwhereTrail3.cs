/*
 * Runs a multi-stage quest across the Nullwhere trail, its tower room and Badgetown, storing
 * progress as an EventState in QuestManager. Balloon landings, scene loads, battle wins, quest
 * completions, a lever pull and cutscene end actions move that state forward. Each frame, Update
 * picks a per-scene routine whose trigger checks open dialogues or mark the oogum as found. Static
 * helpers read the same shared state to decide lighting, hidden NPCs, blocked dialogue and
 * dialogue overrides, and can be called without an instance. The oogum ooblet is always looked up
 * by its GameObject name, so spawning, following and release all depend on that name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static EventChainHelper;
using static NavigationMagic;

public class EventChain_NullwhereTrail3 : WorldEventChain
{
    public static EventChain_NullwhereTrail3 instance;

    /// <summary>
    /// Declaration order matters: many checks compare states with &lt;, &lt;=, &gt; or &gt;=, so
    /// inserting or reordering values changes which stages match.
    /// </summary>
    public enum EventState { none, meetNilda, howurb, glarence, nibby, findOogum, foundOogum, dreek, spookySteev, bringBunglebuns, ehrid, scalissa, meetPersimmyInTower, metPersimmyInTower, defeatedPezboot, nearlyDone, tinstleCutscene, runToBadgetownTower, insideBadgetownTower, done }

    public static EventState GetES()
    {
        return QuestManager.I().nullwhere_state;
    }

    /// <summary>
    /// Writes the state only when it differs, but always runs ESChanged, so setting findOogum twice
    /// spawns a second oogum.
    /// </summary>
    public void SetES(EventState state)
    {
        Debug.Log(state);

        if (QuestManager.I().nullwhere_state != state)
            QuestManager.I().nullwhere_state = state;

        ESChanged(state);
    }

    /// <summary>
    /// findOogum is the only state with a side effect here.
    /// </summary>
    void ESChanged(EventState state)
    {
        if(state == EventState.findOogum)
        {
            SpawnOogum();
        }
    }

    public override void InitializeEventChain(bool firstTime)
    {
        instance = this;

        // Clearing schedules keeps these NPCs where the scene places them instead of having them
        // walk a daily routine; Wilba on a practice shift in the dance barn keeps the barn's
        // schedule till the shift lets her go.
        foreach (NPCName n in 
            new List<NPCName>()
            {
                NPCName.nullwhere_nibby,
                NPCName.howlingHowurb,
                NPCName.nullwhere_glarence,
                NPCName.dreadfulDreek,
                NPCName.eerieEhrid,
                NPCName.nullwhere_spookySteev,
                NPCName.nullwhere_native1,
                NPCName.nullwhere_native3,
                NPCName.nullwhere_nilda,
                NPCName.wilba,
                NPCName.nullwhere_boss,
                NPCName.nullwhere_scalissa,
            })
        {
            if (!DanceBarnPracticeMatch.NPCIsUsedInDanceBarn(n))
                NPCStatus.Get(n).currentSchedule = null;
        }

        // This also catches a save still at none, so the chain always starts at meetNilda.
        if (firstTime || GetES() == EventState.none)
        {
            SetES(EventState.meetNilda);
        }
    }

    /// <summary>
    /// Uses random starter stats and the position and rotation of the scene object named
    /// "oogumSpot". It then doubles the scale and renames the ooblet to "nullwhereOogum", the name
    /// ReleaseOogum and OogumFollow search for.
    /// </summary>
    public void SpawnOogum()
    {
        OobletSpecies os = OobletSpecies.oogum;
        OobletStats stat = OobletLibrary.Get().GetRandomStarterMobletStats(os, false, false);
        Transform spot = GameObject.Find("oogumSpot").transform;
        GameObject spawned = OobletSpeciesData.Get(OobletSpecies.oogum).SpawnOoblet(stat, spot.position, spot.rotation);
        spawned.transform.localScale = Vector3.one*2f;
        spawned.name = "nullwhereOogum";
    }

    /// <summary>
    /// Does nothing if the oogum or its FollowBaby is missing; otherwise it re-targets the follower
    /// to Nibby's controller.
    /// </summary>
    public void ReleaseOogum()
    {
        GameObject go = GameObject.Find("nullwhereOogum");
        if (go == null) return;
        FollowBaby fb = go.GetComponent<FollowBaby>();
        if (fb == null) return;
        fb.Init(true, NPCController.Get(NPCName.nullwhere_nibby));
    }

    void FoundOogum()
    {
        SetES(EventState.foundOogum);
        // Sets manual counter 0 of the find-oogum quest to 1.
        QuestManager.I().GetQuestByData(EventLibrary.Get().nullwhere_findOogum.questData).SetManualNum(0, 1);
        OogumFollow(true);
    }

    /// <summary>
    /// When no oogum exists yet, it spawns one and calls itself again with effect false, so no
    /// effect plays in that case. Each call adds another FollowBaby component aimed at the player.
    /// </summary>
    void OogumFollow(bool effect=false)
    {
        GameObject go = GameObject.Find("nullwhereOogum");
        if (go == null)
        {
            SpawnOogum();
            OogumFollow();
            return;
        }
        FollowBaby fb = go.AddComponent<FollowBaby>();
        fb.Init(true, Player.instance);

        if (effect)
        {
            fb.OC().GenericEffect();
        }
    }

    public void LeverPulled() 
    {

        // Only acts after Pezboot's defeat; pulling the lever in any other state does nothing.
        if (GetES() == EventState.defeatedPezboot)
        {
            SetES(EventState.nearlyDone);
            // The state is set before lighting is refetched because GetLighting switches on
            // GetES() >= nearlyDone.
            ChangeNullwhereLighting();

            NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().nullwhere_leverPulled);

            TownProjectState.Get(TownProjects.TownProjectTag.nullwhereTower, true).BeDone();
            return;
        }
    }

    /// <summary>
    /// Returns true only when this landing started a cutscene, and false otherwise.
    /// </summary>
    public override bool BalloonExit_Instance(SceneTag s)
    {
        if (s == SceneTag.nullwhereTrail)
        {
            // A state of none falls straight through to the meetNilda check below, so the first
            // landing plays the meeting cutscene in the same call.
            if (GetES() == EventState.none)
            {
                SetES(EventState.meetNilda);
            }

            if (GetES() == EventState.meetNilda)
            {
                SetES(EventState.howurb);
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().meetNilda);
                return true;
            }
        }

        if (s == SceneTag.newBadgetown_whitebox)
        {
            if (GetES() == EventState.nearlyDone)
            {
                SetES(EventState.tinstleCutscene);
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().landingInBadgetown_nullwhere);
                // RunToTower runs after the cutscene's fade, and Update's Badgetown branch then
                // starts navigation under the "nullwhere" key.
                NewCutsceneSystem.instance.endAction_afterFade += RunToTower;
                QuestManager.I().InitiateQuest(NPCName.nobody, EventLibrary.Get().nullwhere_badgetownTower);
                return true;
            }
        }

        return false;
    }

    private void RunToTower()
    {
        SetES(EventState.runToBadgetownTower);
    }

    void Update()
    {
        // Trigger checks run only during normal gameplay.
        if (GameManager.I().currentState != GameManager.GameState.normal) return;

        switch (GameManager.I().WhatSceneAreWeIn())
        {
            case SceneTag.nullwhereTrail:
                SceneUpdate_Nullwhere();
                break;
            case SceneTag.nullwhere_towerRoom:
                SceneUpdate_NullwhereTower();
                break;
            case SceneTag.newBadgetown_whitebox:
                SceneUpdate_Badgetown();
                break;
        }
    }

    void SceneUpdate_Badgetown()
    {
        if (GetES() == EventState.runToBadgetownTower)
        {
            NavIf("nullwhere", SceneTag.newBadgetown_whitebox, SceneTag.badgetownTowerRoom);
        }
        else
        {
            // Any other state clears the same "nullwhere" navigation key.
            NavigationMagic.End("nullwhere");
        }
    }

    TriggerList TL()
    {
        return EventLibrary.Get().nullwhere_triggers;
    }

    void SceneUpdate_NullwhereTower()
    {
        // This check reads the town project trigger list, not TL().
        if (GetES() == EventState.defeatedPezboot
            && Trigger("towerTrigger", EventLibrary.Get().townProject_triggers))
        {
            DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts,
                UnlockLibrary.Get().oobnet_dontLeave);
        }
    }

    /// <summary>
    /// Checks run in order, and the returns let at most one fire per frame. The &lt;= gates keep a
    /// trigger live until its stage has passed. For example, at dreek the howurb, glarence and
    /// nibby gates fail, the oogum gate needs findOogum, and the dreek trigger can open Dreek's
    /// dialogue.
    /// </summary>
    void SceneUpdate_Nullwhere()
    {
        if (GetES() <= EventState.howurb && Trigger("howurb", TL()))
        {
            DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(NPCName.howlingHowurb));
            return;
        }

        if (GetES() <= EventState.glarence && Trigger("glarence", TL()))
        {
            DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(NPCName.nullwhere_glarence));
            return;
        }

        if (GetES() <= EventState.foundOogum && Trigger("nibby", TL()))
        {
            DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(NPCName.nullwhere_nibby));
            return;
        }

        if (GetES() == EventState.findOogum && Trigger("oogum", TL()))
        {
            FoundOogum();
            return;
        }

        if (GetES() <= EventState.dreek && Trigger("dreek", TL()))
        {
            DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(NPCName.dreadfulDreek));
            return;
        }

        if (GetES() <= EventState.ehrid && Trigger("ehrid", TL()))
        {
            DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(NPCName.eerieEhrid));
            return;
        }

        if (GetES() <= EventState.bringBunglebuns && Trigger("steev", TL()))
        {
            DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(NPCName.nullwhere_spookySteev));
            return;
        }

        // This is the only trigger that changes state itself, moving on to meetPersimmyInTower
        // right after Scalissa's dialogue begins.
        if (GetES() <= EventState.scalissa && Trigger("scalissa", TL()))
        {
            DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(NPCName.nullwhere_scalissa));
            SetES(EventState.meetPersimmyInTower);
            return;
        }
    }

    /// <summary>
    /// Returns three copies of the lights-on schedule from nearlyDone onward, and null before that.
    /// </summary>
    public static DaySchedule[] GetLighting()
    {
        if (GetES() >= EventState.nearlyDone)
        {
            return new DaySchedule[]
            {
            EventLibrary.Get().nullwhere_lightsOn,
            EventLibrary.Get().nullwhere_lightsOn,
            EventLibrary.Get().nullwhere_lightsOn };
        }
        return null;
    }

    /// <summary>
    /// Returns false whenever the NPC's controller exists, so only absent NPCs are judged. Each
    /// case hides an NPC once its stage has passed: Glarence at nibby or later, Ehrid at scalissa
    /// or later, Steev at ehrid or later. Howurb and Dreek are hidden from defeatedPezboot on.
    /// </summary>
    internal static bool NPCShouldBeHidden(NPCName npc)
    {
        if (NPCController.Get(npc) != null)
        {
            return false;
        }

        if(npc == NPCName.eerieEhrid)
        {
            return GetES() > EventState.ehrid;
        }

        if (npc == NPCName.nullwhere_glarence)
        {
            return GetES() > EventState.glarence;
        }

        if (npc == NPCName.nullwhere_spookySteev)
        {
            return GetES() > EventState.bringBunglebuns;
        }

        if (npc == NPCName.howlingHowurb
            || npc == NPCName.dreadfulDreek)
        {
            return DefeatedPezboot();
        }

        return false;
    }

    /// <summary>
    /// Only the boss battle gets a win or lose cutscene, and then it returns true; every other
    /// battle returns false.
    /// </summary>
    public override bool OverridePostBattleDialogue_Instance(NPCName whom, bool won)
    {
        if(whom == NPCName.nullwhere_boss)
        {
            if (won)
            {
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().persimmyPlayerWin);
            }
            else
            {
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().persimmyPlayerLose);
            }
            return true;
        }

        return false;
    }

    public override void AnySceneLoaded(SceneTag s)
    {
        if (s == SceneTag.nullwhere_towerRoom)
        {
            if (GetES() == EventState.meetPersimmyInTower)
            {
                SetES(EventState.metPersimmyInTower);
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().meetPersimmy);
            }
        }

        if(s == SceneTag.nullwhereTrail)
        {
            // On each trail load the oogum is rebuilt from the state: placed for findOogum,
            // following the player for foundOogum, and handed to Nibby for any later state.
            if(GetES() == EventState.findOogum)
            {
                SpawnOogum();
            }

            if(GetES() == EventState.foundOogum)
            {
                SpawnOogum();
                OogumFollow();
            }

            if(GetES() > EventState.foundOogum)
            {
                // The coroutine waits frame by frame until Nibby's controller exists, because
                // ReleaseOogum targets it.
                StartCoroutine(OogumForNibby());
            }
        }

        if (s == SceneTag.badgetownTowerRoom)
        {
            if (GetES() == EventState.runToBadgetownTower)
            {

                SetES(EventState.insideBadgetownTower);
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().nullwhere_insideBadgetownTower);
                // AllDone runs before the cutscene's fade, ending the chain while the cutscene is
                // still on screen.
                NewCutsceneSystem.instance.endAction_beforeFade += AllDone;
            }
        }
    }

    IEnumerator OogumForNibby()
    {
        while(NPCController.Get(NPCName.nullwhere_nibby) == null)
        {
            yield return null;
        }

        SpawnOogum();
        OogumFollow();
        ReleaseOogum();
    }

    void AllDone()
    {
        // Completes the tower quest, sets done, then ends the chain as newNullwhere.
        QuestManager.I().CompleteQuest(EventLibrary.Get().nullwhere_badgetownTower.questData);

        SetES(EventState.done);
        EndEC(EventChainType.newNullwhere, this);
    }

    /// <summary>
    /// Replaces the pending transition's settings with a one-second alpha fade, simplest-walk
    /// travel and enterNormalMode false.
    /// </summary>
    void OverrideSceneTransitionForCutscene()
    {
        GameManager.I().sceneTransition.enterNormalMode = false;
        GameManager.I().sceneTransition._fifoTime = 1f;
        GameManager.I().sceneTransition._modeOfTravel = SceneTransition.TravelMode.simplestWalk;
        GameManager.I().sceneTransition.fadeMode = FadeInFadeOut.fademode.alpha;
    }

    /// <summary>
    /// Only the two loads that lead into a cutscene get the override, with the same states
    /// AnySceneLoaded checks for those scenes.
    /// </summary>
    public override void SceneBeganLoad(SceneTag s)
    {
        if (s == SceneTag.nullwhere_towerRoom)
        {
            if (GetES() == EventState.meetPersimmyInTower)
            {
                OverrideSceneTransitionForCutscene();
            }
        }

        if (s == SceneTag.badgetownTowerRoom)
        {
            if (GetES() == EventState.runToBadgetownTower)
            {
                OverrideSceneTransitionForCutscene();
            }
        }
    }

    /// <summary>
    /// Losses change nothing. Wins move howurb to glarence, glarence to nibby, dreek to
    /// spookySteev, ehrid to scalissa, and either Persimmy state to defeatedPezboot. Every other
    /// state, including those with empty cases, stays as it is.
    /// </summary>
    public override void ReturnedFromBattle_Instance(bool won)
    {
        if (!won) return;

        switch (GetES())
        {
            case EventState.howurb:
                SetES(EventState.glarence);
                break;
            case EventState.glarence:
                SetES(EventState.nibby);
                break;
            case EventState.dreek:
                SetES(EventState.spookySteev);
                break;
            case EventState.ehrid:
                SetES(EventState.scalissa);
                break;

            case EventState.meetPersimmyInTower:
            case EventState.metPersimmyInTower:
                // An exception from the state change or the lighting refetch is logged instead of
                // propagating out of the battle return.
                try
                {
                    SetES(EventState.defeatedPezboot);
                    ChangeNullwhereLighting();
                }
                catch (System.Exception e)
                {
                    DebugGUI.OobletsException("post-battle-nullwhere 0", e);
                }
                break;

            case EventState.spookySteev:
            case EventState.bringBunglebuns:
                break;

            case EventState.scalissa:
                break;

        }
    }

    private void ChangeNullwhereLighting()
    {
        try
        {
            // FindObjectOfType returns null when the scene has no LightingSystem; the catch then
            // logs the resulting exception.
            FindObjectOfType<LightingSystem>().FetchAppropriateLightingSettings(false);
        }
        catch (System.Exception e)
        {
            DebugGUI.OobletsException("post-battle-nullwhere 1", e);
        }
    }

    /// <summary>
    /// Finishing the find-oogum quest moves to dreek and hands the oogum to Nibby; finishing the
    /// bunglebuns quest moves to ehrid.
    /// </summary>
    public override void QuestCompleted_Instance(QuestStatus qs)
    {
        if(qs.questData == EventLibrary.Get().nullwhere_findOogum.questData)
        {
            SetES(EventState.dreek);
            ReleaseOogum();
        }

        if (qs.questData == EventLibrary.Get().nullwhere_bunglebuns.questData)
        {
            SetES(EventState.ehrid);
        }
    }

    private static bool NullwhereScene()
    {
        return GameManager.I().WhatSceneAreWeIn() == SceneTag.nullwhereTrail ||
                GameManager.I().WhatSceneAreWeIn() == SceneTag.nullwhere_towerRoom;
    }

    /// <summary>
    /// Returns true to block dialogue. In either Nullwhere scene, any NPC whose OverrideDialogue
    /// result is null is blocked first. The rules below then block Ehrid, Steev and Glarence
    /// outside their own stage, Nibby during nibby, and the boss only at defeatedPezboot.
    /// </summary>
    public static bool DisallowDialogue_S(NPCName whom)
    {
        if (OverrideDialogue(whom) == null
            && NullwhereScene())
        {
            return true;
        }


        if (whom == NPCName.nullwhere_nibby && GetES() == EventState.nibby)
        {
            return true;
        }

        // The two natives stay blocked until Pezboot is defeated, and always return here without
        // reaching the checks below.
        if(whom == NPCName.nullwhere_native1 || whom == NPCName.nullwhere_native3)
        {
            if (GetES() >= EventState.defeatedPezboot)
                return false;
            else
                return true;
        }

        if (whom == NPCName.nullwhere_boss
            && GetES() == EventState.defeatedPezboot)
        {
            return true;
        }

        if (whom == NPCName.eerieEhrid && GetES() != EventState.ehrid)
        {
            return true;
        }

        if (whom == NPCName.nullwhere_spookySteev && GetES() != EventState.spookySteev)
        {
            return true;
        }

        if (whom == NPCName.nullwhere_glarence && GetES() != EventState.glarence)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns entries of ET().nonDefaultDialogues by index. Index 11 is shared by Nilda, the
    /// natives and Nibby once Pezboot is defeated, and the boss switches from 8 to 10 at
    /// nearlyDone. Null comes back for the natives before the defeat, for Wilba outside Nullwhere,
    /// and for any unlisted NPC.
    /// </summary>
    public override DialogueGroup OverrideDialogue_Instance(NPCName whom)
    {
        switch (whom)
        {
            case NPCName.nullwhere_nilda:
                if(DefeatedPezboot())
                    return ET().nonDefaultDialogues[11];
                return ET().nonDefaultDialogues[0];

            case NPCName.nullwhere_native1:
            case NPCName.nullwhere_native3:
                if (DefeatedPezboot())
                    return ET().nonDefaultDialogues[11];
                return null;

            case NPCName.howlingHowurb:
                return ET().nonDefaultDialogues[1];

            case NPCName.nullwhere_glarence:
                return ET().nonDefaultDialogues[2];

            case NPCName.nullwhere_nibby:
                if (DefeatedPezboot())
                    return ET().nonDefaultDialogues[11];
                return ET().nonDefaultDialogues[3];

            case NPCName.dreadfulDreek:
                return ET().nonDefaultDialogues[4];

            case NPCName.eerieEhrid:
                return ET().nonDefaultDialogues[5];

            case NPCName.nullwhere_spookySteev:
                return ET().nonDefaultDialogues[6];

            case NPCName.nullwhere_scalissa:
                return ET().nonDefaultDialogues[7];

            case NPCName.nullwhere_boss:
                if (GetES() >= EventState.nearlyDone)
                    return ET().nonDefaultDialogues[10];
                return ET().nonDefaultDialogues[8];

            case NPCName.wilba:
                // Wilba also dances in the barn at home, where the barn's practice line is hers.
                if (NullwhereScene())
                    return ET().nonDefaultDialogues[9];
                return null;

        }
        return null;
    }

    /// <summary>
    /// Stays true for every later state, because the comparison is &gt;=.
    /// </summary>
    public static bool DefeatedPezboot()
    {
        return GetES() >= EventState.defeatedPezboot;
    }

    public EventTemplate ET()
    {
        return EventLibrary.Get().nullwhere;
    }
}
