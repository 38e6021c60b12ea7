// Stand-in for UnityEngine's Renderer family and MeshFilter: nothing is drawn; materials, meshes and settings are kept.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Renderers keep their materials with one flag per slot. Reading materials copies each shared
    /// material into an "(Instance)" material once, and later reads return the same copies; setting
    /// sharedMaterials drops the flags again.
    /// </summary>
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
    }

    public class Renderer : Component
    {
        // Serialized as in Unity, so Instantiate and asset files carry the materials.
        [SerializeField] Material[] m_Materials = new Material[0];
        bool[] instanced;

        bool[] Instanced()
        {
            if (m_Materials == null) m_Materials = new Material[0];
            if (instanced == null || instanced.Length != m_Materials.Length) instanced = new bool[m_Materials.Length];
            return instanced;
        }

        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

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
                // Rotation is ignored here: the mesh bounds are only moved and scaled, whereas
                // Unity's bounds are the world-space box around the rotated mesh.
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
        public bool updateWhenOffscreen;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => System.Array.Resize(ref positions, value); }
        public float widthMultiplier = 1f;
        public Gradient colorGradient = new Gradient();
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public void SetPositions(Vector3[] newPositions) { positionCount = newPositions.Length; newPositions.CopyTo(positions, 0); }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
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
