/*
 * Animates scene foliage. At Start it collects every active MeshFilter that uses grassMesh as a
 * grass blade and every one that uses any of treeMeshes as a tree, storing each tree's starting
 * local rotation. Each frame, a batch of up to 100 blades is turned to face the camera, and every
 * tree gets one shared sine-wave sway combined with its stored rotation. RefreshRoutine, if
 * started, rescans the grass every five seconds and restarts the batch cursor.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using static HelperMonkey;


public class MovingMeshesController : MonoBehaviour
{


    public Transform[] grassBlades;
    int grassIndex = 0;

    public Mesh grassMesh;

    public float t;

    public float amplitude = 1f;


    public float ySpeed = 1f;

    public float xMultiplier, yMultiplier, zMultiplier;

    public bool x, y, z;

    public Mesh[] treeMeshes;

    public Vector3 offset;

    public Transform[] foundTrees;

    public Quaternion[] foundRotations;

    // Start is called before the first frame update
    void Start()
    {
        FindGrassMeshes();
        FindTreeMeshes();
        RandomizeBuiltinArray(grassBlades);
    }


    public System.Collections.IEnumerator RefreshRoutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(5f);
            FindGrassMeshes();
            // The cursor restarts because the new array may be shorter than the old one.
            grassIndex = 0;
        }
    }
    void RotateGrasses()
    {
        // Example with 250 blades: frames cover indices 0 to 99, then 100 to 199, then 200 to 249,
        // where indices past the end are skipped. grassIndex then reaches 300 and wraps to 0, so
        // each blade is updated every third frame.
        for (int i = grassIndex; i < grassIndex + 100; i++)
        {
            if (i >= grassBlades.Length)
                continue;

            if (grassBlades[i] == null)
                continue;

            // Setting forward opposite to the camera's forward aligns the blade with the camera's
            // view plane.
            grassBlades[i].transform.forward = -Camera.main.transform.forward;
        }
        grassIndex += 100;
        if (grassIndex >= grassBlades.Length)
        {
            grassIndex = 0;
        }
    }
    // Update is called once per frame
    void Update()
    {
      
        RotateGrasses();
        SwayTrees();
    }

    Quaternion treeRot;


   
    void SwayTrees()
    {


        // t swings between -amplitude and +amplitude, with ySpeed as the angular speed in radians
        // per second.
        t = amplitude * Mathf.Sin(ySpeed * Time.time);



        treeRot = Quaternion.Euler(GetAngle());

        treeRot = treeRot * Quaternion.Euler(offset);


        for (int i = 0; i < foundTrees.Length; i++)
        {
            foundTrees[i].localRotation = treeRot;
            // The result is sway times offset times the stored rotation. The stored value is
            // reapplied each frame, so the sway never builds up.
            foundTrees[i].localRotation = foundTrees[i].localRotation * foundRotations[i];
          
        }
    }

    Vector3 GetAngle()
    {
        // Disabled axes get 0. Example: with amplitude 2, sin at 0.5, z enabled and zMultiplier 3,
        // t is 1 and the z angle is 3 degrees.
        return new Vector3(x ? t * xMultiplier : 0, y ? t * yMultiplier : 0, z ? t * zMultiplier : 0);
    }
    void FindGrassMeshes()
    {
        var sceneActiveMeshFilters = FindObjectsOfType<MeshFilter>();

        List<Transform> hash = new List<Transform>();


        for (int i = 0; i < sceneActiveMeshFilters.Length; i++)
        {
            if (sceneActiveMeshFilters[i].sharedMesh == grassMesh)
            {
                hash.Add(sceneActiveMeshFilters[i].transform);

            }
        }

        grassBlades = hash.ToArray();
    }

    public void FindTreeMeshes()
    {

        var sceneActiveMeshFilters = FindObjectsOfType<MeshFilter>();

        List<Transform> hash = new List<Transform>();
        List<Quaternion> hash2 = new List<Quaternion>();

        for (int i = 0; i < sceneActiveMeshFilters.Length; i++)
        {
            foreach (Mesh treeMesh in treeMeshes)
            {
                if (treeMesh == sceneActiveMeshFilters[i].sharedMesh)
                {
                    hash.Add(sceneActiveMeshFilters[i].transform);
                    // The local rotation is recorded, since it is later combined into localRotation.
                    hash2.Add(sceneActiveMeshFilters[i].transform.localRotation);
                    // Breaking here means a filter that matches several tree meshes is still added
                    // only once.
                    break;
                }
            }

        }

        foundTrees = hash.ToArray();
        foundRotations = hash2.ToArray();
    }


}
