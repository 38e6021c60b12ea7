using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//this class helps hold together all the information about the movesets, and all the battle stats of a complete team
[Serializable]
public class BattleTeam 
{
    //oobelettes
    public BattleOoblet[] ooblets;
    public List<MoveInBattle> hand;

    //deck management stuff
    public List<MoveInBattle> deck;
    public int beats;
    public int teamPoints;

    
    public int movesPerformed;
    
    //additional beatCost choose integers
    public int additionalBeatCost;

    public int additionalHandSize;
    public int additionalTurnCount;
    public int additionalBeats;

    //naming (could be useful)
    public string teamName;
    public bool amPlayerTeam;
    public static bool forceOneSignature;
    public float lastTimePointsChanged;

    //this is a new system where a Move can check for team-affecting modifications
    //on this turn and then apply itself correctly!
    public List<TurnModification> turnModifications;
    public enum Modification {
        additionalCards,
        additionalBeats,
        movePlayedTwice,
        additionalPointsPerMovePlayed,
    }
    [Serializable]
    public class TurnModification {
        public Modification modification;
        public int val;
        public int turnID;
        public int moveID;
    }

    public static BattleTeam Get(int team)
    {
        if (team == 0)
        {
            return BattleHandler.I().playerTeam;
        }
        return BattleHandler.I().enemyTeam;
    }
    public List<BattleOoblet> LivingMembers(bool excludeStunned = false, bool excludeBusy = false)
    {
        List<BattleOoblet> returnMe = new List<BattleOoblet>();
        foreach (BattleOoblet bo in ooblets)
        {
            if (!bo.Stats().dead 
            && !(bo.IsStunned() && excludeStunned)
            && !(bo.IsBusy() && excludeBusy))
            {
                returnMe.Add(bo);
            }
        }
        return returnMe;
    }
    public string TeamName()
    {
        return "Team [t]".Replace("[t]", teamName);
    }



    //used by all "Add modification" functions
    private TurnModification AddMod(Modification mod, int val) {
        if (turnModifications == null) {
            turnModifications = new List<TurnModification>();
        }
        TurnModification newMod = new TurnModification();
        newMod.modification = mod;
        newMod.val = val;
        turnModifications.Add(newMod);

        return newMod;
    }
    public void AddModification_ThisTurn(Modification mod, int val) {
        TurnModification newMod = AddMod(mod, val);
        newMod.turnID = BattleHandler.I().currentTurnID;
        newMod.moveID = -1;
    }
    public void AddModification_NextTurn(Modification mod, int val, bool unfriendlyMove) {
        TurnModification newMod = AddMod(mod, val);
        //the +2 is based on the idea that a move will be cast now (the +1), then, at the start of the next
        //turn, that move will change team variables. But a modification will have already been added by then.
        //the +2 solves that
        newMod.turnID = BattleHandler.I().currentTurnID + (unfriendlyMove ? 1 : 2);
        newMod.moveID = -1;
    }
    public void AddModification_NextMove(Modification mod, int val) {
        TurnModification newMod = AddMod(mod, val);
        newMod.turnID = -1;
        // This targets the next move only, and turnID -1 keeps it out of every per-turn lookup.
        // With currentMoveID 4, it applies to move 5.
        newMod.moveID = BattleHandler.I().currentMoveID + 1;
    }

    public int GetModificationCount_Turn(Modification modificationType, int turnID) {
        int sum = 0;
        if (turnModifications == null) {
            return 0;
        }
        for (int i = 0; i < turnModifications.Count; i++) {
            if (turnModifications[i].turnID == turnID
            && turnModifications[i].modification == modificationType) {
                sum += turnModifications[i].val;
            }
        }
        return sum;
    }
    public int GetModificationCount_Move(Modification modificationType, int moveID) {
        int sum = 0;
        if (turnModifications == null) {
            return 0;
        }
        for (int i = 0; i < turnModifications.Count; i++) {
            if (turnModifications[i].moveID == moveID
            && turnModifications[i].modification == modificationType) {
                sum += turnModifications[i].val;
            }
        }
        return sum;
    }
    public TurnModification GetModificationOfType(Modification mod, int turnID) {
        if (turnModifications == null) {
            return null;
        }
        for (int i = 0; i < turnModifications.Count; i++) {
            if (turnModifications[i].turnID == turnID
            && turnModifications[i].modification == mod) {
                return turnModifications[i];
            }
        }
        return null;
    }




    public List<BattleEffect> teamEffects;
    public int GetHypeAmount() {
        int hypeAmount = 0;
        if (teamEffects == null) {
            return 0;
        }
        foreach (BattleEffect be in teamEffects) {
            // Each hype effect adds one and each fluster effect subtracts one, so the total can be
            // negative.
            if (be.type == BattleMove_New.BattleMoveDo.hype) {
                hypeAmount++;
            }
            if (be.type == BattleMove_New.BattleMoveDo.fluster) {
                hypeAmount--;
            }
        }
        return hypeAmount;
    }


