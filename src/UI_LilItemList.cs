/*
 * Shows the player's inventory as a grid and lets the player pick one entry. The pick is kept in
 * the static chosenItem and the panel then closes. Init must run first: it clears the previous
 * pick and hooks the draw and submit handlers. Submitting an empty cell shows an error tip and
 * leaves the panel open.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class UI_LilItemList : UI_Panel, IRecordInstance
{
    public static UI_LilItemList instance;
    /// <summary>
    /// Cleared by Init and by submitting an empty cell, so after the panel closes it is null unless
    /// a real item was chosen.
    /// </summary>
    public static CollectableItem chosenItem;

    public void RecordInstance() { instance = this; }

    public Canvas canvas;
    public ContainedText invName;
    public ListBehaviourHandler inventorylbh;

    public Vector2 start;
    public Vector2 space;
    public Vector2 hotbarSpace;

    public void Init()
    {
        chosenItem = null;
        this.invName.SetText("your stuff:");
        inventorylbh.renderDelegate += DrawInventoryCell;
        inventorylbh.submitDelegate += SubmitInventoryCell;
        inventorylbh.FillList(Inv().itms.Count);
    }
    public static bool ClosedOrClosing()
    {
        // With no instance recorded, the panel counts as closed.
        if (instance==null) { return true; }
        return instance.closing;
    }
    public void SubmitInventoryCell(int index, Transform root)
    {
        InventoryCell item = Inv().GetContents(index);
        if (item==null|| item.IsEmpty())
        {
            chosenItem = null;
        }
        else { chosenItem = item.template; }

        if (item == null || item.IsEmpty())
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("empty!");
            return;
        }

        BeginClose();
    }

    public void DrawInventoryCell(int index, Transform root)
    {
        // The first HotbarSize cells are hotbar slots and get the extra hotbarSpace offset.
        bool inHotbar = index < NumberLibrary.PlayerCharacterProperties.HotbarSize();
        var item = Inv().GetContents(index);
        DrawCell(item, index, root, inHotbar, 5);
    }
    public void DrawCell(InventoryCell cell, int index, Transform root, bool inHotbar, int columns)
    {
        root.GetComponent<UI_InventoryCell>().Draw(cell, index);

        // Rows grow downwards. For example, index 7 with 5 columns is column 2, row 1, giving (2 ×
        // space.x, −space.y) + start.
        Vector2 sp = new Vector2(space.x * (index % columns), -1 * ((index / columns)) * space.y);
        sp += start;

        if (inHotbar) { sp += hotbarSpace; }

        (root as RectTransform).anchoredPosition = sp;
    }

    public static void RefreshIfInstanced()
    {
        if (instance!=null)
        {
            instance.Refresh();
        }
    }
    public static void CloseIfInstanced()
    {
        if (instance != null&&!instance.closing) { instance.BeginClose(); }
    }
    private void Refresh()
    {
        inventorylbh.FillList(Inv().itms.Count);
    }

    private InventoryContainer Inv()
    {
        return InventoryManager.PlayerInv();
    }
    private void Update()
    {
        // While the panel is opening or closing, cancel is ignored, so BeginClose is not started
        // again.
        if (opening || closing) { return; }

        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
    }
}
