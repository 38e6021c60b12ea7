// Stand-in for UnityEngine.Audio: mixers keep their exposed parameters; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) { parameters.TryGetValue(name, out value); return true; }
    }

    public class AudioMixerGroup : Object
    {
        // The mixer asset the group is part of, as the group's asset names it.
        [SerializeField] internal AudioMixer m_AudioMixer;
        public AudioMixer audioMixer => m_AudioMixer;
    }
}
