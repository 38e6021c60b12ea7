/*
 * Keeps two kinds of saveable progress. WildlandsChallenge is the one current deposit challenge
 * held by QuestManager. It is drawn at random, records how many matching ooblets are already
 * deposited in the wildlands and asks for one more, then pays wildlands points with level-ups or a
 * random item reward. NewDay expires it three days after it starts and draws the next.
 * TownProjectState holds one town project's status, lazily builds the event handler that reacts to
 * its changes, checks and consumes its costs, and advances timer and delayed-trigger projects on
 * each Tick.
 */
using System.Collections.Generic;
using UnityEngine;
using TownProjects;
using System;
using Stats;
using OobSave;

/// <summary>
/// A challenge is live only while it is stored on QuestManager, its type is not none and done is
/// false; any other case counts as no challenge.
/// </summary>
[System.Serializable]
public class WildlandsChallenge : SaveableClass
{
    /// <summary>
    /// Header and Details cast the type to int to index their text arrays, so those arrays must
    /// follow this declaration order.
    /// </summary>
    public enum WildlandsChallengeType { none, specificOoblet, gleamyOoblet, unusualOoblet, levelOoblet, badgetownOoblet, nullwhereOoblet, mamooniaOoblet  }
    public WildlandsChallengeType wildlandsChallengeType;

    public OobletSpecies ooblet;
    /// <summary>
    /// Count of matching deposits when Init ran; targetAmount is this plus one, so progress means
    /// one new qualifying deposit.
    /// </summary>
    public int startingAmount;
    public int targetAmount;
    public bool seen;
    public bool fallbackChallenge;
    /// <summary>
    /// Set to the start day plus three; NewDay clears the challenge once the current day reaches
    /// it.
    /// </summary>
    public int endsOnDay;
    public int levelOoblet;
    public bool done;
    public Reward customReward;

    public const int wildlandsChallengePoints = 25;

    /// <summary>
    /// Shared filter for the static SpeciesMatch delegate; DepositedCount_Species must set it right
    /// before each count.
    /// </summary>
    static OobletSpecies filterSpecies;

    /// <summary>
    /// When there is no live challenge, returns null unless createIfMissing is set. In that case
    /// BeginNew draws one, and any exception is logged and clears the stored challenge, so the
    /// caller gets null. A done challenge also counts as missing.
    /// </summary>
    internal static WildlandsChallenge Get(bool createIfMissing = false)
    {
        if (NoChallenge())
        {
            if (createIfMissing)
            {
                try
                {
                    BeginNew();
                }
                catch
                {
                    Debug.LogError("Something went wrong with creating a new wildlands challenge");
                    QuestManager.I().wildlandsChallenge = null;
                }
            }
            else
                return null;
        }

        return QuestManager.I().wildlandsChallenge;
    }

    public string Header()
    {
        // Indexes the header table by the type's int value.
        string s = WildlandsSystemLibrary.Get().challengeHeaders[(int)wildlandsChallengeType];
        return Replace(s);
    }

    /// <summary>
    /// Fills the text placeholders. [n] becomes targetAmount, and [oobs] becomes the species name,
    /// with "s" added unless the target is 1, so a target of 2 gives the name plus "s". [oob]
    /// becomes the bare name and [lvl] becomes levelOoblet, and the red and green colour names
    /// become hex codes. The species tokens stay untouched when no species is set.
    /// </summary>
    public string Replace(string src)
    {
        string s = src;

        s = s.Replace("[n]", targetAmount.ToString());

        if (ooblet != 0)
        {
            var speciesData = OobletSpeciesData.Get(ooblet);
            string oobStr = speciesData.visualName;
            string oobsStr = oobStr + "s";

            s = s.Replace("[oobs]", targetAmount == 1 ? oobStr : oobsStr);
            s = s.Replace("[oob]", oobStr);
        }

        s = s.Replace("[lvl]", levelOoblet.ToString());

        s = s.Replace("color=red", "color=#FF7B7E");
        s = s.Replace("color=green", "color=#539A4D");
        return s;
    }

    public string Details()
    {
        string s = WildlandsSystemLibrary.Get().challengeDetails[(int)wildlandsChallengeType];
        return Replace(s);
    }

