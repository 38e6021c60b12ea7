using UnityEngine;

/// <summary>
/// Spins the object at speed degrees per second around each enabled axis, using unscaled time by
/// default so it keeps turning while the game is paused.
/// </summary>
public class SpinAThing : MonoBehaviour
{
    public bool x;
    public bool z;
    public float speed = 5f;
    public bool y = true;
    public bool local = true;
    public bool useScaledTime;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (local)
        {
            if (y)
                transform.Rotate(Vector3.up * (useScaledTime?Time.deltaTime: Time.unscaledDeltaTime) * speed);
            if (x)
                transform.Rotate(Vector3.right * (useScaledTime ? Time.deltaTime : Time.unscaledDeltaTime) * speed);
            if (z)
                transform.Rotate(Vector3.forward * (useScaledTime ? Time.deltaTime : Time.unscaledDeltaTime) * speed);
        }
        else
        {
            // Non-local mode adds to world euler angles (x spins about the world x axis) instead of rotating about local axes.
            if (y)
                transform.eulerAngles += Vector3.up * (useScaledTime ? Time.deltaTime : Time.unscaledDeltaTime) * speed;
            if (x)
               transform.Rotate(Vector3.right * (useScaledTime ? Time.deltaTime : Time.unscaledDeltaTime) * speed, Space.World);
            if (z)
                transform.eulerAngles += Vector3.forward * (useScaledTime ? Time.deltaTime : Time.unscaledDeltaTime) * speed;
        }
    }
}
