/*
 * Continues the opening with a farm tutorial state machine kept in QuestManager.cola_B_state and
 * advanced by NextState one enum value at a time. Entering the farm scene, the end of the arrival
 * cutscene and Update polling of the farming, watering and sleep quests move it forward. The
 * farmingQuestDone, wateringQuestDone and goSleepDone steps complete their quest and call
 * NextState inside OnStateChanged, so the chain passes straight through them. Update also limits
 * tilling and shows navigation hints, and the static TML sets the clock for both Cola chains.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Stats;

public class EventChain_Cola_B : WorldEventChain
{
	public enum EventState
	{
		none = 0,
		goToFarm,
		enteredFarm,
		doFarmingQuests,
		farmingQuestDone,
		doWateringQuest,
		wateringQuestDone,
		goSleep,
		goSleepDone,
		endChain,
	}

    public static EventChain_Cola_B instance;

    public EventState GetES() { return QuestManager.I().cola_B_state; }
    /// <summary>
    /// Works like Cola_A's SetES: repeating the current state does nothing, and the state is stored
    /// before OnStateChanged so nested NextState calls chain correctly.
    /// </summary>
    public void SetES(EventState state)
    {
        if (QuestManager.I().cola_B_state == state)
        { return; }
        QuestManager.I().cola_B_state = state;
        OnStateChanged();
    }

    public override void InitializeEventChain(bool firstTime)
    {
        instance = this;
        if (firstTime)
        {
            // default first time, init everything
            LoadDefaultState(EventLibrary.Get().colaIntroB);
            // Moves from none to goToFarm, which starts the go-to-farm quest.
            NextState();
        }
    }
    /// <summary>
    /// Multiplies by 60 and truncates to int before forcing the time: 16.5 gives 990 and 21 gives
    /// 1260.
    /// </summary>
    public static void TML(float time)
    {
        EventChain_NewIntroA.ForceToTime((int)(time * 60));
    }
    /// <summary>
    /// Reentrant: a case that calls NextState runs the following case before this call returns. So
    /// farmingQuestDone runs doWateringQuest, wateringQuestDone runs goSleep, and goSleepDone runs
    /// endChain.
    /// </summary>
    void OnStateChanged()
	{
		switch (GetES())
		{
			default:
				break;
			case EventState.goToFarm:
				QuestManager.I().InitiateQuest(NPCName.tinstle, QuestLibrary.Get().intro_goToFarm, true);
				break;
			case EventState.enteredFarm:
                TML(17f);

                // Dailyos are paused for meed and tinstle here, and goSleep later restores their
                // default schedules.
                NPCStatus.Get(NPCName.meed).PauseDailyos();
                NPCStatus.Get(NPCName.tinstle).PauseDailyos();

                QuestManager.I().CompleteQuest(QuestLibrary.Get().intro_goToFarm.questData);

				break;

			case EventState.doFarmingQuests:
                TML(18f);

                QuestManager.I().InitiateQuest(NPCName.meed, EventLibrary.Get().cola_farmingQuest, true);
				break;

			case EventState.farmingQuestDone:
                TML(19f);
                QuestManager.I().CompleteQuest(EventLibrary.Get().cola_farmingQuest.questData);
                NextState();
                break;

            case EventState.doWateringQuest:
                TML(20f);
                QuestManager.I().InitiateQuest(NPCName.meed, EventLibrary.Get().cola_wateringQuest, true);
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().wateringIntroCutscene);
                break;
            case EventState.wateringQuestDone:
                TML(21f);
                QuestManager.I().CompleteQuest(EventLibrary.Get().cola_wateringQuest.questData);
                NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().cola_wateringDone);
                NextState();
                break;

            case EventState.goSleep:
                TML(21.3f);


                DefaultSchedule(NPCName.meed);
                DefaultSchedule(NPCName.tinstle);

                QuestManager.I().InitiateQuest(NPCName.tinstle, EventLibrary.Get().newIntro_quests[2], true);
                break;

			case EventState.goSleepDone:
				QuestManager.I().CompleteQuest(EventLibrary.Get().newIntro_quests[2].questData);
				// enable sleepyness tutorial
				SystemToggle.Get().sleepForDuration = true;

				NextState();
				break;

            case EventState.endChain:
                EventChainHelper.EndEC(EventChainType.colaB, this);
                EventChainHelper.BeginEC(EventChainType.colaC);
                break;
		}
	}

	public override void SceneBeganLoad(SceneTag s)
	{
		// Advancing while the farm scene begins loading runs enteredFarm's setup, so
		// PlayerFarmLoaded then finds enteredFarm.
		if (s == SceneTag.playerFarm)
		{
			if (GetES() == EventState.goToFarm)
			{
				OverrideSceneTransitionForCutscene();
				NextState();
			}
		}
	}

	public override void PlayerFarmLoaded()
	{
        // Blocks the town on every farm load, not only during this tutorial.
        AreaTriggerToScene3.BlockThisScene(SceneTag.newBadgetown_whitebox);

        if (GetES() == EventState.enteredFarm)
		{
            NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().cola_farmArrival);
            // The farming quests begin only after the arrival cutscene has faded.
            NewCutsceneSystem.instance.endAction_afterFade += NextState;
        }
	}

	/// <summary>
	/// Same settings as Cola_A's version, but with no music change.
	/// </summary>
	void OverrideSceneTransitionForCutscene()
	{
		GameManager.I().sceneTransition.enterNormalMode = false;
		GameManager.I().sceneTransition._fifoTime = 2.0f;
		GameManager.I().sceneTransition._modeOfTravel = SceneTransition.TravelMode.simplestWalk;
		GameManager.I().sceneTransition.fadeMode = FadeInFadeOut.fademode.alpha;
	}

	/// <summary>
	/// Points meed at the "pointAt" child and walks meed to the hose spot. The routine waits until
	/// meed arrives, then waits half a second more.
	/// </summary>
	public IEnumerator ShowHose()
	{
		Transform ptAt = GameObject.Find("pax_MeedStandPointHose").transform;
		NPCController.Get(NPCName.meed).PointAt(ptAt.Find("pointAt"));
		NPCController.Get(NPCName.meed).WalkToHere(ptAt, true);
		while (NPCController.Get(NPCName.meed).ReachedTarget() == false)
		{
			yield return null;
		}

        yield return new WaitForSeconds(0.5f);
    }
    /// <summary>
    /// After one second, clears the pointing target and sends meed back to the stand point stored
    /// in meed's status.
    /// </summary>
    public IEnumerator ReturnMeed_Routine()
    {
        yield return new WaitForSeconds(1f);
        NPCController.Get(NPCName.meed).PointAt(null);
        NPCController.Get(NPCName.meed).WalkToHere(NPCStatus.Get(NPCName.meed).standPoint.AsTransform(), false); // meed idle


        yield break;
    }

    #region quest update

    /// <summary>
    /// Routes the per-frame quest check by state; since the done states are passed inside one
    /// OnStateChanged call, goSleep is the state that normally reaches SleepQuest_Update.
    /// </summary>
    private void UpdateQuests()
    {
        switch (GetES())
        {
            default:
                break;
            case EventState.doFarmingQuests:
                FarmingQuest_Update();
                break;
            case EventState.doWateringQuest:
                WateringQuest_Update();
                break;
            case EventState.goSleep:
            case EventState.farmingQuestDone:
            case EventState.wateringQuestDone:
                SleepQuest_Update();
                break;
        }
    }

    private void FarmingQuest_Update()
    {
        QuestStatus quest = QuestManager.I().GetQuestByData(EventLibrary.Get().cola_farmingQuest.questData);
        if (quest == null)
        {
            Debug.LogError("uh oh something went wrongggg where is the farmy quest?");
            return;
        }

        // Subquest 1 counts as met while the player is in precision mode or once subquest 2 is
        // finished.
        bool cursorInTillArea = quest.SubQuestIsComplete(2);
        quest.SetManualNum(1, InputController.I().inPrecisionMode || cursorInTillArea ? 1 : 0);

        // Acts on the first unfinished subquest: 0 selecting the hoe, 1 precision mode, 2 tilling,
        // 3 planting. -1 means all are done and advances to farmingQuestDone.
        switch (quest.IndexOfFirstIncompleteSubQuest())
        {
            default:
                break;
            case -1:
                NextState();
                UI_TutorializedText.End();
                break;
            case 0:
                quest.SetManualNum(0, HotbarIsHoe() ? 1 : 0);
                TTL().hotbarSelect.ShowIfNotShowing();
                // The arrow's x is set to the hotbar slot of the item with this id on each frame,
                // so it tracks the item if the item moves.
                TTL().hotbarSelect.arrowPos_l[0].x = EventChain_NewIntroB.HotbarPositionOf("a1468c1067c244b28bec4b0fa30d52a8").x;
                break;
            case 1:
                TTL().farmMode.ShowIfNotShowing();
                break;
            case 2:
                TTL().tillTheLand.ShowIfNotShowing();
                break;
            case 3:
                TTL().plantTheSeeds.arrowPos_l[0].x = EventChain_NewIntroB.HotbarPositionOf("7488449203ef4df4a97508e5c2bd4e0b").x;

                TTL().plantTheSeeds.ShowIfNotShowing();
                break;
        }
    }

    private bool HotbarIsHoe()
    {
        InventoryCell cell = InventoryManager.I().SelectedHotbarItem();
        // An empty selection counts as not holding the hoe.
        return cell != null && cell.ItemNameIs("hoe");
    }

    private void WateringQuest_Update()
    {
        QuestStatus quest = QuestManager.I().GetQuestByData(EventLibrary.Get().cola_wateringQuest.questData);

        if (quest == null) return;

        int id = quest.IndexOfFirstIncompleteSubQuest();

        // The hint shows only while subquest 1 is current and precision mode is off; in every
        // other case the tutorial text is ended each frame.
        if (id == 1 && !InputController.I().inPrecisionMode)
        {
            TTL().farmMode_water.ShowIfNotShowing();
        }
        else
        {
            UI_TutorializedText.End();
        }

        switch (id)
        {
            default:
                break;
            case 1:
                // Progress is the number of watered tiles that hold a crop.
                quest.SetManualNum(1, Statistics.I().CountTilesWateredWithCrop());
                break;
            case 0:
                break;
            case -1:
                NextState();
                UI_TutorializedText.End();
                break;
        }
    }

    private void SleepQuest_Update()
	{
		QuestStatus quest = QuestManager.I().GetQuestByData(EventLibrary.Get().newIntro_quests[2].questData);

		if (quest == null)
		{
			return;
		}
		// Completes only while the clock is between 480 and 489 ticks inclusive; a clock that
		// skips past that window never completes it.
		if (GameManager.I().timeOfDayInTicks > 479 && GameManager.I().timeOfDayInTicks < 490)
		{
			quest.SetManualNum(0, 1);
			NextState();
		}
    }

    #endregion

    private void NextState() { SetES((EventState)((int)GetES() + 1)); }

	private void Update()
	{
        if (GameManager.I().currentState != GameManager.GameState.normal)
        { return; }

        // Tilling stays allowed only while fewer than five tiles are tilled: at 4 it stays on, and
        // at 5 it turns off.
        if (Statistics.I().CountTilesTilled() >= 5)
        { SystemToggle.Get().till = false; }
        else
        { SystemToggle.Get().till = true; }

		
		Navigation();
		UpdateQuests();
	}

	void Navigation()
	{
		if (AreaTriggerToScene3.SceneBlocked(SceneTag.newBadgetown_whitebox))
		{
			// The "dontleave" trigger comes from EventChain_NewIntroB's trigger list, not from
			// this chain's.
			if (Trigger("dontleave", EventChain_NewIntroB.TL()))
			{
				DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I think I should be doing something else", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
			}
		}
		if (Trigger("stairs1", TL()) || Trigger("stairs2", TL()) || Trigger("stairs3", TL()))
		{
			DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, EventLibrary.Get().newIntro.nonDefaultDialogues[0], DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
		}
		#region event navigation
		// Guides the player from town to farm only during goToFarm; in every other state the
		// "ColaB" guide is ended each frame.
		if (GetES() == EventState.goToFarm)
		{
			NavIf("ColaB", SceneTag.newBadgetown_whitebox, SceneTag.playerFarm, "");
		}
		else
		{
			NavigationMagic.End("ColaB");
		}
		#endregion

	}
	/// <summary>
	/// The same trigger list that EventChain_Cola_A.TL returns.
	/// </summary>
	public TriggerList TL() { return EventLibrary.Get().cola_triggers; }
}