    /// <summary>
    /// Recounts all current wildlands deposits that match the type. Types without a case here count
    /// 0.
    /// </summary>
    public int AmountDone()
    {
        switch (wildlandsChallengeType)
        {
            case WildlandsChallengeType.specificOoblet:
                return DepositedCount_Species(ooblet);

            case WildlandsChallengeType.gleamyOoblet:
                return CountDep(GleamyMatch);

            case WildlandsChallengeType.unusualOoblet:
                return CountDep(UnusualMatch);

            case WildlandsChallengeType.mamooniaOoblet:
                return CountDep(MamooniaMatch);

            case WildlandsChallengeType.nullwhereOoblet:
                return CountDep(NullwhereMatch);

            case WildlandsChallengeType.levelOoblet:
                return CountDep(LevelMatch);
        }

        return 0;
    }

    public bool ReadyToBeDone()
    {
        // With the target at start plus one, a start of 4 needs 5 matching deposits.
        return AmountDone() >= targetAmount;
    }

    /// <summary>
    /// Fallback challenges grant only the custom item reward. Others add 25 points one at a time, so
    /// the level target is rechecked after each point and several levels can be gained in one call.
    /// Either way the challenge is done once it has paid.
    /// </summary>
    public void BeDone()
    {
        if (!ReadyToBeDone())
            return;

        if (fallbackChallenge)
        {
            UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(new Reward[] { customReward}, NPCName.nobody, false);
        }
        else
        {
            // For example, with 90 points and a level target of 100, the tenth point reaches 100.
            // Points then reset to 0 and the level rises, and the remaining 15 points count toward
            // the next level's target.
            for (int i = 0; i < wildlandsChallengePoints; i++)
            {
                WorldManager.I().wildlandsPoints++;


                int lvl = WorldManager.I().wildlandsLevel;
                int target = WildlandsSystemLibrary.Get().PointsTarget(lvl);

                if (WorldManager.I().wildlandsPoints >= target)
                {
                    WorldManager.I().wildlandsPoints = 0;
                    WorldManager.I().wildlandsLevel++;
                    // Static flag raised on any level-up; nothing in this class clears it.
                    levelUpHappened = true;
                    WorldManager.I().TownProjectsRefresh();
                }
            }
        }
        // Marking done makes NoChallenge true, so the next Get(true) draws a fresh challenge.
        done = true;

    }

    public void Init(WildlandsChallengeType type, bool _fallbackChallenge)
    {
        this.wildlandsChallengeType = type;
        // Registers this object as the current challenge before its fields are filled.
        QuestManager.I().wildlandsChallenge = this;

        endsOnDay = GameManager.I().day + 3;
        switch(type)
        {
            case WildlandsChallengeType.specificOoblet:
                {
               
                    ooblet = GoalOoblet();
                    startingAmount = DepositedCount_Species(ooblet);
                    break;
                }
            case WildlandsChallengeType.gleamyOoblet:
                {
                    ooblet = OobletSpecies.none; startingAmount = CountDep(GleamyMatch); 
                    break;
                }
            case WildlandsChallengeType.unusualOoblet:
                {
                    ooblet = OobletSpecies.none; startingAmount = CountDep(UnusualMatch);
                    break;

                }
            case WildlandsChallengeType.levelOoblet:
                {
                    ooblet = OobletSpecies.none;
                    // Random.Range with ints excludes the upper bound, so the index is 0 to 2 and
                    // the level is 2, 3 or 5.
                    levelOoblet = new int[] { 2, 3, 5 }[UnityEngine.Random.Range(0, 3)];
                    startingAmount = CountDep(LevelMatch);
                    break;
                }
            case WildlandsChallengeType.badgetownOoblet:
                {
                    ooblet = OobletSpecies.none; startingAmount = CountDep(BadgetownMatch);
                    break;
                }
            case WildlandsChallengeType.nullwhereOoblet:
                {
                    ooblet = OobletSpecies.none; startingAmount = CountDep(NullwhereMatch);
                    break;
                }
            case WildlandsChallengeType.mamooniaOoblet:
                {
                    ooblet = OobletSpecies.none; startingAmount = CountDep(MamooniaMatch);
                    break;
                }
        }
        targetAmount = startingAmount + 1;

        fallbackChallenge = _fallbackChallenge;
        if (fallbackChallenge)
        {
            // Fallback challenges pay a clone of one random custom reward instead of points.
            var a = WildlandsSystemLibrary.Get().customRewards[UnityEngine.Random.Range(0, WildlandsSystemLibrary.Get().customRewards.Length)];
            customReward = a.Clone();
            return;
        }
    }

