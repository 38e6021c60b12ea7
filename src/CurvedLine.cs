/*
 * Holds a list of local points and provides static helpers that cut each interior corner of a
 * polyline. Each corner point becomes two points, one along each neighbouring segment, placed at
 * most a given distance from the corner.
 */
using System.Collections.Generic;
using UnityEngine;

public class CurvedLine : MonoBehaviour
{
    public Vector3[] points;
    public float radiusCorner = 1;

    public void Reset()
    {
        points = new Vector3[]{
      new Vector3(1,0,0),
      new Vector3(2,0,0),
      new Vector3(3,0,0),
      new Vector3(4,0,0)
        };
    }

    public Vector3 GetPoint(int index)
    {
        return transform.TransformPoint(points[index]);
    }

    public static Vector3[] GetRadiusPoints(Vector3[] points, int index, float radiusSize)
    {
        var r = new Vector3[2];
        var posA = points[index - 1] - points[index];
        // Capped at radiusSize; a segment shorter than that keeps its full length, so the cut
        // point lands on the neighbour itself.
        posA = HelperMonkey.ClampMagnitude(posA, radiusSize);
        posA += points[index];
        r[0] = posA;
        var posB = points[index + 1] - points[index];
        posB = HelperMonkey.ClampMagnitude(posB, radiusSize);
        posB += points[index];
        r[1] = posB;
        return r;
    }

    public static Vector3[] RadiusCorners(Vector3[] src, int iterations, float size)
    {
        List<Vector3> points = new List<Vector3>();
        for (int i = 0; i < src.Length; i++)
        {
            if (i == 0 || i == src.Length - 1)
            {
                points.Add(src[i]);
                continue;
            }

            var a = GetRadiusPoints(src, i, size);
            points.Add(a[0]);
            points.Add(a[1]);
        }

        // Only the value 2 runs a second pass, at a third of the size, on the already cut points;
        // e.g. 4 points become 6, then 10.
        if (iterations == 2)
        {
            return RadiusCorners(points.ToArray(), 1, size * 0.333f);
        }
        return points.ToArray();
    }
}
