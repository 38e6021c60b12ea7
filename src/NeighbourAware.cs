/*
 * Picks a mesh, rotation and mirroring for each layer of a grid tile from which of its eight
 * neighbours share that layer's tile type. FindNeighbours casts a ray down at eight offset
 * positions to find adjacent tiles. RecalculateLayer turns the matches into an 8-bit index into
 * the type's tile table and updates that layer's mesh filter. tileTypes, updateMeshes and indices
 * are parallel arrays kept the same length by AddLayer and RemoveLastLayer, and a change to one
 * tile also recalculates the tiles around it.
 */
using UnityEngine;

public class NeighbourAware : MonoBehaviour
{

    public LayerMask layer;

    public NeighbourAwareProperties[] tileTypes;

    public MeshFilter[] updateMeshes;

    public int[] indices;

    //neighbours

    public NeighbourAware top;
    public NeighbourAware topLeft;
    public NeighbourAware left;
    public NeighbourAware bottomLeft;
    public NeighbourAware bottom;
    public NeighbourAware bottomRight;
    public NeighbourAware right;
    public NeighbourAware topRight;

    //dirs

    public Vector3 topDir;
    public Vector3 topLeftDir;
    public Vector3 leftDir;
    public Vector3 bottomLeftDir;
    public Vector3 bottomDir;
    public Vector3 bottomRightDir;
    public Vector3 rightDir;
    public Vector3 topRightDir;

    /// <summary>
    /// Each neighbour re-finds its own neighbours before recalculating, so it sees a tile that was
    /// added or removed here.
    /// </summary>
    public void RecalculateInclNeighbours()
    {
        Recalculate();
        if (top)
            top.Recalculate();
        if (bottom)
            bottom.Recalculate();
        if (left)
            left.Recalculate();
        if (right)
            right.Recalculate();

        if (topLeft)
            topLeft.Recalculate();
        if (topRight)
            topRight.Recalculate();
        if (bottomLeft)
            bottomLeft.Recalculate();
        if (bottomRight)
            bottomRight.Recalculate();
    }

    public void Recalculate()
    {
        FindNeighbours();
        for (int i = 0; i < tileTypes.Length; i++)
        {
            RecalculateLayer(i);
        }
    }

    public bool TileTypeMatch(NeighbourAwareProperties type)
    {
        for (int i = 0; i < tileTypes.Length; i++)
        {
            if (tileTypes[i] == type)
                return true;
        }
        return false;
    }

    public static void Static_DebugGUI()
    {
        if (GUILayout.Button("recalculate all"))
            RecalculateAll();
    }

    void Start()
    {
        if (patternMeshFilter != null)
        {
            // Gives each tile a random pattern mesh once at start.
            patternMeshFilter.sharedMesh = randomPatterns[Random.Range(0, randomPatterns.Length)];
        }
    }

    public static void RecalculateAll()
    {
        NeighbourAware[] ar = FindObjectsOfType<NeighbourAware>();
        foreach (NeighbourAware neigh in ar)
        {
            neigh.Recalculate();
        }
    }