    /// <summary>
    /// Static so that it can be passed as a delegate without an instance; it reads the species from
    /// filterSpecies.
    /// </summary>
    static bool SpeciesMatch(OobletStats oob)
    {
        return oob.oobletType != null && oob.oobletType.species == filterSpecies;
    }

    bool BadgetownMatch(OobletStats oob)
    {
        return oob.oobletType != null && oob.oobletType.WhatBiomesAmIIn().Contains(Biome.badgetown);
    }

    bool NullwhereMatch(OobletStats oob)
    {
        return oob.oobletType != null && oob.oobletType.WhatBiomesAmIIn().Contains(Biome.nullwhere);
    }

    bool MamooniaMatch(OobletStats oob)
    {
        return oob.oobletType != null && oob.oobletType.WhatBiomesAmIIn().Contains(Biome.mamoonia);
    }

    /// <summary>
    /// Counts an ooblet at or above the chosen level, so a target level of 3 also counts level 5
    /// ooblets.
    /// </summary>
    bool LevelMatch(OobletStats oob)
    {
        return oob.level >= levelOoblet;
    }
    bool GleamyMatch(OobletStats oob)
    {
        return oob.rarity == OobletSpeciesData.SpeciesVariation.Rarity.gleamy;
    }

    bool UnusualMatch(OobletStats oob)
    {
        return oob.rarity == OobletSpeciesData.SpeciesVariation.Rarity.unusual;
    }

    /// <summary>
    /// Weighted draw among species the player has seen from the three biome lists. Each species
    /// gets 32 entries, halved for each one already deposited, down to 1 at five or more. For
    /// example, a species with none deposited (32) against one with three (4) is picked 32 times in
    /// 36. A species listed in several biomes is added once per listing. With no seen species the
    /// result is clomper.
    /// </summary>
    OobletSpecies GoalOoblet()
    {

        var candidates = new List<OobletSpecies>();
        for (int i = 0; i < OobletLibrary.Get().biome_badgetown.Length; i++)
            candidates.Add(OobletLibrary.Get().biome_badgetown[i]);
        for (int i = 0; i < OobletLibrary.Get().biome_mamoonia.Length; i++)
            candidates.Add(OobletLibrary.Get().biome_mamoonia[i]);
        for (int i = 0; i < OobletLibrary.Get().biome_nullwhere.Length; i++)
            candidates.Add(OobletLibrary.Get().biome_nullwhere[i]);

        var list = candidates;

        candidates = new List<OobletSpecies>();

        for (int i = 0; i < list.Count; i++)
        {
            if (!Stats.LoggedOoblet.OobletWasSeen(list[i]))
                continue;

            var num = DepositedCount_Species(list[i]);
            int rep = 32;

            if (num >= 1)
            {
                rep = 16;
                if (num >= 2)
                {
                    rep = 8;
                    if (num >= 3)
                    {
                        rep = 4;
                        if (num >= 4)
                        {
                            rep = 2;
                            if (num >= 5)
                            {
                                rep = 1;
                            }
                        }
                    }
                }
            }



            for (int j = 0; j < rep; j++)
            {
                candidates.Add(list[i]);

            }

        }

        if (candidates.Count == 0)
        {
            return OobletSpecies.clomper;
        }

        return candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }

    /// <summary>
    /// Sets the shared filter and then counts, so the two steps must stay together.
    /// </summary>
    public static int DepositedCount_Species(OobletSpecies ooblet)
    {
        filterSpecies = ooblet;
        return CountDep(SpeciesMatch);
    }

    static int CountDep (OobletManager.OobletFilterDelegate del)
    {
        // Counts only ooblets deposited in the wildlands list, using the given filter.
        return OobletManager.I().CountOobletsInList(OobletManager.I().depositedOobletsInWildlands, del);
    }