    //deck management stuff
    //note - task complicated by the fact that a MOVE will be listed in multiple decks
    //simulataneously, as many different Ooblets can have that one card. But each will be
    //at a different level. Hence the MoveInBattle wrapper is needed for shared moves, I
    //think.
    public void CreateDeck(int team, bool tournamentOrNPCOrChallenging)
    {
        deck = new List<MoveInBattle>();

        //put all the signature moves from the Ooblettes into the deck
        {

            for (int i = 0; i < ooblets.Length; i++)
            {

                {

                    ooblets[i].team = team;
                    BattleMoveSet.SetMove[] signatureMoves = ooblets[i].Stats().moveSet.moves;
                    for (int j = 0; j < signatureMoves.Length; j++)
                    {
                        BattleMoveSet.SetMove sm = signatureMoves[j];
                        if (sm.hasBeenUnlocked)
                        {
                            MoveInBattle newMIB = new MoveInBattle(team, sm.moveObj, ooblets[i], sm.currentLevel);
                            // Signature moves sort below generic ones. For example, ooblet 0, move
                            // 2 gets 100 + 2 - 10000 = -9898, generic move i gets i, and items get
                            // 1000 + i.
                            newMIB.sortingHelper = ((i + 1) * 100);
                            newMIB.sortingHelper += j;
                            newMIB.sortingHelper -= 10000;
                            deck.Add(newMIB
                                );
                        }
                    }
                }
            }

        }

        //put all the generic moves from the player's moveset in
        BattleMoveSet playerMoveSet = null;
        if (team == 0)
        {
            playerMoveSet = InventoryManager.I().playerMoveSet;
        }
        if (team == 1)
        {
            playerMoveSet = BattleLibrary.Get().wildMoveSet;
            if (tournamentOrNPCOrChallenging)
            {
                playerMoveSet = BattleLibrary.Get().playerMoveSet;
            }
        }
        // If team is neither 0 nor 1, playerMoveSet stays null and this line throws.
        for (int i = 0; i < playerMoveSet.moves.Length; i++)
        {
            BattleMoveSet.SetMove sm = playerMoveSet.moves[i];
            if (sm.hasBeenUnlocked)
            {
                MoveInBattle newMIB = new MoveInBattle(team, sm.moveObj, null, sm.currentLevel);
                newMIB.sortingHelper = i;
                deck.Add(newMIB
                );
            }
        }
        
        if (team == 0)
        {
            //gotta add in OTUGs, which are in the InventoryManagaer
            //as they're ACTUAL items, not just instances of BattleMove_Generic
            List<OtugItem> otugsUsed = InventoryManager.I().otugs;
            if (otugsUsed != null) {
                for (int i = 0; i < otugsUsed.Count; i++)
                {
                    MoveInBattle newMIB = new MoveInBattle(team, otugsUsed[i].move, null, 0);
                    newMIB.sortingHelper = i + 1000;
                    deck.Add(newMIB);
                }
            }
        }
    }


    public bool HasMoveToPerform()
    {
        if (deck == null)
        {
            return false;
        }
        for (int i = 0; i < deck.Count; i++)
        {
            if (deck[i] != null && deck[i].CanBePerformed())
            {
                return true;
            }
        }
        return false;
    }

    public bool HasMoveToPerformInHand()
    {
        if (hand == null)
        {
            return false;
        }
        for (int i = 0; i < hand.Count; i++)
        {
            if (hand[i] != null && hand[i].CanBePerformed())
            {
                return true;
            }
        }
        return false;
    }

    public bool AllDead()
    {
        foreach (BattleOoblet bo in ooblets)
        {
            if (!bo.Stats().dead)
            {
                return false;
            }
        }
        return true;
    }
    //aww gee wiz! whenever a monster dies, you gotta make sure he's removed from the decklist + handlist!
    //doesnt it kind of suck to have a ton of null references?
    public void OobletDied()
    {
        List<MoveInBattle> filtered = new List<MoveInBattle>();
        foreach (MoveInBattle mib in deck)
        {
            // Cards without an owner (generic moves and items) are always kept. Only dead owners'
            // signatures are dropped. The hand is not filtered here.
            if(mib.owner == null || !mib.owner.Stats().dead)
            {
                filtered.Add(mib);
            }
        }
        deck = filtered;
    }

