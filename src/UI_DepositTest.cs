using UnityEngine.UI;
using TMPro;
using UnityEngine;

/// <summary>
/// Panel for putting items into a DepositTest, either a quest deposit or a town project, with
/// click-to-hold transfers between the player inventory and the deposit slots.
/// </summary>
public class UI_DepositTest : UI_Panel , IRecordInstance{
    public static UI_DepositTest instance;

    public Canvas canvas;
    /// <summary>
    /// Held-cell state is static, so only one held item exists across all panels that use these
    /// helpers.
    /// </summary>
    public static CollectableItem chosenItem;

    public NewInventoryRenderer inventoryRenderer;
    public MyContentSizeFitter fitter;

    public ListBehaviourHandler deposit_lbh;

    DepositTest deposit;

    private static InventoryCell mHeldCell = null;
    private static int mLastHeldFrame = 0;

    public GameObject duplicateTile;


    public ContainedText depositName;
    public ContainedText depositMessage;
    public AltButtonJuice2 submitBtn;

    public void RecordInstance() {
        instance = this;
    }

    /// <summary>
    /// The inventory cell currently "held"... meaning the player clicked
    /// it once, and is waiting for them to click on another cell. 
    /// </summary>
    public static InventoryCell heldCell
    {
        get => mHeldCell;
        set {
            mHeldCell = value;
            // this gets around a timing issue where there's a frame
            // where heldCell == null intentionally to abort another input
            // but then the next frame other items try to see if they're
            // holding something, and it's false, because the Update() loop
            // isn't resytemized enough.
            if (mHeldCell == null)
                mLastHeldFrame = Time.frameCount;
        }
    }

    public void DepositAllButton() {
        deposit.PullAllFromPlayerInventory();
        Refresh(true);
    }

    public void ReadyButton() {
        if (submitBtn.IsDisabled())
            return;

        bool hasRequirements = false;
        // Quest deposits check the deposited items against the requirements; town projects ask the
        // project itself.
        if (deposit.isNotTownProjectDeposit) {    // quest
            InventoryContainer allItems = deposit.depositedItems;
            hasRequirements = deposit.depositRequirements.PlayerHas(allItems);

        } else {                                    // town project
            hasRequirements = deposit.tp.CanBeActivated();

        }

        if (hasRequirements) {
            UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Really?", 0f);
            UI_ConfirmationDialog.instance.action += DoUnlock;
            UI_ConfirmationDialog.instance.cancelAction += Cancel;

        } else {
            UIManager.I().GetPanel<UI_InfoDialog>().ShowText("You don't have all the required items for this!", true, 700f);
        }
    }

    void DoUnlock_JustQuest() {
        QuestManager.I().CompleteQuest( deposit.associatedQuest );
        BeginClose();
        deposit.PoofDestroy();
    }

    void DoUnlock() {
        if (deposit.isNotTownProjectDeposit) {
            DoUnlock_JustQuest();
            return;
        }

        TownProjectState t = deposit.tp;
        t.BeDone();

        if (t.id == TownProjects.TownProjectTag.houseFixUp0)
            deposit.renderAsEmpty = true;
        Refresh(true);

        BeginClose();

        // Runs after BeginClose, so the follow-up event starts with this panel already closing.
        if( t.id == TownProjects.TownProjectTag.houseFixUp0 )
            EventChain_TownProjects.instance.HouseFixupDone(null);
    }

    void Cancel() {

    }

    public void Init(TownProjects.TownProjectTag tptag) {
        // Opens on the first DepositTest in the scene whose project matches; if none matches, the
        // panel is left uninitialised.
        foreach (DepositTest d in FindObjectsOfType<DepositTest>()) {
            if( d.tp.id == tptag) {
                Init(d);
                return;
            }
        }
    }

