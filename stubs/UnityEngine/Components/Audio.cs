// Stand-in for UnityEngine's AudioSource and AudioListener: nothing sounds; playback state follows simulated time.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        // Settings are fields so Instantiate and asset files carry them, as Unity's serialized data does.
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float spatialBlend;
        public float panStereo;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        bool playing;
        float startTime;

        float Now => Time.unscaledTime;
        float Length => clip != null ? clip.length : 0f;
        float Elapsed => (Now - startTime) * Mathf.Abs(pitch);

        public bool isPlaying => playing && (loop || Elapsed < Length);

        public float time
        {
            get { if (!playing) return 0f; float e = Elapsed; return loop && Length > 0f ? e % Length : Mathf.Min(e, Length); }
            set => startTime = Now - (pitch == 0f ? 0f : value / Mathf.Abs(pitch));
        }
        public int timeSamples
        {
            get => (int)(time * (clip != null ? clip.frequency : 44100));
            set => time = value / (float)(clip != null ? clip.frequency : 44100);
        }

        public void Play() { playing = true; startTime = Time.unscaledTime; }
        public void Stop() { playing = false; }
    }

    public class AudioListener : Behaviour
    {
    }
}
