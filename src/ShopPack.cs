/*
 * A pack asset lists items for one shop tag, each with one-time flags and a daily quantity range
 * that is read when shops refill.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShopPack", menuName = "Custom/ShopPack", order = 1)]
public class ShopPack : ReferenceableObject
{
    public string visualName;
    /// <summary>
    /// ShopTag values index ShopLibrary.hks_perShop, so reordering them changes which hook table a
    /// shop reads.
    /// </summary>
    public enum ShopTag {kibonbon, meedsSeeds, mimpins, hair, furniture, cafe, portForwardSeedShop, vampireBento, poltShop, mamooniaSeedStall, frunbuns, peaksnubs, mossprouts, nullwhereSeedShop, wilbasShop, notApplicable, halloweenEventShop };
    public ShopTag storeAppliedTo;
    public ShopPackItem[] items;

    [System.Serializable]
    public class ShopPackItem
    {
        public bool oneTime;
        public bool oneTimeDePrioritize;
        public NumberLibrary.MinMaxInt quantityPerDay;
        public CollectableItem item;
    }



}
