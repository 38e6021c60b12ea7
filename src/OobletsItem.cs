/*
 * The base item asset. It supplies mesh, texture, sprite, names and description, with virtual
 * hooks that subclasses override. RenderUIMesh joins these hooks together. It scales the render by
 * twice GetJunkGetSizeMultiplier, takes the centred UI mesh, and uses the replacement texture or
 * the shared swatch material. It turns the mesh to face forward when the item is tagged for that.
 */
using UnityEngine;


public class OobletsItem : ReferenceableObject
{
    public bool unusedAsset;
    public Mesh mesh;
    public bool useReplacementTexture;
    public Texture2D replacementTexture;
    public virtual Sprite Sprite {
        get {
            return sprite;
        }
    }
    public Sprite sprite;
    public Vector3 rotationForIcon;
    public string description;
    public string todoNotes;

    public string dispName;
    public string dispName_p;

    public virtual string DisplayName (bool plural=false)
    {
        if (plural) {
            // The plural falls back to the singular only when dispName_p is exactly an empty
            // string.
            return dispName_p == "" ? dispName : dispName_p;
        }
        return dispName;
    }

    public virtual string GetDescription (bool appendDetails=true)
    {
        return "";
    }
    public virtual Mesh GetMesh (int itemVariation=0)
    {        
        return mesh;
    }
    public virtual Texture2D GetTexture ()
    {
        return replacementTexture;
    }
    public virtual float GetJunkGetSizeMultiplier ()
    {
        return 1.5f;
    }
    public virtual float GetSparkleSpendMultiplier ()
    {
        return 1;
    }
    public virtual Mesh GetUIMesh (bool center=false)
    {
        return mesh;
    }
    public bool JunkGet_FaceForward ()
    {
        // Only CollectableItem subclasses carry tags, so any other item never faces forward.
        CollectableItem c = (this) as CollectableItem;
        if (c == null) {
            return false;
        }
        return c.IsTaggedAs (ItemTag.junkGetFaceForward);
    }
    public virtual void RenderUIMesh (RenderUIMesh msh)
    {
        // With the default multiplier of 1.5 this gives 3. StickerItem's 0.6 gives 1.2.
        msh.sizeMultiplier = 2*GetJunkGetSizeMultiplier();
        if (useReplacementTexture) {
            msh.Render (GetUIMesh(true), null, GetTexture());
        }
        else {
            msh.Render(GetUIMesh(true), GraphicsLibrary.Get().biggerSwatch);
        }
        if (JunkGet_FaceForward ()) {
            msh.FaceForward ();
        }
    }
    public virtual void DrawSprite (UnityEngine.UI.Image img)
    {
        img.sprite = this.Sprite;
        img.transform.localScale = Vector3.one;
    }
    public virtual bool PreciousOrRare ()
    {
        return false;
    }
}
