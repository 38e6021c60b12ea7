/*
 * Shows the player's hand of battle cards and lets the player pick a move with arrow input, a
 * confirm press or a click. The cards list holds one BattleCardInHand per move that can still be
 * picked, and selectedCard indexes into it. The first Init builds the cards from BattleHandler's
 * player hand, and later calls only refresh them. RefreshHand drops cards whose move left the hand
 * or whose owner is dead, sorts the rest and restores the selection. Choosing a card stores the
 * move in BattleHandler and moves the battle to target confirmation. Update also widens or narrows
 * the fan of cards to match the battle state.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_BattleShowHand : UI_Panel, IRecordInstance
{
    public static UI_BattleShowHand instance;
    public void RecordInstance() { instance = this; }

    List<MoveInBattle> hand;

    /// <summary>
    /// Template card that stays inactive. Every card in the hand is a copy of it.
    /// </summary>
    public GameObject srcCard;
    List<BattleCardInHand> cards;
    bool init;
    /// <summary>
    /// Index into cards, not into hand. It is -1 after a refresh that leaves no cards.
    /// </summary>
    int selectedCard;
    public GameObject performBtn;

    public float splay = 200f;
    CardSplayer cardSplayer;

    /// <summary>
    /// The cards are built only once. Later calls refresh the existing cards, so moves drawn
    /// afterwards have to arrive through CardAdded.
    /// </summary>
    public void Init()
    {
        srcCard.SetActive(false);

        if (init)
        {
            RefreshHand(true);
            return;
        }
        init = true;

        hand = BattleHandler.I().playerTeam.hand;

        cards = new List<BattleCardInHand>();

        foreach (MoveInBattle c in hand)
        {
            CreateCard(c);
        }

        GetComponentInChildren<CardSplayer>().Refresh();

        selectedCard = 0;

        cards[selectedCard].SetState(BattleCardInHand.CardState.selected);

        RefreshHand(true);
    }

    BattleCardInHand CreateCard(MoveInBattle move)
    {
        // The copy is parented under the template's parent with worldPositionStays false, so it
        // uses the layout's local position.
        BattleCardInHand b = Instantiate(srcCard).GetComponent<BattleCardInHand>();
        b.gameObject.SetActive(true);
        b.Init(move, transform.Find("panel"));
        b.transform.SetParent(srcCard.transform.parent, false);
        cards.Add(b);
        return b;
    }

    /// <summary>
    /// Does nothing when there is no instance or it is already closing, so it can be called more
    /// than once.
    /// </summary>
    public static void CloseIfInstanced(bool instant = false)
    {
        if(instance == null)
        {
            return;
        }
        if (instance.closing)
            return;
        if (instant)
            instance.BeginInstantClose();
        else
            instance.BeginClose();
    }

    /// <summary>
    /// A card stays selectable while its move is still in the hand and its owner is missing or
    /// alive.
    /// </summary>
    bool CanSelectCard(BattleCardInHand card)
    {
        if (!hand.Contains(card.move))
        {
            return false;
        }
        if (card.move.owner != null && card.move.owner.Stats().dead)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Searches in direction dir for the nearest selectable card past the current one. For example,
    /// with 5 cards, card 2 selected and card 3 unselectable, moving right selects card 4. With no
    /// candidate the selection stays and no sound plays.
    /// </summary>
    void SelectNextCard(int dir)
    {
        int newCard = -1;

        if(dir == 1)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if(i > selectedCard)
                {
                    if (CanSelectCard(cards[i]))
                    {
                        newCard = i;
                        break;
                    }
                }
            }
        }
        else
        {
            for (int i = cards.Count - 1; i >= 0; i--)
            {
                if (i < selectedCard)
                {
                    if (CanSelectCard(cards[i]))
                    {
                        newCard = i;
                        break;
                    }
                }
            }
        }

        if (newCard == -1)
            return;

        if (HelperMonkey.OutOfRange(newCard, cards.Count))
            return;

        AudioLibrary.Get().cards_handScroll.PlayRandom();

        // The old card goes back to available only when its index is still valid.
        if (!HelperMonkey.OutOfRange(selectedCard, cards.Count))
            cards[selectedCard].SetState(BattleCardInHand.CardState.available);

        selectedCard = newCard;

        cards[newCard].SetState(BattleCardInHand.CardState.selected);
    }

    public void Update()
    {
        // The perform button is visible only while the player is confirming a target.
        if(BattleHandler.I().battleState_new != BattleHandler.BattleState.playerConfirmTarget)
        {
            performBtn.SetActive(false);
        }

        // Runs before the modal and state checks, so the fan follows the battle state even while
        // input is blocked.
        Splay();

        if (UIManager.I().highestModal != null)
        {
            return;
        }

        if(BattleHandler.I().battleState_new != BattleHandler.BattleState.playerChooseMove)
        {
            return;
        }

        if (RepeatInput.I().right.now)
        {
           SelectNextCard(1);
        }
        if(RepeatInput.I().left.now)
        {
            SelectNextCard(-1);
        }

        if(InputController.I().ConfirmButton(false))
        {
            ChooseSelectedMove();
        }
    }

    /// <summary>
    /// The perform button is shown even if ChoseMove returned early. Update hides it again on the
    /// next frame unless the state is playerConfirmTarget.
    /// </summary>
    void ChooseSelectedMove()
    {
        if (HelperMonkey.OutOfRange(selectedCard, cards.Count))
        {
            return;
        }

        AudioLibrary.Get().cards_selectCard.Play();

        ChoseMove(cards[selectedCard]);

        performBtn.SetActive(true);
    }

    public void ThisCardWasClickedOn(BattleCardInHand card)
    {
        if(BattleHandler.I().battleState_new != BattleHandler.BattleState.playerChooseMove)
        {
            return;
        }

        ThisCardWasSelected(card);
        ChooseSelectedMove();
    }

    /// <summary>
    /// Only updates the index. Card states are left as they are, since ChooseSelectedMove or a
    /// refresh sets them right after.
    /// </summary>
    public void ThisCardWasSelected(BattleCardInHand card)
    {
        if(BattleHandler.I().battleState_new != BattleHandler.BattleState.playerChooseMove)
        {
            return;
        }

        for (int i = 0; i < cards.Count; i++)
        {
            if(cards[i] == card)
            {
                selectedCard = i;
                return;
            }
        }

        Debug.LogWarning("HURMM WHA HAPPA??");
    }
    BattleCardInHand GetSelectedCard()
    {
        return HelperMonkey.SafeFetch_List(selectedCard, cards);
    }

    void Splay()
    {
        if(cardSplayer == null)
        {
            cardSplayer = GetComponentInChildren<CardSplayer>();
        }

        // Keeps the full splay through the four player choosing and confirming states. In any
        // other state the cards close to a 10 unit offset.
        float o = splay;

        if (BattleHandler.I().battleState_new != BattleHandler.BattleState.playerChooseTarget && BattleHandler.I().battleState_new != BattleHandler.BattleState.playerChooseMove && 
            BattleHandler.I().battleState_new != BattleHandler.BattleState.playerConfirmTarget && BattleHandler.I().battleState_new != BattleHandler.BattleState.playerConfirmMove)
        {
            o = 10f;
        }

        cardSplayer.horizontalOffset = o;
    }

    public void CardAdded(MoveInBattle card)
    {
        CreateCard(card);
        // Refreshes with interactable false, so the remaining cards are shown as chosen_butOpened
        // rather than available.
        RefreshHand(false);
    }

    public void RefreshHand(bool interactable = true)
    {
        // Re-reads the hand, since BattleHandler may have replaced or changed it.
        hand = BattleHandler.I().playerTeam.hand;

        List<BattleCardInHand> remain = new List<BattleCardInHand>();

        foreach (BattleCardInHand card in cards)
        {
            card.Refresh();

            if(CanSelectCard(card))
            {
                card.SetState(interactable ? BattleCardInHand.CardState.available : BattleCardInHand.CardState.chosen_butOpened);
                remain.Add(card);
            }
            else
            {
                // Hidden cards are dropped from cards but their objects stay in the scene.
                card.SetState(BattleCardInHand.CardState.hidden);
            }
        }

        cards = remain;

        OrderHand();

        if (interactable)
        {
            if(cards.Count == 0)
            {
                selectedCard = -1;
            }
            else
            {
                // An index that is now out of range falls back to the first card. An index still
                // in range is kept even if it now points at a different card after sorting.
                selectedCard = HelperMonkey.OutOfRange(selectedCard, cards.Count) ? 0 : selectedCard;
                cards[selectedCard].SetState(BattleCardInHand.CardState.selected);
            }
        }

        GetComponentInChildren<CardSplayer>().Refresh();
    }

    /// <summary>
    /// Sorts cards by each move's sortingHelper, then moves each card and its root to the end of
    /// their parents in that order. Later cards therefore draw on top and the order of the objects
    /// matches the list.
    /// </summary>
    public void OrderHand()
    {
        BattleCardInHand[] sorted = cards.ToArray();

        System.Array.Sort(sorted, (x, y) => x.move.sortingHelper.CompareTo(y.move.sortingHelper));

        cards = HelperMonkey.ArrayToList(sorted);

        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].transform.SetAsLastSibling();
            cards[i].root.SetAsLastSibling();
        }
    }

    public void CardWasDiscarded(MoveInBattle move)
    {
    }

    /// <summary>
    /// Finds the card that owns the clicked renderer object. MoveRendererToCard does the same
    /// lookup and returns the card, or null when nothing matches.
    /// </summary>
    public void MoveClickedOn(GameObject move)
    {
        foreach (BattleCardInHand card in cards)
        {
            if(card.ThisBelongsToMe(move))
            {
                ChoseMove(card);
                return;
            }
        }
    }
    public BattleCardInHand MoveRendererToCard(GameObject move)
    {
        foreach (BattleCardInHand card in cards)
        {
            if (card.ThisBelongsToMe(move))
            {
                return card;
            }
        }
        return null;
    }

    public void ChoseMove(BattleCardInHand card)
    {        
        if(BattleHandler.StateIsNot(BattleHandler.BattleState.playerChooseMove))
        {
            return;
        }

        // A move that can't be performed shows its reason in an error tip, and the state stays
        // unchanged.
        if(!card.move.CanBePerformed())
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init(card.move.cantBePerformed_reason);
            return;
        }

        MoveInBattle chosenMove = card.move;

        if(!hand.Contains(chosenMove))
        {
            return;
        }

        BattleHandler.I().chosenMove_new = chosenMove;
        // HideHand sets every remaining card to chosen_butOpened first, and the next line then
        // marks the picked card as chosen.
        HideHand();
        card.SetState(BattleCardInHand.CardState.chosen);

        GetComponentInChildren<CardSplayer>().Refresh();

        
        BattleHandler.I().TransitionState(BattleHandler.BattleState.playerConfirmTarget);
    }

    public void ClickPerform()
    {
        BattleHandler.I().ConfirmOobletSelected();
    }

    /// <summary>
    /// Cards whose move has left the hand are hidden and the rest stay open but not selectable. The
    /// card tooltip is closed as well.
    /// </summary>
    public void HideHand()
    {
        foreach (BattleCardInHand card in cards)
        {
            bool hide = !hand.Contains(card.move);

            card.SetState( hide ? BattleCardInHand.CardState.hidden: BattleCardInHand.CardState.chosen_butOpened);
        }
        UI_BattleCardTooltip.instance.BeginClose();
    }
    
}
