/*
 * Runs the last stage of the intro: feeding an ooblet and saying goodbye to Tinstle. The stage is
 * held in QuestManager.newIntroD_state. Update moves it from treabieFeed to treabieFed once the
 * fed-ooblet count reaches one. It then moves to goodbyeTinstle the next time the game is in
 * normal play, where it ends the chain and unlocks town systems.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventChain_NewIntroD : WorldEventChain
{
    public static EventChain_NewIntroD instance;

    public enum EventState
    {
        treabieFeed,
        treabieFed,
        goodbyeTinstle
    }

    public EventChain_NewIntroD.EventState GetES()
    {
        return QuestManager.I().newIntroD_state;
    }

    public override void InitializeEventChain(bool firstTime)
    {
        EventChain_NewIntroD.instance = this;

        // settle npcs
        if (firstTime)
        {
            // Tinstle is left out so that Tinstle's schedule stays as set by the intro until the
            // goodbye resets it.
            List<NPCName> exceptThese = new List<NPCName>();
            exceptThese.Add(NPCName.tinstle);
            DefaultAllBadgetowns(exceptThese);
        }
    }

    private void DefaultAllBadgetowns(List<NPCName> except)
    {
        // Casts each index from 0 to the number of NPCName names minus one, so it reaches every
        // NPC only if the enum's values run on from zero. Entries with no static data are skipped.
        for (int i = 0; i < System.Enum.GetNames(typeof(NPCName)).Length; i++)
        {
            NPCName npc = (NPCName)i;
            StaticNPCData sn = StaticNPCData.Get(npc);

            if (sn == null) continue;
            if (!sn.livesInBadgetownByDefault) continue;
            if (except.Contains(npc)) continue;

            DefaultSchedule(npc);
            // The intro's greetings end with the intro.
            NPCStatus.Get(npc).overridenPrimaryDialogue = null;
        }
    }

    private void Update()
    {
        // Update has no normal-state check of its own; only the move to goodbyeTinstle waits for
        // normal play.
        if (GetES() == EventState.treabieFeed || GetES() == EventState.treabieFed)
        {
            if (Trigger("treabieFeed", TL())) DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, EventLibrary.Get().newIntro.nonDefaultDialogues[0], DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay, false);
            TreabieTutorial();
        }

        // A trace: on the frame the count reaches 1, the state becomes treabieFed. On the next
        // normal-play frame TreabieTutorial moves it to goodbyeTinstle, and the goodbye block runs
        // in that same frame.
        if (GetES() == EventState.treabieFeed)
            if (Stats.Statistics.I().GetCountOfAction(Stats.ActionType.fedOoblet) >= 1)
            {
                SetES(EventState.treabieFed);
            }

        if (GetES() == EventState.goodbyeTinstle)
        {
            EventChainHelper.EndEC(EventChainType.newIntroD, this);

            // The project's own cutscene follows the goodbye (chained in the goodbye's data), so
            // the goodbye starts last.
            TownProjectState.Get(TownProjects.TownProjectTag.openTownHall, true).Begin();
            NewCutsceneSystem.StaticGO(CutsceneLibrary.Get().goodbyeTinstle);
            SystemToggle.Get().danceBarn = true;
            SystemToggle.Get().wildOobletsChallenge = true;

            DefaultSchedule(NPCName.tinstle);
        }
    }

    private TriggerList TL()
    {
        return EventLibrary.Get().newIntro_triggers;
    }

    private void TreabieTutorial()
    {
        // Once the ooblet is fed and the player is back in normal play, Tinstle says goodbye.
        if (GetES() == EventState.treabieFed && GameManager.I().InNormalState())
            SetES(EventState.goodbyeTinstle);
    }

    public void SetES(EventState state)
    {
        // do not proceed if state is the same
        if (QuestManager.I().newIntroD_state == state)
            return;

        // Only stores the state; nothing else happens here on a change.
        QuestManager.I().newIntroD_state = state;
    }
}
