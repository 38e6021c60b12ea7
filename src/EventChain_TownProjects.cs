/*
 * Runs the town project story beats: it reacts to scene loads, returns from battle and per-frame
 * checks to start forced ooblet battles in the town hall and tower room, play bundle-completion
 * cutscenes, run the fishing tutorial and answer balloon interactions. State is shared through the
 * static instance, the towerBattlePlan field (built by CreateBattlePlan, read by the dialog and
 * InitiateBattle), two flags kept by index with SetBool/GetBool, and QuestManager's
 * townProjects_state. A forced battle goes from scene load to ForceBattleRoutine, then the
 * confirmation dialog, InitiateBattle, and ReturnedFromBattle_Instance, which plays a win cutscene
 * or sends the player back to Badgetown. SceneBeganLoad edits the pending scene transition so
 * scenes that open with a cutscene load with a cutscene-style fade and travel mode.
 */
using System.Collections;
using System.Collections.Generic;
using TownProjects;
using UnityEngine;

public class EventChain_TownProjects : WorldEventChain
{
    /// <summary>
    /// Set in InitializeEventChain, so it holds whichever chain initialized last.
    /// </summary>
    public static EventChain_TownProjects instance;

    /// <summary>
    /// Indices into the chain's flag storage; towerOobletsDefeated is set on a tower battle win and
    /// leverPulled in LeverPulled_R, and together they gate the reminder in Tower_Update.
    /// </summary>
    public const int towerOobletsDefeated = 0;
    public const int leverPulled = 1;

    /// <summary>
    /// Holds the plan for both the town hall and tower battles; CreateBattlePlan replaces it for
    /// each forced battle, so it must run before the dialog message or InitiateBattle reads it.
    /// </summary>
    BattlePlan towerBattlePlan;

    public override void InitializeEventChain(bool firstTime)
    {
        instance = this;
    }

    /// <summary>
    /// The two checks are independent; any other scene does nothing here.
    /// </summary>
    public override void AnySceneLoaded(SceneTag s)
    {
        if (s == SceneTag.townhall)
        {
            TownhallLoaded();
        }
        if (s == SceneTag.badgetownTowerRoom)
        {
            TowerRoomLoaded();
        }
    }

    /// <summary>
    /// Kept in QuestManager.townProjects_state; any value other than none makes
    /// FishingTutorial_Update run its checks each frame.
    /// </summary>
    public enum EventState
    {
        none,
        fishingTutorial
    }

    /// <summary>
    /// Reminds only when the town hall project is running but has not yet reached activeSeen or
    /// beyond.
    /// </summary>
    public override void WokeUp_Instance()
    {
        // We get the townhall reminder here so any no matter what scene you're in you'll
        // start the quest if need be
        if (TownProjectState.Get(TownProjectTag.openTownHall).IsActiveSeenOrMore() == false &&
            TownProjectState.Get(TownProjectTag.openTownHall).IsRunning())
        {
            // does the player know about this?
            StartCoroutine(RemindPlayer_TownHall());
        }
    }

    IEnumerator RemindPlayer_TownHall()
    {
        // Read once before waiting; the reminder quest started below is the one looked up here, so
        // a later wake-up finds it and stays silent.
        bool alreadyReminded = QuestManager.I().GetQuestByData(UnlockLibrary.Get().remindPlayer.questData) != null;

        // Polls every frame until the game is back in its normal state before speaking.
        while (GameManager.I().InNormalState() == false)
        {
            yield return null;
        }

        if (!alreadyReminded)
        {
            // oh yeah, i was trying to talk to that T-guy...


            DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I should go see what Tinstle wanted at the town hall...", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);

            QuestManager.I().InitiateQuest(NPCName.nobody, UnlockLibrary.Get().remindPlayer);
        }
    }

    private TownProjectStatus TownhallState()
    {
        return TownProjectState.Get(TownProjectTag.openTownHall).Status;
    }

    void StartBattleWithTownhallOoblet()
    {
        StartCoroutine(ForceBattleRoutine(EventLibrary.Get().townhallOoblets, false));
    }

    void CompleteReturnQuest()
    {
        // Null when no matching quest exists, in which case nothing is completed.
        QuestStatus questToComplete = QuestManager.I().GetQuestByData(UnlockLibrary.Get().bundleCompleteQuest.questData);

        if (questToComplete != null)
        {
            QuestManager.I().CompleteQuest(questToComplete);
        }
    }

