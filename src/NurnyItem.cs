/*
 * Items with several mesh variations, chosen by variation index or at random.
 */
using UnityEngine;

public class NurnyItem : CollectableItem
{
    public Mesh[] meshes;
    public override Mesh GetMesh (int itemVariation=0)
    {        
        return meshes [itemVariation];
    }
    public int GetRandomVariation ()
    {
        // The integer overload of Random.Range excludes the upper bound, so this returns 0 to
        // meshes.Length - 1.
        return Random.Range(0, this.meshes.Length);
    }
}