    public void Init(DepositTest d) {
        deposit = d;

        depositName.SetText( d.depositName );
        depositMessage.SetText( d.depositMessage );

        inventoryRenderer.standardTooltip = "add";
        // The submit handler is hooked before inventoryRenderer.Init, and the extra render pass
        // after it, so it layers on top of the standard cell rendering.
        inventoryRenderer.lbh.submitDelegate += ClickedOnInventoryCell;
        inventoryRenderer.Init();
        inventoryRenderer.lbh.renderDelegate += SecondaryRenderInventoryCell;
        deposit_lbh.renderDelegate += RenderDepositCell;
        deposit_lbh.submitDelegate += ClickedOnDepositCell;
        deposit_lbh.selectDelegate += SelectedDepositCell;
        deposit_lbh.deselectDelegate += DeselectedDepositCell;
        Refresh(false);

        deposit_lbh.GetComponent<CustomGridLayoutGroup>().UpdateGrid();
        deposit_lbh.GetComponent<MyContentSizeFitter>().Resize(true);
        fitter.Resize();
    }

    /// <summary>
    /// Cells the deposit does not need, or empty cells, look disabled and get no "add" prompt but
    /// can still be clicked.
    /// </summary>
    void SecondaryRenderInventoryCell(int index, Transform root) {

        InventoryCell c = InventoryManager.PlayerInv().GetContents(index);
        // A null inventory cell means the gummy slot, which is not kept in the player inventory.
        if (c == null) {
            c = GummyCell();
        }
        bool k = false;
        if (!c.IsEmpty() && !deposit.depositRequirements.IncludesThis(c.template))
            k = true;
        if (c.IsEmpty())
            k = true;

        // still want these to be able to click on!
        root.GetComponentInChildren<UnityEngine.UI.Button>().interactable = true;

        if (k) {
            root.GetComponentInChildren<AltButtonJuice2>().Disable();

        } else {
            root.GetComponentInChildren<AltButtonJuice2>().UnDisable();

        }

        root.GetComponentInChildren<ToolTippableUI>().aButton = (k) ? "" : "add";

    }

    
    public void Refresh(bool itemsChanged) {
        GummyCell();
        deposit_lbh.FillList(deposit.depositedItems.itms.Count);

        RenderDuplicateCell();

        inventoryRenderer.Refresh(deposit.RequiresGummies());

        if (deposit.RequirementsHaveBeenDeposited())
            submitBtn.UnDisable();
        else
            submitBtn.Disable();

        if (itemsChanged) {
            deposit.RefreshStack();
        }
    }

    #region transfers

    public static void TryTransfer(InventoryCell cell, InventoryContainer to) {
        // Gummies going back to the player are added to the separate gummy cell rather than to a
        // regular inventory slot.
        if (cell.template == FullItemLibrary.Get().GetItem("gummiesitem")) {
            Debug.Log("<color=green>GUMMIES</color>");
            if (to.isPlayerInventory) {
                NewInventoryRenderer.GummyCell().amt += cell.amt;
                NewInventoryRenderer.GummyCell();
                cell.FullyDeplete();
                return;
            }
        }

        if (!cell.IsEmpty()) {
            CollectableItem i = cell.template;
            int a = cell.amt;

            // Moves the whole stack or nothing; if it does not fit, the cell is untouched and a
            // "no space!" tip appears.
            if (to.CanAcceptItem(i, a)) {
                cell.FullyDeplete();
                to.Add(i, a);
                return;
            }

            UIManager.I().GetPanel< UI_ErrorTip>().Init_CenterOfScreen("no space!");
        }
    }

    public static void TryTransfer_Limited(InventoryCell cell, InventoryContainer to) {
        // Spreads the cell over the deposit slots in order, each slot taking only what its type
        // and quantity limit allow; slots also get their limit item set as their template.
        for (int i = 0; i < to.itms.Count; i++) {
            if (!cell.IsEmpty()) {
                int a = GetMaximumOfItemICanDropOnThis(cell, to.itms[i]);
                Debug.Log(a);
                if (a != 0) {
                    cell.ConsumeAmt(a);
                    to.itms[i].amt += a;
                    to.itms[i].template = to.itms[i].quickLimitItem;
                }
            }
        }
    }

    public void ClickedOnDepositCell(int index, Transform root) {
        InventoryCell cell = deposit.depositedItems.itms[index];
        // The deposit cell is limited to its requirement entry, so deposit slot i always matches
        // requirement i.
        cell.Limit(deposit.depositRequirements.items[index]);

        TryTransfer(cell, InventoryManager.PlayerInv());
        Refresh(true);
    }

