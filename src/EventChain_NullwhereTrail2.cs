/*
 * Tracks the Nullwhere trail with custom quest events identified by string keys. On the first
 * initialization it starts the Steev and Nurna quests and loads the trail's default dialogue
 * state. While the player is in the nullwhere_legacy scene during normal play, Update pairs each
 * key with a trigger name in nt_triggers and an NPC through TriggerIfNot. Nurna is the exception:
 * SceneTriggerIfNot ties her key to the scene itself. The static methods log each key as an event,
 * so outside code can record a defeat or meeting without holding an instance.
 */
using UnityEngine;

public class EventChain_NullwhereTrail2 : WorldEventChain
{
    private static EventChain_NullwhereTrail2 instance;

    /// <summary>
    /// Each key is the same string that Update checks and that one of the static methods logs, so a
    /// change must be made in this one place.
    /// </summary>
    public const string nurnaMet            = "nullwhere_nurnaMet";
    public const string persimmyDefeated    = "nullwhere_persimmyDefeated";
    public const string howurbDefeated      = "nullwhere_howurbDefeated";
    public const string nibbyMet            = "nullwhere_nibbyMet";
    public const string dreekDefeated       = "nullwhere_dreekDefeated";
    public const string steevSatisfied      = "nullwhere_steevSatisfied";
    public const string ehridDefeated      = "nullwhere_ehridDefeated";

    public override void InitializeEventChain(bool firstTime)
    {
        EventChain_NullwhereTrail2.instance = this;

        // Quests and dialogue defaults are set up only on the first initialization, so they are
        // not restarted when the chain is reloaded.
        if (firstTime)
        {
            QuestManager.I().InitiateQuest(NPCName.spookySteev_legacy, QuestLibrary.Get().helpSteev, false);
            QuestManager.I().InitiateQuest(NPCName.nurna, QuestLibrary.Get().helpNurna, false);
            LoadDefaultState(EventLibrary.Get().nt_dialogueList);
        }
    }

    public void Update()
    {
        // Returns at once outside normal play, so no trigger is checked during cutscenes or menus.
        if (GameManager.NotNormalState())
            return;

        TriggerList TL = EventLibrary.Get().nt_triggers;

        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.nullwhere_legacy)
        {
            SceneTriggerIfNot(nurnaMet, SceneTag.nullwhere_legacy, NPCName.nurna);
            TriggerIfNot(persimmyDefeated, "persimmy", NPCName.persimmy, TL);
            TriggerIfNot(howurbDefeated, "howurb", NPCName.howlingHowurb, TL);
            TriggerIfNot(nibbyMet, "nibby", NPCName.nibby_legacy, TL);
            TriggerIfNot(dreekDefeated, "dreek", NPCName.dreadfulDreek, TL);
            TriggerIfNot(steevSatisfied, "steev", NPCName.spookySteev_legacy, TL);
            TriggerIfNot(ehridDefeated, "ehrid", NPCName.eerieEhrid, TL);
        }
    }

    /// <summary>
    /// Each of these static methods logs exactly one key, and each key matches one call in Update.
    /// </summary>
    public static void PersimmyDefeated()
    {
        QuestManager.I().LogCustomQuestEvent(EventChain_NullwhereTrail2.persimmyDefeated);
    }

    public static void HowurbDefeated()
    {
        QuestManager.I().LogCustomQuestEvent(EventChain_NullwhereTrail2.howurbDefeated);
    }

    public static void NurnaQuestBegan()
    {
        QuestManager.I().LogCustomQuestEvent(EventChain_NullwhereTrail2.nurnaMet);
    }

    public static void NibbyMet()
    {
        QuestManager.I().LogCustomQuestEvent(EventChain_NullwhereTrail2.nibbyMet);
    }

    public static void DreekDefeated()
    {
        QuestManager.I().LogCustomQuestEvent(EventChain_NullwhereTrail2.dreekDefeated);
    }

    public static void EhridDefeated()
    {
        QuestManager.I().LogCustomQuestEvent(EventChain_NullwhereTrail2.ehridDefeated);
    }

    public static void SteevSatisfied()
    {
        QuestManager.I().LogCustomQuestEvent(EventChain_NullwhereTrail2.steevSatisfied);
    }
}
