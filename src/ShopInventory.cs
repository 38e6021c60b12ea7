/*
 * Models one shop's stock as an asset. Replenish sizes availableItems, then fills it from packs
 * chosen by store type and by tier values read from ShopManager. RefillFrom turns the packs into
 * candidate items, skipping one-time items the player has owned. It then fills the display slots
 * from purchase hook data: forced and manual slots first, then shuffled candidates matched to each
 * slot's display type, then de-prioritized owned items. Hook data comes from the scene's SceneInfo
 * or from ShopLibrary's per-shop table, depending on the shop tag.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "New_ShopInventory", menuName = "Custom/Shop Inventory", order = 1)]
public class ShopInventory : ScriptableObject, SaveableClass
{
    public enum StoreType
    {
        Furniture, Clothing, Fertilizer, Seeds,
        Cupcakes, Mimpins, Hair, Cafe, Polt, Clubhouse, misc
    }

    public StoreType storeType;
    public ShopPack.ShopTag shopTag;
    public CollectableItem[] hiddenItems;
    public ShopItem[] availableItems;

    public bool everFilled;
    public SceneTag sceneTag;
    public ShopPack[] packs;


    /// <summary>
    /// Rebuilds hiddenItems without itm. Every matching reference is dropped, and an item that is
    /// not present leaves the contents unchanged.
    /// </summary>
    public void UnHide(CollectableItem itm)
    {
        List<CollectableItem> it = new List<CollectableItem>();
        for (int i = 0; i < hiddenItems.Length; i++)
        {
            if(hiddenItems[i] != itm)
            {
                it.Add(hiddenItems[i]);
            }
        }

        hiddenItems = it.ToArray();

    }

    public ShopItem[] GetTodaysItems()
    {
        return availableItems;
    }

    /// <summary>
    /// Instantiate makes a separate ScriptableObject copy, so replacing the clone's availableItems
    /// leaves the source asset alone.
    /// </summary>
    public ShopInventory Clone()
    {
        return Instantiate(this);
    }


    /// <summary>
    /// Fixes the slot count first: Polt gets one slot and other shops get one per purchase hook.
    /// RefillFrom replaces the array again when justAddEverything is set, as in the Polt and Hair
    /// cases, so only the hook-based paths keep this size.
    /// </summary>
    public void Replenish()
    {

        if (storeType == StoreType.Polt)
        {
            availableItems = new ShopItem[1];
        }
        else
        {
            availableItems = new ShopItem[GetPurchaseHks(shopTag,sceneTag).Length];

        }
     switch (storeType)
        {
            case StoreType.Polt:
                // Lists every eligible item from this shop's own packs, 30 units each, without
                // using display hooks.
                RefillFrom(packs, true, 30);
                break;
            case StoreType.Furniture:
                RefillFrom(CustomFurniturePacks());
                break;
            case StoreType.Clothing:
                RefillFrom(CustomClothingPacks());
               
                break;
            case StoreType.Fertilizer:
                // Fertilizer has no authored packs: every item tagged fertilizer is wrapped into
                // one generated pack.
                RefillFrom(GenerateShoppack(FullItemLibrary.Get().GetItemsTaggedWith(ItemTag.fertilizer)));
                break;
            case StoreType.Seeds:
                // Returns early because CustomMeedsSeedsRefill does its own refill, quantity and
                // discount steps.
                if (shopTag == ShopPack.ShopTag.meedsSeeds)
                {
                    CustomMeedsSeedsRefill();
                    return;
                }
                RefillFrom(packs);
                break;
            case StoreType.Cupcakes:
            case StoreType.Mimpins:
            case StoreType.Cafe:
            case StoreType.Clubhouse:
                RefillFrom(packs);
                break;
            case StoreType.Hair:
                RefillFrom(CustomHairPacks(), true);
                break;
            case StoreType.misc:
                RefillFrom(packs);
                break;

        }
    }
    /// <summary>
    /// Scene-stored hooks come from the SceneInfo for sceneTag. The other tags index hks_perShop by
    /// the enum's integer value, so that array must follow the ShopTag declaration order.
    /// </summary>
    static PurchaseHookDat[] GetPurchaseHks(ShopPack.ShopTag shopTag, SceneTag sceneTag)
    {
        if (PurchaseHksStoredInScene(shopTag))
        {
            return SceneInfo.Get(sceneTag).purchaseHookDatas;
        }
        else
        {
            return ShopLibrary.Get().hks_perShop[(int)shopTag].hks;
        }
    }
    /// <summary>
    /// Only these four tags keep their hooks in ShopLibrary; any other tag reads its hooks from the
    /// scene.
    /// </summary>
    static bool PurchaseHksStoredInScene(ShopPack.ShopTag shopTag)
    {
        if (shopTag == ShopPack.ShopTag.meedsSeeds ||
            shopTag == ShopPack.ShopTag.nullwhereSeedShop ||
            shopTag == ShopPack.ShopTag.wilbasShop ||
            shopTag == ShopPack.ShopTag.halloweenEventShop)
        {
            return false;
           
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Any exception from Replenish is reported and swallowed, so everFilled stays unchanged on
    /// failure, although availableItems may already have been resized.
    /// </summary>
    public void TryReplenish()
    {
        try
        {
            Replenish();
            everFilled = true;
        }
        catch (System.Exception e)
        {
            DebugGUI.OobletsException("replenishing store failed: " + storeType.ToString(), e, false);
        }
    }


    /// <summary>
    /// Pack 0 is always offered, pack 1 from tier 1 up, and pack 2 only on snowy days.
    /// </summary>
    public ShopPack[] CustomMeedsSeeds()
    {
        List<ShopPack> packs = new List<ShopPack>();
        ShopPack[] tpacks = ShopLibrary.Get().meedsSeedsPacks;
        packs.Add(tpacks[0]);

        int tier = ShopManager.I().meedsSeedsTier;
      
        if (tier >= 1)
        {
            packs.Add(tpacks[1]);
        }
        if (GameManager.I().todayTag == GameManager.DayTag.snowy)
        {
            packs.Add(tpacks[2]);
        }

        return packs.ToArray();
    }

    public void CustomMeedsSeedsRefill()
    {
        RefillFrom(CustomMeedsSeeds());

        // Multi-buy slots get 10 units at tier 0 and 20 from tier 1 up, overriding the quantities
        // RefillFrom rolled. One-time slots keep theirs.
        int amount = 10;
        int tier = ShopManager.I().meedsSeedsTier;
        if(tier >= 1)
        {
            amount = 20;
        }

        for (int i = 0; i < availableItems.Length; i++)
        {
            if(availableItems[i] != null)
            {
                if (availableItems[i].multiBuy)
                {
                    availableItems[i].quantity = amount;
                }

            }
        }
        DiscountAnItem();





    }
    /// <summary>
    /// Clears onSale on every discountable slot, then sets it on one of them at random, so exactly
    /// one discountable slot ends up on sale. With none, nothing changes.
    /// </summary>
    void DiscountAnItem()
    {
        List<int> itemSlotChoices = new List<int>();
        for (int i = 0; i < availableItems.Length; i++)
        {
            if (availableItems[i] != null)
            {
                if (availableItems[i].CanBeDiscounted())
                {
                    availableItems[i].onSale = false;
                    itemSlotChoices.Add(i);
                }
            }

        }

        if(itemSlotChoices.Count == 0)
        {
            return;
        }
        int randomChosenSlot = itemSlotChoices[Random.Range(0, itemSlotChoices.Count)];
        availableItems[randomChosenSlot].onSale = true;

    }


    /// <summary>
    /// Packs 0 and 1 are always offered, and tiers 1, 2 and 3 add packs 2, 3 and 4 in turn; tier 2,
    /// for example, yields packs 0 to 3.
    /// </summary>
    public ShopPack[] CustomClothingPacks()
    {
        List<ShopPack> packs = new List<ShopPack>();
        ShopPack[] tpacks = ShopLibrary.Get().clothingShopPacks;
        packs.Add(tpacks[0]);
        packs.Add(tpacks[1]);
        if (ShopManager.I().clothingShopTier >= 1)
        {
            packs.Add(tpacks[2]);
        }
        if (ShopManager.I().clothingShopTier >= 2)
        {
            packs.Add(tpacks[3]);
        }
        if (ShopManager.I().clothingShopTier >= 3)
        {
            packs.Add(tpacks[4]);
        }

        return packs.ToArray();
    }

    /// <summary>
    /// Returns null for shops with scene-stored hooks. Otherwise GameObject.Find looks up an active
    /// object named shopHks_ plus the tag name, which is also null when none exists.
    /// </summary>
    internal GameObject GetHkGrp()
    {
        if (PurchaseHksStoredInScene(shopTag))
        {
            return null;
        }
        else
        {
            return GameObject.Find("shopHks_" + shopTag.ToString());
        }
    }

    /// <summary>
    /// Pack i is included when furnitureShopTier &gt;= i, so tier 2 yields packs 0 to 2. The fixed
    /// decor pack always follows, then decor packs gated the same way by decorTier.
    /// </summary>
    public ShopPack[] CustomFurniturePacks()
    {
        List<ShopPack> packs = new List<ShopPack>();

        ShopPack[] tpacks = ShopLibrary.Get().furnitureShopPacks;
        ShopPack[] tdecorPacks = ShopLibrary.Get().decorPacks;
        for (int i = 0; i < tpacks.Length; i++)
        {
            if(ShopManager.I().furnitureShopTier >= i)
            {
                packs.Add(tpacks[i]);
            }
        }
        packs.Add(ShopLibrary.Get().furnitureShop_decor);
        for (int i = 0; i < tdecorPacks.Length; i++)
        {
            if (ShopManager.I().decorTier >= i)
            {
                packs.Add(tdecorPacks[i]);
            }
        }

        return packs.ToArray();
    }



    /// <summary>
    /// Higher-tier packs are inserted at the front, so tier 2 gives the order 4, 3, 0, 1, 2. Order
    /// matters because RefillFrom keeps only the first occurrence of an item across packs.
    /// </summary>
    public ShopPack[] CustomHairPacks()
    {
        List<ShopPack> packs = new List<ShopPack>();
        ShopPack[] tpacks = ShopLibrary.Get().hairShopPacks;
        packs.Add(tpacks[0]);
        packs.Add(tpacks[1]);
        packs.Add(tpacks[2]);
        if (ShopManager.I().hairShopTier >= 1)
        {
            packs.Insert(0, tpacks[3]);
        }
        if (ShopManager.I().hairShopTier >= 2)
        {
            packs.Insert(0, tpacks[4]);
        }
        return packs.ToArray();
    }

    /// <summary>
    /// Every generated entry has a daily range of 1 to 1 and false one-time flags, so each
    /// resulting slot is multi-buy.
    /// </summary>
    ShopPack[] GenerateShoppack(CollectableItem[] items)
    {
        ShopPack i = ScriptableObject.CreateInstance<ShopPack>();
        i.items = new ShopPack.ShopPackItem[items.Length];
        for (int j = 0; j < items.Length; j++)
        {
            i.items[j] = new ShopPack.ShopPackItem();
            i.items[j].item = items[j];
            i.items[j].quantityPerDay = new NumberLibrary.MinMaxInt(1, 1);
        }
       
        return new ShopPack[]{i};
       
    }
    List<ShopPack.ShopPackItem> RemoveThisItem(List<ShopPack.ShopPackItem> removeFrom, CollectableItem toRemove)
    {
        List<ShopPack.ShopPackItem> ret = new List<ShopPack.ShopPackItem>();
        for (int i = 0; i < removeFrom.Count; i++)
        {
            if(removeFrom[i].item != toRemove)
            {
                ret.Add(removeFrom[i]);
            }
        }
        return ret;
    }

    /// <summary>
    /// An item marked oneTime that the player has owned is dropped, and an owned
    /// oneTimeDePrioritize item goes to backup instead. Any other item is kept once, at its first
    /// appearance across packs. A null packs array yields no candidates.
    /// </summary>
    public void RefillFrom(ShopPack[] packs, bool justAddEverything = false, int amountOfEverything = 1, bool debug = false)
    {
        List<ShopPack.ShopPackItem> poss = new List<ShopPack.ShopPackItem>();
        List<CollectableItem> actualItems = new List<CollectableItem>();
        List<ShopPack.ShopPackItem> backup = new List<ShopPack.ShopPackItem>();

 
        if (packs != null)
        {
            foreach (ShopPack pack in packs)
            {
                foreach (ShopPack.ShopPackItem it in pack.items)
                {
                    if((it.oneTime || it.oneTimeDePrioritize) && Stats.Statistics.I().PlayerHasOwnedThis(it.item))
                    {
                        if (it.oneTimeDePrioritize)
                        {
                            backup.Add(it);
                        }
                       
                    }
                    else
                    {
                        if (!actualItems.Contains(it.item))
                        {
                            actualItems.Add(it.item);
                            poss.Add(it);
                        }
                    }

                }

            }

        }

        // Ignores hooks and replaces availableItems with one slot per candidate; backup items are
        // never listed on this path.
        if (justAddEverything)
        {
            availableItems = new ShopItem[poss.Count];
            for (int i = 0; i < poss.Count; i++)
            {
                availableItems[i] = new ShopItem();
                availableItems[i].item = poss[i].item;
                availableItems[i].quantity = amountOfEverything;
                availableItems[i].multiBuy = !poss[i].oneTime && !poss[i].oneTimeDePrioritize;
            }
            return;
        }

        PurchaseHookDat[] hks = GetPurchaseHks(shopTag, sceneTag);


        for (int i = 0; i < availableItems.Length; i++)
        {

            // Forced and manual slots are filled before any random pick, and forced items leave
            // the candidate list so they cannot appear twice. When a hook has both, the manual
            // item overwrites the forced one, but the forced item stays removed.
            if (hks[i].itmIfForced != null || !string.IsNullOrEmpty(hks[i].manual))
            {
                if (hks[i].itmIfForced != null)
                {
                    availableItems[i] = new ShopItem();
                    availableItems[i].item = hks[i].itmIfForced;
                    availableItems[i].quantity = 1;
                    availableItems[i].multiBuy = false;
                    poss = RemoveThisItem(poss, hks[i].itmIfForced);

                }
                if (!string.IsNullOrEmpty(hks[i].manual))
                {
                    availableItems[i] = ManualShopItem(hks[i].manual);
                }

                continue;
            }
        }


        // TryToGetShopItemOfDisplayType returns the first match, so shuffling here makes each
        // slot's pick random within its display type.
        HelperMonkey.RandomizeList(poss);



        for (int i = 0; i < availableItems.Length; i++)
        {
            // A slot with no match of its display type in either list stays null.
            if (availableItems[i] == null)
            {
                ShopPack.ShopPackItem thisItem = TryToGetShopItemOfDisplayType(poss, backup, hks[i]);
                if (thisItem != null)
                {
                    poss.Remove((thisItem));
                    availableItems[i] = new ShopItem();
                    availableItems[i].item = thisItem.item;
                    availableItems[i].quantity = thisItem.quantityPerDay.Get();
                    availableItems[i].multiBuy = !thisItem.oneTime && !thisItem.oneTimeDePrioritize;
                }
            }
        }
    }


    /// <summary>
    /// Scans candidates in their current order, then a freshly shuffled backup list. The caller
    /// removes a returned candidate, while a backup match is removed here, so each item fills at
    /// most one slot.
    /// </summary>
    public ShopPack.ShopPackItem TryToGetShopItemOfDisplayType(List<ShopPack.ShopPackItem> possItems, List<ShopPack.ShopPackItem> backupItems, PurchaseHookDat t)
    {
        for (int i = 0; i < possItems.Count; i++)
        {
            if (possItems[i].item.displayType == t.displayType)
            {
                return possItems[i];
            }
        }

        HelperMonkey.RandomizeList(backupItems);
        for (int i = 0; i < backupItems.Count; i++)
        {
            if (backupItems[i].item.displayType == t.displayType)
            {
                ShopPack.ShopPackItem ret = backupItems[i];
                backupItems.Remove(ret);
                return ret;
            }
        }

        return null;
    }

    [System.Serializable]
    public class PurchaseHookDat
    {
        public PurchaseDisplayType displayType;
        public CollectableItem itmIfForced;
        public string manual;
    }

    /// <summary>
    /// Manual slots hold one non-multi-buy unit. WateringCan offers the next can at levels 0 and 1
    /// and nothing from level 2. Backpack offers the first unowned of four backpacks. Sprinkler or
    /// an unknown command leaves item null.
    /// </summary>
    ShopItem ManualShopItem(string manualCommand)
    {
        ShopItem ret = new ShopItem();
        ret.quantity = 1;
        ret.multiBuy = false;
        switch (manualCommand)
        {
            case "WateringCan":

                CollectableItem WateringCan_2 = FullItemLibrary.Get().GetItem("WateringCan2");
                CollectableItem WateringCan_3 = FullItemLibrary.Get().GetItem("WateringCan3");


                if (InventoryManager.I().wateringCanLevel == 0)
                {
                    ret.item = WateringCan_2;
                }

                if (InventoryManager.I().wateringCanLevel == 1)
                {
                    ret.item = WateringCan_3;
                }
                if (InventoryManager.I().wateringCanLevel >= 2)
                {
                    ret.item = null;
                }


                break;
            case "Backpack":

                string[] backpacks = new string[] { "fannyPack", "black_backpack", "blueBackpack","rucksack" };
                ret.item = GetFirstUnownedItem(backpacks);

                break;
            case "Sprinkler":
                Debug.LogError("sprinklers shouldn't be in shops anymore");
                break;


        }
        return ret;

    }

    /// <summary>
    /// Returns the first name in array order whose item the player has never owned, or null once
    /// all have been owned.
    /// </summary>
    CollectableItem GetFirstUnownedItem(string[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            CollectableItem k = FullItemLibrary.Get().GetItem(items[i]);
            if (!Stats.Statistics.I().PlayerHasOwnedThis(k))
            {
                return k;
            }
        }
        return null;

    }

    public int savedIndex { get; set; }

    public bool isSaved { get; set; }
    public void Save()
    {
        new OobSave.ShopInventory_Save().Save(this);
    }




    [System.Serializable]
    public class ShopItem: SaveableClass
    {


        public CollectableItem item;
        public int quantity;
        public bool multiBuy;
        public bool onSale;


        /// <summary>
        /// A missing item or a quantity of zero or less counts as empty, so a manual slot without
        /// an item reads as empty.
        /// </summary>
        public bool IsEmpty()
        {
            if(item == null)
            {
                return true;
            }
            if(quantity <= 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Clamps at zero: with quantity 2, DepleteBy(5) leaves 0, not -3.
        /// </summary>
        public void DepleteBy(int q)
        {
            quantity -= q;
            if(quantity < 0)
            {
                quantity = 0;
            }
        }
        /// <summary>
        /// Empty slots and the two named backup tools are never picked for the daily sale.
        /// </summary>
        public bool CanBeDiscounted()
        {
            if(item == null || item.name == "HoeBackup" || item.name == "WateringCanBackup")
            {
                return false;
            }
            return true;
        }

        public int savedIndex { get; set; }

        public bool isSaved { get; set; }
        public void Save()
        {
            new OobSave.ShopInventoryShopItem_Save().Save(this);
        }
    }
}
