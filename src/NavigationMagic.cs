/*
 * Keeps a single shared guide that repeatedly shows the player a route to a target. Go creates the
 * guide from a prefab on demand, names it with the caller's label, and hands it the target through
 * Begin. Begin restarts a coroutine that calls Pulse every pulse seconds. Pulse computes a navmesh
 * path from the player to the target, lifts and smooths its corners, and launches a new MoveAlong
 * arrow along them. End destroys the guide only when the label matches the guide's name, so one
 * caller cannot end a guide that another caller started.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class NavigationMagic : MonoBehaviour {
    public static NavigationMagic instance;

    public float pulse = 1f;

    UnityEngine.AI.NavMeshPath path;

    public float offset;

    Vector3[] corners;
    public GameObject moveAlongPrefab;

    Transform target;

    public void Begin (Transform t) {

        // Calling again with the same target keeps the running pulse instead of restarting it.
        if (target == t) return;

        target = t;

        path = new UnityEngine.AI.NavMeshPath();
        StopAllCoroutines();
        StartCoroutine(PulseRoutine());
    }

    public static void Go (SceneTag scene, string label) {
        if (instance == null) {
            instance = Instantiate(GraphicsLibrary.Get().navigationMagic).GetComponent<NavigationMagic>();
            instance.gameObject.name = label;
        }

        var d = SceneData.instance.GetSceneConnection(scene);
        // Uses the connection's door when it has one, otherwise the connection's own transform.
        var tr = d.door == null ? d.transform : d.door.transform;

        instance.Begin(tr);
    }

    public static void Go (Transform target, string label) {
        if (instance == null) {
            instance = Instantiate(GraphicsLibrary.Get().navigationMagic).GetComponent<NavigationMagic>();
            instance.gameObject.name = label;
        }

        instance.Begin(target);
    }

    public static void End (string label) {
        if (instance == null) return;
        if (instance.gameObject.name != label) return;
        instance.StopAllCoroutines();
        Destroy(instance.gameObject);
    }

    IEnumerator PulseRoutine () {
        // Runs until stopped by StopAllCoroutines or by the object being destroyed; the first
        // pulse fires immediately.
        for (;;) {
            Pulse();
            yield return new WaitForSeconds(pulse);
        }
    }

    void Pulse () {

        if (target == null) return;

        UnityEngine.AI.NavMesh.CalculatePath(Player.instance.transform.position, target.position, ~0, path);
        // A partial or invalid path skips this pulse, so no arrow is launched until a complete
        // path exists.
        if (path.status != UnityEngine.AI.NavMeshPathStatus.PathComplete) return;
        corners = path.corners;
        if (corners.Length == 0) return;
        for (int i = 0; i < corners.Length; i++) {
            // Raises every corner by offset so the arrow travels above the ground rather than
            // along it.
            corners[i] += Vector3.up * offset;
        }
        corners = Bezier.SmoothLine(corners, 0.3f);

        ShootArrow(corners[0]).Go(corners);
    }

    public MoveAlong ShootArrow (Vector3 pos) {
        return Instantiate(moveAlongPrefab, pos, Quaternion.identity).GetComponent<MoveAlong>();
    }
}