    public void TownhallLoaded()
    {
        // This battle check runs whether or not a bundle is complete, so one load can start both a
        // battle and a bundle cutscene.
        if (TownhallState() == TownProjects.TownProjectStatus.activeSeen)
        {
            StartBattleWithTownhallOoblet();
        }

        if (WorldManager.I().currentBundleComplete == false)
            return;

        // Bundles 0 to 4 each play their own cutscene and complete the return quest; bundle 2 also
        // raises the quest board tier to 1, and any other index does nothing.
        if (CurrentBundle() == 0)
        {
            NewCutsceneSystem.StaticGO(UnlockLibrary.Get().cs_bundle0Complete);
            CompleteReturnQuest();
        }
        else if (CurrentBundle() == 1)
        {
            NewCutsceneSystem.StaticGO(UnlockLibrary.Get().cs_bundle1Complete);
            CompleteReturnQuest();
        }
        else if (CurrentBundle() == 2)
        {
            WorldManager.I().questBoardTier = 1;

            NewCutsceneSystem.StaticGO(UnlockLibrary.Get().cs_bundle2Complete);
            CompleteReturnQuest();
        }
        else if (CurrentBundle() == 3)
        {
            NewCutsceneSystem.StaticGO(UnlockLibrary.Get().cs_bundle3Complete);
            CompleteReturnQuest();
        }
        else if (CurrentBundle() == 4)
        {
            NewCutsceneSystem.StaticGO(UnlockLibrary.Get().cs_bundle4Complete);
            CompleteReturnQuest();
        }
    }