    /// <summary>
    /// Does nothing while a challenge is live. The pool holds three specific-species entries plus
    /// gleamy, unusual and level. The mamoonia entry is added if that scene was visited or its
    /// quest state is past 0, and the nullwhere entry if the nullwhere trail was visited. With
    /// neither, a specific species has a 3 in 6 chance. From wildlands level 9 every new challenge
    /// is a fallback.
    /// </summary>
    static public void BeginNew()
    {
        if (!NoChallenge())
            return;

        var mamoonia = HelperMonkey.SafeFetch<bool>((int)SceneTag.mamoonia, WorldManager.I().scenesWeveBeenIn) || QuestManager.I().mamoonia_state > 0;
        var nullwhere = HelperMonkey.SafeFetch<bool>((int)SceneTag.nullwhereTrail, WorldManager.I().scenesWeveBeenIn);

        var context = new List<WildlandsChallengeType>();

        context.Add(WildlandsChallengeType.specificOoblet);
        context.Add(WildlandsChallengeType.specificOoblet);
        context.Add(WildlandsChallengeType.specificOoblet);
        context.Add(WildlandsChallengeType.gleamyOoblet);
        context.Add(WildlandsChallengeType.unusualOoblet);
        context.Add(WildlandsChallengeType.levelOoblet);

        if (mamoonia)
            context.Add(WildlandsChallengeType.mamooniaOoblet);
        if (nullwhere)
            context.Add(WildlandsChallengeType.nullwhereOoblet);



        new WildlandsChallenge().Init( context[UnityEngine.Random.Range(0, context.Count) ], WorldManager.I().wildlandsLevel >= 9);
        OobletDepositInteractor.TryRefreshBounce();
    }

    static bool NoChallenge()
    {
        return QuestManager.I().wildlandsChallenge == null || QuestManager.I().wildlandsChallenge.wildlandsChallengeType == WildlandsChallengeType.none || QuestManager.I().wildlandsChallenge.done;
    }

    /// <summary>
    /// Runs only once the wildlands UI has been opened. A challenge started on day 10 ends on day
    /// 13, so day 13's call drops it and Get(true) draws a replacement. A challenge already done is
    /// also replaced here.
    /// </summary>
    internal static void NewDay()
    {
        if (!OobletManager.I().wildlandsUIOpened)
            return;

        if (!NoChallenge() && GameManager.I().day >= Get(false).endsOnDay)
        {
            QuestManager.I().wildlandsChallenge = null;
        }

        Get(true);
    }

    public static bool levelUpHappened;

    /// <summary>
    /// Save hands this object to WildlandsChallenge_Save.
    /// </summary>
    public int savedIndex { get; set; }
    public bool isSaved { get; set; }
    public void Save()
    {
        new WildlandsChallenge_Save().Save(this);
    }
}

/// <summary>
/// One saved entry per TownProjectTag, stored in WorldManager.townProjects at the tag's index.
/// </summary>
[System.Serializable]
public class TownProjectState : SaveableClass
{
    /// <summary>
    /// Raw stored status. Read it through Status, which can report locked instead.
    /// </summary>
    public TownProjectStatus status;
    public TownProjectTag id;
    /// <summary>
    /// Pair of day and time-of-day ticks when a timer project finishes, set by BeDone and read by
    /// Tick.
    /// </summary>
    public int[] willBeDoneAt;
    public QuestStatus associatedQuestIfApplicable;
    public string customStatus;
    /// <summary>
    /// Set by TriggerInXDays; Tick makes the project available once triggerAt has passed.
    /// </summary>
    public bool waitingToTrigger;
    public OobletsTime triggerAt;

    private TP_EventHandler ev;

