/*
 * Describes environmental particle effects: a tag with an amount, spawn properties per effect, and
 * an asset listing amounts for some tags. FullParticles expands that sparse list into one entry
 * per EnviroParticles_Tag. Entries are indexed by the tag's integer value, and tags not listed get
 * amount 0.
 */
using UnityEngine;
[System.Serializable]
public class EnviroParticles_Val
{
    public EnviroParticles_Tag tag;
    public float amount;
}
[System.Serializable]
public class EnviroParticles_Props
{
    public GameObject prefabToUse;
    public bool followPlayer;
    public bool ignoreIfIndoor;
    public float verticalOffset;
    public enum Tag
    {
        rain,
        fireflies,
        snow,
        lightning,
        spookyFireflies,
        stormyRain,
        interiorRain,
        interiorStormyRain,
    }
}
public class EnviroParticles : ScriptableObject
{
    public EnviroParticles_Val[] particles;
    [System.NonSerialized]
    EnviroParticles_Val[] fullParticles;
    public EnviroParticles_Val[] FullParticles()
    {
        fullParticles = null; // disable caching. 
        if (fullParticles != null) {return fullParticles;}
        // A new array is built on every call, so a caller can keep or change the result without
        // affecting other callers.
        fullParticles = new EnviroParticles_Val[System.Enum.GetNames(typeof(EnviroParticles_Tag)).Length];
            for (int i = 0; i < fullParticles.Length; i++)
            {
                fullParticles[i] = new EnviroParticles_Val();
                fullParticles[i].tag = (EnviroParticles_Tag) i;
                fullParticles[i].amount = 0;
            }

        // A tag listed more than once keeps its last amount. For example, rain 0.3 followed by
        // rain 0.8 gives rain 0.8.
        for (int i = 0; i < particles.Length; i++)
        {
            int ind = (int) particles[i].tag;
            fullParticles[ind].amount = particles[i].amount;
        }
        return fullParticles;
    }
}
