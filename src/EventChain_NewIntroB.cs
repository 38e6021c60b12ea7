/*
 * Runs the second stage of the intro: the farm arrival, the tilling and planting tutorial, the
 * watering tutorial, and the walk to bed. The stage is held in QuestManager.newIntroB_state and
 * moves forward through the EventState values. Update polls every frame in normal play and runs
 * the step for the current state, and that step drives the hotbar and tutorial prompts. The hooks
 * for scene load, farm load and cutscene end start the stage. The PlantingQuest_Done and
 * WateringQuest_Done methods move it on, and so does the time check in SleepQuest_Update, which
 * hands over to the newIntroC chain at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventChain_NewIntroB : WorldEventChain
{
    /// <summary>
    /// Set when the chain is initialized, so other code can reach this chain through the class.
    /// </summary>
    public static EventChain_NewIntroB instance;

    /// <summary>
    /// The state is stored on QuestManager, not on this component, so this object holds no state of
    /// its own.
    /// </summary>
    public EventChain_NewIntroB.EventState GetES()
    {
        return QuestManager.I().newIntroB_state;
    }

    /// <summary>
    /// Returning early on an unchanged state means OnStateChanged, and so the forced time jump,
    /// runs once per real change and not once per frame.
    /// </summary>
    public void SetES(EventChain_NewIntroB.EventState state)
    {
        // do not proceed if state is the same
        if (QuestManager.I().newIntroB_state == state)
            return;

        QuestManager.I().newIntroB_state = state;
        this.OnStateChanged(state);
    }

    public override void InitializeEventChain(bool firstTime)
    {
        EventChain_NewIntroB.instance = this;
    }

    /// <summary>
    /// Only the gotosleep state has a side effect here: it passes 22 * 60 = 1320 to
    /// EventChain_NewIntroA.ForceToTime.
    /// </summary>
    private void OnStateChanged(EventChain_NewIntroB.EventState state)
    {
        if (state == EventChain_NewIntroB.EventState.gotosleep)
        {
            EventChain_NewIntroA.ForceToTime(22 * 60);
        }
    }

    /// <summary>
    /// Coroutine that points Meed at the "pointAt" child of the hose marker and walks Meed there.
    /// It checks ReachedTarget once per frame, then waits half a second more before it finishes.
    /// </summary>
    public IEnumerator ShowHose()
    {
        Transform hosePt = GameObject.Find("pax_MeedStandPointHose").transform;

        NPCController.Get(NPCName.meed).PointAt(hosePt.Find("pointAt"));
        NPCController.Get(NPCName.meed).WalkToHere(hosePt, true);

        while (!NPCController.Get(NPCName.meed).ReachedTarget())
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Waits one second, clears Meed's pointing target and walks Meed back to the stand point
    /// recorded in NPCStatus.
    /// </summary>
    public IEnumerator ReturnMeed_Routine()
    {
        yield return new WaitForSeconds(1f);

        NPCController.Get(NPCName.meed).PointAt(null);
        NPCController.Get(NPCName.meed).WalkToHere(NPCStatus.Get(NPCName.meed).standPoint.AsTransform(), false);
    }

    /// <summary>
    /// Edits the scene transition already on GameManager instead of building a new one, so a
    /// transition must already exist when this runs. It sets a 2-second fade in alpha mode and the
    /// simplestWalk travel mode.
    /// </summary>
    private void OverrideSceneTransitionForCutscene()
    {
        GameManager.I().sceneTransition.enterNormalMode = false;
        GameManager.I().sceneTransition._fifoTime = 2.0f;
        GameManager.I().sceneTransition._modeOfTravel = SceneTransition.TravelMode.simplestWalk;
        GameManager.I().sceneTransition.fadeMode = FadeInFadeOut.fademode.alpha;
    }

    /// <summary>
    /// Acts only when the farm starts loading while the state is still meetMeed. It pauses the
    /// daily routines of Meed and Tinstle, closes the go-to-farm quest, and sets the transition up
    /// for the arrival cutscene.
    /// </summary>
    public override void SceneBeganLoad(SceneTag s)
    {
        if (s == SceneTag.playerFarm && GetES() == EventChain_NewIntroB.EventState.meetMeed)
        {
            NPCStatus.Get(NPCName.meed).PauseDailyos();
            NPCStatus.Get(NPCName.tinstle).PauseDailyos();
            
            QuestManager.I().CompleteQuest(QuestLibrary.Get().intro_goToFarm.questData);

            OverrideSceneTransitionForCutscene();
        }
    }

    /// <summary>
    /// Gives the hotbar cell that holds the item with this uuid, in hotbar-scaled units. It returns
    /// (2000, 2000) when there is no hotbar, no matching cell or no cell object.
    /// </summary>
    public static Vector2 HotbarPositionOf(string uuid)
    {
        if (UI_HotBar.instance == null)
            return Vector2.one * 2000.0f;

        int idx = InventoryManager.PlayerInv().GetCellIndexContainingItem(uuid);

        if (idx == -1)
            return Vector2.one * 2000.0f;

        GameObject g = HelperMonkey.SafeFetch<GameObject>(idx, UI_HotBar.instance.cellsList.items);

        if (g == null)
            return Vector2.one * 2000.0f;

        // The world position is divided by the hotbar's x scale; for example, a position of (400,
        // 50) with a scale of 2 gives (200, 25).
        return (Vector2)g.transform.position / UI_HotBar.instance.transform.localScale.x;
    }

    private bool HotbarIsHoe()
    {
        InventoryCell cell = InventoryManager.I().SelectedHotbarItem();
        return cell != null && cell.ItemNameIs("hoe");
    }

    /// <summary>
    /// Runs once per frame in the doFarmingQuests state. It sets the manual counts of sub-quests 0
    /// and 1 by hand, then shows the tutorial text for the first sub-quest that is not yet
    /// complete.
    /// </summary>
    private void FarmingQuest_Update()
    {
        QuestStatus quest = QuestManager.I().GetQuestByData(EventLibrary.Get().newIntro_quests[0].questData);

        // If the farming quest is missing, the chain skips ahead to watering so that it cannot
        // stall.
        if (quest == null)
        {
            Debug.LogError("uh oh something went wrongggg where is the farmy quest?");
            SetES(EventChain_NewIntroB.EventState.doWateringQuest);
            return;
        }

        bool tilledOnce = quest.SubQuestIsComplete(2);

        // Sub-quest 1 counts as done while precision mode is on, or once sub-quest 2 (tilling) is
        // complete, so it does not reopen after the player leaves precision mode.
        quest.SetManualNum(1, (InputController.I().inPrecisionMode || tilledOnce) ? 1 : 0);

        int i = quest.IndexOfFirstIncompleteSubQuest();

        // A result of -1 means every sub-quest is complete, so the chain moves on and the tutorial
        // text is closed.
        if (i == -1)
        {
            SetES(EventChain_NewIntroB.EventState.doWateringQuest);
            UI_TutorializedText.End();
            return;
        }

        if (i == 0)
        {
            quest.SetManualNum(0, HotbarIsHoe() ? 1 : 0);
            TTL().hotbarSelect.ShowIfNotShowing();
            // The arrow is moved to the x position of the hotbar cell that holds this item on
            // every frame, so it follows the item if the item moves.
            TTL().hotbarSelect.arrowPos_l[0].x = HotbarPositionOf("a1468c1067c244b28bec4b0fa30d52a8").x;
        }
        if (i == 1)
        {
            TTL().farmMode.ShowIfNotShowing();
        }
        if (i == 2)
        {
            TTL().tillTheLand.ShowIfNotShowing();
        }
        if (i == 3)
        {
            TTL().plantTheSeeds.arrowPos_l[0].x = HotbarPositionOf("f83109cf9db4a433bb1e8bf23781e4b2").x;
            TTL().plantTheSeeds.ShowIfNotShowing();
        }
    }

    /// <summary>
    /// Runs once per frame in the doWateringQuest state. Sub-quest 1 shows the water prompt until
    /// precision mode is on; every other index, and precision mode, closes the tutorial text.
    /// </summary>
    private void WateringQuest_Update()
    {
        Debug.Log("attempting to update watering quest");

        QuestStatus quest = QuestManager.I().GetQuestByData(EventLibrary.Get().newIntro_quests[1].questData);

        if (quest == null)
        {
            return;
        }

        int i = quest.IndexOfFirstIncompleteSubQuest();

        if (i == 1 && !InputController.I().inPrecisionMode)
        {
            TTL().farmMode_water.ShowIfNotShowing();
        }
        else
        {
            UI_TutorializedText.End();
        }

        if (i == 1)
        {
            // The watering progress is the number of watered tiles that have a crop, read fresh on
            // each frame.
            quest.SetManualNum(1, Stats.Statistics.I().CountTilesWateredWithCrop());
        }
    }

    /// <summary>
    /// The planting quest is closed before the watering quest starts, with Meed as its giver.
    /// </summary>
    public void PlantingQuest_Done()
    {
        QuestManager.I().CompleteQuest(EventLibrary.Get().newIntro_quests[0].questData);
        NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().wateringIntroCutscene);
        QuestManager.I().InitiateQuest(NPCName.meed, EventLibrary.Get().newIntro_quests[1], true);

        SetES(EventChain_NewIntroB.EventState.doWateringQuest);
    }

    /// <summary>
    /// Closes the watering quest, sets dialogue override 1 for Meed and Tinstle, gives the sleep
    /// quest from Tinstle, and enters gotosleep, which triggers the time jump in OnStateChanged.
    /// </summary>
    public void WateringQuest_Done()
    {
        QuestManager.I().CompleteQuest(EventLibrary.Get().newIntro_quests[1].questData);
        NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().wateringDoneCutscene);

        EventLibrary.Get().newIntro.OverrideNonDefault(1, NPCName.meed);
        EventLibrary.Get().newIntro.OverrideNonDefault(1, NPCName.tinstle);
        
        QuestManager.I().InitiateQuest(NPCName.tinstle, EventLibrary.Get().newIntro_quests[2], true);
        SetES(EventChain_NewIntroB.EventState.gotosleep);
    }

    public override void PlayerFarmLoaded()
    {
        // Badgetown is blocked on every farm load while this chain runs, whatever the state.
        AreaTriggerToScene3.BlockThisScene(SceneTag.newBadgetown_whitebox);

        if (GetES() == EventState.meetMeed)
        {
            NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().farmArrivalCutscene);

            // The quests start only after the arrival cutscene has faded out.
            NewCutsceneSystem.instance.endAction_afterFade += FarmArrivalCutsceneEnded;
        }
    }

    /// <summary>
    /// Starts the farming quest and enters doFarmingQuests, then closes the previous intro chain if
    /// it is still active.
    /// </summary>
    private void FarmArrivalCutsceneEnded()
    {
        QuestManager.I().InitiateQuest(NPCName.meed, EventLibrary.Get().newIntro_quests[0], true);

        SetES(EventState.doFarmingQuests);
        
        if (EventChain_NewIntroA.instance != null)
            EventChain_NewIntroA.instance.CompleteChain();
    }

    public static TriggerList TL()
    {
        return EventLibrary.Get().newIntro_triggers;
    }

    private void Update()
    {
        // Does nothing unless the game is in normal play, so cutscenes and menus stop all the
        // per-state steps below.
        if (GameManager.I().currentState != GameManager.GameState.normal)
            return;

        if (Trigger("dontleave", TL())) DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, EventLibrary.Get().newIntro.nonDefaultDialogues[0], DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay, false);

        // Each check reads the state again, so a step that changes the state lets the next step
        // run in the same frame. For example, farming that finishes moves on to watering at once.
        if (GetES() == EventState.doFarmingQuests)
        {
            FarmingQuest_Update();
        }

        if (GetES() == EventState.doWateringQuest)
        {
            WateringQuest_Update();
        }

        if (GetES() == EventState.gotosleep)
        {
            SleepQuest_Update();
        }
    }

    private void SleepQuest_Update()
    {
        QuestStatus quest = QuestManager.I().GetQuestByData(EventLibrary.Get().newIntro_quests[2].questData);

        if (quest == null)
        {
            return;
        }

        // The window covers ticks 480 through 489 inclusive. The quest is closed and the chain is
        // handed over on the first normal-play frame that falls inside it.
        if (GameManager.I().timeOfDayInTicks > 479 && GameManager.I().timeOfDayInTicks < 490)
        {
            quest.SetManualNum(0, 1);
            QuestManager.I().CompleteQuest(EventLibrary.Get().newIntro_quests[2].questData);
            SystemToggle.Get().sleepForDuration = true;

            CompleteChain();
        }
    }

    /// <summary>
    /// The next chain is started before this one is ended.
    /// </summary>
    private void CompleteChain()
    {
        EventChainHelper.BeginEC(EventChainType.newIntroC);
        EventChainHelper.EndEC(EventChainType.newIntroB, this);
    }

    /// <summary>
    /// Every SetES call in this class moves forward through these values in their declared order.
    /// </summary>
    public enum EventState
    {
        meetMeed,
        doFarmingQuests,
        doWateringQuest,
        gotosleep
    }
}
