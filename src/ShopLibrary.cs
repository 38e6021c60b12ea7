/*
 * Central asset holding shop inventories, the pack lists read by ShopInventory's tier-based pack
 * builders, and per-shop purchase hook tables. Get reaches it through the item library's
 * shopLibrary field.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "NewShopLibrary", menuName = "Custom/Shop Library")]
public class ShopLibrary : ScriptableObject
{

    public ShopInventory clothingShopSaleScheduleB;
    public ShopInventory mimpinsSaleScheduleB;
    public ShopInventory frunbunsSaleScheduleB;
    public ShopInventory peaksnubsSaleScheduleB;
    public ShopInventory seedShopSaleScheduleB;
    public ShopInventory furnitureShopSaleSchedule;
    public ShopInventory trinketShop;

    public ShopInventory decorShop;
    public ShopInventory hairShop;

    public ShopInventory poltShop;

    public ShopInventory cafeShop;
    public ShopInventory vampireBento;

    public ShopInventory mamooniaSeedShop;
    public ShopInventory mossproutsShop;
    public ShopInventory nullwhereShop;

    public ShopInventory wilbasShop;
    public ShopInventory halloweenEventShop;

    public ShopPack[] hairShopPacks;
    public ShopPack[] meedsSeedsPacks;
    public ShopPack[] clothingShopPacks;
    public ShopPack[] furnitureShopPacks;
    public ShopPack furnitureShop_decor;
    public ShopPack[] decorPacks;
    


    /// <summary>
    /// ShopInventory indexes this by the integer value of ShopPack.ShopTag, so entries must keep
    /// the enum's order; shopName plays no part in the lookup.
    /// </summary>
    public PurchaseHookHolder[] hks_perShop;

    public static ShopLibrary Get()
    {
        return ItemLibrary.Get().shopLibrary;
    }

    [System.Serializable]
    public class PurchaseHookHolder{
        public string shopName;
        public ShopInventory.PurchaseHookDat[] hks;
    }
}
