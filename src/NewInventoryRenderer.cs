/*
 * Draws the player's inventory through a ListBehaviourHandler. Init binds RenderCell as the render
 * delegate and sizes the hotbar and inventory backgrounds. Refresh fills one cell per item plus an
 * optional gummies cell and lays them out on a five-column grid. The gummies cell is one static
 * InventoryCell kept in sync with InventoryManager money. The static RenderCell overload sets a
 * cell's icon, amount, tooltip and layout flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class NewInventoryRenderer : MonoBehaviour
{

    public ListBehaviourHandler lbh;
    InventoryContainer inventory;
    public CustomGridLayoutGroup grid;
    public GameObject gummiesBG;
    public RectTransform hotbarbg, invbg;

    public const bool useNew = true;

    public void Init()
    {
        inventory = InventoryManager.PlayerInv();
        lbh.renderDelegate += RenderCell;

        // Rows hold five cells at 100 units each plus a 25 margin: a hotbar of 6 gives 2 rows and
        // a height of 225, and 16 items leave 10 for 2 more rows and another 225.
        int numberOfRowsInHotbar = Mathf.CeilToInt(NumberLibrary.PlayerCharacterProperties.HotbarSize() / 5f);
        float amountWithoutHotbar = InventoryManager.PlayerInv().itms.Count - (NumberLibrary.PlayerCharacterProperties.HotbarSize());
        amountWithoutHotbar /= 5f;

        hotbarbg.sizeDelta = new Vector2(525f, 25 + (numberOfRowsInHotbar * 100));
        invbg.sizeDelta = new Vector2(525f, 25 + (Mathf.Ceil(amountWithoutHotbar) * 100));
    }

    public void ResizeForGrumboire(Transform root)
    {        float gummiesLowest=.85f, grummiesHighest=1.1f;
        float inventoryHeightFactor = Mathf.Abs(grid.positions[grid.positions.Length-1].y);
        float bigNumber = 750;//For the 5 row inventory (6 items, 2 rows for hotbar)
	    float smallNumber = 550;//For the 3 row inventory (4 items, 1 row for hotbar)
        // Maps the grid's lowest row y from 750 down to 550 onto a scale from 0.85 to 1.1,
        // unclamped below. For example, 650 gives 0.5 and a scale of 0.975, and heights past 750
        // shrink below 0.85.
        float lerpYeah = (bigNumber - inventoryHeightFactor) / (bigNumber - smallNumber);
        float lerpy = Mathf.LerpUnclamped(gummiesLowest, grummiesHighest, lerpYeah);

        if (lerpy > grummiesHighest)//because it otherwise expands vertically too much
            lerpy = grummiesHighest;
        
        root.localScale = lerpy * Vector3.one;
    }
    public void OnDestroy()
    {
        gummyCell = null;
    }

    //This one auto goes to the inventory
    public void Refresh(bool incGummies = false)
    {
        if (gummiesBG != null)
            gummiesBG.SetActive(incGummies);
        // One extra list entry is requested when the gummies cell is included.
        lbh.FillList(inventory.itms.Count + (incGummies ? 1 : 0));
        GridLayout_PlayerInv(incGummies);
    }
    public void GridLayout_PLayerInv(bool incGummies)
    {
        Vector2 ps = Vector2.zero;
        int hsiz = NumberLibrary.PlayerCharacterProperties.HotbarSize();
        int siz = InventoryManager.PlayerInv().itms.Count;

        List<Vector2> positionsList = new List<Vector2>();
        // Hotbar slots fill rows of five at 100-unit steps, dropping 100 after each fifth slot.
        for (int i = 0; i < hsiz; i++)
        {
            positionsList.Add(ps);
            ps.x += 100;
            if (ps.x >= 500)
            {
                ps.x = 0;
                ps.y -= 100;
            }
        }
        // The inventory starts 50 below a just-completed hotbar row, or 150 lower when the hotbar
        // ends mid-row so the partial row is skipped. For example, 5 slots end at y -100 and move
        // to -150, while 6 end at x 100, y -100 and move to -250.
        if (ps.x == 0)
        {
            ps.x = 0;
            ps.y -= 50;
        }
        else
        {
            ps.x = 0;
            ps.y -= 150;
        }
        for (int i = hsiz; i < siz; i++)
        {
            positionsList.Add(ps);
            ps.x += 100;
            if (ps.x >= 500)
            {
                ps.x = 0;
                ps.y -= 100;
            }
        }
        if (incGummies)
        {
            // The gummies cell sits at a fixed position to the right of the five columns, whose
            // last x is 400.
            positionsList.Add(new Vector2(550,22));
        }

        grid.positions = positionsList.ToArray();
        grid.UpdateGrid();
    }
    public void GridLayout_PlayerInv(bool incGummies)
    {
        GridLayout_PLayerInv(incGummies);
    }

    public void RenderCell(int index, Transform root)
    {
        InventoryCell cell = inventory.GetContents(index);
        // Any index for which GetContents returns null is drawn as the gummies cell, and the
        // comparison below flags it so its LayoutElement ignores layout.
        if(cell==null)        
            cell = GummyCell();

        // An empty standardTooltip falls back to transfer.
        string t =standardTooltip== "" ? "transfer": standardTooltip;
        RenderCell(cell, root, cell == GummyCell(), t);
    }
    static readonly Color heldIconColor = new Color(0.34f, 0.34f, 0.34f, 0.25f);
    static readonly Color defaultColor = new Color(1f, 1f, 1f, 1f);
    [System.NonSerialized] public string standardTooltip = "transfer";
    public static InventoryCell gummyCell;
    /// <summary>
    /// Getter to fetch gummyCell, instantiated if it hasnt been already.
    /// </summary>
    /// <returns></returns>
    public static InventoryCell GummyCell()
    {
        // Money changed since the last call is read into the cell. Otherwise the cell's
        // amount is written back into money, so edits to gummyCell.amt become money.
        if (gummyCell == null)
        {
            gummyCell = new InventoryCell();
            gummyCell.template = FullItemLibrary.Get().GetItem("gummiesitem");

            gummyCell.amt = InventoryManager.I().money;
        }
        else if (InventoryManager.I().money != lastSyncedMoney)
            gummyCell.amt = InventoryManager.I().money;

        InventoryManager.I().money = gummyCell.amt;
        lastSyncedMoney = gummyCell.amt;
        return gummyCell;
    }
    static int lastSyncedMoney;
    public static void RenderCell(InventoryCell cell, Transform root, bool isGummyCell = false, string tooltip = "transfer")
    {
        Image icon_img = root.Find("btn/icon").GetComponent<Image>();
        GameObject obj = root.Find("btn/amt_bg").gameObject;
        TMP_Text amt = root.Find("btn/amt_bg/amt").GetComponent<TMP_Text>();

        bool empty = cell.IsEmpty();
        icon_img.sprite = empty ? null : cell.template.Sprite;
        obj.SetActive(!empty);
        if (!empty)
        {
            amt.text = cell.amt.ToString();
        }

        icon_img.enabled = !empty;
        // The icon dims when this cell is the one held in UI_DepositTest.
        icon_img.color = UI_DepositTest.heldCell==cell ? heldIconColor : defaultColor;

        root.GetComponentInChildren<Button>().interactable = true;

        LayoutElement le = root.GetComponent<LayoutElement>();
        if (le != null)
        {
            le.ignoreLayout = isGummyCell;
        }
        ToolTippableUI ttui = root.GetComponentInChildren<ToolTippableUI>(true);
        if (ttui != null)
        {
            // Empty cells get no action tooltip.
            ttui.aButton = cell.IsEmpty() ? "" : tooltip;
        }
    }
}
