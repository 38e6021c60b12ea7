/*
 * Configures which item categories a merchant accepts and what it pays. GetItems gathers every
 * item valid for the listed sell types. It then returns the non-empty cells of the player's
 * inventory whose template is among those items. GetSellPrice applies one NPC-specific markup on
 * top of the item's merchant price.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "OC/MerchantData")]
public class MerchantData : ScriptableObject
{
	public MerchantSell[] sellableItems;
	public enum MerchantSellType
    {
        none, cropSeeds, crops, cafeItems
    }
    [System.Serializable] public class MerchantSell 
    {
        public MerchantData.MerchantSellType sellType;

        public List<CollectableItem> GetAppropriateItems ()
        {
            return FullItemLibrary.Get().GetItemsByMerchantTag (sellType);
        }
    }

    public List <InventoryCell> GetItems ()
    {
        List<CollectableItem> validItems = new List<CollectableItem>();
        for (int i = 0; i < sellableItems.Length; i++)
        {
            List<CollectableItem> newValidItems = sellableItems[i].GetAppropriateItems();
            // Categories are merged without removing duplicates, which does not change the
            // Contains check below.
            validItems.AddRange (newValidItems);
        }
        List<InventoryCell> result = new List<InventoryCell>();
        for (int i = 0; i < InventoryManager.PlayerInv().itms.Count; i++)
        {
            // Empty cells are skipped, and the cells themselves are returned, not copies.
            if (InventoryManager.PlayerInv().itms [i].IsEmpty() == false) {
                if (validItems.Contains (InventoryManager.PlayerInv().itms [i].template)) {
                    result.Add (InventoryManager.PlayerInv().itms [i]);
                }
            }
        }
        return result;
    }

	public int GetSellPrice (CollectableItem item, NPCName npc)
    {
        // Dubble pays 1.5 times for springbean, rounded with Mathf.RoundToInt, so a price of 10
        // becomes 15.
        if (npc == NPCName.dubble && item.name == "springbean") {
            return Mathf.RoundToInt (item.MerchantPrice() * 1.5f);
        }
        return item.MerchantPrice ();
    }
}