    public void DealHand(int _beats, int _handSize)  //note for later: TCG - deal 7 cards!
    {
        
        // This local list shadows the deck field. Shuffling it reorders only the filtered copy,
        // not the stored deck.
        List<MoveInBattle> deck = GetFilteredDeck();

        int additionalBeats = GetModificationCount_Turn(Modification.additionalBeats, BattleHandler.I().currentTurnID);
        additionalBeats += this.additionalBeats;

        int additionalCards = GetModificationCount_Turn(Modification.additionalCards, BattleHandler.I().currentTurnID);
        additionalCards += this.additionalHandSize;

        
        beats = _beats + additionalBeats;
        hand = new List<MoveInBattle>();

        HelperMonkey.RandomizeList<MoveInBattle>(deck);

        // Hand size is clamped to the filtered deck size, so a small deck gives a smaller hand
        // rather than an error.
        int sizeActual = _handSize + additionalCards;
        if(sizeActual > deck.Count)
        {
            sizeActual = deck.Count;
        }
        for (int i = 0; i < sizeActual; i++)
        {
            hand.Add(deck[i]);
        }

        if (amPlayerTeam && BattleTeam.forceOneSignature)
        {
            // The recursion ends when a hand holds exactly one signature, or when no deal from
            // the filtered deck could hold exactly one.
            ForceOneSignature(_beats, _handSize);
        }
    }
    List<MoveInBattle> GetFilteredDeck()
    {
        
        List<MoveInBattle> deckActual = new List<MoveInBattle>();
        for (int i = 0; i < deck.Count; i++)
        {
            bool playstyleIsAppropriate =
            BattleHandler.I().BD().plan.playStyle != Tournament.PlayStyle.signaturesOnly
                || deck[i].move.cardType == BattleMove_New.CardType.signature;

            if (playstyleIsAppropriate)
            {
                deckActual.Add(deck[i]);
            }
            
        }
        return deckActual;
    }
    void ForceOneSignature(int _beats, int _handSize)
    {

        //BEGIN FORCING ONE SIGNATURE
        int numSigInHand = 0;
        for(int i=0; i<hand.Count; i++)
        {
            if(hand[i].move.IsSignature())
            {
                numSigInHand++;
            }
        }
        if(numSigInHand == 1)
        { 
            BattleTeam.forceOneSignature = false;
            return; //return (don't re-deal)
        }
        List<MoveInBattle> filteredDeck = GetFilteredDeck();
        int numSigInDeck = 0;
        for(int i=0; i<filteredDeck.Count; i++)
        {
            if(filteredDeck[i].move.IsSignature())
            {
                numSigInDeck++;
            }
        }
        if(hand.Count == 0 || numSigInDeck == 0 || filteredDeck.Count - numSigInDeck < hand.Count - 1)
        {
            return; //no deal from this deck can hold exactly one signature
        }
        // Re-dealing reapplies the modification counts for this turn, so the outcome is the same
        // as the first deal apart from the shuffle.
        DealHand(_beats, _handSize); //our old reliable again

        //END FORCING ONE SIGNATURE
    }

    
    public void AddToDeck(BattleMove_New moveToAdd)
    {
        // The team index is found by comparing this object with team 0's instance, so any team
        // that is not the player's team is treated as team 1.
        int team = (this == BattleTeam.Get(0)) ? (0) : (1);
        this.deck.Add(new MoveInBattle(team, moveToAdd, null, 0));
    }


    public void DiscardRandomCard(int number, bool isPlayerHand)
    {
        //CALCULATE ACTUAL NUMBER TO DISCARD
        HelperMonkey.RandomizeList<MoveInBattle>(hand);
        // The hand is shuffled first, so discarding the first N cards after the shuffle discards N
        // random cards. The count is capped at the hand size.
        int numActualDiscard = number;
        if (numActualDiscard > hand.Count)
        {
            numActualDiscard = hand.Count;
        }
        List<MoveInBattle> remainingHand = new List<MoveInBattle>();
        for(int i=0; i<hand.Count; i++)
        {
            if(i >= numActualDiscard)
            {
                remainingHand.Add(hand[i]);
            }
        }
        hand = remainingHand;

        if (isPlayerHand)
        {
            UIManager.I().GetPanel<UI_BattleShowHand>().RefreshHand(false);
        }
    }
    public void ClearTrepidation(bool isPlayerDeck) {
        {
            List<MoveInBattle> newDeck = new List<MoveInBattle>();
            for(int i=0; i<deck.Count; i++) {
                if(deck[i].move != BattleLibrary.Get().trepidationMove) {
                    newDeck.Add(deck[i]);
                }
            }
            deck = newDeck;
        }

        {
            List<MoveInBattle> newHand = new List<MoveInBattle>();
            for(int i=0; i<hand.Count; i++) {
                if(hand[i].move != BattleLibrary.Get().trepidationMove) {
                    newHand.Add(hand[i]);
                }
            }
            hand = newHand;
        }

        if (isPlayerDeck) {
            UIManager.I().GetPanel<UI_BattleShowHand>().RefreshHand(false);
        }
        return;
    }


    public void AddBeatNow(int number)
    {
        beats += number;
        int team = (this == BattleTeam.Get(0)) ? (0) : (1);
        UIManager.I().GetPanel<UI_BattleOobletSelector>().ActionPointsAdded(team);
    }
    public void AddPointNow(int number)
    {
        teamPoints += number;
        lastTimePointsChanged = Time.time;

        AudioManager.I().PlaySequence(AudioLibrary.Get().changePoints);

        AudioManager.I().PlayRepeating_Increase(
            AudioLibrary.Get().earnPoints,
            AudioLibrary.Get().ego_repeat,
            AudioLibrary.Get().ego_inc,
             number *(AudioLibrary.Get().ego_num)
        );
    }
    public bool RecentlyChangedPoints()
    {
        // Points count as recently changed for one second after the last change.
        return Time.time - lastTimePointsChanged < 1f;
    }
    public void DepletePointsNow(int number)
    {
        // The clamp keeps teamPoints from dropping below 0, and a negative number removes nothing.
        int actual = Mathf.Clamp((number), 0, teamPoints);
        teamPoints -= actual;
        lastTimePointsChanged = Time.time;

        AudioManager.I().PlaySequence(AudioLibrary.Get().changePoints);
    }