    public void SelectedDepositCell(int index, Transform root) {
        CollectableItem item = deposit.depositRequirements.items[index].itm;
        UIManager.I().GetPanel< UI_FloatingItemDescriber>().Position(   root.GetComponentInChildren<AltButtonJuice2>().transform )
                        .Mode_None().DescribeThis(item);
    }

    public void DeselectedDepositCell(int index, Transform root) {
        UI_FloatingItemDescriber.CloseIfInstanced();
    }

    public override void OnPanelIsClosing() {
        UI_FloatingItemDescriber.CloseIfInstanced();
    }

    public void OnDestroy() {
        heldCell = null;
    }

    /// <summary>
    /// Sets each deposit slot's limit from its requirement before a transfer, so
    /// TryTransfer_Limited knows each slot's type and cap.
    /// </summary>
    void LimitDepositItems() {
        for (int i = 0; i < deposit.depositedItems.itms.Count; i++) {
            deposit.depositedItems.itms[i].Limit(deposit.depositRequirements.items[i]);
        }
    }

    public void ClickedOnInventoryCell(int index, Transform root) {
        InventoryCell cell = InventoryManager.PlayerInv().GetContents( index );
        if (cell == null) {
            cell = NewInventoryRenderer.GummyCell();
        }
        LimitDepositItems();
        TryTransfer_Limited(cell, deposit.depositedItems);
        Refresh(true);
    }

    #endregion


    #region using the keyboard to go between the inventory and deposit 

    /// <summary>
    /// pick up an item from a location
    /// </summary>
    public static void ClickedOnCell_Pickup(InventoryCell c) {
        if (!c.IsEmpty()) {
            heldCell = c;
            UI_FloatingItemDescriber.CloseIfInstanced();  
            // instanced to avoid having to instance it if we don't have to.
        }
    }

    /// <summary>
    /// pick up an item from a location and choose not to sort because you don't have enough room for
    /// a full swap
    /// </summary>
    public static void ClickedOnCell_Merge(InventoryCell c) {
        // Only the part that fits moves; the held cell is released once it is used up.
        int amt = GetMaximumOfItemICanDropOnThis(c);
        c.amt += amt;
        heldCell.amt -= amt;

        if (heldCell.amt <= 0)
            heldCell = null;
    }


    static int GetMaximumOfItemICanDropOnThis(InventoryCell dropThis, InventoryCell onThis) {
        // if this cell has a limit of an item, then this is where you fill one back up
        // you can't merge it with another item type if this cell has a limit
        if ( onThis.quickLimitItem !=null && ( onThis.quickLimitItem != dropThis.template )) {
            return 0;
        }

        int amt = dropThis.amt;

        // does this cell have a limit, and is filling this cell back up possible?
        if (onThis.HasQuantityLimit()) {
            // if placing as much of the item as i can will go over the limit,
            // simply change the amount to exactly the amount that would make it
            // and not go over.
            if ((amt + onThis.amt) > onThis.quickLimitAmt) {
                // Caps the amount at the room left: with a limit of 10, 7 already there and 5
                // being dropped, only 3 move.
                amt = onThis.quickLimitAmt - onThis.amt;
            }
        }
        
        return amt;
    }

    /// <summary>
    /// drop "held cell" on this new cell but only the maximum of it you can
    /// </summary>
    static int GetMaximumOfItemICanDropOnThis(InventoryCell c) {
        return GetMaximumOfItemICanDropOnThis( heldCell, c );
        
    }

    /// <summary>
    /// swap the items with those in another cell. just a simple transaction.
    /// </summary>
    public static void ClickedOnCell_Swap(InventoryCell c) {
        // Clicking the held cell again just drops the hold.
        if (c == heldCell) {
            heldCell = null;
            return;
        }

        // a bunch of overcomplicated logic so that different cells can have
        // limits
        int amt = GetMaximumOfItemICanDropOnThis(c);
        
        
        // Limited cells take only what fits and keep the rest held; unlimited cells swap contents
        // fully and always clear the hold.
        if (c.HasQuantityLimit()) {
            c.template = heldCell.template;
            c.amt += amt;
            heldCell.amt -= amt;

            if (heldCell.amt == 0) {
                heldCell = null;
            }
        } else {
            int j = 1;
            InventoryManager.I().TransferContents(heldCell, c);
            if (j != 0) {
                heldCell = null;
            }
        }
    }

