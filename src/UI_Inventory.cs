/*
 * Runs the inventory page of the grumboire: the item grid, money and zowie counts, XP, clubhouse
 * tokens and buttons to the other pages. Init fills the texts and icons, hooks submit, select,
 * render and options callbacks onto the grid's list handler, then draws the grid and the token
 * list. Moving items goes through the static held cell in UI_DepositTest, shown by a floating
 * duplicate tile that Update moves to the cursor or to the selected cell. The options menu stores
 * the chosen cell in a field that the argument-less menu actions later read.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Inventory : UI_Panel, IRecordInstance, IGrumboirePage
{
    public static UI_Inventory instance;

    /// <summary>
    /// Floating copy of the held item's icon; it may be null, and every use checks for that.
    /// </summary>
    public GameObject duplicateTile;
    public Canvas canvas;

    public TMP_Text moneyText;
    public TMP_Text zowiesText;
    /// <summary>
    /// Set by SelectCell and read by ShowInfoBox; null means the describer is closed.
    /// </summary>
    CollectableItem hoverItem;

    public GameObject infoBox;
    GameObject lastHoverBtn;

    public Transform playerHook;

    public RenderUIMesh gummiesIcon;
    public RenderUIMesh zowiesIcon;

    public TMP_Text[] playerName;

    public Vector2 start;
    public Vector2 space;
    public Vector2 hotbarSpace;
    public int columns;

    public NewInventoryRenderer invRend;

    public ListBehaviourHandler clubhouseTokens_list;
    public Color[] chColors;

    /// <summary>
    /// Built by GetGotClubhouseTokens: the tokens with a count of at least one, in clubhouseTokens
    /// order.
    /// </summary>
    List<CollectableItem> clubhouseTokens_got;
    public CollectableItem[] clubhouseTokens;

    /// <summary>
    /// Set by CellRightClickedOn, because the menu actions take no arguments and act on this cell.
    /// </summary>
    InventoryCell cellLastSelected_forContextMenu;

    public GameObject clothingBtnGrp;

    public UI_LinearMeter meter;
    public TMP_Text xpText_total;
    public TMP_Text levelText;

    public AltButtonJuice2 tinstleTasksBtn;

    public void RecordInstance()
    {
        instance = this;
    }

    /// <summary>
    /// Sets up the page each time it opens: the task button state, XP, name, money, icons, grid
    /// callbacks and the token list.
    /// </summary>
    public void Init()
    {
        if (SystemToggle.Get().TinstleTasks())
        {
            tinstleTasksBtn.UnDisable();
            tinstleTasksBtn.GetComponent<ToolTippableUI>().tooltipMessage = "Tinstle Tasks";
        }
        else
        {
            tinstleTasksBtn.Disable();
            tinstleTasksBtn.GetComponent<ToolTippableUI>().tooltipMessage = "?";
        }

        RenderXP();

        InventoryManager.I().RefreshInventorySize();

        foreach (var i in playerName)
        {
            i.text = InventoryManager.I().playerName;
        }

        int money = InventoryManager.I().money;
        // DisplayName receives true for every amount except exactly 1; e.g. 0 and 2 both pass
        // true, 1 passes false.
        moneyText.text = money.ToString() + " " + ItemLibrary.Get().gummy.DisplayName(!(money == 1));
        // A null sparklePoints shows as 0.
        int zowieAmt = InventoryManager.I().sparklePoints == null ? 0 : InventoryManager.I().sparklePoints.amt;
        zowiesText.text = zowieAmt.ToString() + " " + ItemLibrary.Get().zowie.DisplayName(!(zowieAmt == 1));

        gummiesIcon.Render(GraphicsLibrary.Get().gummiesMesh, GraphicsLibrary.Get().justForGummies);
        zowiesIcon.Render(ItemLibrary.Get().zowie.GetUIMesh(), GraphicsLibrary.Get().biggerSwatch);

        invRend.lbh.submitDelegate += ClickedOnInventoryCell;
        invRend.Init();

        invRend.lbh.selectDelegate += SelectCell;
        invRend.lbh.renderDelegate += SecondaryRenderInventoryCell;
        
        // Mouse users open the options menu with a right-click and pad users with the X button;
        // the choice is made once, when Init runs.
        if(InputController.I().UsingMouse())
        {
            invRend.lbh.rightClickDelegate += RightClickCell;
        }
        else
        {
            invRend.lbh.xButtonDelegate += RightClickCell;
        }

        invRend.Refresh();
        invRend.ResizeForGrumboire(invRend.transform.parent);

        // The token list reflects only the tokens held when Init runs.
        GetGotClubhouseTokens();
        clubhouseTokens_list.renderDelegate += RenderClubhouseToken;
        clubhouseTokens_list.FillList(clubhouseTokens_got.Count);
    }

    public override void OnPanelIsClosing()
    {
        base.OnPanelIsClosing();

        if(duplicateTile != null)
        {
            duplicateTile.SetActive(false);
        }

        UI_DepositTest.heldCell = null;

        UI_FloatingItemDescriber.CloseIfInstanced();
    }

    /// <summary>
    /// Finds where the held token sits in the full clubhouseTokens array and uses that position in
    /// chColors, so the two arrays are parallel; e.g. if the first held token is
    /// clubhouseTokens[2], the entry is tinted chColors[2].
    /// </summary>
    void RenderClubhouseToken(int index, Transform root)
    {
        int indexWork = 0;

        for (int i = 0; i < clubhouseTokens.Length; i++)
        {
            if(clubhouseTokens_got[index] == clubhouseTokens[i])
            {
                indexWork = i;
            }
        }

        root.GetComponent<Image>().color = chColors[indexWork];

        root.GetComponent<ContainedText>().SetText(InventoryManager.I().clubhouseTokenInventory.NumberOfThisItem(clubhouseTokens_got[index]).ToString());

        root.Find("mesh").GetComponent<RenderUIMesh>().Render(clubhouseTokens_got[index].mesh, null, clubhouseTokens_got[index].replacementTexture);
    }

    void GetGotClubhouseTokens()
    {
        clubhouseTokens_got = new List<CollectableItem>();

        for (int i = 0; i < clubhouseTokens.Length; i++)
        {
            if(InventoryManager.I().clubhouseTokenInventory.NumberOfThisItem(clubhouseTokens[i]) >= 1)
            {
                clubhouseTokens_got.Add(clubhouseTokens[i]);
            }
        }
    }

    /// <summary>
    /// Runs as the grid's render callback for each cell, refreshing its tooltip labels and showing
    /// the child "notification" only when the cell holds at least 4 of the item with this reference
    /// id, the same count that enables "assemble" in the options menu.
    /// </summary>
    public void SecondaryRenderInventoryCell(int index, Transform root)
    {
        InventoryCell c = InventoryManager.PlayerInv().GetContents(index);

        ToolTippableUI tt = root.transform.GetComponentInChildren<ToolTippableUI>();

        UpdateSlotTooltip(c, tt);

        Transform notification = root.Find("notification");

        if(notification != null)
        {
            bool active = false;

            if (!c.IsEmpty() && c.template.referenceUUID == "1095dad8cf820c24a8ecaf76a7295f1a" && c.amt >= 4)
            {
                active = true;
            }

            notification.gameObject.SetActive(active);
        }
    }

    void UpdateSlotTooltip(InventoryCell cell, ToolTippableUI tt)
    {
        bool heldExists = UI_DepositTest.heldCell != null;
        bool thisEmpty = cell.IsEmpty();

        // With a cell held, an empty slot reads "drop" and a filled slot reads "swap", with no
        // options; with nothing held, a filled slot reads "move" and "options", and an empty slot
        // reads blank for both.
        tt.aButton = heldExists ? thisEmpty ? "drop" : "swap" : thisEmpty ? "" : "move";
        tt.xButton = heldExists ? "" : thisEmpty ? "" : "options";

        if (heldExists)
        {
            // The held cell itself reads "drop"; any other slot gets "cancel" on B while something
            // is held.
            if (cell == UI_DepositTest.heldCell)
            {
                tt.aButton = "drop";
            }
            else
            {
                tt.bButton = "cancel";
            }
        }
        else
        {
            tt.bButton = "";
        }

        UI_Tooltip.ForceRefresh_S();
    }

    public static bool ClosedOrClosing()
    {
        if (instance == null)
        {
            return true;
        }

        if (instance.closing)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Hands the clicked cell to UI_DepositTest, then Refresh recomputes the inventory size,
    /// redraws the duplicate tile and redraws the grid.
    /// </summary>
    public void ClickedOnInventoryCell(int index, Transform root)
    {
        UI_DepositTest.ClickedOnCell(InventoryManager.PlayerInv().GetContents(index));

        Refresh();
    }

    public void SelectCell(int index, Transform root)
    {
        InventoryCell c = InventoryManager.PlayerInv().GetContents(index);

        ToolTippableUI tt = root.transform.GetComponentInChildren<ToolTippableUI>();

        UpdateSlotTooltip(c, tt);

        // A null or empty cell clears hoverItem, and ShowInfoBox then closes the describer.
        hoverItem = c == null || c.IsEmpty() ? null : c.template;
        lastHoverBtn = root.gameObject;

        ShowInfoBox();
    }
    public void ShowInfoBox()
    {
        if(hoverItem == null)
        {
            UI_FloatingItemDescriber.CloseIfInstanced();
            return;
        }

        // Places the floating describer next to the hovered button's AltButtonJuice2 child and
        // fills it with the hovered item.
        UIManager.I().GetPanel<UI_FloatingItemDescriber>().Mode_Slurry().Position(lastHoverBtn.GetComponentInChildren<AltButtonJuice2>().transform).Mode_Inventory().DescribeThis(hoverItem);
    }

    public void RightClickCell(int index, Transform root)
    {
        CellRightClickedOn(InventoryManager.PlayerInv().GetContents(index));
    }

    public static void RefreshIfInstanced()
    {
        if(instance != null)
        {
            // Passes false, so the inventory size is not recomputed, only redrawn.
            instance.Refresh(false);
        }
    }

    void Refresh(bool alsoRefreshInventoryItself = true)
    {
        if (alsoRefreshInventoryItself)
        {
            InventoryManager.I().RefreshInventorySize();
        }
        DrawDuplicateTile();

        invRend.Refresh();
        invRend.ResizeForGrumboire(invRend.transform.parent);
    }

    void DrawPlayer()
    {
        UIPlayer.I().BeDrawn(playerHook);
    }

    public static void ShowInfoBox_S(CollectableItem itm, GameObject infoB, GameObject infoB_simple, Vector3 pos)
    {

    }

    void Update()
    {
        // While the page is opening, only the player is drawn; while it is closing, the player is
        // hidden; no input is read in either state.
        if (opening)
        {
            DrawPlayer();
            return;
        }

        if (closing)
        {
            UIPlayer.I().BeHidden();
            return;
        }

        DrawPlayer();

        // While a context menu is open, none of the page's input below is handled.
        if(UI_ContextMenu.instance != null)
        {
            return;
        }

        //go to next inventory
        if (InputController.I().HotItemUp())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.inventory, 1);
            UIPlayer.I().BeHidden();
        }

        if (InputController.I().HotItemDown())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.inventory, -1);
            UIPlayer.I().BeHidden();
        }

        // Cancel or right-click while holding clears the held cell and returns, so the same cancel
        // press does not also reach the close check below.
        if (UI_DepositTest.heldCell != null)
        {
            if (InputController.I().CancelBtn() || InputController.I().RightClickDown())
            {
                UI_DepositTest.heldCell = null;
                Refresh();
                return;
            }
        }


        if (InputController.I().CancelBtn() || Input.GetKeyDown(KeyCode.Tab))
        {
            //close this page
            if (UIManager.I().highestModal == this)
            {
                CloseGrumboire();
            }
        }

        if (duplicateTile == null)
        {
            return;
        }

        if (!duplicateTile.activeSelf)
        {
            return;
        }

        // The tile follows the mouse with mouse input, and the selected cell otherwise.
        if (InputController.I().UsingMouse())
        {
            MatchDuplicateItemToCursor(duplicateTile, canvas);
        }
        else
        {
            MatchDuplicateItemToSelectedCell(duplicateTile, true);
        }
    }

    public void CloseGrumboire()
    {
        UI_GrumboireModal.Close();
        BeginClose();
    }

    public static void MatchDuplicateItemToCursor(GameObject tile, Canvas c)
    {
        RectTransform tileRect = (RectTransform)tile.transform;

        // Dividing by the canvas scale factor turns screen pixels into canvas units; e.g. with a
        // scale of 2, a mouse at (800, 400) gives (400, 200).
        tileRect.anchoredPosition = Input.mousePosition * (1f / c.scaleFactor);
    }

    public static void MatchDuplicateItemToSelectedCell(GameObject tile, bool requireKeyword = false)
    {
        bool flag = true;

        GameObject selected = InputController.I().GetEventSystem().currentSelectedGameObject;

        // With requireKeyword set, a selection counts only when its parent's name contains "cell"
        // in any letter case; otherwise, or with nothing selected, the tile goes to the fixed
        // fallback position.
        if (requireKeyword && selected != null && !selected.transform.parent.gameObject.name.ToLower().Contains("cell"))
        {
            flag = false;
        }

        Vector3 screenPos = new Vector3(3000, 3000, 3000); 

        if (selected != null && flag)
        {
            screenPos = selected.transform.position;
        }
            
        tile.transform.position = screenPos;
    }

    public void CellRightClickedOn(InventoryCell c)
    {
        // No menu opens for an empty cell or while UI_DepositTest.IsHeld(true) reports true.
        if (c.IsEmpty() || UI_DepositTest.IsHeld(true))
        {
            return;
        }

        CollectableItem itm = c.template;
        cellLastSelected_forContextMenu = c;

        // The three lists grow together, one name, action and interactable flag per entry, so
        // their indexes line up when passed to UI_ContextMenu.Init.
        List<string> btnNames = new List<string>();
        List<UI_ContextMenu.MenuItemAction> btnActions = new List<UI_ContextMenu.MenuItemAction>();
        List<bool> btnInteractables = new List<bool>();

        if (itm.IsTaggedAs(ItemTag.potion))
        {
            btnNames.Add("use");
            btnActions.Add(UsePotion);
            btnInteractables.Add(true);
        }

        if (itm.IsTaggedAs(ItemTag.playerEat))
        {
            btnNames.Add("consume");
            btnActions.Add(Eat);
            btnInteractables.Add(true);
        }

        if (itm.referenceUUID == "1095dad8cf820c24a8ecaf76a7295f1a")
        {
            btnNames.Add("assemble");
            btnActions.Add(Assemble);
            // The option is always listed for this item, but it can be pressed only at four or
            // more.
            btnInteractables.Add(c.amt >= 4);
        }

        // Delete and drop are always listed; delete needs both the global toggle and the item's
        // own flag, drop needs only the item's flag.
        btnNames.Add("delete");
        btnActions.Add(DeleteItem);
        btnInteractables.Add(SystemToggle.Get().deleteItems && itm.canBeDeleted);

        btnNames.Add("drop");
        btnActions.Add(DropItem);
        btnInteractables.Add(itm.canBeDeleted);


        UIManager.I().GetPanel<UI_ContextMenu>().Init( btnActions, btnNames.ToArray(), btnInteractables.ToArray() );
        UI_ContextMenu.instance.SetTitle(itm.DisplayName());
    }

    public void Assemble()
    {
        // Uses up the four copies that the assemble option requires, then asks for an unlearned
        // partial recipe; null means none are left.
        cellLastSelected_forContextMenu.ConsumeAmt(4);

        Reward r = new Reward();
        r.rewardType = Reward.RewardType.recipe;
        r.item = InventoryManager.I().GetUnlearnedPartialRecipe();

        if(r.item == null)
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("There are no more recipes to learn...");
            return;
        }

        Stats.Statistics.I().LogAction(Stats.ActionType.assembleARecipe, 1);

        // The recipe is granted through the simple reward panel, brought to the front over the
        // grumboire.
        UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(new Reward[] { r }, NPCName.nobody);

        UI_JunkGet_Simple.instance.ForegroundForGrumboire();
    }

    public void Eat()
    {
        cellLastSelected_forContextMenu.Eat();
        // Shows the grumboire's meter after eating.
        UI_GrumboireModal.instance.ShowMeter();
    }

    public void UsePotion()
    {
        PotionHelper.UsePotion_S(cellLastSelected_forContextMenu);
    }

    public void ClosedClothingInventory()
    {
        invRend.transform.parent.gameObject.SetActive(true);
        clothingBtnGrp.SetActive(true);
    }

    void RenderXP()
    {
        RenderXP(meter, xpText_total, levelText);
    }
    /// <summary>
    /// Shows the level, fills the meter with playerXP out of the current cap, and writes the
    /// rounded total; e.g. 36.6 XP with a cap of 100 reads "37/100 xp".
    /// </summary>
    public static void RenderXP(UI_LinearMeter meter, TMP_Text xpText_total, TMP_Text levelText)
    {
        levelText.text = InventoryManager.I().PlayerLevel.ToString();
        meter.HardSet(InventoryManager.I().playerXP, UI_DaySummary.GetCurrentCap());
        xpText_total.text = Mathf.RoundToInt(InventoryManager.I().playerXP).ToString() + "/" + UI_DaySummary.GetCurrentCap().ToString() + " xp";
    }

    public void OpenClothingInventory()
    {
        // Each Open method closes the grumboire and this page instantly before opening its own
        // panel.
        UI_GrumboireModal.Close();
        BeginInstantClose();

        UIManager.I().GetPanel<UI_Wardrobe>().Init();
    }

    public void OpenFurniture()
    {
        // Closes the page only when TryFurnish(true) returns true; otherwise the inventory stays
        // open.
        if (UI_NewFurnitureEditor.TryFurnish(true))
        {
            UI_GrumboireModal.Close();
            BeginInstantClose();
        }
    }

    public void OpenTinstleTasks()
    {
        if (SystemToggle.Get().TinstleTasks())
        {
            UI_GrumboireModal.Close();
            BeginInstantClose();

            UIManager.I().GetPanel<UI_TinstleTasks_New>().Init();
        }
    }

    public void OpenSparklesUI()
    {
        UI_GrumboireModal.Close();
        BeginInstantClose();

        UIManager.I().GetPanel<UI_SparkleSpend>().Init();
    }

    public void InventorySizeMayHaveChanged()
    {
        // Checks the recorded instance, not this object, and returns while it is missing or
        // closing.
        if(instance == null || instance.closing)
        {
            return;
        }

        Refresh();
    }

    public void DropItem()
    {
        InventoryManager.I().DropItem(cellLastSelected_forContextMenu);
        Refresh();
    }

    public void DeleteItem()
    {
        // Only asks for confirmation; DoDelete runs through the dialog's action, on the cell
        // stored when the menu opened.
        string msg = string.Format("Delete <color=#4be8c1>{0}</color>?", cellLastSelected_forContextMenu.template.DisplayName());
        UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init(msg);
        UI_ConfirmationDialog.instance.action += DoDelete;
    }

    void DoDelete()
    {
        InventoryManager.I().DeleteItem(cellLastSelected_forContextMenu);
        Refresh();
    }

    void DrawDuplicateTile()
    {
        if(duplicateTile == null)
        {
            return;
        }

        // Hidden when nothing is held or the held cell is empty; otherwise it shows the held
        // item's sprite, clamped in size by SpriteSizeClamped.
        if(UI_DepositTest.heldCell == null || UI_DepositTest.heldCell.IsEmpty())
        {
            duplicateTile.SetActive(false);
            return;
        }

        duplicateTile.SetActive(true);

        Image img = duplicateTile.transform.Find("icon").GetComponent<Image>();
        img.sprite = UI_DepositTest.heldCell.template.Sprite;
        HelperMonkey.I().SpriteSizeClamped(img, 70);
    }

    public UILibrary.GrumboirePage PageOfGrumboire()
    {
        return UILibrary.GrumboirePage.inventory;
    }
}
