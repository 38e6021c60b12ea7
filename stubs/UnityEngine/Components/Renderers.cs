// Stand-in for UnityEngine's Renderer family and MeshFilter: nothing is drawn; materials, meshes and settings are kept.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;
        public Color GetColor(string name) => values.TryGetValue(name, out var v) && v is Color c ? c : default;
        public float GetFloat(string name) => values.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void Clear() => values.Clear();
    }

    public class Renderer : Component
    {
        // Serialized as in Unity, so Instantiate and asset files carry the materials.
        [SerializeField] Material[] m_Materials = new Material[0];
        bool[] instanced;
        MaterialPropertyBlock block;

        bool[] Instanced()
        {
            if (m_Materials == null) m_Materials = new Material[0];
            if (instanced == null || instanced.Length != m_Materials.Length) instanced = new bool[m_Materials.Length];
            return instanced;
        }

        public bool enabled = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public Material sharedMaterial
        {
            get => m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials == null || m_Materials.Length == 0) sharedMaterials = new[] { value }; else { m_Materials[0] = value; Instanced()[0] = false; } }
        }
        public Material[] sharedMaterials
        {
            get { Instanced(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); instanced = null; }
        }
        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get
            {
                var inst = Instanced();
                for (int i = 0; i < m_Materials.Length; i++)
                    if (!inst[i] && m_Materials[i] != null)
                    {
                        m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                        inst[i] = true;
                    }
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }

        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                Mesh m = mf != null ? mf.sharedMesh : (this as SkinnedMeshRenderer)?.sharedMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = m.bounds;
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = new MaterialPropertyBlock();
            foreach (var kv in properties.values) block.values[kv.Key] = kv.Value;
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (block != null) foreach (var kv in block.values) dest.values[kv.Key] = kv.Value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
        public bool updateWhenOffscreen;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => System.Array.Resize(ref positions, value); }
        public bool useWorldSpace = true;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public Gradient colorGradient = new Gradient();
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
        public void SetPositions(Vector3[] newPositions) { positionCount = newPositions.Length; newPositions.CopyTo(positions, 0); }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public bool emitting = true;
        public void Clear() { }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh;
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); instanced = true; }
                else if (!instanced) { var c = Instantiate(m_Mesh); c.name = m_Mesh.name + " Instance"; m_Mesh = c; instanced = true; }
                return m_Mesh;
            }
            set => sharedMesh = value;
        }
    }
}
