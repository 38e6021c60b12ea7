using UnityEngine;

// Weather particles seen from indoors: SetAmount drives the emission rate of each particle system under this object.
public class InteriorParticleSystem : MonoBehaviour
{
    public ParticleSystem[] systems;

    public void SetAmount(float amount)
    {
        if (systems == null || systems.Length == 0)
            systems = GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < systems.Length; i++)
        {
            var em = systems[i].emission;
            var rate = em.rateOverTime;
            rate.constantMax = amount;
            em.rateOverTime = rate;
        }
    }
}