    public void StealSignatureMove(BattleTeam opponentTeam, BattleOoblet forWhom)
    {
        MoveInBattle[] shuffled = opponentTeam.deck.ToArray();
        HelperMonkey.RandomizeBuiltinArray<MoveInBattle>(shuffled);

        MoveInBattle toShower = null;
        for (int i=0; i<shuffled.Length; i++)
        {
            if (shuffled[i].move.IsSignature())
            {
                toShower = shuffled[i];
                break;
            }
        }
        if (toShower == null)
        {
            return; //no steal if they don't have a sig in their deck
        }

        int cloneTeam = (this == BattleTeam.Get(0)) ? (0) : (1);
        MoveInBattle copied = new MoveInBattle(cloneTeam, toShower.move, forWhom, toShower.level);
        // The stolen copy is tagged with the current turn, which limits it to the turn it was
        // taken.
        copied.onlyAvailableOnXTurn = BattleHandler.I().currentTurnID;
        this.hand.Add(copied);

        if (copied.team == 0)
        {
            UIManager.I().GetPanel<UI_BattleShowHand>().CardAdded(copied);
        }
    }
    //used in uifinalrankings.cs to see if the "GUI_Draw" sequence for Hype was used. If so,
    //display a "computer finished telling you how well you did" sound
    public BattleEffect GetEffectOfType(BattleMove_New.BattleMoveDo type)
    {
        if (teamEffects == null)
        {
            return null;
        }
        foreach (BattleEffect nb in teamEffects)
        {
            if (nb.type == type)
            {
                return nb;
            }
        }

        return null;
    }

    public void ReDealHand(bool biggerHand = false)
    {
        // Index 0 of the default tables means one opponent.
        int opponents = BattleHandler.I().participantsNumber - 1;
        if (this.amPlayerTeam)
        {
            this.DealHand(BattleLibrary.Get().defaultActionPoints_player[opponents],
            (biggerHand?8:BattleLibrary.Get().defaultHandSize_player[opponents])
            );
            UI_BattleShowHand.CloseIfInstanced(true);
            UIManager.I().GetPanel<UI_BattleShowHand>().Init();
        }
        else
        {
            this.DealHand(BattleLibrary.Get().defaultActionPoints_enemy[opponents], BattleLibrary.Get().defaultHandSize_enemy[opponents]);
        }
    }

    //note - may not add a "oneTimeUseGeneric"
    public void AddToHand(int num, bool costsZeroThisTurn)
    {
        List<MoveInBattle> filteredDeck = new List<MoveInBattle>();
        foreach(MoveInBattle m in deck)
        {
            // Cards already in hand are skipped, so the same MoveInBattle is never dealt twice.
            // Fewer than num cards are added when the rest of the deck runs out.
            if (!this.hand.Contains(m))
            {
                filteredDeck.Add(m);
            }
        }
        HelperMonkey.RandomizeList<MoveInBattle>(filteredDeck);
        for (int i=0; i<num && i<filteredDeck.Count; i++)
        {
            MoveInBattle chosen = filteredDeck[i];
            hand.Add(chosen);
            if (costsZeroThisTurn)
            {
                chosen.CostZeroThisTurn();
            }

            if (chosen.team == 0)
            {
                UIManager.I().GetPanel<UI_BattleShowHand>().CardAdded(chosen);
            }
        }
    }

    //should be the only way a Move is Consumed (besides being drawn randomly by AI somewhere)
    public void ConsumeMove(MoveInBattle move)
    {
        
        // Only one-time-use cards leave the deck. Other cards return to the pool at the next deal.
        this.hand.Remove(move);
        if (move.move.cardType == BattleMove_New.CardType.oneTimeUseGeneric)
        {
            this.deck.Remove(move);
            if (amPlayerTeam)
            {
                InventoryManager.I().ConsumeOtug(move.move);
            }
        }
    }


    public void RandomizeMoveCosts()
    {
        List<int> possibilities = new List<int>();
        foreach (MoveInBattle mib in deck)
        {
            // The costs are read before any are changed, so the shuffle only reassigns the
            // existing multiset of costs.
            possibilities.Add(mib.GetBeatsCost()); //use the version with additionals
        }
        HelperMonkey.RandomizeList<int>(possibilities);
        for (int i=0; i<deck.Count;i++)
        {
            // The costs are added as new costsX entries. Because lookup returns the first match,
            // an earlier costsX entry for this turn would take precedence.
            deck[i].CostXThisTurn(possibilities[i]);
        }
    }
    public void AllMovesCostXThisTurn(int x)
    {
        for (int i=0; i<deck.Count; i++)
        {
            deck[i].CostXThisTurn(x);
        }
    }
    public void AllMovesCostAdditionalXNextTurn(int x)
    {
        for (int i=0; i<deck.Count; i++)
        {
            // Each new cost is based on this turn's effective cost, which already includes
            // additionalBeatCost. That term gets added again when the next-turn cost is read.
            int val = deck[i].GetBeatsCost() + x;
            deck[i].CostXNextTurn(val);
        }
    }
    public void AllMovesCostAdditionalXThisTurn(int x)
    {
        for (int i=0; i<deck.Count; i++)
        {
            int val = deck[i].GetBeatsCost() + x;
            deck[i].CostXThisTurn(val);
        }
    }
    public void DepleteActionPoints(int num)
    {
        beats -= num;
    }

