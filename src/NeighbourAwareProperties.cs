/*
 * An asset that pairs a list of tile entries with a mesh array. Each TileMesh entry records a
 * rotation, x and z flips, a shape value and a current mesh index.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "OC/NeighbourAware")]
public class NeighbourAwareProperties : ScriptableObject
{
    public TileMesh[] tiles;
    public Mesh[] meshes;
}

[System.Serializable] public class TileMesh 
{
    public int rot;
    public bool flipx;
    public bool flipz;
    public enum NeighbourAwareShape
        {
        shape0, shape1, shape2, shape3, shape4,
        shape5, shape6, shape7, shape8, shape9,
        shape10, shape11, shape12, shape13, shape14,
        shape15, shape16, shape17,
    }
    public NeighbourAwareShape shapeToUse;
    public int currentMeshIndex;
}
