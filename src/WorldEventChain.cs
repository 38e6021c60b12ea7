using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Timeline;
using UnityEngine.UI;
using TownProjects;
using UnityEngine.SceneManagement;
using TileStuff;

/// <summary>
/// An Event Chain is a "script" that Quariro uses to control NPC schedules, plot progression, Scene Transitions, and absolutely anything.
/// the idea was neatness, compartmentalization. 
/// </summary>
public class WorldEventChain : MonoBehaviour
{
    GameObject[] dingdings; //the ? that shows up above npcs that have dialogue.

    /// <summary>
    /// safe setter for bool (we have a huge array that can hold an arbitrary number of bools we have defined in the inspector for custom quests.)
    /// </summary>
    public void SetBool(int boolIndex, bool b)
    {
        // An array that is missing or empty is replaced by 100 entries. An index outside 0 to 99
        // throws. A non-empty array of another length is kept as it is.
        if(QuestManager.I().eventChain_customBools == null || QuestManager.I().eventChain_customBools.Length == 0)
            QuestManager.I().eventChain_customBools = new bool[100];

        QuestManager.I().eventChain_customBools[boolIndex] = b;
    }

    /// <summary>
    /// safe getter for bool (we have a huge array that can hold an arbitrary number of bools we have defined in the inspector for custom quests.)
    /// </summary>
    public static bool GetBool(int boolIndex)
    {
        // Reading also creates the array, so the first call returns false for any index from 0 to
        // 99.
        if (QuestManager.I().eventChain_customBools == null || QuestManager.I().eventChain_customBools.Length == 0)
            QuestManager.I().eventChain_customBools = new bool[100];

        return QuestManager.I().eventChain_customBools[boolIndex];
    }

    // Named slots of the custom bool array; 0 and 1 are taken by EventChain_TownProjects.
    public static class ValueKey
    {
        public const int SCOOP_has_money_been_given = 2;
    }

    void Awake()
    {
        // The chain survives scene loads, so its state and scene callbacks carry across
        // transitions. EndChain is what destroys it here.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// clears the NPC's current schedule so it falls back to its default one
    /// </summary>
    public void DefaultSchedule(NPCName who)
    {
        NPCStatus.Get(who).currentSchedule = null;
    }

    public QuestManager QM()
    {
        return QuestManager.I();
    }

    public void EndChain()
    {
        // Removing the chain from WorldManager first stops the static queries below from asking
        // it, before the object is destroyed.
        WorldManager.I().RemoveChain(this);
        Destroy(gameObject);
    }

    public static void ManuallyHookNPC(string hk, NPCName npc, bool moveIfAlreadyHere = false, bool walk = false)
    {
        // The stand point is looked up by name in the scene the player is in now.
        ManuallyHookNPC(SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).GetStandPoint(hk), npc, moveIfAlreadyHere, walk);
    }

    public static void ManuallyHookNPC(SceneInfo.StandPoint sp, NPCName npc, bool moveIfAlreadyHere = false, bool walk = false)
    {
        NPCStatus.Get(npc).standPoint = sp;
        // Clearing the journey keeps the NPC from carrying on along an old route.
        NPCStatus.Get(npc).currentJourney = null;
        NPCController nc = NPCController.Get(npc);
        // An NPC that is not present is created at the stand point. moveIfAlreadyHere and walk
        // only apply to one that already exists.
        if (nc == null)
        {
            WorldManager.I().InstanceNPC(npc, sp.AsTransform(), true);
            return;
        }

        if (moveIfAlreadyHere)
        {
            nc.Teleport(sp.AsTransform());
            // The rotation is copied separately from the teleport.
            nc.transform.rotation = sp.AsTransform().rotation;
        }

        if (walk)
            nc.WalkToHere(sp.AsTransform(), false, true);
    }

