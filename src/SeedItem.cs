using UnityEngine;


public class SeedItem : CollectableItem
{
    public WorldItemManager.CropTag associatedCrop; // what sort of plant does this grow into?
    public OobletSpecies associatedOoblet; // if this seed grows into an ooblet we need to be informed!
    public OobletSpeciesData.SpeciesVariation.Rarity oobletRarity; // if this seed grows into an ooblet we might need to know wether it's rare or not

    /// <summary>
    /// Seeds cost 100, or 50 discounted. Merchants pay 50.
    /// </summary>
    public override int BuyPrice (bool discounted=false)
    {
        return Price(discounted ? 50 : 100);
    }
    public override int MerchantPrice ()
    {
        return Price(50);
    }
    /// <summary>
    /// Ooblet bulbs get a fixed line. Other seeds describe their crop plus the grow time.
    /// </summary>
    public override string GetDescription (bool appendDetails=true)
    {
        if (associatedCrop == WorldItemManager.CropTag.oobletBulb) {
            return "Plant me to grow a new friend!";
        }
        return SeedHelperDesc();
    }
    /// <summary>
    /// Returns "err" when no crop or harvested item matches the seed.
    /// </summary>
    public string SeedHelperDesc ()
    {
        CropData c = FarmingLibrary.Get().GetCropForSeed(this);
        if (c != null) {
            HarvestedItem h = FullItemLibrary.Get().GetCropItem (c.cropTag);
            if (h != null) {
                return h.GetDescription(false) +" Takes "+ GrowTimeString(true)+" days to grow.";
            }
        }
        return "err";
    }
    /// <summary>
    /// Wraps the result in a green color tag when richText is set.
    /// </summary>
    public string GrowTimeString (bool richText=false)
    {
        SeedItem s = this.AsSeed();
        if (s == null) {
            return "err";
        }
        string t = NumberLibrary.PrettyFloat (FarmingLibrary.Get().GetCropForSeed(s).GrowTimeInDays(), true);
        if (!richText) {
            return t;
        }
        return "<color=#76b532>"+t+"</color>";
    }
}
