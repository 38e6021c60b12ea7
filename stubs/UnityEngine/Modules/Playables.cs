// Stand-in for UnityEngine.Playables and UnityEngine.Timeline: a director plays its asset for its duration on simulated time; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }

    public class PlayableAsset : ScriptableObject
    {
        public virtual double duration => 0.0;
    }

    public class PlayableDirector : Behaviour
    {
        static readonly HashSet<PlayableDirector> playing = new HashSet<PlayableDirector>();
        static readonly Action tick = Tick;
        readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();

        public PlayableAsset playableAsset;
        public DirectorWrapMode extrapolationMode = DirectorWrapMode.None;
        public double time;
        public double initialTime;
        public double duration => playableAsset != null ? playableAsset.duration : 0.0;
        public PlayState state { get; private set; } = PlayState.Paused;

        public event Action<PlayableDirector> stopped;

        public void Play()
        {
            if (state != PlayState.Playing) time = initialTime;
            state = PlayState.Playing;
            playing.Add(this);
            ModuleTicker.Ensure(tick);
        }
        public void Stop()
        {
            bool wasPlaying = playing.Remove(this);
            state = PlayState.Paused;
            time = initialTime;
            if (wasPlaying) stopped?.Invoke(this);
        }

        /// <summary>
        /// Bindings are only stored here; since nothing is animated, no track ever drives the bound
        /// object.
        /// </summary>
        public void SetGenericBinding(Object key, Object value) { if (key != null) bindings[key] = value; }

        static void Tick()
        {
            foreach (var d in new List<PlayableDirector>(playing))
            {
                if (!d) { playing.Remove(d); continue; }
                if (d.state != PlayState.Playing || !d.isActiveAndEnabled) continue;
                d.time += Time.deltaTime;
                if (d.time < d.duration) continue;
                if (d.extrapolationMode == DirectorWrapMode.Loop && d.duration > 0) d.time %= d.duration;
                else if (d.extrapolationMode == DirectorWrapMode.Hold) d.time = d.duration;
                else d.Stop();
            }
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    public class TrackAsset : PlayableAsset
    {
    }

    public class TimelineAsset : PlayableAsset
    {
        public List<TrackAsset> tracks = new List<TrackAsset>();
        public double fixedDuration;
        /// <summary>
        /// Always fixedDuration here, with tracks playing no part; Unity by default derives a
        /// timeline's duration from its clips.
        /// </summary>
        public override double duration => fixedDuration;
        public IEnumerable<TrackAsset> GetOutputTracks() => tracks;
    }
}