    public void NavIf(string label, SceneTag currentScene, SceneTag targetScene = SceneTag.notApplicable, string _transform = "")
    {
        // Does nothing unless the player is in currentScene. An empty _transform navigates to
        // targetScene. Otherwise it navigates to the object found by that name.
        if (GameManager.I().WhatSceneAreWeIn() != currentScene)
            return;

        if (_transform == "")
        {
            NavigationMagic.Go(targetScene, label);
            return;
        }

        NavigationMagic.Go(GameObject.Find(_transform).transform, label);
    }

    public virtual void MossproutsLoaded()
    {

    }

    public virtual void ResidentialWestLoaded()
    {

    }

    public virtual void FurnitureShopLoaded()
    {

    }

    public virtual void NullwhereTrailLoaded()
    {

    }

    public virtual void BarnLoaded()
    {

    }

    public virtual void FrunbunsClubhouseLoaded()
    {

    }

    public virtual void PeaksnubsClubhouseLoaded()
    {

    }

    public virtual void ZupaMeadowsLoaded()
    {

    }

    public virtual void PurplePlaceLoaded()
    {

    }

    public virtual void PlayerFarmLoaded()
    {

    }

    public virtual void SeedShopLoaded()
    {

    }

    public virtual void BadgetownRevisedLoaded()
    {

    }

    public virtual void ClothingShopLoaded()
    {

    }

    public virtual void PlayerHouseLoaded()
    {

    }

    public virtual void LabLoaded()
    {

    }

    public virtual void PlayerFarmEntranceLoaded()
    {

    }

    public virtual void AnySceneLoaded(SceneTag s)
    {

    }

    public virtual void SceneBeganLoad(SceneTag s)
    {

    }

    public virtual void Trail0Loaded()
    {

    }

    public virtual void BadgetownLoaded()
    {

    }

    #region init

    /// <summary>
    /// A kind of awake function, but with a bool param for if it is being loaded for the first time (from the event libbrary) or being re-loaded.
    /// others are reloaded when they are prior ECs are ended. It controls NPC behaviour.
    /// </summary>
    public virtual void InitializeEventChain(bool firstTime)
    {

    }
    #endregion

    #region update fn boilerplate
    /// <summary>
    /// these TickQuests(); fns should check current state and then check for transition conditions and move into desired state for controlled schedule.
    /// refer to the inspector class for info on what things do.
    /// </summary>
    public virtual void TickQuests()
    {

    }
    #endregion

    public virtual void ShoppingShopLoaded()
    {

    }

    #region static dispatchers

    public static void ReturnedFromBattle(bool won)
    {
        // The broadcasts reach every loaded WorldEventChain through FindObjectsOfType. The queries
        // below only ask WorldManager.currentEventChains, so a chain missing from that list gets
        // events but is never queried.
        WorldEventChain[] concurrentWorlds = FindObjectsOfType<WorldEventChain>();
        foreach (WorldEventChain w in concurrentWorlds)
        {
            w.ReturnedFromBattle_Instance(won);
        }
    }

    /// <summary>
    /// returns true if the player should be allowed to enter the balloon
    /// </summary>
    public static bool BalloonExit(SceneTag scene)
    {
        // The first chain that returns true decides. A null list counts as no chains.
        for (int i = 0; i < (WorldManager.I().currentEventChains == null ? 0 : WorldManager.I().currentEventChains.Count); i++)
        {
            if (WorldManager.I().currentEventChains[i].BalloonExit_Instance(scene))
                return true;
        }

        return false;
    }

    public virtual bool BalloonExit_Instance(SceneTag s)
    {
        return false;
    }

    public static void QuestCompleted(QuestStatus qs)
    {
        WorldEventChain[] concurrentWorlds = FindObjectsOfType<WorldEventChain>();
        foreach (WorldEventChain w in concurrentWorlds)
        {
            w.QuestCompleted_Instance(qs);
        }
    }

    public static void DialogueEnded(NPCName withWhom)
    {
        WorldEventChain[] concurrentWorlds = FindObjectsOfType<WorldEventChain>();
        foreach (WorldEventChain w in concurrentWorlds)
        {
            w.DialogueEnded_Instance(withWhom);
        }
    }

