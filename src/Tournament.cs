/*
 * Holds one day's tournament of three battles, plus a seven-day schedule of play styles and prizes
 * kept on WorldManager. Get creates today's tournament when it is missing. NewDay clears today's
 * tournament and shifts both schedules one day forward. ReturnedFromBattle records each result in
 * the first unplayed slot. The schedules must exist before a prize is read, which is why
 * GrandPrize calls GetSchedule first.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Tournament : SaveableClass
{
    public enum PlayStyle { defaultPlay, signaturesOnly, allMovesFree };

    /// <summary>
    /// Marks a fully initialised tournament. Get treats a false value, as on a default-constructed
    /// instance, the same as a missing tournament.
    /// </summary>
    public bool isNotNull;
    /// <summary>
    /// One entry per battle: -1 means unplayed, 1 means won and 0 means lost.
    /// </summary>
    public int[] state;
    public NPCName[] battleWhom;
    public bool lostABattle;
    public OobletStats[] ooblets;

    public List<NPCName> FindNPCsWhoCanBeInTournament() {
        var list = new List<NPCName>();

        // Walks the NPCName values by index from 0 up to the enum's member count. It keeps only
        // NPCs that have a status entry with canDanceBarn set.
        for (int i = 0; i < System.Enum.GetNames(typeof(NPCName)).Length; i++) {
            var name = (NPCName)i;

            var npc = NPCStatus.Get(name);

            if (npc == null)
                continue;

            if (!npc.canDanceBarn)
                continue;

            list.Add(name);
        }

        return list;
    }

    public static CollectableItem GrandPrize(int tournamentIndex) {
        GetSchedule();

        return WorldManager.I().tournamentPrizes[tournamentIndex];
    }

    /// <summary>
    /// Marks all three battles as unplayed, shuffles the eligible NPCs, and takes the first three
    /// as opponents. Six random stat sets are then generated for the tournament.
    /// </summary>
    public void Init() {
        state = new int[3];

        for (int i = 0; i < state.Length; i++) {
            state[i] = -1;
        }

        var theNPCs = FindNPCsWhoCanBeInTournament();

        HelperMonkey.RandomizeList(theNPCs);

        battleWhom = new NPCName[state.Length];

        for (int i = 0; i < battleWhom.Length; i++) {
            battleWhom[i] = theNPCs[i];
        }

        ooblets = new OobletStats[6];

        for (int i = 0; i < ooblets.Length; i++) {
            ooblets[i] = new BattleTestHelper.OobletTemplateHelper().RandForTournament().GetStats(false);
        }


        isNotNull = true;
    }

    /// <summary>
    /// Returns the index of the first slot still at -1, or -1 once all battles have been played. It
    /// reads the instance returned by Get.
    /// </summary>
    public int NextBattle() {
        int next = -1;

        for (int i = 0; i < Tournament.Get().state.Length; i++) {
            if (Tournament.Get().state[i] == -1) {
                next = i;
                break;
            }
        }

        return next;
    }

    public static Tournament Get()
    {
        if (WorldManager.I().todaysTournament == null || !WorldManager.I().todaysTournament.isNotNull)
        {
            WorldManager.I().todaysTournament = new Tournament();
            WorldManager.I().todaysTournament.Init();
        }

        return WorldManager.I().todaysTournament;
    }

    /// <summary>
    /// Fills in whichever schedule is missing: seven play styles, each drawn uniformly from the
    /// enum, and seven random prizes. Only the play styles are returned, and the prizes stay on
    /// WorldManager.
    /// </summary>
    public static PlayStyle[] GetSchedule()
    {
        if (WorldManager.I().tournamentPlayStyles == null || WorldManager.I().tournamentPlayStyles.Length == 0) {


            WorldManager.I().tournamentPlayStyles = new PlayStyle[7];

            for (int i = 0; i < WorldManager.I().tournamentPlayStyles.Length; i++)
            {
                WorldManager.I().tournamentPlayStyles[i] = (PlayStyle)Random.Range(0, System.Enum.GetNames(typeof(PlayStyle)).Length);
            }
        }

        if (WorldManager.I().tournamentPrizes == null || WorldManager.I().tournamentPrizes.Length == 0)
        {
            WorldManager.I().tournamentPrizes = new CollectableItem[7];

            for (int i = 0; i < WorldManager.I().tournamentPrizes.Length; i++) {
                WorldManager.I().tournamentPrizes[i] = RandomPrize();
            }
        }


        return WorldManager.I().tournamentPlayStyles;
    }
    /// <summary>
    /// Picks the seed of a random species from the appropriate list, with wuddlin removed.
    /// </summary>
    static CollectableItem RandomPrize()
    {
        var appropriateList = OobletLibrary.Get().AppropriateOoblets();

        appropriateList.Remove(OobletSpecies.wuddlin);

        var randomOblet = appropriateList[Random.Range(0, appropriateList.Count)];

        return OobletLibrary.Get().GetOobletType(randomOblet).seed;
    }

    /// <summary>
    /// Drops today's tournament so Get builds a new one. It then removes day 0 from both schedules
    /// and appends a freshly drawn day, so each keeps seven entries. For example, styles
    /// [a,b,c,d,e,f,g] become [b,c,d,e,f,g,x].
    /// </summary>
    public static void NewDay()
    {
        WorldManager.I().todaysTournament = null;

        PlayStyle[] Schedule = GetSchedule();

        Schedule = HelperMonkey.RemoveFromArray(Schedule, 0);

        Schedule = HelperMonkey.NewPushToArray(Schedule, (PlayStyle)Random.Range(0, System.Enum.GetNames(typeof(PlayStyle)).Length));

        WorldManager.I().tournamentPlayStyles = Schedule;

        CollectableItem[] oobletNames = WorldManager.I().tournamentPrizes;

        oobletNames = HelperMonkey.RemoveFromArray(oobletNames, 0);
        oobletNames = HelperMonkey.NewPushToArray(oobletNames, RandomPrize());

        WorldManager.I().tournamentPrizes = oobletNames;

    }

    /// <summary>
    /// Ignores battles that are not tournament battles. A loss sets lostABattle, and the result is
    /// written to the slot that NextBattle returns.
    /// </summary>
    public static void ReturnedFromBattle(BattlePlan.BattleType typeOfBattle, bool won)
    {
        if (typeOfBattle != BattlePlan.BattleType.tournament)
        {
            return;
        }

        if (!won)
        {
            Tournament.Get().lostABattle = true;
        }

        Tournament.Get().state[Tournament.Get().NextBattle()] = won ? 1 : 0;
    }

    #region SAVING AND LOADING

    public int savedIndex { get; set; }
    public bool isSaved { get; set; }

    public void Save()
    {
        new OobSave.Tournament_Save().Save(this);
    }

    #endregion
}
