/*
 * Each frame turns one grass transform to face along the camera's horizontal forward, stepping
 * through a shuffled array so the cost is spread out. With 100 grasses, each one updates every 100
 * frames.
 */
using UnityEngine;

public class FaceForward : MonoBehaviour
{
    public Transform[] grasses;

    private void Start()
    {
        HelperMonkey.RandomizeBuiltinArray<Transform>(grasses);
    }

    float lastTick;
    int i = 0;

    private void Update()
    {
        lastTick = Time.time;

        var top = Camera.main.transform.forward;
        top.y = 0;
        i++;
        // Wraps to the start after the last grass, so the array is cycled endlessly.
        if (i >= grasses.Length)
            i = 0;
        grasses[i].forward = top;
    }
}
