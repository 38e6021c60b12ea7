/*
 * Draws the hotbar strip from the player's inventory and moves the hotbar selection from input.
 * Refresh sizes the UI list to the hotbar size, fetches the cell components again, and draws each
 * slot from the inventory cell with the same index, marking the slot whose index equals the
 * selected item. Start must call Refresh before Setup, because Setup indexes the cell list that
 * Refresh fills. The static helpers reach the recorded instance and do nothing while none is
 * recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UI_HotBar : UI_Panel, IRecordInstance
{
    /// <summary>
    /// Set by RecordInstance; every static helper returns early while it is null.
    /// </summary>
    public static UI_HotBar instance;

    public UI_List cellsList;
    /// <summary>
    /// Start reads one entry per hotbar cell by the same index, so it needs at least as many
    /// entries as there are cells.
    /// </summary>
    public int[] inventoryNumbers;

    public void RecordInstance()
    {
        instance = this;
    }

    /// <summary>
    /// Rebuilt on each Refresh; Start and BounceNewItem index into it, so neither can run before
    /// the first Refresh.
    /// </summary>
    List<UI_HotbarCell> cellies;
    
    void Start()
    {
        Refresh();

        for (int i = 0; i < cellies.Count; i++)
        {
            cellies[i].Setup(i, inventoryNumbers[i]);
        }
    }

    public static void BounceCellIfInstanced(int i)
    {
        if (instance == null)
        {
            return;
        }

        instance.BounceNewItem(i);
    }
    public static void CloseLatest()
    {
        if(instance == null)
        {
            return;
        }

        instance.BeginClose();
    }

    void Update()
    {
        // The down input steps the selection by -1 with the "up" sound, and the up input below
        // steps by +1 with the "down" sound; both also tell the tooltip and cursor that the held
        // item changed.
        if (InputController.I().HotItemDown())
        {
            AudioManager.I().Play2D(AudioLibrary.Get().hotbarUp);
            InventoryManager.I().HotbarItemIncrement(-1);

            UI_TooltipHUD.interactableChangedRecently = true;
            FarmingCursor.HotbarItemChanged();
        }

        if (InputController.I().HotItemUp())
        {
            AudioManager.I().Play2D(AudioLibrary.Get().hotbarDown);
            InventoryManager.I().HotbarItemIncrement(1);

            UI_TooltipHUD.interactableChangedRecently = true;
            FarmingCursor.HotbarItemChanged();
        }
    }

    public static void RefreshIfInstanced()
    {
        if (!instance)
        {
            return;
        }

        instance.Refresh();
    }

    public void ClickedHotbarItem(int i)
    {
        InventoryManager.I().SelectHotbarItem(i);
    }

    public void Refresh()
    {
        int size = NumberLibrary.PlayerCharacterProperties.HotbarSize();
        List<InventoryCell> contents = InventoryManager.PlayerInv().itms;

        cellsList.ResizeTo(size);
        cellies = cellsList.GetComponentsInItems<UI_HotbarCell>();

        // Slots past the end of the inventory list draw empty, as do empty cells; e.g. a size of
        // 10 with 8 inventory cells leaves slots 8 and 9 empty.
        for (int i = 0; i < size; i++)
        {
            if(InventoryManager.I().selectedItem == i)
            {
                cellies[i].isSelected = true;
            }
            else
            {
                cellies[i].isSelected = false;
            }

            if(i < contents.Count)
            {
                if (contents[i].IsEmpty())
                {
                    cellies[i].DrawEmpty();
                    continue;
                }

                cellies[i].DrawItem(contents[i]);
            }
            else
            {
                cellies[i].DrawEmpty();
            }
        }
    }

    public void BounceNewItem(int index)
    {
        // Pops the background of the given cell; the index must be below the current hotbar size.
        RectTransform myRect = cellies[index].bg.rectTransform;

        HelperMonkey.I().PopThis(myRect, true);
    }
}
