// Stand-in for UnityEngine.ParticleSystem: no particles are simulated; play state and module settings are kept.
namespace UnityEngine
{
    /// <summary>
    /// Keeps a particle system's settings and play state but no particles. isPlaying and IsAlive
    /// come from the time since Play, not from whether particles still exist as in Unity. For
    /// example, a non-looping system with startDelay 0, duration 5 and startLifetime 5 counts as
    /// alive for 10 s after Play.
    /// </summary>
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float constant { get => constantMax; set => constantMax = value; }
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = 0f; constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Color color { get => colorMax; set => colorMax = value; }
            public Gradient gradient { get; set; }
            public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; colorMin = default; colorMax = color; gradient = null; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
            public MinMaxCurve startDelay { get => ps.startDelay; set => ps.startDelay = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
            public MinMaxCurve startRotationY { get => ps.startRotationY; set => ps.startRotationY = value; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Mesh mesh { get => ps.shapeMesh; set => ps.shapeMesh = value; }
        }

        // Module settings are serialized fields so Instantiate and asset files carry them.
        [SerializeField] float duration = 5f;
        [SerializeField] bool loop = true, playOnAwake = true, emissionEnabled = true;
        [SerializeField] MinMaxCurve startDelay, startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotationY, rateOverTime = 10f;
        [SerializeField] MinMaxGradient startColor = Color.white;
        [SerializeField] Mesh shapeMesh;
        bool playing, paused;
        float startTime;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        float Elapsed => Time.time - startTime;
        bool Alive => playing && (loop || Elapsed < startDelay.constantMax + duration + startLifetime.constantMax);

        public bool isPlaying => Alive && !paused;
        public bool IsAlive() => IsAlive(true);
        /// <summary>
        /// withChildren is ignored here, while Unity's IsAlive(true) also counts child systems.
        /// </summary>
        public bool IsAlive(bool withChildren) => Alive;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var p in Systems(withChildren))
            {
                if (!p.playing || !p.Alive) p.startTime = Time.time;
                p.playing = true; p.paused = false;
            }
        }
        public void Stop() => Stop(true);
        /// <summary>
        /// Play state is cleared at once here, so IsAlive is false right after Stop. Unity's
        /// default Stop only ends emission and lets living particles finish.
        /// </summary>
        public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) { p.playing = false; p.paused = false; } }
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var p in Systems(withChildren))
            {
                if (restart || !p.playing) p.startTime = Time.time;
                p.startTime -= t; p.playing = true; p.paused = true;
            }
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
