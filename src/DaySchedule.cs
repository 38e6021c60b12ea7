/*
 * Holds a day's lighting plan as time chunks, each with lighting settings, an optional interior
 * artificial-lighting override and particle amounts. GetCurrent finds the chunk that holds a given
 * time. That chunk's fade helpers then give a blend value near its edges. FullParticles supplies
 * one particle entry per tag, and falls back to a shared zero-amount array when the chunk has no
 * particles asset.
 */
using UnityEngine;

public class DaySchedule : ScriptableObject
{
    public TagPair[] tags;
    public DayChunk[] chunks;
    /// <summary>
    /// Returns the index of the first chunk whose start..end range holds time, with both ends
    /// inclusive. Overlapping chunks therefore resolve to the earlier one. Returns -1 when no chunk
    /// matches.
    /// </summary>
    public int GetCurrent(int time)
    {
        for (int i = 0; i < chunks.Length; i++)
        {
            if (time >= chunks[i].start && time <= chunks[i].end) {return i;}
        }
        return -1;
    }

    public float lightingIntensityMultiplier = 1;

    [System.Serializable]
    public class TagPair
    {
        public GameManager.DayTag weather;
        public LightingSceneTag sceneTag;
    }

    [System.Serializable]
    public class DayChunk
    {
        public int start;
        public int end;
        public int fadeInEnd;
        public int fadeOutBegin;
        public LightingSettings setting;
        public LightingSettings interior_artificialLighting;
        public EnviroParticles particles;
        public bool hide;
        [System.NonSerialized]
        static EnviroParticles_Val[] emptyParticles;



        public EnviroParticles_Val[] FullParticles()
        {
            if (particles != null) {return particles.FullParticles();}
            return EmptyParticles();
        }
        /// <summary>
        /// Built once and kept in the static field, so every caller gets the same array instance.
        /// It has one entry per EnviroParticles_Tag value, indexed by the tag's integer, and each
        /// amount is 0. Changing an entry changes it for every chunk that has no particles asset.
        /// </summary>
        public static EnviroParticles_Val[] EmptyParticles()
        {
            if (emptyParticles != null) {return emptyParticles;}
            emptyParticles = new EnviroParticles_Val[System.Enum.GetNames(typeof(EnviroParticles_Tag)).Length];
            for (int i = 0; i < emptyParticles.Length; i++)
            {
                emptyParticles[i] = new EnviroParticles_Val();
                emptyParticles[i].tag = (EnviroParticles_Tag) i;
                emptyParticles[i].amount = 0;
            }
            return emptyParticles;
        }

        /// <summary>
        /// fadeInEnd is an offset added to start, not an absolute time.
        /// </summary>
        public bool FadingIn(int time) {if (time < start + fadeInEnd) {return true;}return false;}
        /// <summary>
        /// fadeOutBegin is an offset added to end, not an absolute time.
        /// </summary>
        public bool FadingOut(int time) {if (time > end + fadeOutBegin) {return true;}return false;}
        /// <summary>
        /// Gives 0.5 at start and 1 at start + fadeInEnd. For example, start 100, fadeInEnd 20 and
        /// time 110 give 10/20*0.5+0.5 = 0.75.
        /// </summary>
        public float FadeInValue(int time) {
            return ((float) (time - start))/((float) fadeInEnd) *.5f + .5f;
        }
        /// <summary>
        /// Gives 0.5 at end and 1 at end + fadeOutBegin. For example, end 200, fadeOutBegin -20 and
        /// time 190 give (-10)/(-20)*0.5+0.5 = 0.75.
        /// </summary>
        public float FadeOutValue(int time) {
            return ((float) (time - end))/((float) fadeOutBegin) *.5f + .5f;
        }
        /// <summary>
        /// The interior override is used only when lights are on and the override is assigned.
        /// Otherwise the base setting is returned.
        /// </summary>
        public LightingSettings Setting(bool lightsOn)
        {
            if (lightsOn && interior_artificialLighting != null) {return interior_artificialLighting;}
            return setting;
        }

    }

}
