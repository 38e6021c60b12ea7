// Stand-in for UnityEngine.Audio: mixers keep their exposed parameters; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) { parameters.TryGetValue(name, out value); return true; }
        public bool ClearFloat(string name) => parameters.Remove(name);

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = subPath ?? "";
            if (!groups.TryGetValue(key, out var g)) groups[key] = g = new AudioMixerGroup { name = key == "" ? "Master" : key, m_AudioMixer = this };
            return new[] { g };
        }
    }

    public class AudioMixerGroup : Object
    {
        // The mixer asset the group is part of, as the group's asset names it.
        [SerializeField] internal AudioMixer m_AudioMixer;
        public AudioMixer audioMixer => m_AudioMixer;
    }
}
