/*
 * Defines a battle move asset: card and display settings, up to two levels of actions, and the
 * static code that applies those actions in battle. ApplyMove picks actions from the move's level
 * according to actionMode and passes each one to ApplyMoveDoToTargets. That method resolves the
 * ApplyTo setting into a team or into single ooblets, then dispatches to ApplyMoveDo_Team or
 * ApplyMoveDo_Ooblet. Those in turn add, end or clone BattleEffect entries through the helpers at
 * the end of the class. Action strength comes from GetMoveActionPower, which adds team hype to
 * point actions and scales the result by a multi-turn effect held in a static field. The
 * description methods fill placeholders in level text with those same powers and durations,
 * wrapped in colored rich text.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleMove_New : ReferenceableObject
{
    #region Vars
    public CardType cardType;
    public string visualName;
    public Texture2D graphic;
    public ColorType color;
    public Color customColor;
    public int template;
    public TargetType targetType;
    public ParticipantType participantType;
    public BattleMoveActionMode actionMode;
    public int levels = 1;


    public StandNearType standNearType;
    public float standNearDistance;
    /// <summary>
    /// Base turn count for which the move keeps the performer busy. OccupiesOobletForTurns and the
    /// doActionsAfter branch of ApplyMove both add the team's additionalTurnCount to it.
    /// </summary>
    public int occupiesOobletForTurns;

    /// <summary>
    /// GetLvl maps index 0 here. RichTextForAction reads this level's actions to color descriptions
    /// of either level.
    /// </summary>
    public BattleMoveLevel lvl1;
    public BattleMoveLevel lvl2;

    public BattleCardTooltip tooltip;

    public BattleMoveAnimationQueue performerAnimation;
    public BattleParticles performer_particles;

    public TargetAnimationOn targetAnimationOn;
    
    public BattleMoveAnimationQueue targetAnimation;
    public BattleParticles target_particles;

    public int bounceIndex;

    public AudioSequence audio;

    public bool hasBeenSkinned;
    #endregion


    public float moveDuration = 0.1f;

    #region cool shit
    [System.Serializable]
    public class BattleMoveLevel
    {
        /// <summary>
        /// An action's index in this array is the number used in its description placeholders, such
        /// as [0], [+0] or *0*.
        /// </summary>
        public BattleMoveAction[] actions;
        public int ap;

        /// <summary>
        /// GetDescription fills in the placeholders in this text. If the text is exactly "inherit
        /// from level 1", lvl1's text is used instead.
        /// </summary>
        public string description;
    }

    [System.Serializable]
    public class BattleMoveAction
    {
        public BattleMoveDo moveAction;
        /// <summary>
        /// Base power passed to GetMoveActionPower. For hype and fluster applied to a team, it is
        /// instead the number of effect stacks added.
        /// </summary>
        public int value;
        public int duration;
        public ApplyTo applyTo;
        public Condition condition;
        /// <summary>
        /// ApplyMoveDoToTargets resolves these values; legacy_everyoneInMatch and
        /// legacy_allAlliesOfPerformer do nothing there.
        /// </summary>
        public enum ApplyTo
        {
            ownTeam,
            opponentTeam,
            finalTarget,
            alliesIndividually,
            randomIndividual,
            randomAlly,
            justPerformer,
            randomOpponent,
            legacy_everyoneInMatch,
            legacy_allAlliesOfPerformer,
            opponentsIndividually,
            twoRandomOpponents,
        }

        public enum Condition
        {
            none,
            targetIsHyped
        }

        public Color GetColor()
        {
            if (moveAction == BattleMoveDo.hype)
                return BattleLibrary.Get().strengthColor;

            return BattleLibrary.Get().fallbackColor;
        }

        public int GetPower(BattleTeam team)
        {
            return GetMoveActionPower(moveAction, team, value);
        }

        /// <summary>
        /// Only earnPoints, earnPointsPerParticipant, stealPoints and losePoints are changed by
        /// hype. Example: earnPoints with base 3 on a team whose GetHypeAmount is 2 gives 5.
        /// </summary>
        public static int GetMoveActionPower(BattleMoveDo action, BattleTeam team, int baseVal)
        {
            bool applyFluster = false;
            bool negative = false;
            switch (action)
            {
                case BattleMoveDo.earnPoints:
                case BattleMoveDo.earnPointsPerParticipant:
                case BattleMoveDo.stealPoints:
                    applyFluster = true;
                    break;

                case BattleMoveDo.losePoints:
                    negative = true;
                    applyFluster = true;
                    break;
            }

            // Every other action, and any call without a team (such as a description built with no
            // move in battle), returns the base value unchanged.
            if (!applyFluster || team == null)
                return baseVal;

            int fluster = team.GetHypeAmount();
            if (negative)
                fluster = -fluster;

            // The total is clamped at zero. For example, losePoints with base 3 and hype 5 gives 3
            // - 5 = -2, which is returned as 0.
            int tot = baseVal + fluster < 0 ? 0 : baseVal + fluster;

            // The static field keeps whatever the last ApplyMoveDoToTargets call stored, so
            // descriptions built later see it too. When the field is null or its multiplier is
            // exactly 1, no scaling is done.
            if (currentMultiTurnMoveBeingApplied == null || currentMultiTurnMoveBeingApplied.multiplier == 1)
                return tot;

            // Example: a total of 4 with a multiplier of 1.5 gives 6.
            return Mathf.RoundToInt(tot * currentMultiTurnMoveBeingApplied.multiplier);
        }
    }


    [System.Serializable]
    public class MoveDevelopmentState
    {
        public bool cardImageIsDone;
        public bool doesSeemToBeUsed;
    }

    #endregion

    #region enums
    public enum CardType
    {
        generic,
        signature,
        oneTimeUseGeneric
    }
    public enum ColorType
    {
        damage,
        heal,
        poison,
        strength,
        custom
    }
    public enum ParticipantType
    {
        solo,
        group
    }
    /// <summary>
    /// IsTargeting treats only moot as a move without a target.
    /// </summary>
    public enum TargetType
    {
        moot,
        anyOpponent,
        anyAlly,
        anyAlly_notOwner,
        anyAlly_stunned,
        anyBusyAlly,
        anyBusyOpponent,
        emptyd,
        emptye,
        legacy_entireAlliedTeam,
        legacy_self,
        legacy_notApplicable,
        empty2,
        legacy_entireEnemyTeam,
        empty,
    }
    /// <summary>
    /// RequiresStandNear is true for every value except none.
    /// </summary>
    public enum StandNearType
    {
        none,
        near,
        infront,
        centerOfRing,
        justForward
    }
    public enum TargetAnimationOn
    {
        target, enemyTeam, ownTeam
    }
    public enum BattleCardTooltip
    {
        none,
        explainHype,
        explainFluster,
        explainBeats,
        explainOTUG,

        other1,
        other2,
        other3
    }

    /// <summary>
    /// The first twelve members have explicit numbers and the rest follow on from 11 in order.
    /// RichTextForAction uses these numbers as indexes into BattleLibrary's richTexts, so inserting
    /// or reordering members changes which template each action gets.
    /// </summary>
    public enum BattleMoveDo
    {
        decreaseTurnCount_permanently = 0,
        earnPoints = 1,
        hype = 2,
        joinBusy = 3,
        earnPointsPerParticipant = 4,
        removeAllBuffs = 5,
        randomizeMoveCostsThisTurn=6,
        addTrepidation=7,
        stun = 8,
        addToHand=9,
        addToHandCostsZero=10,
        shieldFromFluster=11,
        slowBusy,
        makeOobletBigger,
        unused1,
        stealPoints,
        rerollMoves_currentlyBroken,
        getExtraBeatsNextTurn,
        getExtraCardsNextTurn,
        removeTrepidation,
        fluster,
        chanceToStun,
        removeStun,
        gainBeats,
        discardRandomMove,
        shieldFromStun,
        increaseTurnCount_permanently,
        cancelMultiturnMove,
        removeHype,
        removeFluster,
        speedBusy,
        unused6,
        transferFluster,
        transferLingeringDoubt,
        transferStun,
        removeLingeringDoubt,
        replaceAllCardsInHand,
        nextMovePlayedTwice,
        busy,
        stealSignatureMove,
        extraPointPerMovePlayed,
        increaseOpponentsBeatCost_permanently,
        allMovesCostXThisTurn,
        itemGet_basicItem,
        increaseBeatCost_nextTurn,
        decreaseHandSize_permanently,
        multiplyBusy,
        itemGet_cropSeed,
        itemGet_betterCropSeed,
        decreaseBeatCost_thisTurn,
        losePoints,
        fewerBeats_permanent,
        getFewerBeatsNextTurn,
        itemGet_gember
    }
    /// <summary>
    /// ApplyMove reads this: doAllActions runs every action of the level, fiftyfifty runs action 0
    /// or 1, and doActionsAfter only makes the performer busy.
    /// </summary>
    public enum BattleMoveActionMode
    {
        doAllActions,
        fiftyfifty,
        doActionsAfter,
    }
    #endregion

    #region functionality

    public bool Friendly()
    {
        Debug.LogError("figure this out");
        return false;

    }
    public BattleMoveAnimationQueue TargetAnimation()
    {
        return targetAnimation;
    }
    public int PepAmount(int moveLevel = 0)
    {
        return PepAmount(GetLvl(moveLevel));
    }
    /// <summary>
    /// Adds up the raw values of the earnPoints actions only, with no hype added. Actions of
    /// earnPoints 2, hype 1 and earnPoints 3 give 5. The level must not be null.
    /// </summary>
    public int PepAmount(BattleMoveLevel lvl)
    {
        int pw = 0;
        for (int i = 0; i < lvl.actions.Length; i++)
        {
            if (lvl.actions[i].moveAction != BattleMoveDo.earnPoints)    
                continue;

            pw += lvl.actions[i].value;
        }
        return pw;
    }

    /// <summary>
    /// Maps 0 to lvl1 and 1 to lvl2 and returns null for any other index. The description and pep
    /// methods that call this expect 0 or 1.
    /// </summary>
    public BattleMoveLevel GetLvl(int lvl)
    {
        switch (lvl)
        {
            case 0:
                return lvl1;

            case 1:
                return lvl2;

            default:
                return null;
        }
    }


    public bool IsTargeting()
    {
        return targetType != TargetType.moot;
    }

    public bool IsMultiTarget()
    {
        return false;
    }

    #region description stuff

    /// <summary>
    /// Chooses the text, then fills in action values, per-action turn counts and the busy duration,
    /// in that order. Values still come from lvl even when the text is inherited from level 1.
    /// </summary>
    public string GetDescription(MoveInBattle moveInBattle, BattleMoveLevel lvl)
    {
        string str = "null";

        str = lvl.description;

        if(str == "inherit from level 1")
        {
            str = lvl1.description;
        }

        // With no move in battle the team is null, so point values show their base numbers without
        // hype.
        str = ReplaceValues(str, moveInBattle == null ? null : moveInBattle.GetBattleTeam(false), lvl);

        str = ReplaceTurns(str, lvl);
        str = ReplaceDuration(str, moveInBattle);

        return str;
    }

    public string GetDescription(MoveInBattle moveInBattle = null, int moveLevel = 0)
    {
        return GetDescription(moveInBattle, GetLvl(moveLevel));
    }


    /// <summary>
    /// Replaces each *i* with the duration of action i, put into the shared rich-text template. For
    /// example, *0* on an action with duration 2 becomes the template with "!" replaced by 2.
    /// </summary>
    public string ReplaceTurns(string src, BattleMoveLevel lvl)
    {
        string r = src;
        for (int i = 0; i < lvl.actions.Length; i++)
        {
            Color turnsColor = BattleLibrary.Get().turnsColor;

            string cultR = GetRichTextForTurns(turnsColor);
            cultR = cultR.Replace("!", lvl.actions[i].duration.ToString());
            r = r.Replace("*" + i.ToString() + "*", cultR);

        }
        return r;
    }
    /// <summary>
    /// Returns "err" for a null level. Otherwise each action i fills four placeholders with its
    /// power, as computed by GetMoveActionPower for the given team.
    /// </summary>
    public string ReplaceValues(string src, BattleTeam team, BattleMoveLevel lvl)
    {
        string r = src;

        if(lvl == null)
        {
            return "err";
        }

        for (int i = 0; i < lvl.actions.Length; i++)
        {
            int baseV = lvl.actions[i].GetPower(team);

            string construct = baseV.ToString();
            string constructWithOperator = "+" + baseV.ToString();
            string constructWithNegative = "-" + baseV.ToString();
            string constructAsPercent = baseV.ToString() + "%";

            // With a power of 3, [0] becomes 3, [+0] becomes +3, [-0] becomes -3 and [0%] becomes
            // 3%, each inside that action's rich-text template.
            construct = RichTextForAction(i).Replace("!", construct);
            constructWithOperator = RichTextForAction(i).Replace("!", constructWithOperator);
            constructWithNegative = RichTextForAction(i).Replace("!", constructWithNegative);
            constructAsPercent = RichTextForAction(i).Replace("!", constructAsPercent);

            r = r.Replace("[" + i.ToString() + "]", construct);
            r = r.Replace("[-" + i.ToString() + "]", constructWithNegative);
            r = r.Replace("[+" + i.ToString() + "]", constructWithOperator);
            r = r.Replace("[" + i.ToString() + "%]", constructAsPercent);


        }
        return r;
    }

    public bool IsSignature()
    {
        return cardType == CardType.signature;
    }
    /// <summary>
    /// A base of zero stays zero whatever the team bonus. Otherwise the performer team's
    /// additionalTurnCount is added: a base of 2 with a bonus of 1 gives 3.
    /// </summary>
    public int OccupiesOobletForTurns(MoveInBattle mv)
    {
        if (occupiesOobletForTurns == 0)
            return 0;

        return occupiesOobletForTurns + (mv == null ? 0 :  mv.GetBattleTeam(false).additionalTurnCount);
    }
    /// <summary>
    /// Replaces every "**" with the busy duration from OccupiesOobletForTurns, colored with
    /// occupiesColor.
    /// </summary>
    public string ReplaceDuration(string src, MoveInBattle mv)
    {
        string r = src;

        int asInt = OccupiesOobletForTurns(mv);


        string asString = asInt.ToString();

        Color durationCol = BattleLibrary.Get().occupiesColor;

        asString = RichTextForDuration(durationCol).Replace("!", asString);


        return r.Replace("**", asString);
    }
    /// <summary>
    /// Takes the template at richTexts index equal to the action's BattleMoveDo number and puts the
    /// hex color in place of CULLER. Hype actions get strengthColor and all others get
    /// fallbackColor. The "!" in the template is left for the caller to fill.
    /// </summary>
    public string RichTextForAction(int index)
    {
        Color c = lvl1.actions[index].GetColor();

        BattleMoveDo action = lvl1.actions[index].moveAction;


        return BattleLibrary.Get().richTexts[(int)action].Replace("CULLER", RainbowText.ColorToHex(c));
    }

    /// <summary>
    /// GetRichTextForTurns and RichTextForDuration fill the same richText template and differ only
    /// in the color passed in.
    /// </summary>
    public string GetRichTextForTurns(Color c)
    {
        return BattleLibrary.Get().richText.Replace("CULLER", RainbowText.ColorToHex(c));
    }
    public string RichTextForDuration(Color c)
    {
        return BattleLibrary.Get().richText.Replace("CULLER", RainbowText.ColorToHex(c));
    }
    #endregion

    public bool RequiresStandNear()
    {
        return standNearType != StandNearType.none;
    }
    public Color GetMoveColor()
    {
        if (color == ColorType.custom)
            return customColor;

        if (color == ColorType.damage)
            return BattleLibrary.Get().hurtColor;
        if (color == ColorType.heal)
            return BattleLibrary.Get().healColor;
        if (color == ColorType.poison)
            return BattleLibrary.Get().poisonColor;
        if (color == ColorType.strength)
            return BattleLibrary.Get().strengthColor;

        return Color.grey;
    }

    /// <summary>
    /// Wraps visualName in a color tag built from GetMoveColor, so the name shows in the move's
    /// color type or its custom color.
    /// </summary>
    public string RichTextMoveName()
    {
        return "<color=[color]>[movename]</color>".Replace("[color]", RainbowText.ColorToHex(GetMoveColor()))
            .Replace("[movename]", visualName);

    }
    #endregion
    #region application







    public class MoveEndValue
    {
        public string msg;
        public int ego;

        public MoveEndValue(string m, int p)
        {
            ego = p;
            msg = m;
        }
    }



    /// <summary>
    /// Applies this move's actionMode to the actions of the level chosen in src. It then pays any
    /// per-move point bonus the performer's team had for this turn.
    /// </summary>
    public void ApplyMove(MoveInBattle src)
    {
        // The bonus is read before any action runs, so an extraPointPerMovePlayed added by this
        // same move does not pay out for it.
        int pepBonus = src.GetBattleTeam(false).GetModificationCount_Turn(BattleTeam.Modification.additionalPointsPerMovePlayed, BattleHandler.I().currentTurnID);
        
        

        BattleMoveLevel lvl = src.move.GetLvl(src.level);

        if (actionMode == BattleMoveActionMode.doAllActions)
        {
            for (int i = 0; i < lvl.actions.Length; i++)
            {
                ApplyMoveDoToTargets(lvl.actions[i], src);
            }
        }
        // Picks action 0 or 1 at even odds, so the level needs at least two actions.
        if (actionMode == BattleMoveActionMode.fiftyfifty)
        {
            ApplyMoveDoToTargets(lvl.actions[HelperMonkey.PercentBasedChance(50f, 100f) ? 0 : 1], src);
        }
        // No level actions run here. The performer gets a busy effect built on the spot, lasting
        // the base occupiesOobletForTurns plus the team's additionalTurnCount.
        if(actionMode == BattleMoveActionMode.doActionsAfter)
        {
            BattleMoveAction add = new BattleMoveAction()
            {
                applyTo = BattleMoveAction.ApplyTo.justPerformer,
                moveAction = BattleMoveDo.busy
            };
            // Unlike OccupiesOobletForTurns, this adds the team bonus even when the base is zero:
            // a base of 0 with a bonus of 1 gives a busy effect of 1.
            int occupiedTime = src.move.occupiesOobletForTurns + src.GetBattleTeam(false).additionalTurnCount;


            add.duration = occupiedTime;

            ApplyMoveDoToTargets(add, src);
        }

        if (pepBonus >= 1)
        {
            src.GetBattleTeam(false).AddPointNow(pepBonus);
        }
        
    }

    /// <summary>
    /// Set on every ApplyMoveDoToTargets call and read by GetMoveActionPower. Calls from ApplyMove
    /// pass nothing, which resets it to null.
    /// </summary>
    private static BattleEffect currentMultiTurnMoveBeingApplied = null;
    /// <summary>
    /// Stores the multi-turn source for power scaling, then resolves applyTo into a team or into
    /// ooblets. Team targets go to ApplyMoveDo_Team and single ooblets go to ApplyMoveDo_Ooblet.
    /// </summary>
    public static void ApplyMoveDoToTargets(BattleMoveAction action, MoveInBattle src, BattleEffect comingFromMultiturnMove = null)
    {
        currentMultiTurnMoveBeingApplied = comingFromMultiturnMove;
        List<BattleOoblet> targets = null;
        switch (action.applyTo)
        {
            case BattleMoveAction.ApplyTo.ownTeam:
                ApplyMoveDo_Team(action, src.GetBattleTeam(false), src);
                break;

            case BattleMoveAction.ApplyTo.opponentTeam:
                ApplyMoveDo_Team(action, src.GetBattleTeam(true), src);
                break;

            case BattleMoveAction.ApplyTo.finalTarget:
                ApplyMoveDo_Ooblet(action, src.finalTarget, src);

                break;
            case BattleMoveAction.ApplyTo.justPerformer:
                ApplyMoveDo_Ooblet(action, src.owner, src);
                break;

            case BattleMoveAction.ApplyTo.opponentsIndividually:
                // Every living opponent gets the action in turn. Each one passes through its own
                // condition check in ApplyMoveDo_Ooblet.
                targets = src.GetBattleTeam(true).LivingMembers(false);
                for (int l = 0; l < targets.Count; l++)
                {
                    ApplyMoveDo_Ooblet(action, targets[l], src);
                }
                break;

            case BattleMoveAction.ApplyTo.alliesIndividually:
                targets = src.GetBattleTeam(false).LivingMembers(false);
                for(int l = 0; l < targets.Count; l++)
                {
                    ApplyMoveDo_Ooblet(action, targets[l], src);
                }
                break;

            case BattleMoveAction.ApplyTo.randomIndividual:
                // The pool is every living ooblet in the battle, from both teams.
                targets = BattleHandler.I().AllLivingOoblets();

                // Random.Range with ints excludes the upper bound, so any index in the list can be
                // chosen. The list needs at least one member.
                BattleOoblet random = targets[Random.Range(0, targets.Count)];
                ApplyMoveDo_Ooblet(action, random, src);
                break;


            case BattleMoveAction.ApplyTo.randomAlly:
                targets = src.GetBattleTeam(false).LivingMembers(false);

                BattleOoblet randomombr = targets[Random.Range(0, targets.Count)];
                ApplyMoveDo_Ooblet(action, randomombr, src);
                break;

            case BattleMoveAction.ApplyTo.randomOpponent:
                targets = src.GetBattleTeam(true).LivingMembers(false);

                BattleOoblet randomopp = targets[Random.Range(0, targets.Count)];
                ApplyMoveDo_Ooblet(action, randomopp, src);
                break;

            case BattleMoveAction.ApplyTo.twoRandomOpponents:

                targets = src.GetBattleTeam(true).LivingMembers(false);

                // The list is shuffled, then the first two entries are taken. SafeFetch_List gives
                // null past the end, so with only one opponent a single application happens, and
                // with none no application happens.
                HelperMonkey.RandomizeList<BattleOoblet>(targets);

                BattleOoblet r0 = HelperMonkey.SafeFetch_List<BattleOoblet>(0, targets);
                BattleOoblet r1 = HelperMonkey.SafeFetch_List<BattleOoblet>(1, targets);

                if (r0 != null)
                {
                     ApplyMoveDo_Ooblet(action, r0, src);
                }

                if (r1 != null)
                {
                     ApplyMoveDo_Ooblet(action, r1, src);
                }

                break;
            case BattleMoveAction.ApplyTo.legacy_everyoneInMatch:
            case BattleMoveAction.ApplyTo.legacy_allAlliesOfPerformer:
                break;
        }
    }
    /// <summary>
    /// Only targetIsHyped can fail, when the target is not hyped; none and any other value pass.
    /// </summary>
    private static bool ConditionIsMet(BattleMoveAction.Condition condition, BattleOoblet target)
    {
        switch (condition)
        {
            case BattleMoveAction.Condition.targetIsHyped:
                if (!target.IsHyped())
                    return false;
                break;
        }

        return true;
    }

    /// <summary>
    /// Power comes from the team receiving the action, so hype bonuses follow that team. The return
    /// value is false when a fluster stack was blocked by a shield, but ApplyMoveDoToTargets does
    /// not read it.
    /// </summary>
    private static bool ApplyMoveDo_Team(BattleMoveAction action, BattleTeam team, MoveInBattle move)
    {
        int p = action.GetPower(team);
        bool success = true;
        // True when team is not the performer's own team; it is passed on to
        // AddModification_NextTurn.
        bool sameTeam = !(move.GetBattleTeam(false) == team);

        switch (action.moveAction)
        {
            case BattleMoveDo.earnPoints:
                team.AddPointNow(p);
                break;
            case BattleMoveDo.losePoints:
                team.DepletePointsNow(p);
                break;
            case BattleMoveDo.stealPoints:
                // The opponent's points cap the amount taken. Stealing 5 from a team holding 3
                // moves 3 points.
                BattleTeam opp = team == BattleTeam.Get(0) ? BattleTeam.Get(1) : BattleTeam.Get(0);

                int stealAmount = Mathf.Clamp(p, 0, opp.teamPoints);

                team.AddPointNow(stealAmount);
                opp.DepletePointsNow(stealAmount);
                break;
            case BattleMoveDo.earnPointsPerParticipant:
                // Adds the power once for each participant: two participants at power 3 give 6,
                // and none give nothing.
                for (int i = 0; i < move.participants.Count; i++)
                {
                    team.AddPointNow(p);
                }
                break;
            case BattleMoveDo.shieldFromFluster:
            case BattleMoveDo.shieldFromStun:
                TryToAddEffect_ToTeam(action.duration, action.moveAction, team, move);
                break;

            case BattleMoveDo.makeOobletBigger:
                MakeOobletBigger(team);
                break;
            case BattleMoveDo.hype:
            case BattleMoveDo.fluster:

                // Adds one stack for each point of the raw value, each lasting the action's
                // duration. Only fluster can be blocked, by shieldFromFluster.
                for (int i = 0; i < action.value; i++)
                {
                    if (!TryToAddEffect_ToTeam(action.duration, action.moveAction, team, move))
                    {
                        success = false;
                    }
                
                }
                break;
            case BattleMoveDo.removeFluster:
                team.RemoveEffectsOfType(BattleMoveDo.fluster);
                break;
            case BattleMoveDo.removeHype:
                team.RemoveEffectsOfType(BattleMoveDo.hype);
                break;
            case BattleMoveDo.removeStun:
                Debug.LogError("stun is not applied to team, it is applied to the individual. If you are trying to remove " +
                    "stun from every individual in the team you should use 'allies individually' instead of 'own team' as target");
                break;
            case BattleMoveDo.gainBeats:
                team.AddBeatNow(p);
                break;
            case BattleMoveDo.addToHand:
                team.AddToHand(p, false);
                break; 

            case BattleMoveDo.stealSignatureMove:
                BattleTeam op = team == BattleTeam.Get(0) ? BattleTeam.Get(1) : BattleTeam.Get(0);
                team.StealSignatureMove(op, move.owner);
                break;

            case BattleMoveDo.extraPointPerMovePlayed:
                team.AddModification_ThisTurn(BattleTeam.Modification.additionalPointsPerMovePlayed, p);
                break;

            case BattleMoveDo.nextMovePlayedTwice:
                team.AddModification_NextMove(BattleTeam.Modification.movePlayedTwice, p);
                break;

            case BattleMoveDo.increaseOpponentsBeatCost_permanently:
                // This always affects the performer's opposing team, whatever team the action was
                // aimed at.
                move.GetBattleTeam(true).additionalBeatCost += p;
                break;

            case BattleMoveDo.decreaseBeatCost_thisTurn:
                team.AllMovesCostAdditionalXThisTurn(-p);
                break;
            case BattleMoveDo.increaseBeatCost_nextTurn:
                team.AllMovesCostAdditionalXNextTurn(p);
                break;
            case BattleMoveDo.allMovesCostXThisTurn:
                team.AllMovesCostXThisTurn(p);
                break;
            case BattleMoveDo.addTrepidation:
                // Adds p copies of the library's trepidation move to the team deck.
                for (int i = 0; i < p; i++)
                {
                    team.AddToDeck(BattleLibrary.Get().trepidationMove);
                }
                    
                break;
            case BattleMoveDo.removeTrepidation:
                team.ClearTrepidation(team.amPlayerTeam);
                break;

            case BattleMoveDo.discardRandomMove:
                // Any team other than team 0 is mapped to id 1.
                int teamID = team == BattleTeam.Get(0) ? 0 : 1;
                BattleHandler.I().DiscardRandomCard(teamID, p);
                break;
            case BattleMoveDo.getExtraBeatsNextTurn:
                team.AddModification_NextTurn(BattleTeam.Modification.additionalBeats, p, sameTeam);
                break;

            case BattleMoveDo.getFewerBeatsNextTurn:
                // Uses the same modification as getExtraBeatsNextTurn, with the power negated.
                team.AddModification_NextTurn(BattleTeam.Modification.additionalBeats, -p, sameTeam);
                break;

            case BattleMoveDo.decreaseHandSize_permanently:
                team.additionalHandSize -= p;
                break;
            case BattleMoveDo.fewerBeats_permanent:
                team.additionalBeats -= p;
                break;
            case BattleMoveDo.decreaseTurnCount_permanently:
                team.additionalTurnCount -= p;
                break;
            case BattleMoveDo.increaseTurnCount_permanently:
                team.additionalTurnCount += p;
                break;

            case BattleMoveDo.itemGet_basicItem:
            case BattleMoveDo.itemGet_cropSeed:
            case BattleMoveDo.itemGet_betterCropSeed:
                // The basic and seed item actions pass a fixed 100, while gember passes the
                // computed power.
                team.ItemGet(move.owner, action.moveAction, 100f);
                break;

            case BattleMoveDo.itemGet_gember:
                team.ItemGet(move.owner, action.moveAction, p);
                break;
        }

        return success;
    }

    /// <summary>
    /// Scales each living member with 2. LivingMembers is fetched again on every pass of the loop.
    /// </summary>
    private static void MakeOobletBigger(BattleTeam team)
    {
        for (int i = 0; i < team.LivingMembers().Count; i++)
        {
            team.LivingMembers()[i].ScaleToAppropriateSize(2f);
        }
    }

    /// <summary>
    /// Skips the whole action when the condition fails. Power comes from the performer's team, not
    /// from the target's team.
    /// </summary>
    private static void ApplyMoveDo_Ooblet(BattleMoveAction moveAction, BattleOoblet target, MoveInBattle src)
    {
        if (!ConditionIsMet(moveAction.condition, target))
        {
            return;
        }

        int p = moveAction.GetPower(src.GetBattleTeam(false));

        switch (moveAction.moveAction)
        {
            case BattleMoveDo.stun:
                // Stun and busy on an ooblet of another team last one turn longer than the
                // action's duration: duration 2 lands as 3.
                if (target.team == src.team)
                    TryToAddEffect(moveAction.duration, moveAction.moveAction, target, src);
                else 
                    TryToAddEffect(moveAction.duration + 1, moveAction.moveAction, target, src);
                break;
            case BattleMoveDo.busy:
                if(target.team == src.team)
                    TryToAddEffect(moveAction.duration, moveAction.moveAction, target, src);
                else
                    TryToAddEffect(moveAction.duration + 1, moveAction.moveAction, target, src);
                break;
            case BattleMoveDo.removeStun:
                RemoveEffectsOfType(target, BattleMoveDo.stun);
                      break;

            case BattleMoveDo.joinBusy:
                // Clones the target's busy effect onto the performer, linking the performer into
                // the same multi-turn move.
                AddEffect_AsClone(target.GetEffectOfType(BattleMoveDo.busy), src.owner);
                break;

            case BattleMoveDo.multiplyBusy:
                // Turns the power into a multiplier on the target's busy effect: 50 becomes (50 +
                // 100) / 100 = 1.5.
                float multi = (p * 1f);
                multi += 100;
                multi /= 100;
                target.GetEffectOfType(BattleMoveDo.busy).multiplier = multi;
                break;

            case BattleMoveDo.speedBusy:
                // speedBusy moves the busy effect's turns by -p and slowBusy by +p. Effects are
                // then refreshed on the target and on the performer.
                target.GetEffectOfType(BattleMoveDo.busy).OffsetTurns(-p);
                target.RefreshEffects();
                src.owner.RefreshEffects();
                break;

            case BattleMoveDo.slowBusy:
                target.GetEffectOfType(BattleMoveDo.busy).OffsetTurns(p);
                target.RefreshEffects();
                src.owner.RefreshEffects();
                break;

            case BattleMoveDo.cancelMultiturnMove:
                // Cancelling a multi-turn move ends every busy effect on the target.
                RemoveEffectsOfType(target, BattleMoveDo.busy);
                break;
        }
    }

    /// <summary>
    /// Every matching effect is added again to the receiver with its remaining Turns(), with no
    /// source, and is ended on the giver. A transferred stun still checks the receiver team's stun
    /// shield and clears the receiver's busy effects.
    /// </summary>
    public void TransferEffectsOfType(BattleOoblet from, BattleOoblet to, BattleMoveDo effect)
    {
        // Giving effects to the same ooblet would add new copies and end the old ones, so it
        // returns at once.
        if (from == to)
            return;

        List<BattleEffect> copy = HelperMonkey.ArrayToList(from.effects);
        foreach (BattleEffect e in copy)
        {
            if (e.type == effect)
            {
                TryToAddEffect(e.Turns(), e.type, to, null);
                e.End(from);
            }
        }
    }

    private static void RemoveEffectsOfType(BattleOoblet target, BattleMoveDo effect)
    {
        if (target.effects == null || target.effects.Length == 0)
            return;

        // Loops over a list built from the array rather than the array itself, and calls End on
        // each effect of the given type.
        List<BattleEffect> copy = HelperMonkey.ArrayToList(target.effects);
        foreach(BattleEffect e in copy)
        {
            if(e.type == effect)
                e.End(target);
        }

    }

    /// <summary>
    /// Only fluster is checked for a shield, against the team's shieldFromFluster effect. When the
    /// effect is added, the source move is stored on it.
    /// </summary>
    public static bool TryToAddEffect_ToTeam(int turns, BattleMoveDo type, BattleTeam team, MoveInBattle src)
    {
        bool shielded = false;

        if (type == BattleMoveDo.fluster && team.GetEffectOfType(BattleMoveDo.shieldFromFluster) != null)
        {
            shielded = true;
        }

        if (shielded)
        {
            return false;
        }

        team.AddEffect(turns, type).src = src;
        return true;
    }

    /// <summary>
    /// A stun is blocked when the target's team has shieldFromStun. Other types are always added.
    /// </summary>
    public static void TryToAddEffect(int turns, BattleMoveDo type, BattleOoblet target, MoveInBattle src)
    {
        bool shielded = false;

        if(type == BattleMoveDo.stun && BattleTeam.Get(target.team).GetEffectOfType(BattleMoveDo.shieldFromStun) != null)
        {
            shielded = true;
        }

        if (shielded)
        {
            return;
        }

        AddEffect(turns, type, target).src = src;

        // A stun that lands ends the target's busy effects, cancelling any multi-turn move it was
        // part of.
        if(type == BattleMoveDo.stun)
        {
            RemoveEffectsOfType(target, BattleMoveDo.busy);
        }
    }

    /// <summary>
    /// Joins a multi-turn effect: to is added as a participant of the original effect and gets a
    /// copy that points back to it. A null effect logs an error and adds nothing.
    /// </summary>
    public static void AddEffect_AsClone(BattleEffect effect, BattleOoblet to)
    {
        if (to.effects == null)
            to.effects = new BattleEffect[0];

        if (effect == null)
        {
            Debug.LogError("no effect to join...");
            return;
        }

        // Clones are redirected to their original, so every copy links straight to the root
        // effect. If B holds a clone of A's busy and C joins through B, C is recorded on A's
        // effect.
        if (effect.isCloneOf != null)
        {
            AddEffect_AsClone(effect.isCloneOf, to);
            return;
        }

        if (effect.additionalParticipants == null)
            effect.additionalParticipants = new List<BattleOoblet>();

        effect.additionalParticipants.Add(to);
        // The JsonUtility round trip makes a separate object from the effect's serialized fields.
        // isCloneOf is set afterwards.
        BattleEffect cpy = JsonUtility.FromJson<BattleEffect>(JsonUtility.ToJson(effect));
        cpy.isCloneOf = effect;
        to.effects = HelperMonkey.NewPushToArray<BattleEffect>(to.effects, cpy);
        to.RefreshEffects();
    }

    /// <summary>
    /// Appends a new effect of the given type and length, then refreshes the target. The effect is
    /// returned so callers can set its src.
    /// </summary>
    public static BattleEffect AddEffect(int turns, BattleMoveDo type, BattleOoblet target)
    {
        if (target.effects == null)
            target.effects = new BattleEffect[0];

        BattleEffect eff = new BattleEffect();

        eff.type = type;
        eff.turns = turns;

        target.effects = HelperMonkey.NewPushToArray<BattleEffect>(target.effects, eff);
        target.RefreshEffects();

        return eff;
    }

    #endregion

    /// <summary>
    /// A clip list with per-clip speeds, nested in its own types apart from
    /// BattleMoveAnimationQueue's clip type.
    /// </summary>
    [System.Serializable]
    public class AnimationQueue
    {
        public AnimationQueueClip[] clips;

        [System.Serializable]
        public class AnimationQueueClip
        {
            public AnimationClip clip;
            public float speed;
        }
    }

    public MoveDevelopmentState devState;


    public string todoozieNotes;
    public string todoozieNotes_art;
}