    public static void ItemPurchased(CollectableItem item)
    {
        WorldEventChain[] concurrentWorlds = FindObjectsOfType<WorldEventChain>();
        foreach (WorldEventChain w in concurrentWorlds)
        {
            w.OnPurchaseItem(item);
        }
    }

    public virtual void DialogueEnded_Instance(NPCName withWhom)
    {

    }

    public virtual void OnPurchaseItem(CollectableItem item)
    {

    }

    public virtual void QuestCompleted_Instance(QuestStatus qs)
    {

    }

    public virtual void ReturnedFromBattle_Instance(bool won)
    {

    }

    public static void WokeUp()
    {
        WorldEventChain[] concurrentWorlds = FindObjectsOfType<WorldEventChain>();
        foreach (WorldEventChain w in concurrentWorlds)
        {
            w.WokeUp_Instance();
        }
    }

    public virtual void WokeUp_Instance()
    {

    }

    public void LoadDefaultState(EventTemplate eventTemplate)
    {
        // A null template is a no-op. NPC locations are overridden before dialogues are assigned.
        // Null dialogue entries are skipped.
        if (eventTemplate == null)
            return;

        eventTemplate.OverrideNPCLocations();

        //load any dingdings/¿s
        for (int q = 0; q < eventTemplate.dialogueGroups2.Length; q++)
        {
            EventTemplate.AssignableDialogue inst = eventTemplate.dialogueGroups2[q];

            if (inst == null)
                continue;

            if (inst.dg.referenceUUID == "82e74cd416b927d4ab3148180da0a4c8")
            {
                Debug.Log("<color=yellow>HERE IT IS!!</color>");
            }

            DialogueHandler.I().OverridePrimaryDialogue(inst.dg, inst.whose);
        }
    }

    #endregion

    #region generic utility (convenience)

    public IEnumerator DialogueYieldWhileRoutine(IEnumerator routine)
    {
        // The camera target and setting are saved before the routine runs. They are restored
        // afterwards, then the current dialogue moves on to the next node.
        Transform originalTarget = CameraLerp.instance.cameraTarget;
        CameraSetting originalSetting = CameraLerp.instance.cameraSetting;
        yield return StartCoroutine(routine);

        CameraLerp.instance.SwitchState(originalSetting);
        CameraLerp.instance.ChangeTarget(originalTarget, false);
        PerformNextNodeOfCurrentNPC();
    }

    public void TriggerIfNot(string boolName, string triggerName, NPCName npc, TriggerList triggerList)
    {
        // Outside the normal state nothing happens, not even the ding update.
        if(!GameManager.I().InNormalState())
            return;
        bool trig = QuestManager.I().CustomEventOccured(boolName);
        TriggerIfNot(trig, triggerName, npc, triggerList);
    }

