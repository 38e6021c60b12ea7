/*
 * One inventory slot: an item template and a count, with an optional item and quantity limit. It
 * is empty when the template is null or the count is zero or below. Consuming methods lower the
 * count and refresh InventoryManager, also refreshing the selected hotbar's held item when the
 * count reaches zero; saving goes through OobSave.InventoryCell_Save.
 */
using UnityEngine;
[System.Serializable]
public class InventoryCell : SaveableClass
{
    public CollectableItem template;
    public int amt;
    /// <summary>
    /// -1 means no limit; HasQuantityLimit is true only above zero.
    /// </summary>
    public int quickLimitAmt = -1;
    public CollectableItem quickLimitItem;
    public bool IsSeed()
    {
        if (IsEmpty())
        {
            return false;
        }
        if (!template)
        {
            return false;
        }
        return template.GetType() == typeof(SeedItem);
    }
    /// <summary>
    /// No empty check is made, and the cast requires the template to be a HarvestedItem. The drink
    /// sound plays for drink-tagged items, the eat sound otherwise, and then one is consumed.
    /// </summary>
    public void Eat()
    {
        if (template.IsTaggedAs(ItemTag.drink))
        {
            AudioManager.I().PlaySequence(AudioLibrary.Get().drinkItem);
        }
        else
        {
            AudioManager.I().PlaySequence(AudioLibrary.Get().eatItem);
        }
        InventoryManager.I().EatThis((HarvestedItem)template);
        ConsumeOne();
    }
    public bool IsHoldable()
    {
        if (IsEmpty())
        {
            return false;
        }
        if (!template)
        {
            return false;
        }
        return template.IsTaggedAs(ItemTag.toolOrHoldable);
    }
    public bool IsPlaceable()
    {
        if (IsEmpty())
        {
            return false;
        }
        if (!template)
        {
            return false;
        }
        return template.IsPlaceable();
    }
    public bool ItemNameIs(string n)
    {
        if (template == null)
        {
            return false;
        }
        // Compared case-insensitively through ToLower on both names.
        return template.name.ToLower() == n.ToLower();
    }
    public bool ItemTagged(ItemTag tag)
    {
        if (IsEmpty())
        {
            return false;
        }
        return template.IsTaggedAs(tag);
    }

    /// <summary>
    /// The held item is refreshed only when amt lands exactly on zero; from 5, consuming 3 leaves 2
    /// and refreshes only the inventory.
    /// </summary>
    public void ConsumeAmt(int a)
    {
        amt -= a;
        InventoryManager.I().Refresh();
        if (amt == 0)
        {
            InventoryManager.I().RefreshHeldItem(InventoryManager.I().SelectedHotbarItem());
        }
    }
    public void ConsumeOne()
    {
        amt--;
        if (amt == 0)
        {
            InventoryManager.I().RefreshHeldItem(InventoryManager.I().SelectedHotbarItem());
        }
        InventoryManager.I().Refresh();
    }

    // N.B. - only call me when removing everything from the cell in a consequences-ignoring way 
    public void FullyDeplete()
    {
        // The template stays assigned; IsEmpty reports empty because amt is zero.
        amt = 0;
        InventoryManager.I().RefreshHeldItem(InventoryManager.I().SelectedHotbarItem());
        InventoryManager.I().Refresh();
    }

    public void Limit(ItemLibrary.ItemAndAmount itemAndAmount)
    {
        quickLimitAmt = itemAndAmount.amount;
        quickLimitItem = itemAndAmount.itm;
    }

    public bool IsEmpty()
    {
        if (template == null)
        {
            return true;
        }
        return amt <= 0;
    }

    /// <summary>
    /// Returns this so calls can be chained, and does not refresh InventoryManager.
    /// </summary>
    public InventoryCell SetItemAndQuantity(CollectableItem item, int quantity)
    {
        template = item;
        amt = quantity;
        return this;
    }

    public int savedIndex { get; set; }

    public bool isSaved { get; set; }
    public void Save() {
        new OobSave.InventoryCell_Save().Save(this);
    }

    public bool HasQuantityLimit()
    {
        return quickLimitAmt > 0;
    }

    public bool CanContentsTransfer(InventoryCell heldCell)
    {
        // With no item limit any contents may transfer; otherwise only the same template reference
        // is accepted.
        if (quickLimitItem == null) return true;

        return heldCell.template == quickLimitItem;
    }

    /// <summary>
    /// Fires only for the player inventory, and only on the add that carries the count across 4.
    /// Example: amt 5 after adding 2 was 3 before, so the alert shows; a later add from 5 does not.
    /// </summary>
    public void OnItemAdded(CollectableItem item, int amtAdded, bool playerInventory)
    {
        if (
            playerInventory
            &&
            amt >= 4 
            &&
            amt - amtAdded < 4 
            &&
            item.referenceUUID == "1095dad8cf820c24a8ecaf76a7295f1a"
            )
        {
            // "[n]" becomes a highlighted "4" before control-mode placeholders are replaced.
            UI_QueuedAlert.NewAlert_B(DialogueHelper.CtrlModeSpecificReplacements("You have collected [n] recipe pieces! Assemble them in your inventory using *ctrl_dark_altSubmit*".Replace("[n]", GraphicsLibrary.Get().HighlightRichText_Yellow("4"))), 0.1f, true);
        }
    }
}
