/*
 * A sticker item with a UI size multiplier of 0.6, so its UI renders at 1.2. Its mesh and texture
 * match the base.
 */
using UnityEngine;

public class StickerItem : OobletsItem
{
    public override Mesh GetMesh (int itemVariation=0)
    {        
        return mesh;
    }
    public override Texture2D GetTexture ()
    {
        return replacementTexture;
    }
    public override float GetJunkGetSizeMultiplier ()
    {
        return 0.6f;
    }
}