    public void TriggerIfNot(bool triggerSwitch, string triggerName, NPCName npc, TriggerList triggerList)
    {
        NPCController nc = NPCController.Get(npc);
        if (nc)
        {
            DingDingShouldDing(npc, nc.head, triggerSwitch);
        }

        // A true switch means the event already happened, so the trigger is not checked.
        if (triggerSwitch)
            return;

        bool go = triggerList.Get(triggerName).IsTriggeredNow();

        if (go)
        {
            DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(npc));
        }
    }

    public void DingDingShouldDing(NPCName n, Transform t, bool swtch)
    {
    }

    /// <summary>
    /// This is the most convenient way to use a trigger. 
    /// </summary>
    public bool Trigger(string triggerName, TriggerList triggerList)
    {
        return triggerList.Get(triggerName).IsTriggeredNow();
    }

    public Transform FindTransform(string n)
    {
        return HelperMonkey.I().FindTransform(n);
    }

    public NPCController GetNPC(NPCName whom)
    {
        return NPCController.Get(whom);
    }

    /// <summary>
    /// continue the current NPC's dialogue (after a coroutine finishes etc..)
    /// </summary>
    public void PerformNextNodeOfCurrentNPC()
    {
        DialogueHandler.DialogueStatus d = DialogueGroup.currentDialogue;
        d.dg.SetNextDialogueItem(d.dg.GetNode(d.node), 0, true);
    }

    public void PerformCurrentNodeOfCurrentNPC()
    {
        DialogueHandler.DialogueStatus d = DialogueGroup.currentDialogue;
        d.dg.PerformNode(d.dg.GetNode(d.node));
    }

    /// <summary>
    /// Assign a new primary dialogue to NPC
    /// </summary>
    public void SetDealio(DialogueGroup d, NPCName whose)
    {
        DialogueHandler.I().SetDealio(d, whose);
    }

    public void SetNPCScene(NPCName whom, SceneTag s)
    {
        DialogueHandler.I().SetNPCScene(whom, s);
    }

    /// <summary>
    /// An NPC that is not on the same scene as the player can't talk.
    /// </summary>
    public void SceneTriggerIfNot(string boolName, SceneTag scene, NPCName npc)
    {
        bool trig = QuestManager.I().CustomEventOccured(boolName);
        SceneTriggerIfNot(trig, scene, npc);

    }

    /// <summary>
    /// An NPC that is not on the same scene as the player can't talk.
    /// </summary>
    public void SceneTriggerIfNot(bool triggerSwitch, SceneTag scene, NPCName npc)
    {
        NPCController nc = NPCController.Get(npc);
        if (nc)
        {
            DingDingShouldDing(npc, nc.head, !triggerSwitch);
        }

        // A dialogue starts only in the normal state and only when the player is in the given
        // scene.
        if (triggerSwitch)
            return;

        if (GameManager.I().InNormalState() && GameManager.I().WhatSceneAreWeIn() == scene)
            DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(npc));
    }

    /// <summary>
    /// (mate of trigger) if any boolean conditions are true, start a dialogue with npc. (or setup a ding for the player to find.)
    /// </summary>
    public void DialogueIf(bool triggerSwitch, NPCName npc, bool instanceNPCIfMissing = false)
    {
        if (triggerSwitch)
        {
            // When allowed, a missing NPC is created one unit to the player's right. When not
            // allowed, the call logs an error and stops.
            if(NPCController.Get(npc) == null)
            {
                if(instanceNPCIfMissing)
                {
                    Transform t = new GameObject().transform;
                    t.position = Player.instance.transform.position + Player.instance.transform.right;
                    WorldManager.I().InstanceNPC(npc, t);
                }
                else
                {
                    Debug.LogError("we can't start a dialogue with an npc that doesn't exist!");
                    return;
                }
            }

            if (GameManager.I().InNormalState())
                DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(npc));
        }
    }
    #endregion

    #region tutorialized text convenience
    public TutorialTextLibrary TTL()
    {
        return TutorialTextLibrary.Get();
    }
    #endregion

    #region occurance

    public bool Occured(string ev)
    {
        return QuestManager.I().CustomEventOccured(ev);
    }

    public void LogEvent(string ev)
    {
        QuestManager.I().LogCustomQuestEvent(ev);
    }
    #endregion

    #region scene transition

    /// <summary>
    /// note that we cannot use any PostLoad listening WorldEventChains to make contextual stuff after loading a scene
    /// e.g. if it's Barn which requires more than the markups that get autogenerated initially, tough luck.
    /// </summary>
    public IEnumerator TriggerCutsceneLoadOfScene(SceneTag scene)
    {
        // The cutscene state is set first, then 0.75 s passes before loading. enterNormalMode is
        // false, so the caller must restore the game state afterwards. NPCs are not loaded with
        // the scene.
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        yield return new WaitForSeconds(0.75f);
        GameManager.I().sceneTransition = new SceneTransition(scene, 3f, 2.0f, SceneTransition.TravelMode.simpleWalk);
        GameManager.I().sceneTransition.enterNormalMode = false;
        GameManager.I().sceneTransition.doLoadNPCs = false;
        GameManager.I().BeginLoadScene();

        // The coroutine waits until the transition reports that it is complete.
        while (!GameManager.I().sceneTransition.complete)
            yield return null;
    }
    #endregion

    #region NewDay and boolean setter convenience

    public static void NewDay(int day, GameManager.DayTag newDayTag = GameManager.DayTag.unknown)
    {
        WorldEventChain[] concurrentWorlds = FindObjectsOfType<WorldEventChain>();
        foreach (WorldEventChain w in concurrentWorlds)
        {
            w.NewDay_Instance(day, newDayTag);
        }
    }

    public virtual void NewDay_Instance(int day, GameManager.DayTag newDayTag)
    {

    }

    public virtual bool NPCShouldBeckon_Instance(NPCName whom)
    {
        return false;
    }

    public virtual bool OverrideTalkAction_Instance(NPCName whom)
    {
        return false;
    }

    public virtual bool DisallowDialogue_Instance(NPCName whom)
    {
        return false;
    }

    public virtual DialogueGroup OverrideDialogue_Instance(NPCName whom)
    {
        return null;
    }

    public virtual bool OverridePostBattleDialogue_Instance(NPCName whom, bool won)
    {
        return false;
    }

    public static bool NPCShouldBeckon(NPCName whom)
    {
        for (int i = 0; i < (WorldManager.I().currentEventChains == null ? 0 : WorldManager.I().currentEventChains.Count); i++)
        {
            if (WorldManager.I().currentEventChains[i].NPCShouldBeckon_Instance(whom))
                return true;
        }

        return false;
    }

    public static bool DisallowDialogue(NPCName whom)
    {
        // This check runs before any chain is asked and can refuse dialogue on its own.
        if (EventChain_NullwhereTrail3.DisallowDialogue_S(whom))
            return true;

        for (int i = 0; i < (WorldManager.I().currentEventChains == null ? 0 : WorldManager.I().currentEventChains.Count); i++)
        {
            if (WorldManager.I().currentEventChains[i].DisallowDialogue_Instance(whom))
                return true;
        }

        return false;
    }

    public static bool OverrideTalkAction(NPCName whom)
    {
        for (int i = 0; i < (WorldManager.I().currentEventChains == null ? 0 : WorldManager.I().currentEventChains.Count); i++)
        {
            if (WorldManager.I().currentEventChains[i].OverrideTalkAction_Instance(whom))
                return true;
        }

        // Town projects are asked only after no chain has claimed the talk action.
        for (int j = 0; j < WorldManager.I().townProjects.Length; j++)
        {
            if (WorldManager.I().townProjects[j].EV().OverrideTalkAction(whom))
                return true;
        }

        return false;
    }

    public static bool OverridePostBattleDialogue(NPCName whom, bool won)
    {
        for (int i = 0; i < (WorldManager.I().currentEventChains == null ? 0 : WorldManager.I().currentEventChains.Count); i++)
        {
            if (WorldManager.I().currentEventChains[i].OverridePostBattleDialogue_Instance(whom, won))
                return true;
        }

        return false;
    }

    public static DialogueGroup OverrideDialogue(NPCName whom)
    {
        // Special case: while no Mamoonia chain exists, this NPC always gets the second
        // non-default dialogue, before any chain is asked.
        if (whom == NPCName.mamoonia_downmark && EventChain_Mamoonia.instance == null)
        {
            return EventLibrary.Get().mamoonia.nonDefaultDialogues[1];
        }

        for (int i = 0; i < (WorldManager.I().currentEventChains == null ? 0 : WorldManager.I().currentEventChains.Count); i++)
        {
            // The first chain with a non-null override wins. It is asked twice, so the override
            // should not change between the two calls.
            if (WorldManager.I().currentEventChains[i].OverrideDialogue_Instance(whom) != null)
                return WorldManager.I().currentEventChains[i].OverrideDialogue_Instance(whom);
        }

        return null;
    }
    #endregion
}
