/*
 * Watering cans take their sprite and holdable properties from the asset for the player's upgrade
 * level. Level 1 and level 2 use separate library assets, and every other level, or edit mode,
 * uses this one. Capacity follows the same level: 100, 200 or 300, defaulting to 100.
 */
using UnityEngine;

public class WateringCanItem : CollectableItem
{
    public override Sprite Sprite {
        get {
            // Only items tagged as watering cans swap in the upgraded sprite.
            if (this.IsTaggedAs(ItemTag.wateringCan)) {   
                return GetProxy().sprite;
            }
            return base.Sprite;
        }
    }
    public override HoldableItemProperties Holdable {
        get {
            WateringCanItem i = GetProxy();
            return i.holdableItemProperties;
        }
    }
    WateringCanItem GetProxy ()
    {
        // Outside play mode the inventory level is not consulted, so the editor always shows the
        // base can.
        if (!Application.isPlaying) {
            return this;
        }
        switch (InventoryManager.I().wateringCanLevel) {
            case 0: return this;
            case 1: return ItemLibrary.Get().wateringCan_level1;
            case 2: return ItemLibrary.Get().wateringCan_level2;
            default: return this;
        }
    }
    public int Capacity {
        get {
            // Matches GetProxy: edit mode and unknown levels report the base capacity of 100.
            if (!Application.isPlaying) {
                return 100;
            }
            switch (InventoryManager.I().wateringCanLevel) {
                case 0: return 100; 
                case 1: return 200;  
                case 2: return 300;
                default: return 100;
            }
        }
    }
}
