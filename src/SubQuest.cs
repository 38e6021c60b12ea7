/*
 * Defines one step of a quest and evaluates it against a QuestStatus.SubQuestStatus. The type
 * decides how progress is measured: inventory counts, stat counters offset by a baseline stored in
 * the status, custom event counts, a manual counter, or ownership of an item group. FulfilledAmt
 * reports progress and Fulfilled compares it with desiredNumber. Completed also requires fetch
 * steps to be marked done, which ConsumeFetchItems does for fetchNew after taking the items. The
 * description methods fill placeholder tokens in customDescription with the same progress numbers.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SubQuest : SaveableClass
{ 
    public enum SubQuestType
    {
        fetchItem,
        harvestItem,
        fetchNew,
        custom,
        stat,
        manual,
        statValue,
        custom_nonRequirement,
        stat_allTime,
        completionTask
    }

    public SubQuestType type;
    public Stats.ActionType statActionIfApplicable;
    public Stats.Statistics.StatValue statValueIfApplicable;
    public WorldItemManager.CropTag cropTag;
    public NPCName npcTag;
    public OobletSpecies oobletTag;
    public CollectableItem item;
    public int desiredNumber;
    [Tooltip("A custom string that is referenced in eventchains or questbroadcasts")]
    public string customRequirement;

    public string customDescription;
    public ItemLibrary.ItemAndAmountGroup itemGroup;
    public bool useDeposit;
    public string depositID;

    public bool useIntelligentDescription;


    public SubQuest() { }
    public SubQuest(CollectableItem i, int n, string s, SubQuestType t)
    {
        this.item = i;
        this.desiredNumber = n;
        this.customRequirement = s;
        this.type = t;

        GetInitialNumber();
    }

    public void ConsumeFetchItems(QuestStatus.SubQuestStatus stat)
    {
        // The done check makes this run at most once per status; a fetchNew step that uses a
        // deposit consumes no items here but is still marked done.
        if (stat.done) { return; }
        if (this.type != SubQuestType.fetchNew) { return; }
        if (!this.useDeposit)
        {
            itemGroup.Consume();
        }
        stat.done = true;
    }

    /// <summary>
    /// Gives the starting count that FulfilledAmt subtracts as status.initialAmt for harvestItem
    /// and stat steps; every other type gets 0.
    /// </summary>
    public int GetInitialNumber()
    {
        if (type == SubQuestType.harvestItem)
        {
            return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.harvestCrop_specific, -1, item);
        }
        if (type == SubQuestType.stat)
        {
            return CountOfStatAction();
        }
        return 0;
    }

    int CountOfStatAction()
    {
        // Specific actions are filtered by the matching tag cast to int, or by item with -1 for
        // crafting; any other action is counted unfiltered.
        switch (statActionIfApplicable)
        {
        case Stats.ActionType.plantedSeed_specific:
            return Stats.Statistics.I().GetCountOfAction(statActionIfApplicable, (int)cropTag);
        case Stats.ActionType.talkedToNPC_specific:
            return Stats.Statistics.I().GetCountOfAction(statActionIfApplicable, (int)npcTag);
        case Stats.ActionType.craftItem_specific:
            return Stats.Statistics.I().GetCountOfAction(statActionIfApplicable, -1, item);
        case Stats.ActionType.raiseOoblet_specific:
            return Stats.Statistics.I().GetCountOfAction(statActionIfApplicable, (int)oobletTag);
        default:
            return Stats.Statistics.I().GetCountOfAction(statActionIfApplicable);
        }
    }
        
    public string SubQuestDescription(QuestStatus.SubQuestStatus status, bool forLongDescription = false)
    {
        if (this.type == SubQuestType.fetchItem) { return SubQuestDescription_Fetch(forLongDescription, status); }
        if (this.type == SubQuestType.fetchNew) { return SubQuestDescription_FetchNew(); }

        {
            // For the remaining types, e.g. 3 of 5 reads "3/5" in a [n/n] token, while no progress
            // shows just "5"; [n] always gets the target.
            int amt = this.FulfilledAmt(status);
            string fraction = (amt + "/" + this.desiredNumber);
            if (amt == 0)
            {
                fraction = this.desiredNumber.ToString();
            }
            return this.customDescription.Replace("[n]", this.desiredNumber.ToString()).Replace("[n/n]", fraction);
        }

        
    }

    string SubQuestDescription_Fetch(bool forLongDescription, QuestStatus.SubQuestStatus status)
    {
        int amt = this.FulfilledAmt(status);
        int outOf = this.desiredNumber;

        string fraction = NumberLibrary.FractionStr(amt, outOf, true);
        // The long description shows only the target number, not the progress fraction.
        if (forLongDescription) { fraction = this.desiredNumber.ToString(); }

        string itemName = (item == null) ? "" : item.DisplayName((desiredNumber > 1));

        return this.customDescription.Replace("[n]", fraction).Replace("[itemName]", itemName);
    }


    string SubQuestDescription_FetchNew()
    {
        if (!this.useIntelligentDescription)
        {
            // Without an intelligent description, the item group's list is appended after the
            // custom text, and the deposit is passed only when useDeposit is set.
            string itmList = (this.itemGroup == null) ? "error" : this.itemGroup.GetItemList(true, (useDeposit)?InventoryManager.I().GetDeposit(this.depositID):null);
            return (this.customDescription + " " + itmList);
        }
        // The deposit is looked up only if useDeposit is true; otherwise the player's inventory is
        // used when colour is applied.
        return SubQuestDescription_FetchNew_Clever(true, this.itemGroup, (useDeposit) ? InventoryManager.I().GetDeposit(this.depositID) : InventoryManager.PlayerInv());
    }

    string SubQuestDescription_FetchNew_Clever(bool color, ItemLibrary.ItemAndAmountGroup itemGroup, InventoryContainer inv)
    {
        string desc = this.customDescription;
        // Tokens are numbered by item position, so item 0 fills [item_0] and [amt_0]; e.g. 2 of an
        // item the inventory lacks become <color=#ff4343>2</color>, and 2 it holds are coloured
        // #38c19f instead.
        for (int i = 0; i < itemGroup.items.Length; i++)
        {
            CollectableItem itm = itemGroup.items[i].itm;
            int amt = itemGroup.items[i].amount;

            string itmTag = "[item_[n]]";
            string amtTag = "[amt_[n]]";
            itmTag = itmTag.Replace("[n]", i.ToString());
            amtTag = amtTag.Replace("[n]", i.ToString());

            // Item names take the plural form when more than one is wanted.
            string itmName = itm.DisplayName((amt > 1));

            string amtStr = amt.ToString();

            if (color)
            {
                string hex = (inv.HasItem(itm, amt)) ? "#38c19f" : "#ff4343";
                amtStr = "<color=[color]>[n]</color>".Replace("[color]", hex).Replace("[n]", amt.ToString());
            }

            desc = desc.Replace(itmTag, itmName);
            desc = desc.Replace(amtTag, amtStr);
        }
        return desc;
    }

    public bool Completed(QuestStatus.SubQuestStatus status)
    {
        // Fetch steps count as complete only once marked done, even when the player holds enough
        // items; other types complete as soon as they are fulfilled.
        if (this.type == SubQuestType.fetchNew || this.type == SubQuestType.fetchItem) { return (status.done); }
        return(Fulfilled(status));
    }

    public bool Fulfilled(QuestStatus.SubQuestStatus status)
    {
        if (this.type == SubQuestType.fetchItem)
        { return (FulfilledAmt(status) >= this.desiredNumber); }

        if (this.type == SubQuestType.harvestItem)
        { return (FulfilledAmt(status) >= this.desiredNumber); }

        // For fetchNew, FulfilledAmt is only 0 or 1, so any non-zero value means the whole item
        // group is owned.
        if (this.type == SubQuestType.fetchNew)
        { return (FulfilledAmt(status) != 0); }

        if (this.type == SubQuestType.stat || this.type == SubQuestType.stat_allTime)
        {
            return (FulfilledAmt(status) >= this.desiredNumber);
        }

        if (this.type == SubQuestType.custom)
        {
            // A target of 0 or 1 only needs the event to have happened; higher targets compare
            // against the event's count.
            if (desiredNumber == 1 || desiredNumber == 0) { return QuestManager.I().CustomEventOccured(this.customRequirement); }
            return (QuestManager.I().CustomEventOccured_Quantity(this.customRequirement) >= this.desiredNumber);
        }

        if (this.type == SubQuestType.manual)
        {
            return status.manualNum >= this.desiredNumber;
        }

        if (this.type == SubQuestType.statValue)
        {
            return Stats.Statistics.I().GetStatValue(this.statValueIfApplicable) >= this.desiredNumber;
        }

        // These two types never block fulfilment.
        if (type == SubQuestType.custom_nonRequirement)
        {
            return true;

        }

        if (type == SubQuestType.completionTask)
        {
            return true;
        }

        return false;
    }

    public int FulfilledAmt(QuestStatus.SubQuestStatus status)
    {
        // A null status gives 0 for every type, before the type is checked.
        if (status == null) { return 0; }
        if (this.type == SubQuestType.harvestItem)
        {
            // Progress counts only harvests since the baseline, e.g. 17 harvested now minus 12 at
            // the start gives 5.
            return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.harvestCrop_specific, -1, item) - status.initialAmt;
        }
        if (this.type == SubQuestType.fetchItem)
        { return InventoryManager.PlayerInv().NumberOfThisItem(this.item); }

        if (this.type == SubQuestType.fetchNew)
        {
            if (itemGroup != null)
            {
                // Checks the deposit named by depositID when useDeposit is set; otherwise null is
                // passed to PlayerHas.
                if (!this.itemGroup.PlayerHas(useDeposit?InventoryManager.I().GetDeposit(this.depositID):null)) { return 0; }
                return 1;
            }
            return 0;
        }

        if (this.type == SubQuestType.custom)
        {
            return QuestManager.I().CustomEventOccured_Quantity(this.customRequirement);
        }

        if (this.type == SubQuestType.stat)
        {
            return CountOfStatAction() - status.initialAmt;
        }

        if (this.type == SubQuestType.stat_allTime)
        {
            // stat_allTime uses the full count with no baseline, so progress made before the quest
            // counts too.
            return CountOfStatAction();
        }

        if (this.type == SubQuestType.manual)
        {
            return status.manualNum;
        }

        if (type == SubQuestType.statValue)
        {
            return Stats.Statistics.I().GetStatValue(this.statValueIfApplicable);
        }

        return 0;
    }

    #region saving
    public int savedIndex { get; set; }
    public bool isSaved { get; set; }
    public void Save()
    {
        new OobSave.SubQuest_Save().Save(this);
    }
    #endregion
}
