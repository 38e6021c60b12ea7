using UnityEngine;
using ProBuilder2.Common;

/// <summary>
/// Demo that moves this object along a Perlin-noise path over a generated plane and paints the
/// nearest face blue.
/// </summary>
public class HighlightNearestFace : MonoBehaviour
{

    public float travel = 50f;
    public float speed = 0.2f;

    private pb_Object target;

    private pb_Face nearest;

    void Start()
    {
        // A square plane with side travel and 25 × 25 subdivisions.
        target = pb_ShapeGenerator.PlaneGenerator(travel, travel, 25, 25, Axis.Up, false);
        target.SetFaceMaterial(target.faces, pb_Constant.DefaultMaterial);
        // Probuilder grabs the top left as the origin, which isn't useful for this scene.
        target.transform.position = new Vector3(travel * .5f, 0, travel * .5f);
        // To save mesh data in the scene we want to welcome it back to the Unity world. Now that
        // we're done making changes let's revert to Unity standard mesh representation.
        target.ToMesh();
        target.Refresh(RefreshMask.All);

        // Move the camera to an appropriate position to capture the field.
        Camera cam = Camera.main;
        cam.transform.position = new Vector3(25f, 40, 0);
        cam.transform.localRotation = Quaternion.Euler(new Vector3(65, 0, 0));
    }

    void Update()
    {
        float t = Time.time * speed;
        // PerlinNoise gives roughly 0 to 1, so x and z span about 0 to travel and stay over the
        // plane. Height is fixed at 2.
        Vector3 pos = new Vector3(Mathf.PerlinNoise(t, t) * travel, 2, Mathf.PerlinNoise(t + 1, t + 1) * travel );
        transform.position = pos;

        if(target == null)
        {
            Debug.LogWarning("Missing the ProBuilder Mesh target!");
            return;
        }

        // Face centres are in the mesh's local space, so the object position is converted to
        // match.
        Vector3 probuilderPosition = target.transform.InverseTransformPoint(transform.position);

        /**
         * set the active mesh's face color that is closest to the current game object.
         */
        if(nearest != null)
            target.SetFaceColor(nearest, Color.white);

        int count = target.faces.Length;
        float shortestDistance = float.PositiveInfinity;

        // Seeded with face 0 so a face is always chosen, even if no distance compares smaller than
        // infinity.
        nearest = target.faces[0];

        for(int i = 0; i < count; i++)
        {
            float dist = Vector3.Distance(probuilderPosition, FaceCenter(target, target.faces[i]));
            if(dist < shortestDistance)
            {
                shortestDistance = dist;
                nearest = target.faces[i];
            }
        }

        target.SetFaceColor(nearest, Color.blue);
        target.RefreshColors();
    }

    /// <summary>
    /// Averages the distinct vertices in local space, so a vertex shared by two triangles counts
    /// once.
    /// </summary>
    private Vector3 FaceCenter(pb_Object pb, pb_Face face)
    {
        Vector3[] v = pb.vertices;
        Vector3 center = Vector3.zero;

        foreach(int i in face.distinctIndices)
        {
            center.x += v[i].x;
            center.y += v[i].y;
            center.z += v[i].z;
        }

        float count = (float) face.distinctIndices.Length;
        center.x /= count;
        center.y /= count;
        center.z /= count;

        return center;
    }
}
