/*
 * Turns a list of points into a denser, smoother list in two ways. SmoothLine keys one
 * AnimationCurve per axis at integer times, one key per input point, smooths the tangents, then
 * inserts evenly spaced samples between neighbouring points while keeping the originals.
 * MakeSmoothCurve instead evaluates a single Bézier curve that uses every input point as a control
 * point, with de Casteljau's repeated interpolation. It can repeat each point to pull the curve
 * closer to them, and can map the result through a transform.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Bezier
{
    public static Vector3[] SmoothLine(Vector3[] inputPoints, float segmentSize)
    {
        AnimationCurve tempCurveX = new AnimationCurve(), tempCurveY = new AnimationCurve(), tempCurveZ = new AnimationCurve();

        var tempKeysX = new Keyframe[inputPoints.Length];
        var tempKeysY = new Keyframe[inputPoints.Length];
        var tempKeysZ = new Keyframe[inputPoints.Length];

        // Key time equals the index, so curve time i reproduces input point i exactly and times
        // between i and i+1 lie between those points.
        for (int i = 0; i < inputPoints.Length; i++)
        {
            tempKeysX[i] = new Keyframe(i, inputPoints[i].x);
            tempKeysY[i] = new Keyframe(i, inputPoints[i].y);
            tempKeysZ[i] = new Keyframe(i, inputPoints[i].z);
        }

        tempCurveX.keys = tempKeysX;
        tempCurveY.keys = tempKeysY;
        tempCurveZ.keys = tempKeysZ;

        for (int i = 0; i < inputPoints.Length; i++)
        {
            // Smoothing every key's tangents removes corners at the input points while the curves
            // still pass through them.
            tempCurveX.SmoothTangents(i, 0);
            tempCurveY.SmoothTangents(i, 0);
            tempCurveZ.SmoothTangents(i, 0);
        }

        List<Vector3> newPos = new List<Vector3>();

        for (int i = 0; i < inputPoints.Length; i++)
        {
            newPos.Add(inputPoints[i]);

            if (i + 1 >= inputPoints.Length)
                continue;

            // Truncated: a distance of 2.5 with segmentSize 1 gives 2, so the inner loop adds one
            // sample at time i + 0.5; any gap shorter than 2 * segmentSize adds nothing.
            var segmentLine = (int)(Vector3.Distance(inputPoints[i], inputPoints[i + 1]) / segmentSize);

            for (int j = 1; j < segmentLine; j++)
            {
                float pathPosition = (float)j / (float)segmentLine + (float)i;
                Vector3 newPos_ = new Vector3(tempCurveX.Evaluate(pathPosition), tempCurveY.Evaluate(pathPosition), tempCurveZ.Evaluate(pathPosition));
                newPos.Add(newPos_);
            }
        }

        return newPos.ToArray();
    }

    public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness, Transform tr, int sharpness)
    {
        // Repeating each point stacks duplicate control points, so the curve is drawn nearer to
        // them; the recursive call with sharpness 1 does the actual evaluation.
        if (sharpness > 1)
        {
            List<Vector3> newArrayToCurve = new List<Vector3>();
            for (int j = 0; j < arrayToCurve.Length; j++)
            {
                for (int i = 0; i < sharpness; i++)
                {
                    newArrayToCurve.Add(arrayToCurve[j]);
                }
            }
            return MakeSmoothCurve(newArrayToCurve.ToArray(), smoothness, tr, 1);
        }

        List<Vector3> points;
        List<Vector3> curvedPoints;
        int pointsLength = 0;
        int curvedLength = 0;

        if (smoothness < 1.0f) smoothness = 1.0f;

        pointsLength = arrayToCurve.Length;

        // With 4 points and smoothness 3 this is 11, and the loop below produces 12 samples at t =
        // 0, 1/11, ..., 1.
        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        curvedPoints = new List<Vector3>(curvedLength);

        float t = 0.0f;
        for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++)
        {
            t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);

            // A fresh copy is needed for each sample because the interpolation below overwrites
            // the list in place.
            points = new List<Vector3>(arrayToCurve);

            // Each pass blends neighbours and leaves one fewer active point; after pointsLength -
            // 1 passes points[0] is the curve point at t.
            for (int j = pointsLength - 1; j > 0; j--)
            {
                for (int i = 0; i < j; i++)
                {
                    points[i] = (1 - t) * points[i] + t * points[i + 1];
                }
            }

            // With a transform, the points are treated as local to it and returned in world space.
            curvedPoints.Add(tr == null ? points[0] : tr.TransformPoint(points[0]));
        }

        return curvedPoints.ToArray();
    }
}
