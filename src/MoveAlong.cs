/*
 * Moves its object along a path of points at a steady speed, facing the next point, and removes
 * the object once it has run 100 units past the end. Go must be called first: it stores the
 * points, caches each segment's length and their total, and sets going, which Update checks before
 * doing anything. Each frame Update advances value by speed times frame time. GetValues then turns
 * that distance into a segment index and the distance left to that segment's end point. The object
 * is placed that far back from the end point.
 */
using UnityEngine;

public class MoveAlong : MonoBehaviour {

    bool going;
    public bool changerot;
    float[] cachedDistances;
    float totalDistance;
    public float value;
    Vector3[] positions;

    ParticleSystem.MainModule mm;
    ParticleSystem ps;

    public bool loop;

    public void Go (Vector3[] pos) {
        value = 0f;
        transform.position = pos[0];
        positions = pos;
        // For n points there are n-1 segments; with a single point the array is empty and
        // totalDistance stays 0.
        cachedDistances = new float[positions.Length - 1];
        totalDistance = 0f;
        for (int i = 0; i < cachedDistances.Length; i++) {
            cachedDistances[i] = Vector3.Distance(positions[i], positions[i + 1]);
            totalDistance += cachedDistances[i];
        }
        if (changerot) {
            ps = GetComponentInChildren<ParticleSystem>();
            mm = ps.main;
            
        }
        going = true;
    }

    void Update () {
        if (!going) return;

        if (changerot) {
            mm.startRotationY = (90f + transform.localEulerAngles.y) * Mathf.Deg2Rad;
        }

        value += Time.deltaTime * speed;

        // Past the end the particles stop. With loop set, value resets as soon as it passes
        // totalDistance, so the destroy branch is reached only if one frame's step jumps more than
        // 100 past the end.
        if (value > totalDistance + 100) {
            Destroy(gameObject);
            return;
        } else if (value > totalDistance) {
            if (ps != null) {
                ps.Stop();
            }
            
            if (loop) {
                value = 0;
            }
            return;
        }

        GetValues(value);
        //move the target thingy along the path
        transform.position = Vector3.MoveTowards(positions[index + 1], positions[index], remainingDistance);
        transform.LookAt(positions[index + 1]);
    }

    public float speed = 20f;
    int index;
    float remainingDistance;

    /// <summary>
    /// Example with segment lengths 3 and 4 and a distance of 5: the running sum 3 is not above 5,
    /// but 7 is, so index becomes 1 and remainingDistance becomes 2. Update then places the object
    /// 2 units short of positions[2].
    /// </summary>
    void GetValues (float desiredDistanceAlongPath) {

        float cumulativeDistance = 0f;
        for (int i = 0; i < positions.Length - 1; i++) {
            cumulativeDistance += cachedDistances[i];
            if (cumulativeDistance > desiredDistanceAlongPath) {
                remainingDistance = cumulativeDistance - desiredDistanceAlongPath;
                index = i;
                return;
            }
        }

        // Reached only when the distance is not below the total, for example exactly at the end;
        // remainingDistance keeps its value from the previous call.
        index = positions.Length - 2;
    }
}