    void BackFromBattle_Townhall(bool won)
    {
        // Flagged for both outcomes, since each branch leads into a cutscene.
        BattleHandler.I().cutsceneWillHappenAfterBattle = true;

        if (won)
        {
            NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().townHallCutscene2);
            // Marks every project in the list available.
            ActivateFlatTownProjects(UnlockLibrary.Get().flatTownProjects);

            // send the mail now...
            QuestLibrary.Get().scheduledMail_day2.Send(NPCName.arah);

            TownProjectState.Get(TownProjectTag.openTownHall).BeDone();
        }
        else
        {
            // The defeat cutscene is passed as a delegate and plays only after Badgetown has
            // loaded.
            KickOutToBadgetown(Townhall_DefeatCutscene);
        }
    }



    public void Townhall_DefeatCutscene()
    {
        NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().townHallCutscene3);
    }

    public void Tower_DefeatCutscene()
    {
        NewCutsceneSystem.StaticGO(UnlockLibrary.Get().towerCutscene3);
    }

    void StartBattleWithTowerOoblets()
    {
        // The tower battle is built as challenging; the town hall battle is not.
        StartCoroutine(ForceBattleRoutine(EventLibrary.Get().badgetownTowerBattle, true));
    }

    void TowerRoomLoaded()
    {
        if (TowerState() == TownProjectStatus.activeSeen)
        {
            StartBattleWithTowerOoblets();
        }
    }

    /// <summary>
    /// Enters cutscene state, waits 1.5s, walks the player 1.5 units along their facing, waits
    /// again, fades to black, builds the plan while hidden, waits 1s and fades back, then shows a
    /// confirmation dialog with cancel disabled so its action leads only to InitiateBattle.
    /// </summary>
    IEnumerator ForceBattleRoutine(BattleTestHelper.OobletTemplateHelper[] ooblets, bool challengingBattle)
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);

        yield return new WaitForSeconds(1.5f);

        Player.instance.SetPathTarget(Player.instance.transform.position + (Player.instance.transform.forward * 1.5f), false);

        yield return new WaitForSeconds(1.5f);

        // fade the screen out...
        yield return StartCoroutine(FadeOutRoutine());

        // Built while the screen is black so the preview scene and camera cut are not seen
        // happening.
        CreateBattlePlan(ooblets, challengingBattle);

        yield return StartCoroutine(FadeInRoutine(1f));

        UIManager.I().GetPanel<UI_ConfirmationDialog>().Init(towerBattlePlan.GetMsg(), -300f);

        UI_ConfirmationDialog.instance.action += InitiateBattle;
        UI_ConfirmationDialog.instance.DisableCancelBtn();
    }

    public void LeverPulled(OobnetLever lever)
    {
        StartCoroutine(LeverPulled_R(lever));
    }

    /// <summary>
    /// All state changes happen at once before any wait: the flag, unblocking the Badgetown trigger
    /// that the tower win blocked, and finishing the tower project; then the camera holds on the
    /// lever for 2s and on the signal object for 2s before the cutscene.
    /// </summary>
    IEnumerator LeverPulled_R(OobnetLever lever)
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);

        lever.ShowOn(true);
        // Looked up by name before the waits, so the object must exist in the current scene.
        GameObject signal = GameObject.Find("signal1");
        SetBool(leverPulled, true);
        AreaTriggerToScene3.UnblockThisScene(SceneTag.newBadgetown_whitebox);

        TownProjectState.Get(TownProjectTag.badgetownOobnetTower).BeDone();

        CameraLerp.InstantSwitch(lever.transform, CutsceneLibrary.Get().allCameraSettings2[0]);

        yield return new WaitForSeconds(2f);

        CameraLerp.InstantSwitch(signal.transform, CutsceneLibrary.Get().allCameraSettings2[1]);

        yield return new WaitForSeconds(2f);

        NewCutsceneSystem.StaticGO(UnlockLibrary.Get().towerCutscene2);
    }

    public void InitiateBattle()
    {
        UIManager.I().GetPanel<UI_BattlePlanner>().Init_Attack(towerBattlePlan);
        towerBattlePlan.EndSFS();
    }

    void CreateBattlePlan(BattleTestHelper.OobletTemplateHelper[] ooblets, bool challengingBattle)
    {
        // A fresh plan for every battle; the previous one is discarded.
        towerBattlePlan = new BattlePlan();

        towerBattlePlan.shouldBeChallengingBattle = challengingBattle;
        // The ooblet count passed is simply the template array's length.
        towerBattlePlan.CreateBattlePlan_ForceEvent(ooblets.Length, ooblets);

        // Requires an object named oobletSpotThing in the scene; it parents the preview and is the
        // camera target.
        towerBattlePlan.CreatePreviewScene(GameObject.Find("oobletSpotThing").transform);

        CameraLerp.InstantSwitch(GameObject.Find("oobletSpotThing").transform, "cutsceneZommedInCam2");
    }

    void Tower_Update()
    {
        // Only between winning the tower battle and pulling the lever does the tower trigger make
        // the player remind themselves.
        if (GetBool(towerOobletsDefeated) && GetBool(leverPulled) == false)
        {
            if (Trigger("towerTrigger", EventLibrary.Get().townProject_triggers))
            {
                DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts,
                    UnlockLibrary.Get().oobnet_dontLeave);
            }
        }
    }

    void KickOutToBadgetown(GameManager.SceneLoadDelegate cutsceneAction)
    {
        StartCoroutine(KickToBadgetown(cutsceneAction));
    }

    /// <summary>
    /// Flags the post-battle cutscene, enters cutscene state, waits 2s, then prepares a walk-in
    /// transition to Badgetown before starting the load.
    /// </summary>
    IEnumerator KickToBadgetown(GameManager.SceneLoadDelegate cutsceneAction)
    {
        BattleHandler.I().cutsceneWillHappenAfterBattle = true;

        GameManager.I().TransitionState(GameManager.GameState.cutscene);

        yield return new WaitForSeconds(2f);

        // load scene
        GameManager.I().sceneTransition = new SceneTransition(SceneTag.newBadgetown_whitebox, .5f,.5f, SceneTransition.TravelMode.simplestWalk);
        // Keeps the simplest walk-in (trueInstant would make no player in town for the cutscene)
        // with a 2 second fade; the line below then trims the fade time back to 1 second.
        OverrideSceneTransitionForCutscene(true);
        GameManager.I().sceneTransition._fifoTime = 1f;

        // The transition must be fully configured before this call, since the load uses it.
        GameManager.I().BeginLoadScene();

        // The passed cutscene action is attached to the scene-loaded event so it runs once
        // Badgetown has loaded.
        GameManager.I().sceneWasLoaded_action += cutsceneAction;
    }

    TownProjectStatus TowerState()
    {
        return TownProjectState.Get(TownProjectTag.badgetownOobnetTower).Status;
    }

    public void FishingTutorial()
    {
        // Saving stays off for the whole tutorial; EndFishingTutorial turns it back on.
        GameManager.I().temporarySaveDisable = true;


        QuestManager.I().townProjects_state = EventState.fishingTutorial;

        TutorialTextLibrary.Get().splainFishing.ShowIfNotShowing();

        // Instantiates the cutscene hook prefab and moves videon using its child "C" interaction
        // hook.
        NPCMovementManager.HookUsingJustInteractionHook
        (GameObject.Instantiate(UnlockLibrary.Get().reconstitoot_new_cutscene.hooks).transform.Find("C").GetComponent<InteractionHook>()
        , NPCName.videon);
    }

    /// <summary>
    /// Clears the tutorial text, resets the state so the per-frame checks stop, plays the follow-up
    /// cutscene, logs the tp_rc1 quest event and re-enables saving.
    /// </summary>
    public void EndFishingTutorial()
    {
        TutorialTextLibrary.Get().End();

        QuestManager.I().townProjects_state = EventState.none;

        NewCutsceneSystem.StaticGO(UnlockLibrary.Get().reconstitoot_new_cutscene2);

        QuestManager.I().LogCustomQuestEvent("tp_rc1");

        GameManager.I().temporarySaveDisable = false;
    }

    /// <summary>
    /// With the tutorial active: the trigger prompts the player; with the fishing UI closed or
    /// readyToFish the second hint shows, any other UI state hides hints, and with no fishing UI
    /// the first hint shows.
    /// </summary>
    void FishingTutorial_Update()
    {
       if(QuestManager.I().townProjects_state == EventState.none)
        {
            return;
        }

        if (Trigger("fishingTutorial", EventLibrary.Get().townProject_triggers))
        {
            DialogueHandler.I().JustSpeak_String(NPCName.videon, "Try using that sea-dangler to see what it's all about.", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
        }

        if (UI_Fishing.instance != null)
        {
            if (UI_Fishing.instance.state == UI_Fishing.State.closed
                || UI_Fishing.instance.state == UI_Fishing.State.readyToFish)
            {
                TutorialTextLibrary.Get().splainFishing2.ShowIfNotShowing();
            }
            else
            {
                TutorialTextLibrary.Get().End();
            }
        }
        else
        {
            TutorialTextLibrary.Get().splainFishing.ShowIfNotShowing();
        }

        // Ends only once a fish action has been counted and the fishing UI is closed or closing,
        // so the cutscene does not start over an open fishing screen.
        if (Stats.Statistics.I().GetCountOfAction(Stats.ActionType.fish) > 0 && UI_Fishing.ClosedOrClosing())
        {
            EndFishingTutorial();
        }
    }

    int CurrentBundle()
    {
        return WorldManager.I().currentTownProjectBundle;
    }

    /// <summary>
    /// The tower check runs only in the tower room; the fishing check runs every frame but returns
    /// early when no tutorial is active.
    /// </summary>
    void Update()
    {
        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.badgetownTowerRoom)
        {
            Tower_Update();
        }

        FishingTutorial_Update();
    }

    /// <summary>
    /// Returns true when it handled the interaction: available opens the task prompt with Begin
    /// subscribed to its action, doneTimer speaks a thought, and any other status returns false.
    /// </summary>
    public bool InteractedWithBalloon(Transform balloon)
    {
        if (TownProjectState.Get(TownProjectTag.balloon).Status == TownProjectStatus.available)
        {
            UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(TownProjectTag.balloon, balloon);

            UI_TinstleTaskInitiate.instance.action += TownProjectState.Get(TownProjectTag.balloon).Begin;

            return true;
        }
        else if (TownProjectState.Get(TownProjectTag.balloon).Status == TownProjectStatus.doneTimer)
        {
            DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I think Gimble is still fixing her balloon...",DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);

            return true;
        }
        return false;
    }

    public void BundleCompleted(int index)
    {
        Debug.Log("where did this come from?");

        // Starts the bundle-complete quest that CompleteReturnQuest finishes on a later town hall
        // load.
        QuestManager.I().InitiateQuest(NPCName.tinstle, UnlockLibrary.Get().bundleCompleteQuest);
    }

    /// <summary>
    /// Two independent checks by scene: the town hall needs its project active, the tower needs
    /// activeSeen.
    /// </summary>
    public override void ReturnedFromBattle_Instance(bool won)
    {

        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.townhall &&
            TownProjectState.Get(TownProjectTag.openTownHall).IsActive())
        {
            BackFromBattle_Townhall(won);
        }

        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.badgetownTowerRoom &&
            TowerState() == TownProjectStatus.activeSeen)
        {

            if (won)
            {
                BattleHandler.I().cutsceneWillHappenAfterBattle = true;

                // Blocks the way back to Badgetown until the lever unblocks it.
                AreaTriggerToScene3.BlockThisScene(SceneTag.newBadgetown_whitebox);

                SetBool(towerOobletsDefeated, true);

                NewCutsceneSystem.StaticGO(UnlockLibrary.Get().towerCutscene4);
            }
            else
            {
                // you lost, push you back to badgetown
                KickOutToBadgetown(Tower_DefeatCutscene);
            }
        }
    }

    /// <summary>
    /// Later overrides overwrite earlier ones, so a town hall load with a complete bundle ends with
    /// trueInstant even if a project asked for the walk-in.
    /// </summary>
    public override void SceneBeganLoad(SceneTag s)
    {
        bool causesCutscene = false;
        for (int i = 0; i < WorldManager.I().townProjects.Length; i++)
        {
            if (WorldManager.I().townProjects[i] != null)
            {
                if (WorldManager.I().townProjects[i].EV().SceneTransitionWillCauseCutscene(s))
                {
                    causesCutscene = true;
                }
            }
        }

        if (causesCutscene)
        {
            OverrideSceneTransitionForCutscene(true);
        }

        if (s == SceneTag.townhall && WorldManager.I().currentBundleComplete)
        {
            OverrideSceneTransitionForCutscene();
        }

        if (s == SceneTag.badgetownTowerRoom && TowerState() == TownProjectStatus.activeSeen)
        {
            OverrideSceneTransitionForCutscene(true);
        }
    }

    /// <summary>
    /// Edits the already-set pending transition: leaves normal mode, 2s fade, alpha fade, and
    /// simplestWalk when doShowPlayerABit is true, otherwise trueInstant.
    /// </summary>
    void OverrideSceneTransitionForCutscene(bool doShowPlayerABit = false)
    {
        GameManager.I().sceneTransition.enterNormalMode = false;
        GameManager.I().sceneTransition._fifoTime = 2f;
        GameManager.I().sceneTransition._modeOfTravel = doShowPlayerABit ? 
            SceneTransition.TravelMode.simplestWalk : 
            SceneTransition.TravelMode.trueInstant;
        GameManager.I().sceneTransition.fadeMode = FadeInFadeOut.fademode.alpha;
    }

    public void ActivateFlatTownProjects(TownProjectTag[] projects)
    {
        for (int i = 0; i < projects.Length; i++)
        {
            TownProjectState.Get(projects[i]).MakeAvailable();
        }
    }

    public void HouseFixupDone(WorldUnlock src = null)
    {
        StartCoroutine(HouseFixupCutscene(src));
    }

    /// <summary>
    /// Enters cutscene state, waits 1s, fades to black over 1s, swaps the house's outer walls and
    /// re-renders while hidden, starts the fade back without waiting on it, runs the camera move
    /// and waits for it, pauses 0.5s, refreshes the source if given, then plays the cutscene.
    /// </summary>
    IEnumerator HouseFixupCutscene(WorldUnlock src)
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);

        yield return new WaitForSeconds(1);

        // fade out screen
        yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(1f));

        // do scene stuff
        WorldItemManager.I().playerHouse.outerWalls_base = PlayerBuildingLibrary.Get().upgrade0_outerWalls;
        WorldItemManager.I().RenderPlayerHouse();


        // fade screen
        StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(.5f,.5f));

        FancyCameraMovement.instance.Go(false);
        FancyCameraMovement.instance.cutsceneAfterThis = true;

        while (FancyCameraMovement.isGoing)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        // Optional, since HouseFixupDone defaults it to null.
        if (src != null)
            src.Refresh();

        NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().fixupHouse);
    }

    IEnumerator FadeOutRoutine()
    {
        yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(0.5f));
    }

    /// <summary>
    /// A delay of zero or less skips the wait; ForceBattleRoutine passes 1s.
    /// </summary>
    IEnumerator FadeInRoutine(float delay)
    {
        if(delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(0.5f));
    }
}
