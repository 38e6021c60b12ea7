// Stand-in for UnityEngine's Animator, Animation (legacy) and their state types: parameters and the last played state are kept; nothing is posed.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float startTime, stateLength, stateSpeed;
        internal bool unscaled;

        public int shortNameHash => Animator.StringToHash(stateName ?? "");
        /// <summary>
        /// In Unity, nameHash is the hash of the state's full path (layer and state name); here it
        /// equals shortNameHash.
        /// </summary>
        public int nameHash => shortNameHash;
        public float normalizedTime => stateLength <= 0f || stateName == null ? 0f : ((unscaled ? Time.unscaledTime : Time.time) - startTime) * stateSpeed / stateLength;
        public bool IsName(string name) => stateName != null && (stateName == name || name.EndsWith("." + stateName));
        /// <summary>
        /// Always false here; Unity checks the tag set on the current state.
        /// </summary>
        public bool IsTag(string tag) => false;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Dictionary<int, string> stateNames = new Dictionary<int, string>();
        readonly Dictionary<int, AnimatorStateInfo> current = new Dictionary<int, AnimatorStateInfo>();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        public bool isInitialized => runtimeAnimatorController != null;
        /// <summary>
        /// Unity counts the controller's layers; here the count is one above the highest index
        /// given to SetLayerWeight, e.g. weights for layers 0 and 2 give 3.
        /// </summary>
        public int layerCount => 1 + (layerWeights.Count > 0 ? MaxLayer() : 0);

        int MaxLayer() { int m = 0; foreach (var k in layerWeights.Keys) if (k > m) m = k; return m; }

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(string name, int value) => ints[StringToHash(name)] = value;
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetTrigger(string name) { if (!EnterTriggeredState(name)) triggers.Add(StringToHash(name)); }

        // A trigger that the controller asset maps to a state consumes itself and plays that state's
        // clip (the override controller's clip for the motion slot); the clip's events are sent to this
        // GameObject as its time passes them.
        AnimationClip eventClip;
        float eventStart, eventsSentUntil;
        static readonly List<Animator> playingEvents = new List<Animator>();
        static readonly System.Action tickEvents = TickEvents;

        bool EnterTriggeredState(string trigger)
        {
            var top = runtimeAnimatorController;
            var root = top;
            while (root is AnimatorOverrideController o && o.runtimeAnimatorController != null) root = o.runtimeAnimatorController;
            if (root == null || root.m_TriggeredStates == null) return false;
            foreach (var st in root.m_TriggeredStates)
            {
                if (st.trigger != trigger) continue;
                AnimationClip clip = top is AnimatorOverrideController ov ? ov[st.motion] : null;
                Play(st.motion, 0, 0f);
                eventClip = clip;
                eventStart = Time.time;
                eventsSentUntil = -1f;
                if (clip != null && !playingEvents.Contains(this)) { playingEvents.Add(this); ModuleTicker.Ensure(tickEvents); }
                return true;
            }
            return false;
        }

        static void TickEvents()
        {
            foreach (var a in playingEvents.ToArray())
            {
                if (!a || a.eventClip == null) { playingEvents.Remove(a); continue; }
                if (!a.gameObject.IsLive || !a.isActiveAndEnabled) continue;
                var clip = a.eventClip;
                float t = Mathf.Min((Time.time - a.eventStart) * a.speed, clip.length);
                foreach (var e in clip.events)
                    if (e.time > a.eventsSentUntil && e.time <= t && !string.IsNullOrEmpty(e.functionName))
                        a.gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
                a.eventsSentUntil = t;
                if (t >= clip.length && a.eventClip == clip) { a.eventClip = null; playingEvents.Remove(a); }
            }
        }

        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // Unity takes the length from the state's clip; here it is 1 second unless an override
            // controller maps a clip to this state name.
            float len = 1f;
            if (runtimeAnimatorController is AnimatorOverrideController o && o[stateName] != null) len = o[stateName].length;
            bool unscaled = updateMode == AnimatorUpdateMode.UnscaledTime;
            float now = unscaled ? Time.unscaledTime : Time.time;
            float start = float.IsNegativeInfinity(normalizedTime) ? now : now - normalizedTime * len / (speed == 0f ? 1f : speed);
            stateNames[StringToHash(stateName)] = stateName;
            current[layer < 0 ? 0 : layer] = new AnimatorStateInfo { stateName = stateName, startTime = start, stateLength = len, stateSpeed = speed, unscaled = unscaled };
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(stateNames.TryGetValue(stateNameHash, out var n) ? n : stateNameHash.ToString(), layer, normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => current.TryGetValue(layerIndex, out var s) ? s : default;

        /// <summary>
        /// The IK setters ignore their arguments here; Unity applies these goals when the avatar is
        /// posed.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        /// <summary>
        /// Empty here, unlike Unity, which steps the animator by deltaTime; state times here follow
        /// Time.time or Time.unscaledTime only.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    public class AnimationState
    {
        internal Animation owner;
        internal float startTime;
        internal bool playing;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float time
        {
            get => playing ? (Time.time - startTime) * speed : 0f;
            set => startTime = Time.time - (speed == 0f ? 0f : value / speed);
        }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        internal bool IsPlaying =>
            playing && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever ||
                        (clip != null && (clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong)) || speed == 0f || time < length);
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip;
        public WrapMode wrapMode;

        AnimationState State(string name, AnimationClip c)
        {
            if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { owner = this, name = name, wrapMode = wrapMode };
            if (c != null) s.clip = c;
            return s;
        }

        // Any name gives a state (placeholder prefabs may not list their clips); the default clip backs the state of its name.
        public AnimationState this[string name] => name == null ? null : State(name, clip != null && clip.name == name ? clip : null);

        public bool Play() => clip != null && Play(clip.name);
        /// <summary>
        /// The mode is ignored here: every other state stops, whereas Unity honours the PlayMode.
        /// </summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = this[animation];
            if (s == null) return false;
            foreach (var o in states.Values) o.playing = false;
            s.playing = true; s.enabled = true; s.startTime = Time.time;
            return true;
        }
        public void Stop() { foreach (var s in states.Values) { s.playing = false; s.enabled = false; } }
        public bool isPlaying { get { foreach (var s in states.Values) if (s.IsPlaying) return true; return false; } }
    }
}
