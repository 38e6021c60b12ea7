/*
 * Prompt asking whether to dance with a herd, built from the herd's first ooblet. Init lists that
 * ooblet's favourite foods one unit per cell and records whether the player holds them. It also
 * switches the game to the cutscene state, aims the camera at the ooblet and writes a colour-coded
 * need/have line. Each frame Update moves the prompt toward the challenger's top transform on
 * screen. On confirm it runs a chain of checks before confirming the battle; cancel returns the
 * game to its normal state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;

public class UI_OobletChallengePopup2 : UI_Panel, IRecordInstance
{
    public static UI_OobletChallengePopup2 instance;
    public HerdLog herd;
    public NewScrollingText msg;
    bool init;
    public ListBehaviourHandler itemList;
    public RectTransform uiRoot;
    List<CollectableItem> favItems;
    bool playerHas;
    public TMP_Text itemDesc;
    SimpleHerder challenger;
    Transform target;
    public bool cheat;
    public Canvas canvas;

    /// <summary>
    /// Distance in canvas units beyond which SnapLerp jumps straight to the target instead of
    /// easing toward it.
    /// </summary>
    const float max = 150;
    public const float speed = 2;
    public void RecordInstance()
    {
        instance = this;
    }

    public void Init(HerdLog _herd, SimpleHerder _challenger)
    {
        this.herd = _herd;
        // The challenger's top transform is the on-screen anchor that Update follows every frame.
        this.target = _challenger.OC().FindTop();
        challenger = _challenger;
        itemList.renderDelegate += RenderFavItem;
        
        // Only the first ooblet in the herd decides which foods are required.
        ItemLibrary.ItemAndAmountGroup itemsNeeded = _herd.ooblets[0].oobletType.FavouriteFoods();
        playerHas = itemsNeeded.PlayerHas(InventoryManager.PlayerInv());
        favItems = itemsNeeded.AsFlatItemList();
        itemList.FillList(favItems.Count);
        
        GameManager.I().TransitionState(GameManager.GameState.cutscene);


        string message = "Dance with [oobletName]?".Replace("[oobletName]", GraphicsLibrary.Get().HighlightRichText_Yellow(_herd.ooblets[0].oobletType.visualName));
        msg.BeginWrite(message);
        CameraLerp.instance.ChangeTarget(_herd.ooblets[0].oobletInWorld.transform, false);

        // The text line describes only the first entry of the required foods. An amount of 1 picks
        // the singular display name, and anything larger picks the plural.
        int amount = itemsNeeded.items[0].amount;
        // "green" is swapped for teal when the player has the items and for red otherwise. This
        // happens before the item name is inserted, so a name containing "green" is left
        // untouched. Example: need 3, hold 1 gives "3 <plural name> (you have 1)".
        string item = "<color=green>[need]</color> [items] <color=#9883E5>(you have <color=green>[have]</color>)</color>"
            .Replace("green", playerHas ? "#38c19f" : "#ff4343")
            .Replace("[items]", amount > 1 ? itemsNeeded.items[0].itm.DisplayName(true) : itemsNeeded.items[0].itm.DisplayName(false))
            .Replace("[need]", amount.ToString())
            .Replace("[have]", InventoryManager.PlayerInv().NumberOfThisItem(itemsNeeded.items[0].itm).ToString());
        itemDesc.text = item;
    }

    public void RenderFavItem(int index, Transform root)
    {
        RenderFavItem_S(index, root, favItems);
    }

    public static void RenderFavItem_S(int index, Transform root, List<CollectableItem> items)
    {
        root.Find("icon").GetComponent<Image>().sprite = items[index].Sprite;
        // Item at index i counts as held when the player has as many of it as the flat list holds
        // up to i, so each unit of each item is ticked off in order.
        int needed = 0;
        for (int i = 0; i <= index; i++)
        {
            if (items[i] == items[index])
            {
                needed++;
            }
        }
        // For a list [A, A, B] at index 1, needed is 2, so the second A is ticked only if the
        // player holds at least two A.
        bool greyout = InventoryManager.PlayerInv().HasItem(items[index], needed);

        // greyout is true when the player holds enough; the icon is greyed only when it is false,
        // and the check mark shows only when it is true.
        GraphicsLibrary.GreyOut(root.Find("icon").gameObject, !greyout);
        root.Find("check").gameObject.SetActive(greyout);
    }


    void OnGUI()
    {
        
    }

    public static bool ClosingOrClosed()
    {
        return instance == null || instance.closing;
    }

    public void Update()
    {
        if (closing)
        {
            return;
        }
        // The required number of participants is read from BattlePlan every frame, before any
        // input is handled.
        int need = BattlePlan.NumberOfParticipants(NPCName.nobody, herd);


        if (InputController.I().CancelBtn())
        {
            CloseThisPanel(true);

        }
        // The checks run in order, and the first failure shows its error tip and returns. That
        // return also skips this frame's position update.
        if (InputController.I().ConfirmButton())
        {
            // The cheat flag bypasses only the item check; the ooblet checks still apply.
            if(!playerHas && !cheat)
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("You don't have the items!");
                return;
            }
            if(!OobletManager.I().PlayerHasFollowBabies(false))
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("No ooblets!");
                return;
            }
            if(!OobletManager.I().PlayerHasFollowBabies(true))
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("No ooblets who can battle!");
                return;
            }
            if(OobletManager.I().NumberOfFollowBabies(true) < need)
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("You need at least [x] ooblets".Replace("[x]", need.ToString()));
                return;
            }
            // The confirm path passes false, so the game is not sent back to its normal state and
            // keeps the cutscene state set in Init.
            AttemptToChallenge();
            CloseThisPanel(false);
        }
        Vector2 pos = UIManager.I().ScreenPosition(target.position, true, canvas);
        uiRoot.anchoredPosition = SnapLerp(uiRoot.anchoredPosition, pos, Time.deltaTime * speed);
    }

    public Vector2 SnapLerp(Vector2 a, Vector2 b, float t)
    {
        // Example: from (0,0) to (200,0) the gap of 200 is over 150, so b is returned. To (100,0)
        // with t = 0.032 the result is (3.2,0).
        if ((a - b).magnitude > max)
        {
            return b;
        }
        return Vector2.Lerp(a, b, t);
    }

    public void CloseThisPanel(bool canceled)
    {
        BeginClose();
        if (canceled)
        {
            // Only a cancel restores the normal game state. Both paths reset the camera and put
            // the challenger back into needTarget.
            GameManager.I().GoToNormalState();
        }
        CameraLerp.InstantDefault();
        challenger.EnterState(SimpleHerder.State.needTarget);

    }

    public void AttemptToChallenge()
    {
        // This local challenger comes from the herd and hides the field set in Init. If it is
        // null, the battle is not confirmed, but the panel still starts closing.
        SimpleHerder challenger = herd.GetChallenger();
        if (challenger != null)
        {
            challenger.ConfirmBattle();
        }
        BeginClose();
    }
}
