/*
 * Holds quest-related asset references in one ScriptableObject, reached through the static Get,
 * which reads it from the DataLibrary asset. Most members are serialized fields set in the Unity
 * Inspector: single quest statuses, per-club quest arrays, four tiered item randomization tables,
 * indicator prefabs and scheduled mail assets. The only logic turns a player-level goal into text
 * by picking a template from one of two string arrays and filling in its target number.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuestLibrary : ScriptableObject
{
    /// <summary>
    /// Reads the shared instance from DataLibrary rather than loading its own asset, so it returns
    /// whatever DataLibrary has assigned.
    /// </summary>
    public static QuestLibrary Get()
    {
        return DataLibrary.Get().questLibrary;
    }
    public WildlandsSystemLibrary wildlandsSystemLibrary;
    public QuestStatus questBoardQuestHelper;
    public QuestStatus worldUnlockQuestHelper;

    /// <summary>
    /// The four plennysItems tiers are separate randomization tables, and each Header string only
    /// labels the field that follows it in the Inspector.
    /// </summary>
    [Header("meeds seeds A")]
    public ItemLibrary.RandomizationHelper plennysItems_tier1;
    [Header("meeds seeds B and intermediate")]
    public ItemLibrary.RandomizationHelper plennysItems_tier2;
    [Header("intermediate and craftable A")]
    public ItemLibrary.RandomizationHelper plennysItems_tier3;
    [Header("craftableA and craftableB")]
    public ItemLibrary.RandomizationHelper plennysItems_tier4;

    public QuestStatus helpNurna;
    public QuestStatus helpSteev;
    public QuestStatus helpPurgo;
    public QuestStatus helpDimz;
    public QuestStatus deliverPetition;

    public bool header_oldIntro;
    public QuestStatus gameIntro_collectPetitions;
    public QuestStatus gameIntro_gimbleQuest;
    public QuestStatus gameIntro_clearWeeds;
    public QuestStatus gameIntro_sleepQuest;
    public QuestStatus gameIntro_bringRhubulbs;

    public QuestStatus almanac;

    public bool header_iDontKnowWhatThisIs;
    public QuestStatus talkToClubLeaders;
    public QuestStatus gameIntro_chooseClub;
    public QuestStatus gameIntro_battleWildOobletQuest;
    public QuestStatus gameIntro_plantOobletSeedQuest;
    public QuestStatus gameIntro_teachMove;
    public QuestStatus gameIntro_threeOoblets;
    public QuestStatus gameIntro_talkToGimble;

    public GameObject clubhouseJoinInteractors;

    public bool header_newIntro;
    public QuestStatus intro_talkToThree;
    public QuestStatus intro_goToFarm;

    public bool header_mamoonia;
    public QuestStatus mamoonia_beanjuiceQuest;
    public QuestStatus mamoonia_fetchKeycaps;
    public QuestStatus mamoonia_returnKeycaps;
    public QuestStatus mamoonia_turnLever;
    public QuestStatus mamoonia_badgetownTower;
    public bool header_misc;
    public QuestStatus[] paxDemo_quests;
    public QuestStatus[] portforward_quests;

    /// <summary>
    /// Both colour tables are plain serialized data and are not read anywhere in this class.
    /// </summary>
    public NumberLibrary.ColourPairing[] questColours;
    public NumberLibrary.ColourPairing[] questTierColours;
    /// <summary>
    /// Indexed by ev when GetPlayerGoalDescription is called with b false; every % in an entry is
    /// replaced by the target value.
    /// </summary>
    public string[] playerLevel_actionDescriptions;
    /// <summary>
    /// Indexed by st when GetPlayerGoalDescription is called with b true, using the same %
    /// placeholder rule as the action descriptions.
    /// </summary>
    public string[] playerLevel_statDescriptions;
    //TOWNPROJECT
    public GameObject townProjectIndicator;
    public GameObject townProjectIndicator2;
    public GameObject townProjectIndicator3;
    public GameObject townProjectIndicator2_locked;
    public GameObject townProjectIndicator2_balloon_purple;
    public GameObject townProjectIndicator2_balloon_red;
    public GameObject townProjectIndicator2_balloon_yellow;
    public GameObject townProjectIndicator2_balloon_grey;
    public GameObject townProjectIndicator2_balloon_pink;
    public SendableMailData scheduledMail_day2;
    public SendableMailData scheduledMail_day3a;
    public SendableMailData scheduledMail_speedyGrow;
    public SendableMailData scheduledMail_day4;
    public SendableMailData scheduledMail_day5;
    public SendableMailData scheduledMail_day5b;
    public SendableMailData scheduledMail_day6;
    public SendableMailData scheduledMail_day7;
    public SendableMailData scheduledMail_day8;
    public SendableMailData scheduledMail_day9;
    public SendableMailData scheduledMail_day10;
    public SendableMailData scheduledMail_day10b;
    public SendableMailData scheduledMail_day12;
    public SendableMailData scheduledMail_day15;
    public SendableMailData scheduledMail_day20;
    public SendableMailData scheduledMail_snowDay;

    //clubhouse quests
    public bool header_clubhouseQuests;
    public GameObject[] depositBoxes;
    public QuestStatus[] frunbuns_clubhouseQuests;
    public QuestStatus[] mossprouts_clubhouseQuests;
    public QuestStatus[] peaksnubs_clubhouseQuests;
    public QuestStatus[] mimpins_clubhouseQuests;

    //daily quests
    public bool header_dailyQuests;
    public DailyChallengeTemplate[] dailyChallengeTemplates;
    public QuestStatus dailyChallengeQuestTemplate;

    /// <summary>
    /// b selects the template array: st indexes the stat descriptions and ev the action
    /// descriptions, and the index that is not selected is ignored. An index outside the chosen
    /// array throws. For example, b true, st 2, t 5 and addIndex true, with entry 2 reading "Reach
    /// %", gives "Reach 5 (2)".
    /// </summary>
    public string GetPlayerGoalDescription(bool b, int ev, int st, int t, bool addIndex = false)
    {
        string addendum = "";
        
        if (addIndex)
        {
            // The suffix shows the index of the array actually used, so it matches the template
            // that was picked.
            addendum = b ? st.ToString() : ev.ToString();
            addendum = " (" + addendum + ")";
        }

        if (b)
        {
            return playerLevel_statDescriptions[st].Replace("%", t.ToString()) + addendum;
        }
        
        return playerLevel_actionDescriptions[ev].Replace("%", t.ToString()) + addendum;
    }
}
