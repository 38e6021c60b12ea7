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
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float panStereo;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        bool playing, paused;
        float startTime, pausedAt;

        float Now => paused ? pausedAt : Time.unscaledTime;
        float Length => clip != null ? clip.length : 0f;
        float Elapsed => (Now - startTime) * Mathf.Abs(pitch);

        public bool isPlaying => playing && !paused && (loop || Elapsed < Length);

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

        public void Play() { playing = true; paused = false; startTime = Time.unscaledTime; }
        public void PlayDelayed(float delay) { Play(); startTime += delay; }
        public void PlayOneShot(AudioClip oneShot) { }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing && !paused) { pausedAt = Time.unscaledTime; paused = true; } }
        public void UnPause() { if (paused) { startTime += Time.unscaledTime - pausedAt; paused = false; } }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