    private void OnGUI() {
    }

    /// <summary>
    /// cell [c] was clicked on while another cell is being "held"
    /// </summary>
    public static void ClickedOnCell_Drop(InventoryCell c) {
        // Wrong item types are rejected with an error tip, and the hold stays as it was.
        if (!c.CanContentsTransfer(heldCell)) {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("Wrong item!", -1,false,true);
            return;
        }

        bool doSort = false;

        // there's an item already here
        if ( c != heldCell && !c.IsEmpty() && !heldCell.IsEmpty() && c.template == heldCell.template) {
            doSort = true;
        }


        if (doSort)
            ClickedOnCell_Merge(c);
        else // don't allow sorting
            ClickedOnCell_Swap(c);
    }
    #endregion

    public static void ClickedOnCell(InventoryCell c) {
        if (heldCell == null) {
            ClickedOnCell_Pickup(c);
        } else {
            ClickedOnCell_Drop(c);
        }
    }

    InventoryCell GummyCell() {
        return NewInventoryRenderer.GummyCell();
    }



    // realtime rendering part
    public void RenderDepositCell(int index, Transform root) {

        InventoryCell cell = deposit.depositedItems.GetContents(index);
        NewInventoryRenderer.RenderCell(cell, root, false, "transfer");

        // as item in deposit
        var dep = deposit.depositRequirements.items[index];

        // The meter shows deposited against required amount; an empty slot shows 0.
        root.GetComponentInChildren<UI_LinearMeter>().SetValues(cell.IsEmpty() ? 0 : cell.amt, dep.amount);

        var i = root.Find("btn/icon").GetComponent<Image>();
        i.sprite = dep.itm.Sprite;
        GraphicsLibrary.GreyOut( i.gameObject, cell.IsEmpty(),true,false);
        i.enabled = true;

        var tf = root.Find("btn/amt_bg");
        var a = tf.gameObject;
        a.SetActive(true);

        // Empty slots show just the required amount in a narrow 40px badge; filled ones show
        // "have/need" in a 100px badge.
        a.GetComponentInChildren<TMP_Text>().text = (cell.IsEmpty()) ? (dep.amount.ToString()) : (cell.amt.ToString()+"/"+dep.amount.ToString());
        (tf.transform as RectTransform).sizeDelta = new Vector2((cell.IsEmpty()) ? 40 : 100, 40);

        root.GetComponentInChildren<UnityEngine.UI.Button>().interactable = true;
        root.GetComponentInChildren<ToolTippableUI>().aButton =  ( cell.IsEmpty()) ? "" : "take";
    }

    public void RenderDuplicateCell() {
        duplicateTile.SetActive(heldCell != null);
        if (heldCell == null)
            return;

        duplicateTile.transform.Find("btn/icon").GetComponent<Image>().sprite = 
                    heldCell.IsEmpty() ? null : heldCell.template.Sprite;
    }

    public static bool ClosedOrClosing() {
        if (instance == null) return true;
        return instance.closing;
    }

    /// <summary>
    /// Is the player "holding" an item?
    /// </summary>
    public static bool IsHeld(bool includeFrameCheck = true) {
        bool realResult = heldCell != null;

        if (includeFrameCheck) {
            // Also true on the frame a hold was cleared, so other handlers in that frame still see
            // it as held.
            return realResult || (!realResult && mLastHeldFrame == Time.frameCount);
        } else {
            return realResult;
        }
    }

    private void Update() {
        if (opening || closing) return;
        // Cancel first drops a held item; only a cancel with nothing held closes the panel.
        if (InputController.I().CancelBtn()) {
            if (heldCell != null) {
                heldCell = null;
                Refresh(false);
            } else {
                BeginClose();
            }
        }

        if (duplicateTile == null || !duplicateTile.activeSelf) return;


        if (InputController.I().UsingMouse()) {
            UI_Inventory.MatchDuplicateItemToCursor(duplicateTile, canvas);
        } else {
            UI_Inventory.MatchDuplicateItemToSelectedCell(duplicateTile);
        }


    }
}