    public void RemoveEffectsOfType(BattleMove_New.BattleMoveDo effect)
    {
        if (teamEffects == null)
        {
            return;
        }
        List<BattleEffect> newList = new List<BattleEffect>();
        for(int i=0; i<teamEffects.Count; i++)
        {
            if(teamEffects[i].type != effect)
            {
                newList.Add(teamEffects[i]);
            }
        }
        teamEffects = newList;
        RefreshEffects();
    }

    public BattleEffect AddEffect(int turns, BattleMove_New.BattleMoveDo type)
    {
        if (teamEffects == null)
        {
            teamEffects = new List<BattleEffect>();
        }
        BattleEffect NEW = new BattleEffect();
        NEW.type = type;
        NEW.turns = turns;
        teamEffects.Add(NEW);
        RefreshEffects();
        return NEW;
    }
    public void RefreshEffects()
    {
        // LivingMembers builds a new list on every call, and it is rebuilt twice on each pass of
        // this loop.
        for(int i=0; i< LivingMembers().Count; i++)
        {
            LivingMembers()[i].RefreshEffects();
        }
        UI_BattleOobletSelector.instance.RefreshEffects((BattleTeam.Get(0)==this) ? (0) : (1));
    }
    public void ItemGet(BattleOoblet owner, BattleMove_New.BattleMoveDo moveAction, float chance)
    {
        // The chance is on a 0–100 scale.
        bool get = HelperMonkey.PercentBasedChance(chance, 100f);
        if(!get)
        {
            return;
        }
        CollectableItem ci = null;
        switch(moveAction)
        {
            case BattleMove_New.BattleMoveDo.itemGet_basicItem:
            OobletsItem ot = 
                new OobletsItem[] {ItemLibrary.Get().planklet, ItemLibrary.Get().nurny, ItemLibrary.Get().gummy}
                // Random.Range with integers excludes the upper bound, so 3 and 4 here pick across
                // the whole array.
                [UnityEngine.Random.Range(0, 3)];
            ci = ot as CollectableItem;
            break;
            case BattleMove_New.BattleMoveDo.itemGet_cropSeed:
            ci = FullItemLibrary.Get().GetSeedItem(new WorldItemManager.CropTag[]
                {
                    WorldItemManager.CropTag.sweetiebeetie,
                    WorldItemManager.CropTag.caroot,
                    WorldItemManager.CropTag.muz,
                    WorldItemManager.CropTag.clothplant
                }
                [UnityEngine.Random.Range(0, 4)]
            );
            break;
            case BattleMove_New.BattleMoveDo.itemGet_betterCropSeed:
            ci = FullItemLibrary.Get().GetSeedItem(new WorldItemManager.CropTag[]
                {
                    WorldItemManager.CropTag.pompadoot,
                    WorldItemManager.CropTag.flooti,
                    WorldItemManager.CropTag.lopauliflower,
                    WorldItemManager.CropTag.springbean
                }
                [UnityEngine.Random.Range(0, 4)]
            );
            break;

            case BattleMove_New.BattleMoveDo.itemGet_gember:
            ci = ItemLibrary.Get().gember;
            break;
        }

        // If moveAction is not one of the item types, ci stays null and still gets passed along.
        HelperMonkey.I().NewItemGet_Ooblet(ci, owner.OC());

        //only the player's team actually receives the item: gummies become money,
        //everything else goes into the player's inventory
        if (owner.team == 0)
        {
            if (ci == ItemLibrary.Get().gummy)
            {
                InventoryManager.I().money += 1;
            }
            else {
                InventoryManager.PlayerInv().Add(ci, 1, false);
            }
        }
    }
}

public class BattleVisualsHelper : MonoBehaviour
{
    private static BattleVisualsHelper instance;

    public static BattleVisualsHelper I()
    {
        if (!instance)
        {
            // The instance is found or created lazily. If no instance exists in the scene, a new
            // GameObject is created to hold one.
            instance = FindObjectOfType<BattleVisualsHelper>();
        }
        if (!instance)
        {
            instance = new GameObject().AddComponent<BattleVisualsHelper>();
            instance.gameObject.name = "BattleVisualsHelper";
        }
        return instance;
    }
    
    
    //works with the animation system
    public static void PerformMoveTester(BattleMove_New move, OobletController ooblet)
    {
        PerformMoveTester(move.performer_particles, move.performerAnimation, ooblet);
    }
    public static void PerformMoveTester(BattleParticles p, BattleMoveAnimationQueue anim, OobletController ooblet)
    {
        I().PlayParticles(ooblet.transform, Player.instance.transform, p);
        I().Move_PlayAppropriateAnimationQueue(anim, ooblet);
    }

