/*
 * Holds one stock entry for sale. CreatePurchaseableItem randomizes the quantity and price
 * multiplier, while CreateItemForSale sets a fixed quantity at base price. TotalCost floors the
 * product of multiplier, base price and quantity.
 */
using UnityEngine;

[System.Serializable] public class OobayItem {
    public CollectableItem itemForSale;
    public int quantity;
    public float priceMultiplier = 1;
    public bool indefiniteItem;
    public OobayItem CreatePurchaseableItem(CollectableItem itm, bool indefinite = false) {
        itemForSale = itm;
        quantity = GetQuantity();
        priceMultiplier = UnityEngine.Random.Range(0.85f, 1.5f);
        indefiniteItem = indefinite;
        return this;
    }

    private int GetQuantity() {
        int q = 1;
        if (itemForSale.GetType() == typeof(SeedItem)) {
            q = HelperMonkey.PercentBasedChance(50f) ? 10 : 100;
        }
        if (itemForSale.GetType() == typeof(HarvestedItem)) {
            q = HelperMonkey.PercentBasedChance(50f) ? 5 : 10;
        }
        // The integer Random.Range excludes its maximum, so the factor is 1 to 4; seeds end up
        // between 10 and 400.
        q *= UnityEngine.Random.Range(1, 5);
        return q;
    }
    public OobayItem CreateItemForSale(CollectableItem itm, int q) {
        itemForSale = itm;
        quantity = q;
        priceMultiplier = 1;
        return this;
    }
    public int TotalCost() {
        // For example, 1.2 × 15 × 10 = 180; fractional results round down.
        return Mathf.FloorToInt(priceMultiplier * itemForSale.basePrice * quantity);
    }
}
