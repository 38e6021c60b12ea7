/*
 * A decor asset for player buildings, such as wall, floor and decoration entries, with a price,
 * texture, colour, offset and meshes. IsInterior is true for inner walls, flooring and interior
 * decor.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "OC/Decor")]
public class PlayerBuildingDecor : ScriptableObject
{
    public string visualName;
    public int cost;
    public enum DecorType
    {
        innerWalls, flooring, outerWalls, interiorDecor, exteriorDecor
    }
    public DecorType type;
    public Texture2D texture;
    // itemtag.hasAccessoryMesh
    public string usesPrefabTaggedWith;
    public bool IsInterior ()
    {
        return type == DecorType.innerWalls || type == DecorType.interiorDecor || type == DecorType.flooring;
    }
    public float scaleInUI = 3;
    public Mesh[] meshes;
    public Color color;
    public Vector2 textureOffset;
}
