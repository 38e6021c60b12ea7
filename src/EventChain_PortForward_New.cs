/*
 * Runs a two-step arrival at Port Forward, kept in QuestManager's portforward_state. The first
 * normal-state frame in that scene with state arrive opens Plunt's triggered dialogue and moves to
 * collect, so it fires only once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using static DialogueHandler;
using static EventChainHelper;
using static NavigationMagic;

public class EventChain_PortForward_New : WorldEventChain
{
    public enum EventState { arrive, collect }

    public static EventChain_PortForward_New instance;

    public override void InitializeEventChain(bool firstTime)
    {
        instance = this;

        if (firstTime)
        {
            // The default dialogue list is loaded only on first initialization.
            LoadDefaultState(EventLibrary.Get().pf_new_dialogueList);
        }
    }

    public void Update()
    {
        if (GameManager.I().WhatSceneAreWeIn() != SceneTag.portForward) return;
        if (GameManager.I().currentState != GameManager.GameState.normal) return;

        if(GetES() == EventState.arrive)
        {
            DialogueHandler.I().BeginTriggeredDialogue(NPCController.Get(NPCName.plunt));
            SetES(EventState.collect);
        }
    }

    public EventState GetES()
    {
        return QuestManager.I().portforward_state;
    }

    public void SetES(EventState state)
    {
        QuestManager.I().portforward_state = state;
    }

}
