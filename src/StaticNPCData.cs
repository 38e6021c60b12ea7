/*
 * Holds one NPC's authored data as an asset and resolves a few runtime choices from it. The static
 * Get casts an NPCName to int and indexes NPCLibrary's npcTemplates, so that array must follow the
 * enum's order. Post-tournament dialogue lookups prefer this NPC's own arrays and fall back to
 * NPCLibrary's shared arrays when they are null or empty. GetDefaultSchedule walks
 * defaultSchedules in step with defaultSchedules_conditions and returns the first schedule whose
 * condition holds, checking town project state or the nullwhere event chain. GetFriendshipReward
 * asks StickerRewardLibrary for a reward and logs it as given before returning it.
 */
using Prime31;
using Stats;
using System;
using TownProjects;
using UnityEngine;
using static StaticNPCData;

public class StaticNPCData : ScriptableObject
{
    public NPCName npc;
    public BattleTestHelper.OobletTemplateHelper[] ooblets;
    //whether to show the Ooblets in the world
    public bool[] doShowOobletInWorld;
    //which scenes the NPCs are linked to
    public SceneTag homeScene;
    public SceneTag workScene;
    public Sprite portrait;
    public DialogueGroup workDialogue;
    public AudioLibrary.VoiceTag voiceTag;
    public GameObject prefab;
    public GameObject altPrefab;
    public string visualName;
    public CollectableItem[] favouriteItems;
    public NPCStatus.DialogueRunningMode defaultRunningMode;
    public NPCSchedule[] defaultSchedules;
    /// <summary>
    /// Each value is tested in ScheduleConditionIsMet; none always passes, so it works as a
    /// catch-all.
    /// </summary>
    public enum NPCScheduleCondition
    {
        none,
        mimpinsIsOpen,
        mossproutsIsOpen,
        frunbunsIsOpen,
        townhallIsOpen,
        scannerTownProjectIsRunning,
        townHallProjectIsActive,
        peaksnubsIsOpen,
        nullwhere_hiddenNPC,
        nullwhere_pezbootDefeated,
    }
    /// <summary>
    /// Read at the same index as defaultSchedules, so it must have at least as many entries as
    /// defaultSchedules.
    /// </summary>
    public NPCScheduleCondition[] defaultSchedules_conditions;
    public Clubhouse clubhouse;
    public string noClubhouseReason;
    public string[] hankerMessages;
    public string stickerMessage;
    public Color[] npcColors;
    public int[] stickersILike;
    public bool livesInBadgetownByDefault;

    /// <summary>
    /// The reward's HelperUUID is logged in Statistics before it is returned, so later AlreadyGiven
    /// checks treat it as given; calling this only to look at the next reward still marks that
    /// reward as given.
    /// </summary>
    public static StickerRewardLibrary.StickerReward GetFriendshipReward(NPCName whose)
    {
        var reward = StickerRewardLibrary.Get().GetStickerReward(whose);
        reward.IsBeingGiven_LogPlease();
        return reward;
    }

    public DialogueCollection dialogueCollection;
    public string[] postTournamentDialogues_win;
    public string[] postTournamentDialogues_lose;
    public string[] postTournamentDialogues_final_win;
    public string[] postTournamentDialogues_final_lose;
    public StickerRewardLibrary.StickerReward[] stickerRewards;

    public string[] PostTournamentDialogues(int tournamentstage, bool win)
    {
        if (win) return PTD_Win(tournamentstage);
        return PTD_Lose(tournamentstage);
    }

    public string[] PTD_Win(int stage)
    {
        // Only stage 2 selects the final arrays. For example, stage 2 with a win reads
        // postTournamentDialogues_final_win, while stage 0 or 1 with a win reads
        // postTournamentDialogues_win.
        var result = stage == 2 ? postTournamentDialogues_final_win : postTournamentDialogues_win;
        // A null or empty per-NPC array falls back to the same kind of array on NPCLibrary.
        if (result == null || result.Length == 0)
        {
            result = stage == 2 ? NPCLibrary.Get().postTournamentDialogues_final_win : NPCLibrary.Get().postTournamentDialogues_win;
        }
        return result;
    }

