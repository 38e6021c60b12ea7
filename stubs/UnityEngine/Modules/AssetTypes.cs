// Stand-in for UnityEngine's asset types (Sprite, Material, Mesh, textures, clips, controllers...): blank placeholders that keep what is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
        static readonly Dictionary<string, Color> globalColors = new Dictionary<string, Color>();

        /// <summary>
        /// Global values are only stored here, and nothing reads them back or renders with them; in
        /// Unity, shaders read these globals.
        /// </summary>
        public static void SetGlobalFloat(string name, float value) { globalFloats[name] = value; }
        public static void SetGlobalColor(string name, Color value) { globalColors[name] = value; }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        int owner;

        // Instantiate copies an asset member by member, so a copy takes its own tables on first use.
        Material Own()
        {
            if (owner != GetInstanceID())
            {
                owner = GetInstanceID();
                colors = new Dictionary<string, Color>(colors); floats = new Dictionary<string, float>(floats);
                vectors = new Dictionary<string, Vector4>(vectors); textures = new Dictionary<string, Texture>(textures);
                offsets = new Dictionary<string, Vector2>(offsets); scales = new Dictionary<string, Vector2>(scales);
            }
            return this;
        }

        public Material() { }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public void SetColor(string name, Color value) { Own().colors[name] = value; }
        public Color GetColor(string name) => Own().colors.TryGetValue(name, out var v) ? v : Color.white;
        public void SetFloat(string name, float value) { Own().floats[name] = value; }
        public void SetTexture(string name, Texture value) { Own().textures[name] = value; }
        public Texture GetTexture(string name) => Own().textures.TryGetValue(name, out var v) ? v : null;
        public void SetTextureOffset(string name, Vector2 value) { Own().offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) => Own().offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) { Own().scales[name] = value; }
        public Vector2 GetTextureScale(string name) => Own().scales.TryGetValue(name, out var v) ? v : Vector2.one;

        public void CopyPropertiesFromMaterial(Material source)
        {
            shader = source.shader; renderQueue = source.renderQueue; source.Own(); owner = GetInstanceID();
            colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors); textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets); scales = new Dictionary<string, Vector2>(source.scales);
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 256;
        public virtual int height { get; set; } = 256;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        int owner;

        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// mipChain is ignored here, since this stub keeps no mipmap levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        Color[] Pixels()
        {
            if (pixels == null || pixels.Length != width * height) pixels = new Color[width * height];
            else if (owner != GetInstanceID()) pixels = (Color[])pixels.Clone();   // a copy made by Instantiate takes its own pixels
            owner = GetInstanceID();
            return pixels;
        }

        public Color GetPixel(int x, int y) => Pixels()[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public Color[] GetPixels() => (Color[])Pixels().Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = GetPixel(x + i, y + j);
            return result;
        }
        public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels(), Math.Min(colors.Length, Pixels().Length)); }
        /// <summary>
        /// Does nothing here, where Unity uploads the pixels set so far to the GPU; GetPixel
        /// already sees what SetPixels wrote.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// Leaves the pixels unchanged here, where Unity copies them from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Always an empty array here, where Unity returns the texture encoded as PNG bytes.
        /// </summary>
        public byte[] EncodeToPNG() => Array.Empty<byte>();
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; } = new Rect(0, 0, 100, 100);
        public Texture2D texture { get; private set; }
        public Vector2 pivot { get; private set; } = new Vector2(50, 50);
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Mesh : Object
    {
        // Arrays go in and out as copies, as in Unity.
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        int[] tris = new int[0];
        Vector2[] uvs = new Vector2[0];
        Color[] cols = new Color[0];
        Color32[] cols32 = new Color32[0];
        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
        public Vector3[] vertices { get => Copy(verts); set => verts = Copy(value); }
        public Vector2[] uv { get => Copy(uvs); set => uvs = Copy(value); }
        public Color[] colors { get => Copy(cols); set => cols = Copy(value); }
        public Color32[] colors32 { get => Copy(cols32); set => cols32 = Copy(value); }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (var v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        /// <summary>
        /// Ignores mergeSubMeshes and each subMeshIndex, and combines only vertices, triangles and
        /// uv, leaving this mesh's colors as they were; Unity also combines normals, colors and the
        /// other vertex channels.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var t = new List<int>(); var u = new List<Vector2>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = v.Count;
                foreach (var p in ci.mesh.verts) v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                foreach (var i in ci.mesh.tris) t.Add(i + offset);
                var cu = ci.mesh.uvs;
                for (int i = 0; i < ci.mesh.verts.Length; i++) u.Add(i < cu.Length ? cu[i] : Vector2.zero);
            }
            verts = v.ToArray(); tris = t.ToArray(); uvs = u.ToArray();
            RecalculateBounds();
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Script = text; }
        // The text as the asset file holds it.
        [SerializeField] internal string m_Script;
        public string text => m_Script;
        public override string ToString() => text;
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int frequency { get; set; } = 44100;
        public int samples => (int)(length * frequency);
    }

    public class Motion : Object { }

    public class AnimationClip : Motion
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool isLooping => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
        // The clip's events as the asset serializes them (an Animator playing the clip sends them to its GameObject).
        [SerializeField] internal AnimationEvent[] m_Events;
        public AnimationEvent[] events { get => m_Events == null ? new AnimationEvent[0] : (AnimationEvent[])m_Events.Clone(); set => m_Events = value; }
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class Font : Object { }

    public class PhysicMaterial : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Always empty here, where Unity lists the clips the controller uses.
        /// </summary>
        public virtual AnimationClip[] animationClips => new AnimationClip[0];

        // The controller asset's states that a trigger enters (from any state), each playing the clip
        // its motion slot names (an override controller may swap that clip), as the asset serializes them.
        [Serializable]
        public class TriggeredState { public string trigger; public string motion; }
        [SerializeField] internal TriggeredState[] m_TriggeredStates;
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        int owner;

        Dictionary<string, AnimationClip> Overrides()
        {
            if (owner != GetInstanceID()) { overrides = new Dictionary<string, AnimationClip>(overrides); owner = GetInstanceID(); }
            return overrides;
        }

        public AnimatorOverrideController() { }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            // A name with no override gives null here, whereas Unity gives the original clip of
            // that name.
            get => Overrides().TryGetValue(name, out var c) ? c : null;
            set => Overrides()[name] = value;
        }

        public override AnimationClip[] animationClips => new List<AnimationClip>(Overrides().Values).ToArray();
    }
}