    /// <summary>
    /// Builds the handler subclass matching the id once, binds it to this state with Init and
    /// caches it. Tags with no case get the base TP_EventHandler, and both scan-ooblet tags share
    /// one handler class.
    /// </summary>
    public TP_EventHandler EV()
    {
        if (ev != null)
            return ev;

        switch (id)
        {
            case TownProjectTag.mimpins:
                {
                    ev = new TP_EventHandler_Mimpins().Init(this);

                    break;
                }
            case TownProjectTag.houseFixUp0:
                {
                    ev = new TP_EventHandler_HouseFixUp().Init(this);

                    break;
                }

            case TownProjectTag.openTownHall:
                {
                    ev = new TP_EventHandler_Townhall().Init(this);

                    break;
                }

            case TownProjectTag.frunbuns:
                {
                    ev = new TP_EventHandler_Frunbuns().Init(this);

                    break;
                }


            case TownProjectTag.badgetownOobnetTower:
                {
                    ev = new TP_EventHandler_OobnetTower().Init(this);

                    break;
                }
            case TownProjectTag.legacy_cleanupTrash:
                {
                    ev = new TP_EventHandler_ReconstitootA().Init(this);

                    break;
                }

            case TownProjectTag.scanner:
                {
                    ev = new TP_EventHandler_Scanner().Init(this);

                    break;
                }

            case TownProjectTag.peaksnubs:
                {
                    ev = new TP_EventHandler_Peaksnubs().Init(this);

                    break;
                }



            case TownProjectTag.dancebarn:
                {
                    ev = new TP_EventHandler_Dancebarn().Init(this);

                    break;
                }



            case TownProjectTag.balloon:
                {
                    ev = new TP_EventHandler_Balloon().Init(this);

                    break;
                }

            case TownProjectTag.threePlennysOrders:
                {
                    ev = new TP_EventHandler_Plennys().Init(this);
                    break;
                }
            case TownProjectTag.printyPress:
                {
                    ev = new TP_EventHandler_Printypress().Init(this);
                    break;
                }

            case TownProjectTag.scanSixOoblets:
            case TownProjectTag.scanTwelveOoblets:
                {
                    ev = new TP_EventHandler_ScanXOoblets().Init(this);
                    break;
                }

            case TownProjectTag.legacy_cleanupTrashB:
                {
                    ev = new TP_EventHandler_ReconstitootB().Init(this);
                    break;
                }

            case TownProjectTag.legacy_exportCrateA:
                {
                    ev = new TP_EventHandler_ExportCrateA().Init(this);
                    break;
                }

            case TownProjectTag.legacy_exportCrateB:
                {
                    ev = new TP_EventHandler_ExportCrateB().Init(this);
                    break;
                }

            case TownProjectTag.legacy_exportCrateC:
                {
                    ev = new TP_EventHandler_ExportCrateC().Init(this);
                    break;
                }

            case TownProjectTag.wildlands:
                {
                    ev = new TP_EventHandler_Wilds().Init(this);
                    break;
                }
            case TownProjectTag.reconstitooterNew:
                {
                    ev = new TP_EventHandler_Reconstitoot_New().Init(this);
                    break;
                }
            case TownProjectTag.mossprouts:
                {
                    ev = new TP_EventHandler_Mossprouts().Init(this);
                    break;
                }

            case TownProjectTag.hankerbot:
                {
                    ev = new TP_EventHandler_Hankerbot().Init(this);
                    break;
                }
            case TownProjectTag.giftBasketA:
                {
                    ev = new TP_EventHandler_GiftBasketA().Init(this);
                    break;
                }
            case TownProjectTag.giftBasketB:
                {
                    ev = new TP_EventHandler_GiftBasketB().Init(this);
                    break;
                }
            case TownProjectTag.mamooniaTower:
                {
                    ev = new TP_EventHandler_Mamoonia().Init(this);
                    break;
                }

            case TownProjectTag.level6Wildlands:
                {
                    ev = new TP_EventHandler_WildlandsLvl6().Init(this);
                    break;
                }
            case TownProjectTag.level2Wildlands:
                {
                    ev = new TP_EventHandler_WildlandsLvl2().Init(this);
                    break;
                }
            case TownProjectTag.level10Wildlands:
                {
                    ev = new TP_EventHandler_WildlandsLvl10().Init(this);
                    break;
                }

            default:
                {
                    ev = new TP_EventHandler().Init(this);
                    break;
                }
        }

        return ev;
    }

    public TownProjectStatus Status
    {
        get
        {
            // Available, active and activeSeen are reported as locked while the handler says it is
            // locked. Every other status is returned as stored.
            switch (status)
            {
                case TownProjectStatus.available:
                case TownProjectStatus.active:
                case TownProjectStatus.activeSeen:
                    {
                        if (EV() != null)
                        {
                            if (EV().IsLocked())
                                return TownProjectStatus.locked;

                        }

                        break;
                    }
            }
            return status;
        }
        set
        {
            // Locked is computed by the getter and is never stored, so attempts to set it are
            // logged and ignored.
            if (value == TownProjectStatus.locked)
            {
                Debug.LogError("You can't set the status to locked currently until we refactor things. Locked is dynamic");
                return;
            }

            status = value;
        }
    }

    public InventoryContainer Deposit()
    {
        // The deposit container key is "townProject_" followed by the tag name; ObjectCostMet
        // builds the same key.
        return InventoryManager.I().GetDeposit("townProject_" + id.ToString());
    }

    public bool IsDone()
    {
        return this.Status == TownProjectStatus.done;
    }

    public bool IsDoneOrTimerDone()
    {
        return this.Status == TownProjectStatus.done || this.Status == TownProjectStatus.doneTimer;
    }