    public void PlayParticles(Transform src, Transform target, BattleParticles particles)
    {
        if (particles == null)
        {
            return;
        }
        for (int i = 0; i < particles.particles.Length; i++)
        {
            TriggerParticleEffect(particles, i, src, target);
        }
    }

    public void TriggerParticleEffect(BattleParticles p, int index, Transform src, Transform target)
    {
        StartCoroutine(p.particles[index].PlayWithDelay(src,target, p.globalDelay));
    }

    public void Move_PlayAppropriateAnimationQueue(BattleMoveAnimationQueue queue, OobletController oc)
    {
        OobletSpeciesData.RigType rg = oc.stats.GetRigType();
        string[] mechanicNames = new string[] {
            "Stubby_spin", 
            "longLeg_buttWiggle",
        };
        Debug.Log(queue.name);
        // The rig type is used as an index into mechanicNames. Any rig type beyond the second one
        // would be out of range.
        IEnumerator ie = Move_PlayAnimationQueue(queue.GetClips(rg), mechanicNames[((int)rg)], oc);
        StartCoroutine(ie);
    }
    public IEnumerator Move_PlayAnimationQueue(BattleMoveAnimationQueue.AnimationQueueClip[] clips, string srcAnimationName, OobletController oc)
    {
        for (int i = 0; i < clips.Length; i++)
        {
            BattleMoveAnimationQueue.AnimationQueueClip aqc = clips[i];

            oc.animator.SetFloat("battleAnimationSpeed", aqc.speed);
            oc.OverrideAnimation(aqc.clip, srcAnimationName);
            oc.PlayOnceInitialized(aqc.speed);
            // Clip time is scaled by playback speed, minus one 10fps frame so the clips overlap
            // slightly. For example, a 1s clip at speed 2 waits 0.5 − 0.1 = 0.4s.
            float wait = aqc.clip.length * (1f / aqc.speed);
            wait -= (1f / 10f); //the magic number is animations play at 10fps; be sure to update that here!!
            
            yield return new WaitForSeconds(wait);
        }
        // The speed is reset to 1 only after the full queue has played. Stopping the coroutine
        // early leaves the last clip's speed on the animator.
        oc.animator.SetFloat("battleAnimationSpeed", 1f); //override it back!!
    }
}

[Serializable]
public class LocationLogger
{
    public MonoBehaviour actor;
    public Transform loggedHook;
    public void Log(MonoBehaviour a)
    {
        this.actor = a;
        this.loggedHook = HelperMonkey.CopyTransform(a.transform, true, true, true);
    }
    //yeah yeah I know. Should make the Teleport(title) functions in the necessary classes (Player, OobletController, NPCController)
    //subsume an interface of some sort so we could at least parameter-3 one way only (to avoid this redundant but necessary mess)
    public void TeleportActorTo(Transform t)
    {
        this.TeleportActorTo(t.position, t.rotation);
    }
    public void TeleportActorTo(Vector3 position, Quaternion rotation)
    {
        if (actor == null)
        {
            return;
        }
        // An exact type match is required, so subclasses of these types are not teleported.
        if (actor.GetType() == typeof(Player)) {
            ((Player)actor).Teleport(position, rotation);
            return;
        }
        if (actor.GetType() == typeof(OobletController)) {
            if (actor.gameObject.name == "testMe") {
                Debug.Log("WHY AM I NOT BEING TELEPORTED");
            }

            ((OobletController)actor).Teleport(
                position, 
                rotation,
                false
            );

            return;
        }
        if (actor.GetType() == typeof(NPCController))
        {
            Debug.Log("hello?? am i teleporting npc");
            ((NPCController)actor).Teleport(position, rotation);
            return;
        }
    }
    public void ReturnToOriginal()
    {
        TeleportActorTo(this.loggedHook.position, this.loggedHook.rotation);
    }
    /// <summary>
    /// Each actor is logged only once, so the first recorded position is kept as the one to return
    /// to.
    /// </summary>
    public static LocationLogger LogThis(MonoBehaviour actor, List<LocationLogger> existingLogs)
    {
        for (int i=0; i<existingLogs.Count; i++)
        {
            if (existingLogs[i].actor == actor)
            {
                return existingLogs[i];
            }
        }
        LocationLogger ll = new LocationLogger();
        ll.Log(actor);
        existingLogs.Add(ll);
        return ll;
    }
}

//note - i dont think this has to be a monobehaviour, but whoooaaa unity why so stinky
//when you fail to serialize nonmonobehaviour scriptable object elements
//hold on a second, by using scriptable object, you're using them as though they're readonly...
//but every time you update them slightly....

//ANOTHER WAY TO AVOID THIS? parse all requests off as though this were legacy_none. then call
//a function when the appropriate type does its thing. eh...

//this class represents the sustained version of a move used in Battle.
      //it contains logic (similar or not to a move's legacy) like pre/post actors, and also
      //will (?) hold stuff shared between participants so they can call specific moves that, 
      //well, refer to other members of their team/are different for them.
[Serializable]
public class MoveInBattle
{
    public BattleMove_New move;
    public BattleOoblet owner;
    public BattleCardInHand card; //leave this null - will be set to the apprpriate obj if drawn
    public BattleOoblet finalTarget;
    public List<BattleOoblet> appropriateTargets;
    public List<BattleOoblet> participants;
    public int level;
    public int team;
    public int sortingHelper;
    public int onlyAvailableOnXTurn;

