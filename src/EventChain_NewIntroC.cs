/*
 * Runs the third stage of the intro. It covers waking on a dry farm, watering the crops, finding
 * Tinstle in Badgetown, the club-joining screen, and the forced tutorial battle, and it hands over
 * to the newIntroD chain after that battle. The stage is held in QuestManager.newIntroC_state.
 * Farm and Badgetown load hooks start cutscenes whose end actions advance the state. Update
 * watches the "dontleave" and "tinstlesDesk" triggers. Coroutines chain the club screen and the
 * battle tutorial prompts by waiting on UI panel instances to appear and disappear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventChain_NewIntroC : WorldEventChain
{
    public static EventChain_NewIntroC instance;

    /// <summary>
    /// The declared order does not match the flow: doJoin is entered before joinedClub.
    /// </summary>
    public enum EventState
    {
        wakeUp,
        tinstleSplainsEnergy,
        waterCrops,
        findTinstle,
        bumpIntoTinstle,
        joinedClub,
        unused,
        doJoin,
    }

    /// <summary>
    /// Created by CreateBattlePlan and read by ForceBattleRoutine and InitiateBattle, so
    /// InitiateBattle needs CreateBattlePlan to have run first.
    /// </summary>
    private BattlePlan introClomper_battlePlan;

    public EventState GetES()
    {
        return QuestManager.I().newIntroC_state;
    }

    public override void InitializeEventChain(bool firstTime)
    {
        EventChain_NewIntroC.instance = this;      
    }

    /// <summary>
    /// Only the wakeUp state does anything here: it dries the farm, resets six NPC schedules, turns
    /// on item pickup, and starts the watering quest once the wake-up cutscene has faded.
    /// </summary>
    public override void PlayerFarmLoaded()
    {
        if (GetES() == EventState.wakeUp)
        {
            TileStuff.TileManager.I().DryOutFarm();

            DefaultSchedule(NPCName.tinstle);
            DefaultSchedule(NPCName.meed);
            DefaultSchedule(NPCName.padrig);
            DefaultSchedule(NPCName.churles);
            DefaultSchedule(NPCName.arah);
            DefaultSchedule(NPCName.sprin);

            NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().wakeUpCutscene);
            NewCutsceneSystem.instance.endAction_afterFade += BeginWaterCrops;
            SystemToggle.Get().pickupStuff = true;
        }
    }
    
    /// <summary>
    /// The side effects run before the new state is stored. Badgetown is blocked only in waterCrops
    /// and unblocked in every other state, and Meed and Tinstle resume their daily routines on
    /// findTinstle.
    /// </summary>
    public void SetES(EventChain_NewIntroC.EventState state)
    {
        // do not proceed if state is the same
        if (QuestManager.I().newIntroC_state == state)
            return;

        if (state == EventState.waterCrops)
            AreaTriggerToScene3.BlockThisScene(SceneTag.newBadgetown_whitebox);
        else
            AreaTriggerToScene3.UnblockThisScene(SceneTag.newBadgetown_whitebox);

        if (state == EventState.findTinstle)
        {
            NPCStatus.Get(NPCName.meed).ResumeDailyos();
            NPCStatus.Get(NPCName.tinstle).ResumeDailyos();
        }        

        QuestManager.I().newIntroC_state = state;
    }

    /// <summary>
    /// Each wait polls once per frame for a panel instance to appear or disappear. The steps are:
    /// show the battle plan text, close it when the planner closes, start the battle explanations
    /// when the hand appears, and explain feeding when the feeding panel appears.
    /// </summary>
    private IEnumerator TutorialStuff()
    {
        // battle plan stuff
        while (UI_BattlePlanner.instance == null)
        {
            yield return null;
        }
        TTL().splainBattlePlan_new.ShowIfNotShowing();

        while (UI_BattlePlanner.instance != null)
        {
            yield return null;
        }
        UI_TutorializedText.End();

        // splain battle #1
        while (UI_BattleShowHand.instance == null)
        {
            yield return null;
        }
        SplainBattleA();

        while (UI_TreabieFeedy.instance == null)
        {
            yield return null;
        }
        SplainTreabieFeedy();
    }
    
    /// <summary>
    /// Acts only after battles that return to Badgetown. It marks that a cutscene will follow, so
    /// the battle code knows to leave control to it.
    /// </summary>
    public override void ReturnedFromBattle_Instance(bool won)
    {
        if (GameManager.I().WhatSceneAreWeIn() != SceneTag.newBadgetown_whitebox)
            return;

        BattleHandler.I().cutsceneWillHappenAfterBattle = true;
        AfterBattleCutscene();
    }

    private void AfterBattleCutscene()
    {
        NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().afterBattle);
        // Chains end before the fade, so the switch from this chain to newIntroD happens while the
        // screen is still covered.
        NewCutsceneSystem.instance.endAction_beforeFade += BeginTreabieFeed;
    }

    private void BeginTreabieFeed()
    {
        EventChainHelper.EndEC(EventChainType.newIntroC, this);
        EventChainHelper.BeginEC(EventChainType.newIntroD);
    }

    private void SplainBattleA()
    {
        TTL().splainBattle_A.ShowIfNotShowing();
        // Each explanation subscribes the next one to the shared tutorial text's doneAction, so A,
        // B, C and D are shown one after another as each is finished.
        UI_TutorializedText.instance.doneAction += SplainBattleB;
    }

    private void SplainBattleB()
    {
        TTL().splainBattle_B.ShowIfNotShowing();
        UI_TutorializedText.instance.doneAction += SplainBattleC;
    }

    private void SplainBattleC()
    {
        TTL().splainBattle_C.ShowIfNotShowing();
        UI_TutorializedText.instance.doneAction += SplainBattleD;
    }

    private void SplainBattleD()
    {
        TTL().splainBattle_D.ShowIfNotShowing();
    }

    private void SplainTreabieFeedy()
    {
        TTL().treabieFeedy.ShowIfNotShowing();
    }

    /// <summary>
    /// Called when watering is done. It sets dialogue overrides 2 to 5 for four Badgetown NPCs,
    /// closes the watering quest, moves to findTinstle, and starts the next quest with no giver.
    /// </summary>
    public void Water_Done()
    {
        EventLibrary.Get().newIntro.OverrideNonDefault(2, NPCName.bazil);
        EventLibrary.Get().newIntro.OverrideNonDefault(3, NPCName.melda);
        EventLibrary.Get().newIntro.OverrideNonDefault(4, NPCName.outgrid);
        EventLibrary.Get().newIntro.OverrideNonDefault(5, NPCName.videon);
        
        QuestManager.I().CompleteQuest(EventLibrary.Get().newIntro_quests[3].questData);
        SetES(EventState.findTinstle);

        QuestManager.I().InitiateQuest(NPCName.nobody, EventLibrary.Get().newIntro_quests[4], true);
    }

    public override void BadgetownLoaded()
    {
        // This prefab is created on every Badgetown load while the chain runs, whatever the state.
        GameObject.Instantiate(EventLibrary.Get().newIntro.prefabs[0]);

        if (GetES() == EventState.findTinstle)
        {
            QuestManager.I().CompleteQuest(EventLibrary.Get().newIntro_quests[4].questData);
            NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().bumpIntoTinstle);
            EventLibrary.Get().newIntro.OverrideNonDefault(6, NPCName.tinstle);
            // Moving to bumpIntoTinstle makes sure the meeting cutscene plays only once, on the
            // first Badgetown load after watering.
            SetES(EventState.bumpIntoTinstle);
            SystemToggle.Get().weedsRocksAndJunk = true;
        }
        else if (GetES() == EventState.joinedClub)
        {
            NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().clubhouseJoin2);
        }
    }
    
    private void StartClubJoinUI()
    {
        // A new transition replaces the current one. The same object is then passed to ShowClubUI,
        // so the coroutine waits on this load even if GameManager's transition is later swapped.
        GameManager.I().sceneTransition = new SceneTransition(SceneTag.reuseableNonGameScenes, 1.0f, 1.0f, SceneTransition.TravelMode.simplestWalk);
        GameManager.I().BeginLoadScene();

        StartCoroutine(ShowClubUI(GameManager.I().sceneTransition));
    }
    
    /// <summary>
    /// Creates a player ooblet from a template at the transform found by positionTag. It turns off
    /// following and sends the ooblet one unit along its own forward direction.
    /// </summary>
    private FollowBaby NewFollowBaby(string template, string positionTag)
    {
        Transform t = this.FindTransform(positionTag);
        OobletStats o = OobletLibrary.Get().GetTemplate(template).Clone();
        FollowBaby oobo = OobletManager.I().MakePlayerOoblet(o).InstanceAsFollowBaby(t);

        oobo.doFollow = false;
        oobo.OC().GoHere(oobo.transform.position + oobo.transform.forward);

        return oobo;
    }

    public IEnumerator GetOobletRoutine()
    {
        string newOo = "joiny_testNewOobletHook2", visualsRef = "joiny_testNewOobletHook";
        // The starter is picked by the player's club value; for example, a club value of 2 selects
        // clubStarterOoblets[2].
        FollowBaby fb = NewFollowBaby(OobletLibrary.Get().clubStarterOoblets[(int)InventoryManager.I().playerClub], newOo);
        fb.Stats().level = 1;
        fb.Stats().moveSet = OobletLibrary.Get().GetOobletType(fb.Stats().oobletType.species).ClonedMovesetForLevel(1, false);
        fb.doFollow = false;

        yield return new WaitForSeconds(1f);
        fb.OC().GoHere(GameObject.Find(visualsRef).transform, false);

        NewCutsceneSystem.ClearCamOffsets();
        CameraLerp.InstantSwitch(GameObject.Find(visualsRef).transform, "specialCutscene2");

        // Polls once per frame until the ooblet reaches the marker, then plays the sound,
        // particles and animation, and allows following again 4 seconds later.
        while (!fb.OC().ReachedTarget())
        {
            yield return null;
        }

        OobletController oc = fb.OC();

        AudioManager.I().MobletJibberish(true);
        BattleVisualsHelper.I().PlayParticles(oc.transform, Player.instance.transform, BattleLibrary.Get().flavorFlow.performer_particles);
        BattleVisualsHelper.I().Move_PlayAppropriateAnimationQueue(BattleLibrary.Get().flavorFlow.performerAnimation, oc);
            
        yield return new WaitForSeconds(4.0f);

        fb.doFollow = true;
    }

    private void Update()
    {
        if (!GameManager.I().InNormalState())
            return;

        // damn u can not leave yet
        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.playerFarm && GetES() == EventState.waterCrops)
        {
            if (Trigger("dontleave", TL())) DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, EventLibrary.Get().newIntro.nonDefaultDialogues[0], DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay, false);
        }
        
        // tinstles desk
        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.newBadgetown_whitebox && GetES() == EventState.bumpIntoTinstle)
        {
            // Moving to doJoin takes Update out of this branch, so the desk trigger starts the
            // join cutscene only once.
            if (Trigger("tinstlesDesk", TL()))
            {
                SetES(EventState.doJoin);
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().clubhouseJoin);
                NewCutsceneSystem.instance.endAction_beforeFade += StartClubJoinUI;
            }
        }
    }

    private void BackToBadgetown()
    {
        // The state is set before the load, so BadgetownLoaded plays the second clubhouse cutscene
        // when the player arrives.
        SetES(EventState.joinedClub);

        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0.0f);
        GameManager.I().sceneTransition = new SceneTransition(SceneTag.newBadgetown_whitebox, 1.0f, 1.0f, SceneTransition.TravelMode.walk);
        // SceneBeganLoad overrides only findTinstle loads of Badgetown, so this return trip sets
        // up its cutscene transition itself.
        OverrideSceneTransitionForCutscene();
        GameManager.I().BeginLoadScene();
    }

    private IEnumerator ShowClubUI(SceneTransition st)
    {
        while (!st.complete)
            yield return null;

        // GetPanel is called for its effect of opening the chooser; its instance is then used to
        // return to Badgetown when the choice is done.
        UIManager.I().GetPanel<UI_ClubhouseChooser>();
        UI_ClubhouseChooser.instance.doneAction += BackToBadgetown;
    }

    private void BeginFindTinstle()
    {
        SetES(EventState.findTinstle);
        EventLibrary.Get().newIntro.OverrideNonDefault(0, NPCName.tinstle);
    }

    private void BeginWaterCrops()
    {
        SetES(EventState.waterCrops);
        QuestManager.I().InitiateQuest(NPCName.tinstle, EventLibrary.Get().newIntro_quests[3], true);
    }

    /// <summary>
    /// Changes the transition only for loads that start a cutscene: the farm during wakeUp and
    /// Badgetown during findTinstle.
    /// </summary>
    public override void SceneBeganLoad(SceneTag s)
    {
        if (s == SceneTag.playerFarm && GetES() == EventState.wakeUp)
        {
            OverrideSceneTransitionForCutscene();
        }

        if (s == SceneTag.newBadgetown_whitebox && GetES() == EventState.findTinstle)
        {
            OverrideSceneTransitionForCutscene();
        }
    }

    private void OverrideSceneTransitionForCutscene()
    {
        GameManager.I().sceneTransition.enterNormalMode = false;
        GameManager.I().sceneTransition._fifoTime = 2.0f;
        GameManager.I().sceneTransition._modeOfTravel = SceneTransition.TravelMode.simplestWalk;
        GameManager.I().sceneTransition.fadeMode = FadeInFadeOut.fademode.alpha;
    }

    private TriggerList TL()
    {
        return EventLibrary.Get().newIntro_triggers;
    }

    // -------------------------------------------------------------------------------------------- battle stuff

    public void StartBattleWithTowerOoblets()
    {
        StartCoroutine(ForceBattleRoutine(EventLibrary.Get().introOoblet));
    }

    private IEnumerator ForceBattleRoutine(BattleTestHelper.OobletTemplateHelper[] ooblets)
    {
        yield return new WaitForSeconds(0.5f);

        // The plan is built before the dialog because the dialog text comes from the plan.
        CreateBattlePlan(ooblets);

        UIManager.I().GetPanel<UI_ConfirmationDialog>().Init(introClomper_battlePlan.GetMsg(), -300f);
        UI_ConfirmationDialog.instance.action += InitiateBattle;
        // With cancel disabled, confirming, and so InitiateBattle, is the only way out of the
        // dialog.
        UI_ConfirmationDialog.instance.DisableCancelBtn();

        // The tutorial coroutine runs alongside the battle flow and waits for its panels to
        // appear.
        StartCoroutine(TutorialStuff());
    }

    public void InitiateBattle()
    {
        UIManager.I().GetPanel<UI_BattlePlanner>().Init_Attack(introClomper_battlePlan);
        introClomper_battlePlan.EndSFS();
    }

    private void CreateBattlePlan(BattleTestHelper.OobletTemplateHelper[] ooblets)
    {
        introClomper_battlePlan = new BattlePlan();
        // Every given template is placed in the plan, and the preview is built at the
        // "oobletSpotThing" marker.
        introClomper_battlePlan.CreateBattlePlan_ForceEvent(ooblets.Length, ooblets);
        introClomper_battlePlan.CreatePreviewScene(GameObject.Find("oobletSpotThing").transform);
        NewCutsceneSystem.ClearCamOffsets();
        CameraLerp.InstantSwitch(GameObject.Find("oobletSpotThing").transform, "cutsceneZommedInCam2");
    }
    

    // utility

    private IEnumerator FadeOutRoutine()
    {
        yield return this.StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(0.5f, 0.0f, FadeInFadeOut.fademode.alpha));
    }

    private IEnumerator FadeInRoutine(float delay)
    {
        // A delay of zero or less skips the wait and fades in at once.
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        yield return this.StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(0.5f, 0.0f, FadeInFadeOut.fademode.alpha));
    }
}
