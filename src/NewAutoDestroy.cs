/*
 * Stops particle systems, optionally after a delay, then waits until none of them is still alive
 * and destroys the GameObject this component sits on. The static Particles helpers add the
 * component and start the matching coroutine. If auto is set on a component already in a scene or
 * prefab, Awake skips the stop step and only waits for the particles to finish on their own. The
 * multi-system paths share beginWait and Alive, which logs an error each frame once 20 seconds
 * have passed since waiting began.
 */
using System.Collections;
using UnityEngine;

public class NewAutoDestroy : MonoBehaviour
{
    public bool auto;

    public static void Particles(ParticleSystem ps, float wait)
    {
        ps.gameObject.AddComponent<NewAutoDestroy>().StopParticles(ps, wait);
    }

    public static void Particles(GameObject root, float wait = 0f)
    {
        // The component goes on root itself, so the whole root is destroyed once its children's
        // particles have died out.
        root.gameObject.AddComponent<NewAutoDestroy>().StopParticles_Multi(root, wait);
    }

    void Awake()
    {
        if (auto)
        {
            DestroyParticles_Multi(gameObject);
        }
    }
    public void StopParticles(ParticleSystem p, float wait)
    {
        StartCoroutine(StopParticlesThenDestroy(p, wait));
    }

    public void StopParticles_Multi(GameObject root, float wait)
    {
        ParticleSystem[] p = root.GetComponentsInChildren<ParticleSystem>();
        StartCoroutine(StopParticlesThenDestroy_Mutli(p, wait));
    }

    public void DestroyParticles_Multi(GameObject root)
    {
        ParticleSystem[] p = root.GetComponentsInChildren<ParticleSystem>();
        StartCoroutine(Destroy_Mutli(p));
    }

    IEnumerator StopParticlesThenDestroy_Mutli(ParticleSystem[] p, float wait)
    {
        yield return new WaitForSeconds(wait);

        for (int i = 0; i < p.Length; i++)
        {
            p[i].Stop();
        }

        // Set after the delay and the Stop calls, so the 20-second warning counts from the stop:
        // with wait 5, the first error appears about 25 seconds after the call.
        beginWait = Time.time;
        while (Alive(p))
        {
            yield return null;
        }

        Destroy(gameObject);
    }

    IEnumerator Destroy_Mutli(ParticleSystem[] p)
    {
        beginWait = Time.time;

        while (Alive(p))
        {
            yield return null;
        }

        Destroy(gameObject);
    }

    float beginWait;
    bool Alive(ParticleSystem[] p)
    {
        // The error is only logged; the check below still runs and nothing is forced to end.
        if (Time.time > beginWait + 20)
        {
            Debug.LogError("this particle system has been trying to destroy for 20 seconds, is something wrong..?   " + gameObject.name);
        }

        for (int i = 0; i < p.Length; i++)
        {
            // Null entries are skipped, so a system destroyed elsewhere counts as finished.
            if (p[i] != null)
            {
                if (p[i].IsAlive())
                {
                    return true;
                }
            }
        }
        return false;
    }

    IEnumerator StopParticlesThenDestroy(ParticleSystem p, float wait)
    {
        // Realtime wait, unlike the scaled wait in the multi-system path, so a paused timeScale
        // does not hold back this stop.
        yield return new WaitForSecondsRealtime(wait);
        p.Stop();

        // This path does not use Alive, so it has no 20-second warning and no null check.
        while (p.IsAlive())
        {
            yield return null;
        }

        Destroy(gameObject);
    }
}