    void RecalculateLayer(int layerIndex)
    {
        NeighbourAwareProperties thisType = tileTypes[layerIndex];
        // Each matching neighbour adds its own bit: top 1, left 2, bottom 4, right 8, corners 16
        // to 128. Matching top and right gives 9, so tiles[9] is used; the table needs an entry
        // for every index that can occur, up to 255.
        int index = 0;

        if (top != null && top.TileTypeMatch(thisType))
            index += 1;
        if (left != null && left.TileTypeMatch(thisType))
            index += 2;
        if (bottom != null && bottom.TileTypeMatch(thisType))
            index += 4;
        if (right != null && right.TileTypeMatch(thisType))
            index += 8;
        if (topLeft != null && topLeft.TileTypeMatch(thisType))
            index += 16;
        if (topRight != null && topRight.TileTypeMatch(thisType))
            index += 32;
        if (bottomLeft != null && bottomLeft.TileTypeMatch(thisType))
            index += 64;
        if (bottomRight != null && bottomRight.TileTypeMatch(thisType))
            index += 128;

        indices[layerIndex] = index;

        //apply

        Transform applyTransform = updateMeshes[layerIndex].transform;
        TileMesh tileIndexPair = tileTypes[layerIndex].tiles[index];

        updateMeshes[layerIndex].sharedMesh = thisType.meshes[(int)tileIndexPair.shapeToUse];

        Vector3 tileRot = Vector3.zero;
        // rot counts quarter turns about y, so 3 gives 270 degrees.
        tileRot.y = tileIndexPair.rot * 90;
        applyTransform.localEulerAngles = tileRot;

        // Mirroring is done with a negative scale on x or z.
        Vector3 tileFlip = Vector3.one;

        if (tileIndexPair.flipx)
            tileFlip.x = -1;
        else
            tileFlip.x = 1;

        if (tileIndexPair.flipz)
            tileFlip.z = -1;
        else
            tileFlip.z = 1;

        applyTransform.localScale = tileFlip;

    }

    void FindNeighbours()
    {
        top = FindNeighbour(topDir);
        topLeft = FindNeighbour(topLeftDir);
        topRight = FindNeighbour(topRightDir);
        bottomRight = FindNeighbour(bottomRightDir);
        bottomLeft = FindNeighbour(bottomLeftDir);
        left = FindNeighbour(leftDir);
        bottom = FindNeighbour(bottomDir);
        right = FindNeighbour(rightDir);
    }

    public MeshFilter patternMeshFilter;

    public Mesh[] randomPatterns;

    public void AddLayer(NeighbourAwareProperties pattern)
    {
        tileTypes = HelperMonkey.PushToArray(tileTypes, pattern);
        // The new layer's mesh object is a clone of the first layer's, so at least one layer must
        // already exist; its index starts at -1 until the recalculation below overwrites it.
        MeshFilter meshFilt = Instantiate(updateMeshes[0].gameObject).GetComponent<MeshFilter>();
        meshFilt.GetComponent<MeshRenderer>().sharedMaterial = GraphicsLibrary.Get().standardSwatch;
        meshFilt.transform.SetParent(transform, false);
        updateMeshes = HelperMonkey.NewPushToArray(updateMeshes, meshFilt);
        indices = HelperMonkey.PushToArray(indices, -1);
        RecalculateInclNeighbours();
    }

    public void RemoveLastLayer()
    {
        // This always takes out the last layer together with its mesh object, so it needs at
        // least two layers.
        int last = tileTypes.Length - 1;
        tileTypes = HelperMonkey.RemoveFromArray(tileTypes, last);
        GameObject g = updateMeshes[last].gameObject;
        updateMeshes = HelperMonkey.RemoveFromArray(updateMeshes, last);
        indices = HelperMonkey.RemoveFromArray(indices, last);
        Destroy(g);
        RecalculateInclNeighbours();
    }

    public void End()     //remove the thing safely and recalc everything
    {
        // The collider is switched off before neighbours recalculate, so their rays no longer hit
        // this tile and they treat its cell as empty.
        GetComponent<BoxCollider>().enabled = false;
        RecalculateInclNeighbours();
        Destroy(gameObject);
    }

    NeighbourAware FindNeighbour(Vector3 offset)
    {
        // The ray follows the tile's own down axis from 2 units above it plus the world-space
        // offset; the first collider on the layer mask within 10 units is the neighbour, and a hit
        // object without this component counts as none.
        Vector3 fowr = transform.TransformDirection(Vector3.down);
        Vector3 checkPos = transform.position;
        checkPos.y += 2;
        checkPos += offset;
        RaycastHit hit;
        if (Physics.Raycast(checkPos, fowr, out hit, 10, layer))
        {
            return hit.collider.gameObject.GetComponent<NeighbourAware>();
        }
        return null;
    }
}
