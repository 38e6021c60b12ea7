/*
 * Gives decor items their UI and world looks by building materials from the linked decor data.
 * Outer walls put the generated texture in material slot 0, with the texture offset doubled.
 * Flooring and inner walls put it in slot 1. In UI renders, inner walls get a tinted wallpaper
 * laid over the base render.
 */
using UnityEngine;


public class DecorativeItem : CollectableItem
{
    public PlayerBuildingDecor decorData;

    public override void RenderUIMesh(RenderUIMesh msh)
    {
        base.RenderUIMesh (msh);
        GameObject go = msh.GetRendereredMesh ();
        // After the base UI render, inner walls swap in wallpaper materials on the rendered mesh.
        if (decorData.type == PlayerBuildingDecor.DecorType.innerWalls) {
            RenderWallpaperOnMesh (GraphicsLibrary.Get(),  go.GetComponent<MeshRenderer>());
        }
    }
    public override void SpecialMeshRender (GameObject renderedMesh)
    {
        if (decorData.type == PlayerBuildingDecor.DecorType.outerWalls) {
            // The offset is doubled for outer walls, so (0.2, 0.4) becomes (0.4, 0.8). The texture
            // takes slot 0 and the swatch takes slot 1.
            Material mat = GraphicsLibrary.Get().GenerateMat(decorData.texture, decorData.textureOffset*2);                
            Material[] mats = new Material[2];
            mats [0] = mat;
            mats [1] = GraphicsLibrary.Get().biggerSwatch;
            renderedMesh.GetComponent<MeshRenderer>().materials = mats;
        }
        if (decorData.type == PlayerBuildingDecor.DecorType.flooring || decorData.type == PlayerBuildingDecor.DecorType.innerWalls) {
            // Flooring and inner walls use the offset unchanged, with the swatch in slot 0 and the
            // texture in slot 1.
            Material mat = GraphicsLibrary.Get().GenerateMat(decorData.texture, decorData.textureOffset);                
            Material[] mats = new Material[2];
            mats [0] = GraphicsLibrary.Get().biggerSwatch;
            mats [1] = mat;
            renderedMesh.GetComponent<MeshRenderer>().materials = mats;
        }
    }
    public void RenderWallpaperOnMesh (GraphicsLibrary gl, MeshRenderer mr)
    {
        // The wallpaper offset is scaled by 0.75 and tinted with the decor colour before it fills
        // slot 1.
        Material texture = gl.GenerateMat(decorData.texture, decorData.textureOffset*0.75f);
        texture.color = decorData.color;
        Material[] mats = new Material[2];
        mats [0] = gl.biggerSwatch;
        mats [1] = texture;
        mr.materials = mats;
    }
}
