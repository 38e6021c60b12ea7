/*
 * Stops particle emitters and later destroys their object. The static entry points add a new
 * AutoDestroy to the target, which collects emitters and runs StopParticlesThenDestroy. That waits
 * 10 seconds, stops each emitter, waits time (0 for a single emitter, 5 for a whole object), then
 * destroys the GameObject. Test only stops the system after 10 seconds and destroys nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float time = 10f;
    public string behaviour = "destroyAfterTime";

    ParticleSystem[] emittersToStop;

    void Start ()
    {
    }

    IEnumerator DestroyAfterTime()
    {
        yield return new WaitForSeconds(time);
        Destroy(this.gameObject);
    }

    public static void Test(ParticleSystem p)
    {
        p.gameObject.AddComponent<AutoDestroy>().StopTest(p);
    }

    public void StopTest(ParticleSystem p)
    {
        StartCoroutine(StopTest_Routine(p));
    }

    IEnumerator StopTest_Routine(ParticleSystem p)
    {
        yield return new WaitForSeconds(10f);
        p.Stop();
    }

    public static void EndThisParticleEmitter(ParticleSystem ps)
    {
        var sd = ps.gameObject.AddComponent<AutoDestroy>();
        sd.time = 0f;
        sd.behaviour = "n";
        sd.StopAllCoroutines();
        sd.fromStatic_StopEmitter();
    }

    public static void EndAllParticleEmittersInGameObject(GameObject go)
    {
        var sd = go.AddComponent<AutoDestroy>();
        sd.time = 5f;
        sd.behaviour = "n";
        sd.StopAllCoroutines();
        sd.fromStatic_StopEmitters();
    }

    public void fromStatic_StopEmitter()
    {
        // Only the ParticleSystem on this GameObject itself is collected.
        emittersToStop = new ParticleSystem[1] { GetComponent<ParticleSystem>()};
        StartCoroutine(StopParticlesThenDestroy());
    }

    public void fromStatic_StopEmitters()
    {
        // Collects systems on this object and its active children.
        emittersToStop = GetComponentsInChildren<ParticleSystem>();
        StartCoroutine(StopParticlesThenDestroy());        
    }  
    
    void StopEmitters()
    {
        foreach (var em in emittersToStop)
        {
            em.Stop();
        }
    }

    bool EmitterIsAlive()
    {
        foreach(var em in  emittersToStop)
        {
            // IsAlive(false) checks only this system's own particles, not those of its child
            // systems.
            if (em.IsAlive(false)) {
                Debug.Log("is alive" + this.gameObject.name);
                return true;
            }
   
        }
        return false;
    }

    IEnumerator StopParticlesThenDestroy()
    {
        yield return new WaitForSeconds(10f);
        StopEmitters();

        yield return new WaitForSeconds(time);
        Destroy(this.gameObject);
    }
}