    public string[] PTD_Lose(int stage)
    {
        var result = stage == 2 ? postTournamentDialogues_final_lose : postTournamentDialogues_lose;
        if (result == null || result.Length == 0)
        {
            result = stage == 2 ? NPCLibrary.Get().postTournamentDialogues_final_lose : NPCLibrary.Get().postTournamentDialogues_lose;
        }
        return result;
    }


    public bool IsDailyoNPC()
    {
        return this.defaultRunningMode == NPCStatus.DialogueRunningMode.dailyo;
    }

    /// <summary>
    /// The enum's numeric value is the index, so reordering NPCName or npcTemplates changes which
    /// template comes back.
    /// </summary>
    public static StaticNPCData Get(NPCName whose)
    {
        return NPCLibrary.Get().npcTemplates[(int)whose];
    }

    [Serializable]
    public class NPCStory
    {
        public enum type { dialogueGroup, unusedenum, quest }
        public type nodeType;
        public DialogueGroup dg;
        public QuestStatus quest;

        public bool evergreen;
        public bool used;

        public SendableMailData letter;

        [TextArea]
        public string dailyoFromText;

        /// <summary>
        /// A dialogue group node returns the group's referenceUUID, or an empty string if no group
        /// is set. A quest node returns its quest data's referenceUUID. Any other type, such as
        /// unusedenum, returns an empty string.
        /// </summary>
        public string UUID()
        {
            switch (this.nodeType)
            {
                case type.dialogueGroup: if (dg != null) return dg.referenceUUID; else return "";
                case type.quest: return quest.questData.referenceUUID;
            }
            return "";
        }
    }

    /// <summary>
    /// Gets the conditional 'dummie' schedule that is displayed when an NPC isn't available.
    /// E.g. a cow behind a gate and you are at a point where she cannot be reached.
    /// </summary>
    public NPCSchedule GetDefaultSchedule()
    {
        // The first match wins, so a none entry placed early hides every entry after it. Returns
        // null if no condition holds.
        for (int i = 0; i < defaultSchedules.Length; i++)
        {
            if (ScheduleConditionIsMet(defaultSchedules_conditions[i]))
            {
                return defaultSchedules[i];
            }
        }
        return null;
    }

    private bool ScheduleConditionIsMet(NPCScheduleCondition cond)
    {
        switch (cond)
        {
            case NPCScheduleCondition.none: return true;
            case NPCScheduleCondition.mimpinsIsOpen:
                return TownProjectState.Get(TownProjectTag.mimpins, true).IsDone();
            case NPCScheduleCondition.mossproutsIsOpen:
                // This value matches unconditionally, like none.
                return true;
            case NPCScheduleCondition.frunbunsIsOpen:
                // Frunbuns also counts as open while the project's custom status is exactly
                // "meldaWaiting", not only once the project is done; peaksnubs below does the same
                // with "bazilWaiting".
                return TownProjectState.Get(TownProjectTag.frunbuns, true).IsDone() || TownProjectState.Get(TownProjectTag.frunbuns, true).CustomStatus() == "meldaWaiting";
            case NPCScheduleCondition.peaksnubsIsOpen:
                return TownProjectState.Get(TownProjectTag.peaksnubs, true).IsDone() || TownProjectState.Get(TownProjectTag.peaksnubs, true).CustomStatus() == "bazilWaiting";
            case NPCScheduleCondition.townhallIsOpen:
                return TownProjectState.Get(TownProjectTag.openTownHall, true).IsDone();
            case NPCScheduleCondition.scannerTownProjectIsRunning:
                return TownProjectState.Get(TownProjectTag.scanner, true).IsRunning();
            case NPCScheduleCondition.townHallProjectIsActive:
                return TownProjectState.Get(TownProjectTag.openTownHall, true).IsActive();
            case NPCScheduleCondition.nullwhere_hiddenNPC:
                return EventChain_NullwhereTrail3.NPCShouldBeHidden(this.npc);
            case NPCScheduleCondition.nullwhere_pezbootDefeated:
                return EventChain_NullwhereTrail3.DefeatedPezboot();
        }
        // Any value without a case is treated as not met.
        return false;
    }
}
