/*
 * Runs the exploring step as a state machine stored in QuestManager.cola_D_state, advanced by
 * NextState and handled in OnStateChanged. Entering goExplore on first load starts the daily
 * routines of other NPCs, resets town schedules, opens the town scene and switches on farming and
 * pickup systems. The BadgetownLoaded callback then completes the explore quest, releases tinstle,
 * makes the town hall project available and ends the chain half a second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.UI;
using TownProjects;
using UnityEngine.SceneManagement;
using TileStuff;

/// <summary>
/// Cola's first day of penpal service
/// </summary>
public class EventChain_Cola_D : WorldEventChain
{
    public static EventChain_Cola_D instance;

    public EventState GetES()
    {
        return QuestManager.I().cola_D_state;
    }

    //safe setter
    public void SetES(EventState state)
    {
        if (QuestManager.I().cola_D_state == state)
            return; //SILLY TO HAVE
        QuestManager.I().cola_D_state = state;
        OnStateChanged();
    }

    /// <summary>
    /// talkToTinstle and endTalkToTinstle are not reached by this code's path, because EndInASec
    /// jumps from goExploreDone straight to endChain through SetES.
    /// </summary>
    public enum EventState
    {
        none,
        goExplore,
        goExploreDone,
        talkToTinstle,
        endTalkToTinstle,
        endChain
    }

    public override void InitializeEventChain(bool firstTime)
    {
        instance = this;
        if(firstTime) NextState();
    }

    void OnStateChanged()
    {
        switch (GetES())
        {
            default:
                break;
            case EventState.goExplore:
                {
                    ResumeAllDailyosExceptTinstle();
                    LoadDefaultState(EventLibrary.Get().colaIntroD);
                    DefaultAllBadgetownsExceptTinstle();
                    QuestManager.I().InitiateQuest(NPCName.nobody, EventLibrary.Get().cola_goExplore);
                    // This is the scene whose blocked state made the previous chain show its
                    // reminder thought.
                    AreaTriggerToScene3.UnblockThisScene(SceneTag.newBadgetown_whitebox);
                    SystemToggle.Get().collectGarbage = true;
                    SystemToggle.Get().pickupStuff = true;
                    SystemToggle.Get().weedsRocksAndJunk = true;
                    SystemToggle.Get().wildOobletsChallenge = true;
                    SystemToggle.Get().till = true;
                    SystemToggle.Get().removeWeeds = true;

                }
                break;
            case EventState.goExploreDone:
                {
                    QuestManager.I().CompleteQuest(EventLibrary.Get().cola_goExplore.questData);
                    // tinstle was left out when routines resumed and schedules reset at goExplore;
                    // here its routine resumes and its dialogue override is cleared.
                    NPCStatus.Get(NPCName.tinstle).ResumeDailyos(true);
                    NPCStatus.Get(NPCName.tinstle).overridenPrimaryDialogue = null;
                    TownProjectState.Get(TownProjectTag.openTownHall).MakeAvailable();//Ding town hall!
                }
                break;
            case EventState.endChain:
                {
                    EventChainHelper.EndEC(EventChainType.colaD, this);
                }
                break;
        }
    }

    public override void BadgetownLoaded()
    {
        // Only a town load during goExplore advances the chain; loads in any other state do
        // nothing.
        if(GetES() == EventState.goExplore)
        {
            NextState();
            // The wait puts endChain half a second after goExploreDone rather than in the same
            // call.
            StartCoroutine(EndInASec());
        }
    }

    IEnumerator EndInASec()
    {
        yield return new WaitForSeconds(0.5f);
        SetES(EventState.endChain);
    }

    void NextState()
    {
        SetES((EventState)(((int)GetES()) + 1));
    }

    //set tinstle allowed to resume dailyos exactly in context of this script
    void DefaultAllBadgetownsExceptTinstle()
    {
        List<NPCName> l = new List<NPCName>();
        l.Add(NPCName.tinstle);
        DefaultAllBadgetowns(l);
    }

    void DefaultAllBadgetowns(List<NPCName> except)
    {
        // Each index below the count of enum names is cast to NPCName, which matches the members
        // only if they are numbered 0, 1, 2 and so on.
        for(int i = 0; i < Enum.GetNames(typeof(NPCName)).Length; i++)
        {
            NPCName npc = (NPCName)i;
            StaticNPCData d = StaticNPCData.Get(npc);
            // NPCs without static data are skipped.
            if (d == null)
                continue;

            if(d.livesInBadgetownByDefault)
            {
                if (except.Contains(npc))
                    continue;
                // Clearing currentSchedule makes each town resident fall back to its default
                // schedule.
                DefaultSchedule(npc);
            }
        }
    }

    void ResumeAllDailyosExceptTinstle()
    {
        for (int j = 0; j < Enum.GetNames(typeof(NPCName)).Length; j++)
        {
            NPCName npc = (NPCName)j;
            // tinstle and nobody are excluded; of the rest, only NPCs whose static data marks them
            // as dailyo NPCs are resumed.
            if (npc == NPCName.tinstle || npc == NPCName.nobody)
                continue;

            StaticNPCData d = StaticNPCData.Get(npc);
            if (d == null)
                continue;

            if (d.IsDailyoNPC())
            {
                NPCStatus.Get(npc).ResumeDailyos(true);
            }
        }
    }
}