    public static TownProjectState Get(TownProjectTag tag, bool fixIfMissing = true)
    {
        // Looks up the slot at the tag's index. If the slot is empty or holds another tag's state
        // and fixIfMissing is set, it resizes the array to one slot per tag and stores a new
        // hidden state there. With fixIfMissing false, the result can be null or a mismatched
        // state.
        var state = HelperMonkey.SafeFetch<TownProjectState>((int)tag, WorldManager.I().townProjects);
        if ((state == null || state.id != tag) && fixIfMissing)
        {
            WorldManager.I().townProjects = HelperMonkey.ResizeArray<TownProjectState>(WorldManager.I().townProjects, Enum.GetNames(typeof(TownProjectTag)).Length);
            state = new TownProjectState();
            state.id = tag;
            state.status = TownProjectStatus.hidden;
            WorldManager.I().townProjects[(int)tag] = state;
        }
        return state;
    }

    /// <summary>
    /// Has no effect on done or doneTimer projects. With onlyIfNotAlready set, it also skips
    /// projects already activeSeen. OnSeen runs before the status changes, so the handler still
    /// sees the old status. Any other status, hidden included, moves straight to activeSeen.
    /// </summary>
    public void MarkAsSeen(bool onlyIfNotAlready = false)
    {
        if (onlyIfNotAlready)
        {
            if (Status == TownProjectStatus.activeSeen)
                return;
        }

        if (this.IsDoneOrTimerDone())
            return;

        EV().OnSeen();
        Status = TownProjectStatus.activeSeen;
    }

    public void BeginQuest()
    {

        // Starts the project's quest template through QuestManager, if the template exists.
        var q = TownProjects.TownProject.Get(this.id).questTemplate;
        if (q == null)
            return;

        QuestManager.I().InitiateQuest(q.npc, q, true);
    }

    public void AbsolutelyDone()
    {
        // Guard makes repeated calls harmless: the statistic, quest completion and triggers run
        // once.
        if (Status == TownProjectStatus.done)
            return;
        this.Status = TownProjectStatus.done;

        Statistics.I().LogAction(ActionType.tinstleTaskCompleted, 1);

        CompleteQuestIfApplicable();
        this.EV().TriggerOtherProjects();
    }

    public void CompleteQuestIfApplicable()
    {
        var quest = GetAssociatedQuest();
        if (quest != null)
        {
            QuestManager.I().CompleteQuest(quest);
        }
    }

    /// <summary>
    /// Returns null when the project has no quest template; otherwise it looks up the live quest by
    /// the template's data.
    /// </summary>
    public QuestStatus GetAssociatedQuest()
    {
        TownProject data = TownProjects.TownProject.Get(id);
        if (data.questTemplate == null) return null;
        return QuestManager.I().GetQuestByData(data.questTemplate.questData);
    }

    public TownProject Data()
    {
        return TownProjects.TownProject.Get(this.id);
    }

    /// <summary>
    /// A done project can never be activated; otherwise both the gummy cost and the item cost must
    /// be met.
    /// </summary>
    public bool CanBeActivated()
    {
        if (Status == TownProjectStatus.done)
            return false;
        return GummiesCostMet() && ObjectCostMet();
    }

    /// <summary>
    /// Because the getter can report locked, a project that is available but locked counts as
    /// begun.
    /// </summary>
    public bool HasBegun()
    {
        return Status != TownProjectStatus.hidden && Status != TownProjectStatus.available;
    }

    public bool IsActive()
    {
        // Locked is excluded, so a locked project is not active even if its stored status is.
        return Status == TownProjectStatus.available || Status == TownProjectStatus.active || Status == TownProjectStatus.activeSeen;
    }

    public bool IsRunning()
    {
        // True for every status except hidden, available and done, so timer-pending, custom and
        // locked projects count as running.
        switch (Status)
        {
            default:
                return true;
            case TownProjectStatus.hidden:
            case TownProjectStatus.available:
            case TownProjectStatus.done:
                {
                    return false;
                }
        }
    }

    public bool IsActiveSeenOrMore()
    {
        // Relies on the declaration order of TownProjectStatus: any status declared after
        // activeSeen also passes.
        return Status >= TownProjectStatus.activeSeen;
    }

    public string CustomStatus()
    {
        // Returns an empty string outside the custom status, so a stale customStatus value is
        // ignored.
        if (Status != TownProjectStatus.custom)
            return "";

        return customStatus;
    }

