/*
 * Holds a list of item cells that can be grown, shrunk, searched, filtered, consumed from and
 * added to, and it is saved through InventoryContainer_Save. A cell holds an item when its
 * template matches and amt is above 0, and most lookups return the first such cell. When
 * isPlayerInventory is set, Add sends special item kinds to other InventoryManager stores, applies
 * effects for items that never take a cell, logs stats and refreshes the HUD, hotbar and held
 * item. Other containers simply stack items into cells.
 */
using System;
using System.Collections.Generic;
using OobSave;
using UnityEngine;

[Serializable]
public class InventoryContainer : SaveableClass
{
    /// <summary>
    /// This can be null until CreateIfNull runs through AddEmpty or Add. Several methods read
    /// itms.Count directly and need the list to exist.
    /// </summary>
    public List<InventoryCell> itms;
    public bool isPlayerInventory;

    public int GetSize()
    {
        if (this.itms != null)
        {
            return this.itms.Count;
        }
        return 0;
    }

    /// <summary>
    /// Example: growing from 10 to 12 appends two empty cells. Shrinking from 10 to 7 removes up to
    /// three empty cells and stops at the first failure, so occupied cells are never dropped and
    /// the size can stay above amt.
    /// </summary>
    public void SetSizeTo(int amt)
    {
        int num = this.GetSize();
        int excess = amt - num;
        if (excess == 0)
        {
            return;
        }
        if (excess >= 1)
        {
            this.IncreaseInventorySizeBy(excess);
        }
        else
        {
            this.TryToReduceInventorySizeBy(excess);
        }
        if (this.isPlayerInventory)
        {
            UI_HotBar.RefreshIfInstanced();
            InventoryManager.I().RefreshHeldItem(InventoryManager.I().SelectedHotbarItem());
        }
    }

