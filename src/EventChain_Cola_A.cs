/*
 * Drives the opening story sequence in the town scene as a state machine whose current step is
 * kept in QuestManager.cola_A_state rather than in this component. Each SetES call that really
 * changes the state runs OnStateChanged, which starts the cutscene, quest or battle for that step
 * and usually hooks GoToNextState onto its end event. Steps advance from scene-load callbacks,
 * cutscene end actions, the clubhouse choice, the battle return and an Update poll of the
 * meet-people quest. The last step ends this chain and begins EventChain_Cola_B.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EventChain_Cola_A : WorldEventChain
{
    /// <summary>
    /// Assigned on every InitializeEventChain call, not only the first one.
    /// </summary>
    public static EventChain_Cola_A instance;
    public int videonPri, outgridPri;

    /// <summary>
    /// Order matters: GoToNextState adds one to the numeric value, so boatCutscene follows arrive,
    /// battle follows meetOoblet and endChain follows afterBattle; inserting a value shifts every
    /// transition after it.
    /// </summary>
    public enum EventState
    { 
        none = 0,
        arrive,
        boatCutscene,
        tinstleCustscene,
        meetPeeps,
        clubhouseIntro,
        meetOoblet,

        battle,
        afterBattle,

        endChain,
        unknown
    }

    public EventState GetES() { return QuestManager.I().cola_A_state; }
    /// <summary>
    /// Setting the current state again does nothing, so the cutscenes, quests and event
    /// subscriptions in OnStateChanged run once per real transition. The state is stored before
    /// OnStateChanged runs, so a handler that advances again sees the new value.
    /// </summary>
    public void SetES(EventState state)
    {
        if (QuestManager.I().cola_A_state == state)
        { return; }
        QuestManager.I().cola_A_state = state;
        OnStateChanged();
    }

    /// <summary>
    /// On the first run only, this moves NPCs to one schedule, switches off several gameplay
    /// systems, applies the intro default state and enters arrive; later runs only set instance.
    /// </summary>
    public override void InitializeEventChain(bool firstTime)
    {
        instance = this;
        if (firstTime)
        {
            EventChain_Cola_B.TML(12f);
            // Casts each index to NPCName, which relies on the enum values running from 0 to
            // count-1 without gaps.
            for (int i = 0; i < System.Enum.GetNames(typeof(NPCName)).Length; i++)
            {
                NPCName npcName = (NPCName)i;
                if (NPCLibrary.NotNPC(npcName) == false)
                {
                    // NPCs whose name contains "mamoonia" keep their current location.
                    if (npcName.ToString().Contains("mamoonia")) continue;
                    // The schedule is looked up by its UUID on each pass, and every remaining NPC
                    // gets this same start location.
                    NPCSchedule startLocation = SaveableReferencesList.Get().GetObjectByUUID("c92ca1da3495c1d43b2a6095c2655028") as NPCSchedule;
                    EventTemplate.OverrideNPCLocation(npcName, startLocation);
                }
            }
            // These toggles stay off until something turns them back on; grumboire is re-enabled
            // in DialogueEnded_Instance after talking to rugnolia.
            SystemToggle.Get().sleepForDuration = false;
            SystemToggle.Get().energyHUD = false;
            SystemToggle.Get().grumboire = false;
            SystemToggle.Get().pickupStuff = false;
            SystemToggle.Get().wildOobletsChallenge = false;
            SystemToggle.Get().weedsRocksAndJunk = false;
            SystemToggle.Get().collectGarbage = false;
            SystemToggle.Get().removeWeeds = false;

            DefaultSchedule(NPCName.polt);

            LoadDefaultState(EventLibrary.Get().colaIntro);
            // arrive has no case in OnStateChanged, so this only records the state;
            // BadgetownLoaded moves on from it.
            SetES(EventState.arrive);
        }
    }

    public override void SceneBeganLoad(SceneTag s)
    {
        // While the state is still arrive, loading the town scene gets the cutscene-style
        // transition, and BadgetownLoaded then advances to boatCutscene.
        if (s == SceneTag.newBadgetown_whitebox)
        {
            if (GetES() == EventState.arrive)
            {
                OverrideSceneTransitionForCutscene();
            }
        }
    }

    /// <summary>
    /// Spawns a player-owned ooblet from a cloned template at the named transform, with following
    /// switched off, and sends it to a point one unit along its forward direction.
    /// </summary>
    private FollowBaby NewFollowBaby(string template, string positionTag)
    {
        var spot = FindTransform(positionTag);
        FollowBaby fb = OobletManager.I().MakePlayerOoblet(OobletLibrary.Get().GetTemplate(template).Clone(), true).InstanceAsFollowBaby(spot);
        fb.doFollow = false;
        fb.OC().GoHere(fb.transform.position + fb.transform.forward, true);
        return fb;
    }
    /// <summary>
    /// Indexes clubStarterOoblets by the player's club cast to int, so playerClub must already be
    /// set, as ChoseClubhouse does. The ooblet spawns at the Hook2 transform and walks to the Hook
    /// transform while the camera cuts there. It plays the move effects once it arrives and starts
    /// following the player only after four more seconds.
    /// </summary>
    public IEnumerator GetOobletRoutine()
    {
        string root = "joiny_testNewOobletHook2";
        var fbSpot = "joiny_testNewOobletHook";

        FollowBaby fb = NewFollowBaby(OobletLibrary.Get().clubStarterOoblets[(int)InventoryManager.I().playerClub], root);

        // Forces level 1 and the species' level-1 moveset, whatever the template carried.
        fb.Stats().level = 1;
        fb.Stats().moveSet = OobletLibrary.Get().GetOobletType(fb.Stats().oobletType.species).ClonedMovesetForLevel(1, false);

        fb.doFollow = false;

        yield return new WaitForSeconds(1f);

        fb.OC().GoHere(GameObject.Find(fbSpot).transform, false);
        NewCutsceneSystem.ClearCamOffsets();
        CameraLerp.InstantSwitch(GameObject.Find(fbSpot).transform, "specialCutscene2");

        // Polls once per frame; if the target is never reached, the routine never finishes and
        // doFollow is never turned back on.
        while (fb.OC().ReachedTarget() == false)
        {  yield return null; }

        var dest = fb.OC();
        AudioManager.I().MobletJibberish(true);

        // Reuses the flavorFlow move's particles and animation from the battle library outside of
        // a battle.
        BattleVisualsHelper.I().PlayParticles(dest.transform, Player.instance.transform, BattleLibrary.Get().flavorFlow.performer_particles);
        BattleVisualsHelper.I().Move_PlayAppropriateAnimationQueue(BattleLibrary.Get().flavorFlow.performerAnimation, dest);

        yield return new WaitForSeconds(4f);
        fb.doFollow = true;
        yield break;
    }

    /// <summary>
    /// Runs once per state change. Cutscene steps subscribe GoToNextState or LeadersRun to the
    /// cutscene's end event. meetPeeps waits on the Update poll, clubhouseIntro on ChoseClubhouse,
    /// and battle on ReturnedFromBattle_Instance.
    /// </summary>
    void OnStateChanged()
    {
        switch (GetES())
        {
            default:
                break;
            case EventState.boatCutscene:
                // The farm stays blocked from here until endChain unblocks it.
                AreaTriggerToScene3.BlockThisScene(SceneTag.playerFarm);
                // TML multiplies by 60 and truncates before forcing the time, so 12 becomes 720.
                EventChain_Cola_B.TML(12f);
                GameObject cutscene1 = GameObject.Instantiate(CutsceneLibrary.Get().boatCutscenePrefab);
                cutscene1.GetComponent<NewBoatCutscene>().BeginCutscene();
                // Subscribes on the static NewBoatCutscene.instance right after BeginCutscene, so
                // that instance must be the one just created.
                NewBoatCutscene.instance.endAction += GoToNextState;
                break;
            case EventState.tinstleCustscene:
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().cola_arrivalCutscene);
                // This step advances after the fade, while meetOoblet and afterBattle advance
                // before it.
                NewCutsceneSystem.instance.endAction_afterFade += GoToNextState;
                break;
            case EventState.meetPeeps:
                EventChain_Cola_B.TML(15f);
                QuestManager.I().InitiateQuest(NPCName.tinstle, EventLibrary.Get().cola_meetXPeople, true);
                break;
            case EventState.clubhouseIntro:
                QuestManager.I().CompleteQuest(EventLibrary.Get().cola_meetXPeople.questData);
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().cola_clubhouseJoiny);
                // LeadersRun opens the clubhouse chooser instead of advancing; the state stays
                // clubhouseIntro until ChoseClubhouse sets meetOoblet.
                NewCutsceneSystem.instance.endAction_beforeFade += LeadersRun;
                break;
            case EventState.meetOoblet:
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().cola_clubhouseJoiny2);
                NewCutsceneSystem.instance.endAction_beforeFade += GoToNextState;
                break;
            case EventState.battle:
                StartCoroutine(ForceBattleRoutine(EventLibrary.Get().introOoblet_lumpstump));
                break;
            case EventState.afterBattle:
                EventChain_Cola_B.TML(16f);
                BattleHandler.I().cutsceneWillHappenAfterBattle = true;
                // stuff b4 cutscene
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().cola_afterBattle);
                NewCutsceneSystem.instance.endAction_beforeFade += GoToNextState;
                break;
            case EventState.endChain:
                EventChain_Cola_B.TML(16.5f);
                AreaTriggerToScene3.UnblockThisScene(SceneTag.playerFarm);
                // Ends this chain before beginning colaB.
                EventChainHelper.EndEC(EventChainType.colaA, this);
                EventChainHelper.BeginEC(EventChainType.colaB);

                break;
        }
    }

    private void LeadersRun()
    {
        // Only opens the UI_ClubhouseChooser2 panel; the state is not changed here.
        UIManager.I().GetPanel<UI_ClubhouseChooser2>(null, 0);
    }

    /// <summary>
    /// Advances by one enum value; from endChain this would move to unknown, which has no case.
    /// </summary>
    public void GoToNextState() { SetES((EventState)((int)GetES() + 1)); }


    #region battle

    /// <summary>
    /// Built in CreateBattlePlan and read later by InitiateBattle; it stays null until the battle
    /// step starts.
    /// </summary>
    BattlePlan lumpstump_battlePlan;
    

    /// <summary>
    /// Waits half a second, builds the forced plan, and shows a confirmation dialog with cancel
    /// disabled, so InitiateBattle runs only when the player confirms. The tutorial watcher is
    /// started alongside it.
    /// </summary>
    IEnumerator ForceBattleRoutine(BattleTestHelper.OobletTemplateHelper[] ooblets)
    {
        yield return new WaitForSeconds(0.5f);
        CreateBattlePlan(ooblets);
        lumpstump_battlePlan.isTutorial = true;
        UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 0).Init(lumpstump_battlePlan.GetMsg(), -300f);
        UI_ConfirmationDialog.instance.action += InitiateBattle;
        UI_ConfirmationDialog.instance.DisableCancelBtn();

        StartCoroutine(TutorialStuff());
        yield break;
    }

    public void InitiateBattle()
    {
        BattleTeam.forceOneSignature = true;
        UIManager.I().GetPanel<UI_BattlePlanner>(null, 0).Init_Attack(lumpstump_battlePlan);
        // Runs after the planner has been given the plan.
        lumpstump_battlePlan.EndSFS();
    }

    /// <summary>
    /// Each step polls once per frame for a UI panel's instance to appear or vanish. The tutorial
    /// text therefore follows the player through the planner, the battle hand and the treabie feedy
    /// screens, in that order.
    /// </summary>
    IEnumerator TutorialStuff()
    {
        // splain battle plan
        while (UI_BattlePlanner.instance == null)
        { yield return null; }
        TTL().splainBattlePlan_new.ShowIfNotShowing();
        while (UI_BattlePlanner.instance != null)
        { yield return null; }

        // splain battle scene
        TTL().End();
        while (UI_BattleShowHand.instance == null)
        { yield return null; }
        // Starts a callback chain in which each SplainBattle method shows one text and subscribes
        // the next to doneAction, ending in End; the coroutine carries on without waiting for it.
        SplainBattleA();

        // splain treabie feedy
        while (UI_TreabieFeedy.instance == null)
        { yield return null; }
        SplainTreabieFeedy();

        yield break;
    }


    /// <summary>
    /// The highlight alternates between a size-4 one at x 960 and smaller size-1.5 ones at fixed
    /// screen positions; colour and the 0.7 value stay the same throughout.
    /// </summary>
    void SplainBattleA()
    {
        UIManager.I().GetPanel<UI_LookAtThis>(null, 0).matchPosition = new Vector3(960f, 0f, 0f);
        UI_LookAtThis.instance.OverrideSizeAndColour(HelperMonkey.HexToColor(786493), 4f, 0.7f);
        TTL().splainBattle_A.ShowIfNotShowing();
        UI_TutorializedText.instance.doneAction += SplainBattleA1;
    }

    void SplainBattleA1()
    {
        TTL().splainBattle_A1.ShowIfNotShowing();
        UI_TutorializedText.instance.doneAction += SplainBattleA2;
    }

    void SplainBattleA2()
    {
        TTL().splainBattle_A2.ShowIfNotShowing();
        UI_TutorializedText.instance.doneAction += SplainBattleB;
    }

    void SplainBattleB()
    {
        UIManager.I().GetPanel<UI_LookAtThis>(null, 0).matchPosition = new Vector3(158.64f, 43.7f, 0f);
        UI_LookAtThis.instance.OverrideSizeAndColour(HelperMonkey.HexToColor(786493), 1.5f, 0.7f);
        TTL().splainBattle_B.ShowIfNotShowing();
        UI_TutorializedText.instance.doneAction += SplainBattleC;
    }

    void SplainBattleC()
    {
        UIManager.I().GetPanel<UI_LookAtThis>(null, 0).matchPosition = new Vector3(960f, 0f, 0f);
        UI_LookAtThis.instance.OverrideSizeAndColour(HelperMonkey.HexToColor(786493), 4f, 0.7f);
        TTL().splainBattle_C.ShowIfNotShowing();
        UI_TutorializedText.instance.doneAction += SplainBattleD;
    }

    void SplainBattleD()
    {
        UIManager.I().GetPanel<UI_LookAtThis>(null, 0).matchPosition = new Vector3(37.6f, 1062.1f, 0f);
        UI_LookAtThis.instance.OverrideSizeAndColour(HelperMonkey.HexToColor(786493), 1.5f, 0.7f);
        TTL().splainBattle_D.ShowIfNotShowing();
        UI_TutorializedText.instance.doneAction += End;
    }

    /// <summary>
    /// Last link of the chain: closes the tutorial text and starts closing the highlight panel.
    /// </summary>
    void End()
    {
        TTL().End();
        UIManager.I().GetPanel<UI_LookAtThis>(null, 0).BeginClose();
    }

    void SplainTreabieFeedy()
    {
        TTL().treabieFeedy.ShowIfNotShowing();
    }


    #region setup battle

    /// <summary>
    /// Builds a plan from every given template, places the preview scene at "oobletSpotThing" and
    /// cuts the camera there.
    /// </summary>
    void CreateBattlePlan(BattleTestHelper.OobletTemplateHelper[] ooblets)
    {
        lumpstump_battlePlan = new BattlePlan();
        lumpstump_battlePlan.CreateBattlePlan_ForceEvent(ooblets.Length, ooblets);
        lumpstump_battlePlan.CreatePreviewScene(GameObject.Find("oobletSpotThing").transform);
        NewCutsceneSystem.ClearCamOffsets();
        CameraLerp.InstantSwitch(GameObject.Find("oobletSpotThing").transform, "cutsceneZommedInCam2");

    }

    #endregion
    #endregion

    /// <summary>
    /// The club is stored before the state changes because GetOobletRoutine reads playerClub.
    /// Calling SetES directly, rather than GoToNextState, sets meetOoblet from whatever state is
    /// current.
    /// </summary>
    public void ChoseClubhouse(Clubhouse club)
    {
        InventoryManager.I().playerClub = club;
        SetES(EventState.meetOoblet);
    }

    /// <summary>
    /// Starts the piano waltz and switches the next scene transition to a two-second alpha fade
    /// with the simplest walk, without entering normal mode.
    /// </summary>
    void OverrideSceneTransitionForCutscene()
    {
        MusicManager.I().TransitionToThisMusic(MusicTag.pianoWaltz, 0.5f, 1.0f);
        GameManager.I().sceneTransition.enterNormalMode = false;
        GameManager.I().sceneTransition._fifoTime = 2.0f;
        GameManager.I().sceneTransition._modeOfTravel = SceneTransition.TravelMode.simplestWalk;
        GameManager.I().sceneTransition.fadeMode = FadeInFadeOut.fademode.alpha;
    }

    /// <summary>
    /// Spawns the desk on every town load; only in arrive does it also start the boat cutscene.
    /// </summary>
    public override void BadgetownLoaded()
    {
        GameObject.Instantiate(UnlockLibrary.Get().tinstlesCardboardDesk);
        if (GetES() == EventState.arrive)
        {
            SetES(EventState.boatCutscene);
        }
    }


    // Battle
    public override void ReturnedFromBattle_Instance(bool won)
    {
        // Battles fought in other scenes are ignored, even when the state is battle.
        if (GameManager.I().WhatSceneAreWeIn() != SceneTag.newBadgetown_whitebox)
        { return; }

        if (GetES() == EventState.battle)
        { SetES(EventState.afterBattle); }
    }
    
    /// <summary>
    /// Each listed NPC beckons until met; every other NPC never does.
    /// </summary>
    public override bool NPCShouldBeckon_Instance(NPCName whom)
    {
        switch (whom)
        {

            case NPCName.arah:
            case NPCName.meed:
            case NPCName.rugnolia:
            case NPCName.churles:
            case NPCName.taffy:
            case NPCName.millew:
            case NPCName.dubble:
            case NPCName.polt:
                return NPCStatus.Get(whom).met == false;
            default:
                return false;
        }
    }

    public override void DialogueEnded_Instance(NPCName withWhom)
    {
        // Only a conversation with rugnolia while the grumboire toggle is off starts the tutorial;
        // setting the toggle here keeps it from starting twice.
        if (withWhom == NPCName.rugnolia)
        {
            if (SystemToggle.Get().grumboire == false)
            {
                // Saving stays disabled until GrumboireTutorial finishes.
                GameManager.I().temporarySaveDisable = true;
                SystemToggle.Get().grumboire = true;
                StartCoroutine(GrumboireTutorial());
            }
        }
        switch (withWhom)
        {
            case NPCName.arah:
            case NPCName.meed:
            case NPCName.rugnolia:
            case NPCName.churles:
            case NPCName.taffy:
            case NPCName.millew:
            case NPCName.dubble:
                // After a talk, these NPCs drop their overridden dialogue and fall back; the
                // indicator refresh is skipped when NPCController.Get finds no NPC.
                NPCStatus.Get(withWhom).overridenPrimaryDialogue = null;
                NPCStatus.Get(withWhom).dialogueRunningMode = NPCStatus.DialogueRunningMode.fallback;
                var npc = NPCController.Get(withWhom);
                if (npc != null)
                { npc.RefreshDailyoIndicator(); }
                break;
            case NPCName.polt:
                // polt only loses its override; its running mode and indicator are left as they
                // are.
                NPCStatus.Get(withWhom).overridenPrimaryDialogue = null;
                break;
            default: return;
        }
    }
    IEnumerator GrumboireTutorial()
    {
        // Leaving the normal state also makes both chains' Update methods return early until the
        // tutorial ends.
        GameManager.I().TransitionState(GameManager.GameState.nonGame, 0f);
        TTL().openGrumboire.ShowIfNotShowing();
        while (UI_GrumboireModal.instance == null)
        {
            // The open button is read here each frame and opens the modal through OpenLast; the
            // loop ends once UI_GrumboireModal.instance exists.
            if (InputController.I().OpenGrumboireBtn())
            {
                UIManager.I().GetPanel<UI_GrumboireModal>(null, 0).OpenLast();
            }
            yield return null;
        }
        TTL().End();
        GameManager.I().temporarySaveDisable = false;
        GameManager.I().TransitionState(GameManager.GameState.normal, 0f);
    }

    private void Update()
    {
        // Nothing below runs while the game is in any state other than normal.
        if (GameManager.I().currentState != GameManager.GameState.normal)
        { return; }
        #region event progression (non-real-time)
        if (GetES() == EventState.meetPeeps)
        {
            // Polled each frame because nothing else advances meetPeeps; if the quest is missing,
            // the state simply stays.
            var subq = QuestManager.I().GetQuestByData(EventLibrary.Get().cola_meetXPeople.questData);
            if (subq != null && subq.AllSubQuestsDone())
            {
                SetES(EventState.clubhouseIntro);
            }
        }

        #endregion
        #region Navigation

        // Both trigger checks speak the same first non-default intro line as the player's own
        // thought.
        if (Trigger("dontleave_badgetown", TL()))
        {
            DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, EventLibrary.Get().newIntro.nonDefaultDialogues[0], DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);

        }
        if (Trigger("stairs1", TL()) || Trigger("stairs2", TL()) || Trigger("stairs3", TL()))
        {
            DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, EventLibrary.Get().newIntro.nonDefaultDialogues[0], DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
        }
        #endregion
    }

    public TriggerList TL() { return EventLibrary.Get().cola_triggers; }
}