    public void MakeAvailable()
    {
        if (Status == TownProjectStatus.hidden)
        {
            Status = TownProjectStatus.available;
        }
    }

    /// <summary>
    /// Runs only from hidden or available. The status is set before OnBecomeActive, so handlers
    /// calling MarkAsSeen there move it on to activeSeen.
    /// </summary>
    public void Begin()
    {
        if (!HasBegun())
        {
            Status = TownProjectStatus.active;
            EV().OnBecomeActive();
        }
    }

    private bool GummiesCostMet()
    {
        // A cost of zero or less is always met; otherwise the player's money must be at least the
        // cost.
        var gummiesNeeded = Data().gummiesCost;
        if (gummiesNeeded <= 0)
            return true;

        var current = InventoryManager.I().money;
        if (current < gummiesNeeded)
            return false;

        return true;
    }

    private bool ObjectCostMet()
    {

        var useDeposit = Data().useDeposit;
        InventoryContainer deposit = null;

        if (useDeposit)
        {
            string str = "townProject_" + id.ToString();
            deposit = InventoryManager.I().GetDeposit(str);
        }

        // The deposit container is passed to PlayerHas only when the project data says it uses a
        // deposit, and null is passed otherwise.
        return Data().ItemCost().PlayerHas(useDeposit ? deposit : null);
    }

    public void ConsumeRequirements()
    {
        // Projects that take their cost from the quest consume the quest's fetch items, but only
        // if the quest exists. Other projects consume the item cost. The gummy cost is subtracted
        // either way.
        if (Data().useCostFromQuest)
        {
            var questbit = GetAssociatedQuest();
            if (questbit != null)
                questbit.ConsumeFetchItems();
        }
        else
        {
            Data().ItemCost().Consume();
        }

        InventoryManager.I().money -= Data().gummiesCost;
    }

    public void Refresh()
    {
        EV().Refresh();
    }

    public void BeDone()
    {
        // Timer projects finish one day later at the same tick: done on day 4 at tick 300 gives
        // [5, 300]. Other projects are completed at once, so AbsolutelyDone runs before OnDone.
        if (EV().IsTimerProject())
        {
            Status = TownProjectStatus.doneTimer;
            willBeDoneAt = new int[] { GameManager.I().day + 1, GameManager.I().timeOfDayInTicks };

        }
        else
        {
            AbsolutelyDone();
        }

        // Costs are consumed after the status change, and then the world refresh, OnDone and
        // task-ended notice follow in that order.
        ConsumeRequirements();
        WorldManager.I().TownProjectsRefresh();
        EV().OnDone();
        WorldManager.I().TinstleTaskEnded(id);
    }

    public int NumReq()
    {
        return UnlockLibrary.Get().GetTownProject(id).NumReq();
    }

    public static void TickAll()
    {
        // Ticks every stored state in array order.
        for (int i = 0; i < WorldManager.I().townProjects.Length; i++)
        {

            var p = WorldManager.I().townProjects[i];
            p.Tick();
        }
    }

    /// <summary>
    /// Offsets the current time by 1440 per day, so 2 days gives 2880. Tick then makes the project
    /// available once that time has passed.
    /// </summary>
    public void TriggerInXDays(int days)
    {
        waitingToTrigger = true;
        triggerAt = OobletsTime.Now();
        triggerAt.OffsetBy(60 * 24 * days);
    }

    void Tick()
    {
        if (waitingToTrigger)
        {
            // Only logs here and carries on. MakeAvailable changes nothing unless the status is
            // hidden, but the wait is still cleared.
            if (Status != TownProjectStatus.hidden)
            {
                Debug.Log("error here!");
            }

            if (triggerAt.HasPassed())
            {
                MakeAvailable();
                waitingToTrigger = false;
                triggerAt = null;
            }
        }

        // OnTimerDone is called on every Tick while the status stays doneTimer after the due time.
        // The dance barn and balloon handlers stop this by changing the status.
        if (Status == TownProjectStatus.doneTimer)
        {
            var when = new OobletsTime(willBeDoneAt[0], willBeDoneAt[1]);
            if (when.HasPassedOrNow())
            {
                EV().OnTimerDone();
            }
        }
    }

    /// <summary>
    /// Save hands this object to TownProjectState_Save.
    /// </summary>
    public int savedIndex { get; set; }
    public bool isSaved { get; set; }
    public void Save()
    {
        new TownProjectState_Save().Save(this);
    }
}
