/*
 * Merges the meshes of every active MeshFilter under root, root included, into one new mesh baked
 * into world space, and deactivates each source object.
 */
using UnityEngine;

public class CombineMeshes : MonoBehaviour
{
   public static Mesh CombineThese(GameObject root)
    {
        MeshFilter[] meshFilters = root.GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];
        for(int i = 0; i < meshFilters.Length; i++)
        {
            combine[i].mesh = meshFilters[i].sharedMesh;
            combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
            meshFilters[i].gameObject.SetActive(false);
        }
        Mesh mesh = new Mesh();
        mesh.CombineMeshes(combine);
        return mesh;
    }
}