    /// <summary>
    /// Rebuilds the contents into a new plain container. Add merges rows with the same template
    /// into one stack, and empty cells are left out. Then the first stack of each excluded item is
    /// depleted, which leaves it behind as an empty cell. Add's Refresh and quest HUD calls still
    /// run during the copy.
    /// </summary>
    public InventoryContainer CopyWithoutTheseItems(CollectableItem[] excludeItems)
    {
        InventoryContainer inventoryContainer = new InventoryContainer();
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!this.itms[i].IsEmpty())
            {
                inventoryContainer.Add(this.itms[i].template, this.itms[i].amt, false);
            }
        }
        for (int i = 0; i < excludeItems.Length; i++)
        {
            InventoryCell cellContainingItem = inventoryContainer.GetCellContainingItem(excludeItems[i]);
            if (cellContainingItem != null)
            {
                cellContainingItem.FullyDeplete();
            }
        }
        return inventoryContainer;
    }

    /// <summary>
    /// Reads only the first matching stack. NumberOfThisItem sums every row.
    /// </summary>
    public int HowManyOfThis(CollectableItem itm)
    {
        InventoryCell cellContainingItem = this.GetCellContainingItem(itm);
        if (cellContainingItem != null)
        {
            return cellContainingItem.amt;
        }
        return 0;
    }

    public void EmptyMe()
    {
        for (int i = 0; i < this.itms.Count; i++)
        {
            this.itms[i].FullyDeplete();
        }
    }

    /// <summary>
    /// Replaces the list with only the occupied cells, which shrinks GetSize to the occupied count.
    /// </summary>
    public void RemoveEmptyCells()
    {
        List<InventoryCell> list = new List<InventoryCell>();
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!this.itms[i].IsEmpty())
            {
                list.Add(this.itms[i]);
            }
        }
        this.itms = list;
    }

    /// <summary>
    /// Compares the exact runtime type, so templates of derived types do not match.
    /// </summary>
    public InventoryCell GetCellContainingType(Type type)
    {
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!this.itms[i].IsEmpty() && this.itms[i].template.GetType() == type)
            {
                return this.itms[i];
            }
        }
        return null;
    }

    private void TryToReduceInventorySizeBy(int excess)
    {
        // excess arrives negative from SetSizeTo, so its absolute value is the number of cells to
        // drop.
        int num = Math.Abs(excess);
        for (int i = 0; i < num; i++)
        {
            InventoryCell emptyCell = this.GetEmptyCell();
            if (emptyCell != null)
            {
                this.itms.Remove(emptyCell);
            }
            else
            {
                return;
            }
        }
    }

    private void ReduceInventorySizeTo(int size)
    {
    }

    /// <summary>
    /// Reports true when any empty cell exists or the item already has a stack. The amt argument
    /// does not affect the result.
    /// </summary>
    public bool CanAcceptItem(CollectableItem itm, int amt = 1)
    {
        if (itm == null)
        {
            Debug.LogWarning("errrrrr");
            return false;
        }
        if (this.GetEmptyCell() != null)
        {
            return true;
        }
        if (this.GetCellContainingItem(itm) != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The lookup is repeated for each unit because a cell that ConsumeOne has emptied no longer
    /// matches. Later units then come from the next stack, and units with no stack left are
    /// skipped.
    /// </summary>
    public void ConsumeThis(CollectableItem itm, int amount = 1)
    {
        for (int i = 0; i < amount; i++)
        {
            InventoryCell cellContainingItem = this.GetCellContainingItem(itm);
            if (cellContainingItem != null)
            {
                cellContainingItem.ConsumeOne();
            }
        }
    }

    public InventoryCell GetEmptyCell()
    {
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (this.itms[i].IsEmpty())
            {
                return this.itms[i];
            }
        }
        return null;
    }

    public void AddEmpty()
    {
        this.CreateIfNull();
        InventoryCell inventoryCell = new InventoryCell();
        inventoryCell.template = null;
        inventoryCell.amt = 0;
        this.itms.Add(inventoryCell);
    }

    private void CreateIfNull()
    {
        if (this.itms == null)
        {
            this.itms = new List<InventoryCell>();
        }
    }

    private void IncreaseInventorySizeBy(int amt)
    {
        Debug.Log("increasing size by " + amt);
        for (int i = 0; i < amt; i++)
        {
            this.AddEmpty();
        }
    }

    /// <summary>
    /// Only one unit is added. An existing stack wins over the given cell. The cell is used only
    /// when it is empty and belongs to this container, and otherwise a normal Add runs.
    /// </summary>
    public void AddToThisCellIfPossible(CollectableItem item, InventoryCell cell)
    {
        if (this.GetCellContainingItem(item) != null)
        {
            this.Add(item, 1, false);
            return;
        }
        if (cell.IsEmpty() && this.itms.Contains(cell))
        {
            cell.template = item;
            cell.amt = 1;
            return;
        }
        this.Add(item, 1, false);
    }

    /// <summary>
    /// Uses exact type checks, so subclasses of these item types go through the normal path.
    /// </summary>
    public static bool DoesntGoToNormalInventory(CollectableItem item)
    {
        return item.IsTaggedAs(ItemTag.furniture) || item.GetType() == typeof(WearableItem) || item.GetType() == typeof(HairMeshItem) || item.GetType() == typeof(OtugItem) || item.IsTaggedAs(ItemTag.clubhouseToken) || item.GetType() == typeof(DecorativeItem);
    }

    /// <summary>
    /// For the player inventory, seed stats are logged first and the special item kinds are routed
    /// elsewhere. Every kind in DoesntGoToNormalInventory matches one of the branches below, so
    /// that path always returns after logging the collection.
    /// </summary>
    public void Add(CollectableItem item, int amt, bool showAlert = false, bool allowDuplicateRows = false)
    {
        if (this.isPlayerInventory)
        {
            this.CustomStatsLogged(item, amt);
        }
        if (this.isPlayerInventory && InventoryContainer.DoesntGoToNormalInventory(item))
        {
            if (item.IsTaggedAs(ItemTag.furniture))
            {
                InventoryManager.I().SendToFurnitureInventory(item, amt);
                Stats.Statistics.I().LogCollectionOfItem(item, amt);
                return;
            }
            if (item.GetType() == typeof(DecorativeItem))
            {
                InventoryManager.I().SendToDecorInventory(item as DecorativeItem, amt);
                Stats.Statistics.I().LogCollectionOfItem(item, amt);
                return;
            }
            if (item.GetType() == typeof(WearableItem) || item.GetType() == typeof(HairMeshItem))
            {
                InventoryManager.I().SendToClothingInventory(item);
                Stats.Statistics.I().LogCollectionOfItem(item, amt);
                return;
            }
            if (item.GetType() == typeof(OtugItem))
            {
                InventoryManager.I().SendToOtugInventory(item as OtugItem, amt);
                Stats.Statistics.I().LogCollectionOfItem(item, amt);
                return;
            }
            if (item.IsTaggedAs(ItemTag.clubhouseToken))
            {
                InventoryManager.I().SendToTokenInventory(item, amt);
                Stats.Statistics.I().LogCollectionOfItem(item, amt);
                return;
            }
        }
        else
        {
            if (this.isPlayerInventory)
            {
                AudioManager.I().PlayPlop();
                Stats.Statistics.I().LogCollectionOfItem(item, amt);
                // Items flagged doesntGoInInventory only trigger effects. They never occupy a cell
                // and never reach the refresh calls at the end.
                if (item.doesntGoInInventory)
                {
                    if (item.IsTaggedAs(ItemTag.bundle))
                    {
                        // A bundle unpacks recursively as bundleSize units of its contents, so the
                        // collection is logged again for the contents.
                        this.Add((item as BundleItem).bundleOf, (item as BundleItem).bundleSize, false);
                        return;
                    }
                    if (item.IsTaggedAs(ItemTag.houseUpgrade))
                    {
                        // Any nonzero result from CanBuyThisUpgrade cancels the add. On zero, the
                        // house is upgraded and the checks below still run before the final
                        // return.
                        if (WorldItemManager.PlayerBuildingTemplate.CanBuyThisUpgrade(item) != 0)
                        {
                            return;
                        }
                        WorldItemManager.PlayerBuildingTemplate.UpgradeHouse(item);
                    }
                    if (item.name == "GummiesItem")
                    {
                        InventoryManager.I().money += amt;
                        if (showAlert)
                        {
                            // Shows one alert per unit, so three gummies give three alerts.
                            for (int i = 0; i < amt; i++)
                            {
                                UIManager.I().GetPanel<UI_BetterLittleAlert>(null, 0).Go_Item(item);
                            }
                        }
                    }
                    if (item.referenceUUID == "ec044f2d61558c64a88e1271bbdac0a4")
                    {
                        // The sparkle points cell is created on first use, and amounts add onto
                        // the existing total.
                        if (InventoryManager.I().sparklePoints == null)
                        {
                            InventoryManager.I().sparklePoints = new InventoryCell();
                        }
                        InventoryManager.I().sparklePoints.template = item;
                        InventoryManager.I().sparklePoints.amt = InventoryManager.I().sparklePoints.amt + amt;
                        return;
                    }
                    if (item.IsTaggedAs(ItemTag.wateringCanUpgrade))
                    {
                        // The watering can level is set to the item's integer property, not
                        // incremented.
                        InventoryManager.I().wateringCanLevel = item.handyProperties.integerProperty;
                        return;
                    }
                    // These two UUID checks each swap the collected item for exactly one unit of
                    // another library item, whatever amt was.
                    if (item.referenceUUID == "e9828f1c2ee62194aa44dc51d88ff36c")
                    {
                        CollectableItem itemByUUID = FullItemLibrary.Get().GetItemByUUID("fc48ef3d88b524065aba9d20fec9d3d7");
                        InventoryManager.PlayerInv().Add(itemByUUID, 1, showAlert);
                        return;
                    }
                    if (item.referenceUUID == "0ba5e3573810df24785e4881162e4412")
                    {
                        CollectableItem itemByUUID2 = FullItemLibrary.Get().GetItemByUUID("a1468c1067c244b28bec4b0fa30d52a8");
                        InventoryManager.PlayerInv().Add(itemByUUID2, 1, showAlert);
                        return;
                    }
                    return;
                }
            }
            this.CreateIfNull();
            InventoryCell inventoryCell = null;
            // allowDuplicateRows skips merging into an existing stack. Example: with cells [A×3,
            // empty], adding A×2 gives [A×5, empty], but with the flag set it gives [A×3, A×2].
            InventoryCell cellContainingItem = allowDuplicateRows ? null : this.GetCellContainingItem(item);
            if (cellContainingItem != null)
            {
                cellContainingItem.amt += amt;
                inventoryCell = cellContainingItem;
            }
            else
            {
                InventoryCell emptyCell = this.GetEmptyCell();
                if (emptyCell != null)
                {
                    emptyCell.template = item;
                    emptyCell.amt = amt;
                    inventoryCell = emptyCell;
                }
                else
                {
                    InventoryCell inventoryCell2 = new InventoryCell();
                    inventoryCell2.template = item;
                    inventoryCell2.amt = amt;
                    this.itms.Add(inventoryCell2);
                    inventoryCell = inventoryCell2;
                }
            }
            if (inventoryCell != null)
            {
                inventoryCell.OnItemAdded(item, amt, this.isPlayerInventory);
            }
            if (showAlert)
            {
                for (int i = 0; i < amt; i++)
                {
                    UIManager.I().GetPanel<UI_BetterLittleAlert>(null, 0).Go_Item(item);
                }
            }
            // The Refresh runs only in play mode, so the container can also be filled when the
            // game isn't running.
            if (Application.isPlaying)
            {
                InventoryManager.I().Refresh();
            }
            if (this.isPlayerInventory)
            {
                InventoryManager.I().RefreshHeldItem(InventoryManager.I().SelectedHotbarItem());
            }
            UI_GameHUD.TryToRefreshQuestHUD();
        }
    }

    /// <summary>
    /// Logs one seed collection per call whatever amt is. Unusual and gleamy rarities each log an
    /// extra action.
    /// </summary>
    private void CustomStatsLogged(CollectableItem itm, int amt)
    {
        SeedItem seedItem = itm as SeedItem;
        if (seedItem != null && seedItem.associatedCrop == WorldItemManager.CropTag.oobletBulb)
        {
            Stats.Statistics.I().LogAction(Stats.ActionType.collectOobletSeed, 1);
            if (seedItem.oobletRarity == OobletSpeciesData.SpeciesVariation.Rarity.unusual)
            {
                Stats.Statistics.I().LogAction(Stats.ActionType.collectUncommonSeed, 1);
            }
            if (seedItem.oobletRarity == OobletSpeciesData.SpeciesVariation.Rarity.gleamy)
            {
                Stats.Statistics.I().LogAction(Stats.ActionType.collectGleamySeed, 1);
            }
        }
    }

    /// <summary>
    /// Each cell goes through the full Add, so player routing applies, and no alerts are shown.
    /// </summary>
    public void Add(InventoryCell[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            this.Add(items[i].template, items[i].amt, false);
        }
    }

    /// <summary>
    /// An index past the end returns null, while a negative index makes the List indexer throw.
    /// </summary>
    public InventoryCell GetContents(int index)
    {
        if (index >= this.itms.Count)
        {
            return null;
        }
        return this.itms[index];
    }

    public bool HasStuffInside()
    {
        if (this.itms == null)
        {
            return false;
        }
        if (this.itms.Count == 0)
        {
            return false;
        }
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!this.itms[i].IsEmpty())
            {
                return true;
            }
        }
        return false;
    }

    public void Add(CollectableItem item)
    {
        this.Add(item, 1, false);
    }

    /// <summary>
    /// Matches by referenceUUID instead of reference and returns -1 when the list is null or
    /// nothing matches.
    /// </summary>
    public int GetCellIndexContainingItem(string itemUUID)
    {
        if (this.itms == null)
        {
            return -1;
        }
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!(this.itms[i].template == null) && !(this.itms[i].template.referenceUUID != itemUUID) && this.itms[i].amt > 0)
            {
                return i;
            }
        }
        return -1;
    }

    public InventoryCell GetCellContainingItem(CollectableItem item)
    {
        if (this.itms == null)
        {
            return null;
        }
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!(this.itms[i].template == null) && !(this.itms[i].template != item) && this.itms[i].amt > 0)
            {
                return this.itms[i];
            }
        }
        return null;
    }

    public int NumberOfThisItem(CollectableItem item)
    {
        int num = 0;
        if (this.itms == null)
        {
            return num;
        }
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!this.itms[i].IsEmpty() && !(this.itms[i].template != item))
            {
                num += this.itms[i].amt;
            }
        }
        return num;
    }

    /// <summary>
    /// For the player, a GummiesItem is checked against money. Otherwise a single row must hold
    /// amt: rows of A×2 and A×2 fail HasItem(A, 3) even though NumberOfThisItem gives 4.
    /// </summary>
    public bool HasItem(CollectableItem item, int amt = 1)
    {
        if (item.name == "GummiesItem" && this.isPlayerInventory)
        {
            return InventoryManager.I().money >= amt;
        }
        int num = (this.itms == null) ? 0 : this.itms.Count;
        for (int i = 0; i < num; i++)
        {
            if (!(this.itms[i].template != item) && this.itms[i].amt >= amt)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns templates, not amounts, with one entry per matching row. Duplicate rows therefore
    /// repeat the same item.
    /// </summary>
    public List<CollectableItem> GetItemsBySubclass(Type t)
    {
        List<CollectableItem> list = new List<CollectableItem>();
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!this.itms[i].IsEmpty() && this.itms[i].template.GetType() == t)
            {
                list.Add(this.itms[i].template);
            }
        }
        return list;
    }

    public List<CollectableItem> GetFilteredItemList_ByTag(ItemTag tag)
    {
        List<CollectableItem> list = new List<CollectableItem>();
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!this.itms[i].IsEmpty() && this.itms[i].template.IsTaggedAs(tag))
            {
                list.Add(this.itms[i].template);
            }
        }
        return list;
    }

    public List<CollectableItem> GetFilteredItemList(ItemFilterDelegate filterDelegate)
    {
        List<CollectableItem> list = new List<CollectableItem>();
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!this.itms[i].IsEmpty() && filterDelegate(this.itms[i].template))
            {
                list.Add(this.itms[i].template);
            }
        }
        return list;
    }

    /// <summary>
    /// Unlike the list-returning filters above, this one accepts a null list and returns an empty
    /// result.
    /// </summary>
    public List<InventoryCell> GetFilteredCells(ItemFilterDelegate filterDelegate)
    {
        List<InventoryCell> list = new List<InventoryCell>();
        int num = (this.itms == null) ? 0 : this.itms.Count;
        for (int i = 0; i < num; i++)
        {
            if (!this.itms[i].IsEmpty() && filterDelegate(this.itms[i].template))
            {
                list.Add(this.itms[i]);
            }
        }
        return list;
    }

    /// <summary>
    /// Together with NumberOfEmptyCells, this always adds up to the cell count, since each cell is
    /// either empty or occupied.
    /// </summary>
    public int NumberOfOccupiedCells()
    {
        int num = 0;
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (!this.itms[i].IsEmpty())
            {
                num++;
            }
        }
        return num;
    }

    public int NumberOfEmptyCells()
    {
        int num = 0;
        for (int i = 0; i < this.itms.Count; i++)
        {
            if (this.itms[i].IsEmpty())
            {
                num++;
            }
        }
        return num;
    }

    public int savedIndex { get; set; }

    public bool isSaved { get; set; }

    /// <summary>
    /// Serialization of this container is handled by InventoryContainer_Save.
    /// </summary>
    public void Save()
    {
        new InventoryContainer_Save().Save(this);
    }
}
