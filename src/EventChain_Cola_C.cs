/*
 * Runs the dry-crops step of the story as a small state machine whose current state lives in
 * QuestManager.cola_C_state, not on this object. InitializeEventChain advances it from none on
 * first load, and SetES calls OnStateChanged for each real change. Update polls every frame in
 * normal game state: leaving the player house starts the watering quest, aiming at a water
 * interaction plays the energy tutorial, and finishing every subquest completes the quest and
 * starts the colaD chain. The tutorial is a sequence of Splain steps, each one hooked to the
 * tutorial text's doneAction.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.UI;
using TownProjects;
using UnityEngine.SceneManagement;
using TileStuff;

/// <summary>
/// The player's plants are very dry. Player can water them and be shown how energy works.
/// Once the watering quest is done, the next chain begins.
/// </summary>
public class EventChain_Cola_C : WorldEventChain
{
    public static EventChain_Cola_C instance;

    /// <summary>
    /// The state is stored in QuestManager, not on this object, so it outlives the chain object.
    /// </summary>
    public EventState GetES()
    {
        return QuestManager.I().cola_C_state;
    }

    //safe setter
    public void SetES(EventState state)
    {
        // Returning early on an equal state means OnStateChanged runs only on a real change, so
        // repeated calls with the current state cause no repeated side effects.
        if (QuestManager.I().cola_C_state == state)
            return; //SILLY TO HAVE
        QuestManager.I().cola_C_state = state;
        OnStateChanged();
    }

    /// <summary>
    /// NextState adds one to the numeric value, so the declared order is the story order; inserting
    /// a member here shifts every later step.
    /// </summary>
    public enum EventState
    {
        none,
        waitingToLeaveHouse,
        waterPlantsAgain,
        waterPlantsAgain_showTutorial,
        waterPlantsDone,
        endChain
    }

    public override void InitializeEventChain(bool firstTime)
    {
        instance = this;
        // On first load this moves none to waitingToLeaveHouse, which dries out the farm; on a
        // reload the stored state is kept and no state handler reruns.
        if(firstTime)
            NextState();
    }

    void OnStateChanged()
    {
        switch (GetES())
        {
            case EventState.waitingToLeaveHouse:
                TileManager.I().DryOutFarm();
                break;
            case EventState.waterPlantsAgain:
                QuestManager.I().InitiateQuest(NPCName.nobody, EventLibrary.Get().cola_waterAgain);
                break;
            case EventState.waterPlantsAgain_showTutorial:
                GameManager.I().TransitionState(GameManager.GameState.nonGame);
                Splain1();
                break;
            case EventState.waterPlantsDone:
                // Completing the quest and then calling NextState re-enters SetES from inside this
                // switch, so the chain goes on to endChain within the same call.
                QuestManager.I().CompleteQuest(EventLibrary.Get().cola_waterAgain.questData);
                NextState();
                break;
            case EventState.endChain:
                EventChainHelper.EndEC(EventChainType.colaC, this);
                EventChainHelper.BeginEC(EventChainType.colaD);
                break;
        }
    }

    void Splain1()
    {
        SystemToggle.Get().energyHUD = true;
        SystemToggle.Get().energyDeplete = true;
        
        UIManager.I().GetPanel<UI_EnergyHUD>();
        TTL().splainEnergy.ShowIfNotShowing();

        // 1440/1.5 and 600/1.5 place the highlight at (960, 400); Splain2 reuses the same colour
        // with a larger size.
        UIManager.I().GetPanel<UI_LookAtThis>().matchPosition = new Vector3(1440f/1.5f, 600f/1.5f, 0);
        UI_LookAtThis.instance.OverrideSizeAndColour(HelperMonkey.HexToColor(0x0C003D), 1.5f, 0.7f);

        // Each step subscribes the next one, so the four steps run in order as the player finishes
        // each tutorial text.
        UI_TutorializedText.instance.doneAction += Splain2;
    }

    void Splain2()
    {
        UIManager.I().GetPanel<UI_LookAtThis>().matchPosition = new Vector3(1631.8f, 1037, 0);
        UI_LookAtThis.instance.OverrideSizeAndColour(HelperMonkey.HexToColor(0x0C003D), 2f, 0.7f);

        TTL().splainEnergy2.ShowIfNotShowing();
        UI_TutorializedText.instance.doneAction += Splain3;
    }

    void Splain3()
    {
        UI_LookAtThis.instance.BeginClose();
        TTL().splainEnergy3.ShowIfNotShowing();
        UI_TutorializedText.instance.doneAction += Splain4;
    }

    void Splain4()
    {
        UI_LookAtThis.instance.BeginClose();
        // Returning to normal state lets Update resume polling, since the tutorial put the game in
        // nonGame.
        GameManager.I().GoToNormalState();
        TTL().End();
    }

    void NextState()
    {
        SetES((EventState)(((int)GetES()) + 1));
    }

    void Update()
    {
        if (GameManager.I().currentState != GameManager.GameState.normal)
            return;

        // While this scene is blocked, the "dontleave" trigger shows a reminder thought; the colaD
        // chain unblocks it.
        if (AreaTriggerToScene3.SceneBlocked(SceneTag.newBadgetown_whitebox))
        {
            if (Trigger("dontleave", EventChain_NewIntroB.TL()))
                DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I should really water my crops first");
        }

        switch (GetES())
        {
            default:
                break;
            case EventState.waitingToLeaveHouse:
                {
                    // Any scene other than the player house counts as having left it.
                    if (GameManager.I().WhatSceneAreWeIn() != SceneTag.playerHouse)
                        NextState();
                }
                break;
            case EventState.waterPlantsAgain_showTutorial:
            case EventState.waterPlantsAgain:
                {
                    WaterQuestTick();
                }
                break;
        }

    }

    bool LookingAtTile()
    {
        // True only when the tooltip has an interact target, that target's exact type is not
        // TileInteractor, and its action string is "WaterInteraction".
        if (UI_TooltipHUD.interact0 != null && UI_TooltipHUD.interact0.target != null &&
            UI_TooltipHUD.interact0.target.GetType() != typeof(TileInteractor) && UI_TooltipHUD.interact0.GetActionString(false) == "WaterInteraction")
            return true;

        return false;
    }

    void WaterQuestTick()
    {
        QuestStatus qs = QuestManager.I().GetQuestByData(EventLibrary.Get().cola_waterAgain.questData);
        if (qs != null)
        {
            // -1 means no subquest is left incomplete; if the quest is not found, completion is
            // not checked.
            if (qs.IndexOfFirstIncompleteSubQuest() == -1)
            {
                SetES(EventState.waterPlantsDone);
                return;
            }
        }

        // The tutorial is offered only from waterPlantsAgain, so it plays at most once; in
        // waterPlantsAgain_showTutorial only completion is checked.
        if (GetES() == EventState.waterPlantsAgain)
        {
            if (LookingAtTile())
                SetES(EventState.waterPlantsAgain_showTutorial);
        }
    }
}
