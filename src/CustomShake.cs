/*
 * Jitters this object's local position in short random hops that shrink with each hop, while a
 * per-frame lerp pulls it back toward the local origin. BeginShake or MaintainShake arms the shake
 * by setting magnitude and falloff. Update then calls Shake every 0.01–0.03 s until magnitude
 * reaches zero. Only the axes flagged x, y and z move, and useUnscaledTime picks the clock for
 * both the hop timing and the return lerp.
 */
using UnityEngine;

public class CustomShake : MonoBehaviour
{
    private float nextShake;
    private float shakeTimeMin = .01f;
    private float shakeTimeMax = .03f;
    private float shakeMagnitude = .1f;
    private float falloff = .004f;
    private float returnSpeed = 6f;
    private bool shaking = false;
    public bool x;
    public bool y;
    public bool z;
    public bool useUnscaledTime;

    public float shakeBlastMultiplier = 1;

    public bool debugShake;

    float GetTime()
    {
        if (!useUnscaledTime)
            return Time.time;
        else
            return Time.unscaledTime;
    }

    void Update()
    {
        if (shaking)
        {
            // With BeginShake(1, 1), magnitude starts at 0.1 and drops 0.004 per hop, so the shake
            // runs for roughly 25 hops before it stops.
            if (GetTime() >= nextShake)
            {
                // do the shake
                Shake();
                // Set up the next shake
                nextShake = GetTime() + Random.Range(shakeTimeMin, shakeTimeMax);
            }
            // quit shaking if the cam is done shaking
            if (shakeMagnitude <= 0)
            {
                shaking = false;
            }
        }
        // lerp back to zero
        transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, (useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * returnSpeed);

        if (debugShake)
        {
            // Inspector toggle: it fires one shake, then clears itself.
            BeginShake(shakeBlastMultiplier, shakeBlastMultiplier);
            debugShake = false;
        }
    }

    private void Shake()
    {
        Vector3 newPos = transform.localPosition;

        if (x)
            newPos.x += Random.Range(-1f, 1f) * shakeMagnitude;
        if (y)
            newPos.y += Random.Range(-1f, 1f) * shakeMagnitude;
        if (z)
            newPos.z += Random.Range(-1f, 1f) * shakeMagnitude;

        transform.localPosition = newPos;
        shakeMagnitude -= falloff;
    }

    public void MaintainShake(float amt)
    {
        shakeMagnitude = amt;
        // Setting falloff equal to magnitude gives a single hop before magnitude reaches zero, so
        // the shake lasts only while callers keep calling this.
        falloff = amt;
        shaking = true;
    }

    public void BeginShake(float multiplier = 1, float falloffMultiplier = 1)
    {
        shakeMagnitude = .1f * multiplier;
        falloff = .004f * falloffMultiplier;
        shaking = true;
    }
}
