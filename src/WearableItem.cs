/*
 * Wearable item that reports what kind of clothing it is from its wearableProperties, and fetches
 * its attachment meshes by its referenceUUID.
 */
using UnityEngine;

public class WearableItem : CollectableItem
{
    public WearableProperties wearableProperties;
    public override string GetDescription (bool appendDetails=true)
    {
        // Always an empty description, replacing the base's highlighted text.
        return "";
    }
    public bool IsClothing ()
    {
        // Only IsClothing checks for missing properties; the other checks read wearableProperties
        // directly.
        if (wearableProperties == null) {
            return false;
        }
        return wearableProperties.wearableType == WearableType.top || wearableProperties.wearableType == WearableType.bottoms;
    }
    public override bool IsShoes ()
    {
        return wearableProperties.wearableType == WearableType.boots;
    }
    public bool IsBackpack ()
    {
        return wearableProperties.wearableType == WearableType.backpack;
    }
    public bool IsShirt ()
    {
        // Shirts and outfits are both tops and differ only in hideLowerBody.
        return wearableProperties.wearableType == WearableType.top && !wearableProperties.hideLowerBody;
    }
    public bool IsOutfit ()
    {
        return wearableProperties.wearableType == WearableType.top && wearableProperties.hideLowerBody;
    }
    internal bool IsPants ()
    {
        return wearableProperties.wearableType == WearableType.bottoms;
    }
    public bool IsAccessory ()
    {
        // Hats count as accessories here.
        return wearableProperties.wearableType == WearableType.accessory || wearableProperties.wearableType == WearableType.hat;
    }
    public WearableMesh[] GetWearableMeshes ()
    {
        return wearableProperties.GetWearableMeshes (referenceUUID);
    }
}