    //isn't everything modified, in essence, for ONE TURN ONLY
    //so, no need to make separate lists
    public enum MoveModifierType {
        costsZero,
        costsX,
    }

    //these are basically just skin for the Ooblet's team's turn modifications
    //to make the battle pointer system easier/faster (just look at the pointed ooblet's move not entire team yk)
    [Serializable]
    public class MoveModifier {
        public int turnID;
        public int moveID;
        public int val;
        public MoveModifierType modifierType;

        public MoveModifier(int t, MoveModifierType m) {
            turnID = t;
            modifierType = m;
        }
    }
    List<MoveModifier> modifications;

    public BattleTeam GetBattleTeam(bool opposing = false) {
        if (team == (opposing ? 1 : 0)) {
            return BattleHandler.I().playerTeam;
        }
        else {
            return BattleHandler.I().enemyTeam;
        }
    }
    
    public MoveInBattle(int _team,  BattleMove_New m, BattleOoblet _owner, int _level)
    {
        owner = _owner;
        move = m;
        level = _level;
        team = _team;
    }

    public int GetBeatsCost()
    {
        // The allMovesFree play style wins over every modifier, including additionalBeatCost.
        if (BattleHandler.I().BD().plan.playStyle == Tournament.PlayStyle.allMovesFree)
        {
            return 0;
        }

        int additionalBeatCost = GetBattleTeam().additionalBeatCost;

        // A costsX entry for this turn overrides costsZero. It adds the team's additionalBeatCost
        // and is floored at 0. For example, val 1 with additionalBeatCost -3 gives 0.
        MoveModifier a = GetModificationOfType(MoveModifierType.costsX, BattleHandler.I().currentTurnID);
        if (a != null) {
            return Mathf.Max(a.val + additionalBeatCost, 0);
        }
        if (HasModificationOfType(MoveModifierType.costsZero, BattleHandler.I().currentTurnID)) {
            return 0;
        }
        // The base cost comes from the move's level data and is not clamped here. A negative
        // additionalBeatCost can make this value negative.
        return move.GetLvl(level).ap + additionalBeatCost;
    }
    public BattleMove_New.TargetType GetUsage()
    {
        if (owner == null)
        {
            return BattleMove_New.TargetType.legacy_notApplicable; // then it is the oneTimeUseGeneric variety
            //this really should be named "null usage" not just n/a. Woops :)
        }
        return move.targetType;
    }
    public void ApplyMove()
    {
        BattleTeam.TurnModification movePlayedTwice = (team == 0 ? BattleHandler.I().playerTeam : BattleHandler.I().enemyTeam).GetModificationOfType(
            BattleTeam.Modification.movePlayedTwice, 
            BattleHandler.I().currentTurnID
        );
        // The modification doubles the move at most once. Its val is never read here, so a larger
        // val still plays the move twice.
        int playXtimes = ((movePlayedTwice == null) ? (1) : (2));

        for (int i=0; i<playXtimes; i++) {
            move.ApplyMove(this);
        }
        
        if (movePlayedTwice != null) {
            //reset it NOW because it has been played XX TIMES NOW WOAH HEY which
            movePlayedTwice.turnID = -1;
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////////

    public void CostZeroThisTurn()
    {
        AddModification(MoveModifierType.costsZero, BattleHandler.I().currentTurnID);
    }

    public void CostXThisTurn(int x)
    {
        AddModification(MoveModifierType.costsX, BattleHandler.I().currentTurnID).val = x;
    }

    public void CostXNextTurn(int x)
    {
        // Both the next turn and the turn after are covered, which matches the +1/+2 offsets used
        // for team modifications. Neither entry applies during the current turn.
        AddModification(MoveModifierType.costsX, BattleHandler.I().currentTurnID + (1)).val = x;
        AddModification(MoveModifierType.costsX, BattleHandler.I().currentTurnID + (2)).val = x;
    }

    public MoveModifier AddModification(MoveModifierType mod, int turnID)
    {
        if(modifications == null)
        {
            modifications = new List<MoveModifier>();
        }
        MoveModifier m = new MoveModifier(turnID, mod);
        modifications.Add(m);
        return m;
    }

    public bool HasModificationOfType(MoveModifierType mod, int turnID)
    {
        var mm = GetModificationOfType(mod, turnID);
        return mm != null;
    }
    


    /// <summary>
    /// This returns the first entry that matches. If several costsX entries exist for the same
    /// turn, the earliest added wins and later ones are ignored.
    /// </summary>
    public MoveModifier GetModificationOfType(MoveModifierType mod, int turnID)
    {
        if(modifications == null)
        {
            return null;
        }
        for(int i=0; i<modifications.Count; i++)
        {
            if(modifications[i].turnID == turnID
            && modifications[i].modifierType == mod)
            {
                return modifications[i];
            }
        }
        return null;
    }
    /////////////////////////////////////////////////////////////////////////////////////////////





    public string cantBePerformed_reason;
    public bool CanBePerformed()
    { 
        int canBePerformableReason = CanBePerformed_Reason();

        //wanted to do this cuz the first three don't really "cost"
        //but to save memory you could just CanBePerformed_Reason and use the enum
        //ya knw?
        string[] reasonString = new string[] {
            "",
            "ooblet is stunned",
            "ooblet has retired",
            "nobody to target",
            "not enough beats",
            "ooblet is busy",
            "nobody can perform this card",
            "trepidation cards can't be used",
        };

        // Each returned code indexes into this array, so the array order must match the return
        // values in CanBePerformed_Reason (0 means playable).
        cantBePerformed_reason = reasonString[canBePerformableReason];

        return canBePerformableReason == 0;
    }
    public int CanBePerformed_Reason()
    {
        //the reason order is kinda stupid - i want obvious stuff first
        if ((this.move).name == "trepidation") //kludgy but works
        {
            return 7;
        }
        // Only signature cards have an owner to check. For other cards owner is null, so these
        // checks must stay behind the signature test.
        if (move.IsSignature()) //only need to narrow that check down for Ooblet Moves not OTUGs
        {
            if (this.owner.IsStunned())
            {
                return 1;
            }
            if (this.owner.Stats().dead)
            {
                return 2;
            }
            if (this.owner.IsBusy())
            {
                return 5;
            }
        }
        var possibleParticipants = BattleHandler.I().GetPerformingParticipants(this.move, this.team, this.owner);
        List<BattleOoblet> possibleTargets = BattleHandler.I().GetAppropriateTargets(this.move, this.team, this.owner);
        if (possibleParticipants == null || possibleParticipants.Count == 0)
        {
            return 6;
        }
        // Self-targeting moves can still be played when no target is found.
        if ((possibleTargets == null || possibleTargets.Count == 0))
        {
            bool requiresTargets = ((this.move).targetType != BattleMove_New.TargetType.legacy_self);
            if (requiresTargets)
            {
                return 3;
            }
        }
        if (BattleTeam.Get(team).beats < GetBeatsCost())
        {
            return 4;
        }
        return 0;
    }
}

public class BattleSeedDestroyer : MonoBehaviour
{
    public void BattleSeedDestroy()
    {
        StartCoroutine(BattleSeedDestroy_R());
    }

    //waits until the game is back to normal, then removes the seed after a short delay
    IEnumerator BattleSeedDestroy_R()
    {
        // The coroutine polls once per frame until the game leaves battle, then waits 2 seconds
        // before destroying the object.
        while (!GameManager.I().InNormalState())
        {
            yield return null;
        }
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }
}

//test helper. puttin the stuff here that u might want to reconfigure often-ish in a ScriptableObject
//instead of the prefab directly. changing stuff on the prefab is actually riskier!
public class BattleTestHelper : ScriptableObject {

    //for legacyology teams
    public OobletTemplateHelper[] playerOobies;

    //for npc oobies (or whatever)
    public OobletTemplateHelper[] opponentOobies;
    [Serializable]
    public class OobletTemplateHelper
    {
        //if true, nothing will be made automatically. the stats are already built. note
        //that is much harder than just going to the ScriptableObject's in editor... :/
        public bool justUseStats;
        public OobletStats stats;

        public OobletSpecies species;

        //maybe ok to make these interchangeable? why not
        //RandLikely() vs RandEven() or w/e
        public OobletSpeciesData.SpeciesVariation.Rarity rarity;
        public int level;
        //maybe old-ish stuff. but could still be nice for
        //generating appropriate accessory-oblettes or debug
        //just one ex. for now - cowboy
        public OobletAccessory[] accessories;
        public OobletStats GetStats(bool justForVis = false) {
            if (species == OobletSpecies.none) {
                Debug.LogError("this shouldn't happen");
                return null;
            }

            if (justUseStats)
            {
                // The stored stats are cloned so that changes made in battle do not write back to
                // this asset.
                return this.stats.Clone();
            }


            OobletStats foo = OobletLibrary.Get().GetOobletType(species).defaultStats[0].Clone();

            foo.rarity = this.rarity;
            foo.level = this.level;
            foo.moveSet = 
                justForVis?
                null:OobletLibrary.Get().GetOobletType(this.species).ClonedMovesetForLevel(foo.level, !justForVis);
            foo.accessories = HelperMonkey.ArrayToList<OobletAccessory>(this.accessories);
            return foo;
        }
        public OobletTemplateHelper RandForTournament() {
            species = OobletLibrary.Get().AppropriateOoblets_ForTournament()
            [UnityEngine.Random.Range(0, OobletLibrary.Get().AppropriateOoblets_ForTournament().Count)];
            // If the list hands back none, the species falls back to shrumbo. An empty list would
            // make this indexing throw before that check is reached.
            if (species == OobletSpecies.none) {
                species = OobletSpecies.shrumbo;
            }
            rarity = OobletStats.GetRarLikely();
            return this;
        }

        public OobletTemplateHelper DebugForTournament(OobletSpecies spec, OobletSpeciesData.SpeciesVariation.Rarity rar)
        {
            species = spec;
            rarity = rar;
            level = 3;
            return this;
        }
    }
}
