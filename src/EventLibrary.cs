/*
 * Gathers references to event templates, trigger lists, quest statuses, dialogue and ooblet
 * templates for the intro sequences, town projects and regional events. The groups are separated
 * by float fields whose names start with header_, which nothing in this class reads. Get returns
 * the instance held by the shared data library. CreateAssetMenu lets new instances be created from
 * the editor's asset create menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class EventLibrary : ScriptableObject
{
    public float                    header_misc;

    public TriggerList              nt_triggers;
    public EventTemplate            nt_dialogueList;

    public TriggerList              pf_triggers;
    public EventTemplate            pf_dialogueList;
    public EventTemplate            pf_new_dialogueList;
    public EventTemplate            quickIntro;

    public float                    header_paxJunk;
    public EventTemplate            paxIntro;
    public EventTemplate            paxDemoB;
    public EventTemplate            paxDemoC;
    public TriggerList              paxIntroTriggers;

    public float                    header_newIntro;
    public EventTemplate            newIntro;
    public TriggerList              newIntro_triggers;
    public QuestStatus[]            newIntro_quests;
    public DialogueGroup            rugnolia_grumboire;

    public float                    header_colaIntro;
    public EventTemplate            colaIntro;
    public EventTemplate            colaIntroB;
    public EventTemplate            colaIntroD;
    public QuestStatus              cola_meetXPeople;
    public QuestStatus              cola_farmingQuest;
    public QuestStatus              cola_wateringQuest;
    public QuestStatus              cola_waterAgain;
    public QuestStatus              cola_goExplore;
    public TriggerList              cola_triggers;

    public float                    header_townProjects;
    public QuestStatus[]            townProject_quests;
    /// <summary>
    /// These ooblet lists reuse the template helper type from BattleTestHelper.
    /// </summary>
    public BattleTestHelper.OobletTemplateHelper[] badgetownTowerBattle;
    public BattleTestHelper.OobletTemplateHelper[] townhallOoblets;
    public BattleTestHelper.OobletTemplateHelper[] introOoblet;
    public BattleTestHelper.OobletTemplateHelper[] introOoblet_lumpstump;
    public TriggerList              townProject_triggers;

    public float                    header_regions;
    public EventTemplate            mamoonia;
    public EventTemplate            nullwhere;
    public EventTemplate            halloweenEvent;
    public TriggerList              mamoonia_triggers;
    public TriggerList              nullwhere_triggers;
    public QuestStatus              nullwhere_findOogum;
    public QuestStatus              nullwhere_bunglebuns;
    public QuestStatus              nullwhere_badgetownTower;
    /// <summary>
    /// Same DaySchedule type that supplies per-time lighting chunks, including the interior
    /// artificial-lighting override used when lights are on.
    /// </summary>
    public DaySchedule              nullwhere_lightsOn;










    /// <summary>
    /// Nothing is cached here; each call goes through DataLibrary.Get().
    /// </summary>
    public static EventLibrary Get()
    {
        return DataLibrary.Get().eventLibrary;
    }
}
