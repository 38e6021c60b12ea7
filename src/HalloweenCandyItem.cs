/*
 * Candy items pick a random mesh variation for UI display and use a size multiplier of 1, so their
 * UI renders at 2.
 */
using UnityEngine;

public class HalloweenCandyItem : NurnyItem
{
    public override Mesh GetUIMesh (bool center=false)
    {
        // For a centred mesh, a random variation is copied with Instantiate and the copy is
        // re-pivoted, which leaves the shared mesh asset unchanged.
        if (center) {
            Mesh m = Instantiate (GetUIMesh());
            CollectableItem.CenterObjectPivot (m);
            return m;
        }
        // Each call can return a different variation.
        return meshes [GetRandomVariation()];
    }
    public override float GetJunkGetSizeMultiplier ()
    {
        return 1;
    }
}
