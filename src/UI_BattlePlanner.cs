/*
 * Runs the pre-battle screen where the player assigns follower ooblets to slots, one slot for each
 * planned opponent, and then starts the battle. Init sets up the plan, the empty slots, the
 * opponent hooks and the list callbacks. After that, Update redraws every ooblet each frame,
 * enables the begin button only when every slot is filled, and handles cancelling. Clicking a list
 * entry toggles that ooblet into the first free slot or out of its slot. BeginBattle turns the
 * slots into the plan's player team in slot order and hands the plan to BattleHandler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using Prime31.ZestKit;

public class UI_BattlePlanner : UI_Panel, IRecordInstance
{
    /// <summary>
    /// Set through RecordInstance. ClosingOrClosed reads it so other code can tell whether the
    /// planner is gone or on its way out.
    /// </summary>
    public static UI_BattlePlanner instance;
    BattlePlan bp;
    SimpleHerder wildOobletChallenger;
    public ListBehaviourHandler playerOobletsList;
    public Sprite selected;
    public Sprite unselected;
    bool ready;

    /// <summary>
    /// "[oobname]" is replaced in Init with the first opponent's highlighted name.
    /// </summary>
    public const string challenge_oneOoblet = "[oobname] challenges you to a dance battle!";
    public const string challenge_multiOoblet = "[oobname] & friends challenge you to a dance battle!";

    public delegate void DoThis();
    public event DoThis cancelAction;

    public TMP_Text challengeText;
    public TMP_Text quantText;

    public void RecordInstance() { instance = this; }


    [NonSerialized]
    List<PlayerOoblet> playerOoblets;
    /// <summary>
    /// Indices into OobletLibrary's dance idles. idle0 is used for the first opponent and idle1 for
    /// all the others.
    /// </summary>
    public int idle0;
    public int idle1;
    public Transform opponentHks_root;
    public Transform[] opponentHks;
    public Color selectedColor;
    public Color unselectedColor;
    public AltButtonJuice2 beginBattleButton;

    public static bool ClosingOrClosed()
    {
        return instance == null || instance.closing;
    }

    /// <summary>
    /// Only the plan is used here. The NPC challenger is not stored, so a cancel from this setup
    /// goes through cancelAction.
    /// </summary>
    public void Init(BattlePlan p, NPCController challenger)
    {
        Init(p);
    }
    public void Init(BattlePlan p, SimpleHerder srcChallenger)
    {
        wildOobletChallenger = srcChallenger;
        Init(p);
    }
    public void Init_Attack(BattlePlan p)
    {
        Init(p);
    }

    /// <summary>
    /// Fetches the generic modal panel when the planner wakes. OnPanelIsClosing closes it again if
    /// it still exists.
    /// </summary>
    private void Awake()
    {
        UIManager.I().GetPanel<UI_GenericModal>(null, 1);
    }

    public override void OnPanelIsClosing()
    {
        UI_GenericModal.CloseIfInstanced();
    }
    
    public void Init(BattlePlan p)
    {
        // Cleared here and set again only by the cancel path in Update, so it describes this
        // planning session only.
        OobletManager.I().playerCancelledBattle = false;

        bp = p;

        playerOoblets = OobletManager.I().GetCurrentFollowBabies();

        // One empty slot per opponent. For two opponents this is [null, null], and the begin
        // button stays disabled until both are filled.
        playerSlots = new List<PlayerOoblet>();

        RenderOpponents_CollectHks(bp.plannedOpponents);

        for (int i = 0; i < bp.plannedOpponents.Length; i++)
        {
            playerSlots.Add(null);
        }

        playerOobletsList.submitDelegate += List_PlayerOobletClick;
        playerOobletsList.rightClickDelegate += AltSubmitFollowBaby;
        playerOobletsList.xButtonDelegate += AltSubmitFollowBaby;
        playerOobletsList.renderDelegate += List_RenderPlayerOoblet;
        // Builds one list entry per follower. The entry index equals the index in playerOoblets,
        // which DrawOobletOnButton and the click handlers rely on.
        playerOobletsList.FillList(playerOoblets.Count);


        ready = true;

        string c = bp.plannedOpponents.Length == 1 ? challenge_oneOoblet : challenge_multiOoblet;

        string oobName = bp.plannedOpponents[0].oob.oobletType.visualName;

        challengeText.text = c.Replace("[oobname]", GraphicsLibrary.Get().HighlightRichText_Yellow(oobName));
    }

    void AltSubmitFollowBaby(int index, Transform root)
    {
        UI_MovesViewer ut = UIManager.I().GetPanel<UI_MovesViewer>();

        ut.Init(playerOoblets[index].stats);
    }

    /// <summary>
    /// Picks the hook group named after the opponent count (for example "2") and then its children
    /// "opp_0", "opp_1" and so on. The result is written back into opponentHks_root.
    /// </summary>
    void RenderOpponents_CollectHks(BattleableOoblet[] opponents)
    {
        opponentHks_root = opponentHks_root.transform.Find(opponents.Length.ToString());

        opponentHks = new Transform[opponents.Length];

        for (int i = 0; i < opponentHks.Length; i++)
        {
            opponentHks[i] = opponentHks_root.Find("opp_" + i.ToString());
            opponents[i].oob.UIOoblet().OverrideIdle(OobletLibrary.Get().danceIdles[i == 0 ? idle0 : idle1], 1f);
        }
    }
    void RenderOpponents_Update(BattleableOoblet[] ooblets)
    {
        for (int i = 0; i < ooblets.Length; i++)
        {
            ooblets[i].oob.UIOoblet().BeDrawn(opponentHks[i]);
        }
    }


    /// <summary>
    /// -1 for either index means nothing to draw. The ooblet is drawn at the "btn/hook" child of
    /// the matching list item.
    /// </summary>
    public void DrawOobletOnButton(int oobletIndex, int buttonIndex)
    {
        if(oobletIndex == -1 || buttonIndex == -1)
        {
            return;
        }
        Transform hook = playerOobletsList.uiList.items[buttonIndex].transform.Find("btn/hook");

        playerOoblets[oobletIndex].stats.UIOoblet().BeDrawn(hook);
    }

    /// <summary>
    /// Aggressive and special wild encounters can't be cancelled. Every other battle type can.
    /// </summary>
    bool CanFlee()
    {
        if (bp.battleType == BattlePlan.BattleType.aggressiveWild)
            return false;
        if (bp.battleType == BattlePlan.BattleType.specialWild)
            return false;

        return true;
    }

    public void Update()
    {
        // Does nothing unless the planner is the topmost modal, so input meant for a panel on top
        // is not handled here.
        if(UIManager.I().highestModal != this)
        {
            return;
        }

        // The button is enabled only when GetAvailableSlot finds no empty slot. BeginBattle
        // depends on this to know that every slot holds an ooblet.
        if(closing || GetAvailableSlot() != -1)
        {
            beginBattleButton.Disable();
        }
        else
        {
            beginBattleButton.UnDisable();
        }

        if (closing)
            return;

        if (ready)
        {
            for (int i = 0; i < playerOoblets.Count; i++)
            {
                DrawOobletOnButton(i, i);
            }
            RenderOpponents_Update(bp.plannedOpponents);
        }

        if(CanFlee())
        {
            if (InputController.I().CancelBtn())
            {
                // A wild challenger cancels its own battle and the game goes back to the normal
                // state. Otherwise the subscribed cancelAction handles the cancel.
                if (wildOobletChallenger != null)
                {
                    wildOobletChallenger.CancelBattle();
                    GameManager.I().TransitionState(GameManager.GameState.normal);
                }
                else if (cancelAction != null)
                {
                    cancelAction();
                }

                OobletManager.I().playerCancelledBattle = true;

                BeginClose();
            }
        }
        
    }

    /// <summary>
    /// Index i holds the player ooblet that will face plannedOpponents[i]. null marks a slot that
    /// is still free.
    /// </summary>
    List<PlayerOoblet> playerSlots; // acts as team Ooblets in battle. Each index corresponds to bp.opponent

    /// <summary>
    /// Returns the first null slot, or -1 when every slot is filled.
    /// </summary>
    int GetAvailableSlot()
    {
        for (int i = 0; i < playerSlots.Count; i++)
        {
            if(playerSlots[i] == null)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Does nothing when there is no free slot, so clicking more ooblets than there are opponents
    /// has no effect.
    /// </summary>
    public void PlayerOobletToggleOn(int index, int availableSlot)
    {
        if (availableSlot == -1)
            return;

        playerSlots[availableSlot] = playerOoblets[index];
    }

    /// <summary>
    /// GetSlotForThis returns -1 for an unselected ooblet, so the selection check keeps that value
    /// from being used as an index.
    /// </summary>
    public void PlayerOobletToggleOff(int oobletIndex)
    {
        int slotIndex = GetSlotForThis(playerOoblets[oobletIndex]);

        if (OobletIsSelected(playerOoblets[oobletIndex]))
        {
            playerSlots[slotIndex] = null;
        }
    }

    public void Refresh()
    {
        playerOobletsList.Refresh();
    }

    public void List_RenderPlayerOoblet(int index, Transform root)
    {
        PlayerOoblet oob = playerOoblets[index];
        int slotIndex = GetSlotForThis(oob);
        bool selected = OobletIsSelected(oob);

        OobletInfoRenderer stuff = root.GetComponentInChildren<OobletInfoRenderer>();
        stuff.Render(oob.stats);

        // Selected entries get a red level badge and unselected ones a purple one.
        stuff.oobletLevel.transform.parent.GetComponent<Image>().color = selected ? HelperMonkey.HexToColor(0xFF6565) : HelperMonkey.HexToColor(0x6557BA);

        root.Find("btn").GetComponent<Image>().color = selected ? selectedColor : unselectedColor;

        // Selected entries tween to full size and the others to 85%. setIsTimeScaleIndependent
        // keeps the tween running even when the time scale is changed.
        Vector3 wantScale = selected ? Vector3.one : Vector3.one * 0.85f;
        root.ZKlocalScaleTo(wantScale, 0.25f).setIsTimeScaleIndependent().start();

        root.GetComponentInChildren<AltButtonJuice2>().UnDisable();
    }

    /// <summary>
    /// The free slot is looked up before toggling. A click on an already selected ooblet frees its
    /// slot instead, and the refresh redraws every entry with the new state.
    /// </summary>
    public void List_PlayerOobletClick(int index, Transform root)
    {
        int avail = GetAvailableSlot();

        if (!OobletIsSelected(playerOoblets[index]))
        {
            PlayerOobletToggleOn(index, avail);
        }
        else
        {
            PlayerOobletToggleOff(index);
        }

        Refresh();
    }

    public void List_PlayerOobletDeSelect(int index, Transform root)
    {
    }

    public bool OobletIsSelected(PlayerOoblet oob)
    {
        return (GetSlotForThis(oob) == -1) ? false : true;
    }

    /// <summary>
    /// Uses List.IndexOf, so it returns the first slot holding this ooblet, or -1 if none does.
    /// </summary>
    public int GetSlotForThis(PlayerOoblet oob)
    {
        return playerSlots.IndexOf(oob);
    }

    public void BeginBattle()
    {
        if (beginBattleButton.IsDisabled())
            return;

        BeginClose();

        // Built in slot order, so player i is matched with opponent i.
        bp.plannedPlayers = new BattleableOoblet[playerSlots.Count];

        for (int i = 0; i < bp.plannedPlayers.Length; i++)
        {
            bp.plannedPlayers[i] = new BattleableOoblet(playerSlots[i].stats, 0, BattleableOoblet.BattleOobletType.playerOoblet);
        }

        BattleHandler.I().AttemptToInitiateBattle(BattleData.Create(bp));

        // In a wild battle, the first opponent type's favourite foods are consumed after the
        // battle request has been made.
        if (IsWild())
        {
            bp.plannedOpponents[0].oob.oobletType.FavouriteFoods().Consume();
        }
    }

    bool IsWild()
    {
        return 
            bp.battleType == BattlePlan.BattleType.aggressiveWild ||
            bp.battleType == BattlePlan.BattleType.specialWild ||
            bp.battleType == BattlePlan.BattleType.voluntaryWild;
    }
}
