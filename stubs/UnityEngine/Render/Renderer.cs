// Stand-in for the engine's UnityEngine.Renderer and its plain kinds (MeshRenderer, BillboardRenderer):
// keeps its materials and settings and draws nothing. `material(s)` hands out this renderer's own copy of
// the shared material the first time it is read, as the engine does; `sharedMaterial(s)` the shared one.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        [NonSerialized] bool[] m_Instanced = new bool[0];
        [NonSerialized] MaterialPropertyBlock m_Block;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        public Transform probeAnchor { get; set; }
        public bool motionVectors { get; set; }

        /// <summary>Nothing is drawn, so a renderer counts as visible while it is enabled and active.</summary>
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        Bounds? m_Bounds;

        /// <summary>World bounds: set ones, else a unit box (or the mesh's bounds) at the transform.</summary>
        public virtual Bounds bounds
        {
            get
            {
                if (m_Bounds.HasValue) return m_Bounds.Value;
                Mesh mesh = LocalMesh();
                if (mesh != null)
                {
                    Bounds lb = mesh.bounds;
                    Vector3 e = lb.extents;
                    Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
                    for (int i = 0; i < 8; i++)
                    {
                        Vector3 p = transform.TransformPoint(lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
                        min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                        max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                    }
                    Bounds wb = new Bounds();
                    wb.SetMinMax(min, max);
                    return wb;
                }
                return new Bounds(transform.position, transform.lossyScale);
            }
            set { m_Bounds = value; }
        }

        public Bounds localBounds
        {
            get
            {
                Mesh mesh = LocalMesh();
                return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
            }
        }

        internal virtual Mesh LocalMesh()
        {
            MeshFilter f = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
            return f != null ? f.sharedMesh : null;
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) sharedMaterials = new[] { value };
                else { m_Materials[0] = value; EnsureFlags(); m_Instanced[0] = false; }
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_Instanced = new bool[m_Materials.Length];
            }
        }

        void EnsureFlags()
        {
            if (m_Instanced == null || m_Instanced.Length != m_Materials.Length) Array.Resize(ref m_Instanced, m_Materials.Length);
        }

        Material Instance(int i)
        {
            EnsureFlags();
            if (!m_Instanced[i] && m_Materials[i] != null)
            {
                Material copy = new Material(m_Materials[i]);
                copy.name = m_Materials[i].name + " (Instance)";
                m_Materials[i] = copy;
                m_Instanced[i] = true;
            }
            return m_Materials[i];
        }

        /// <summary>This renderer's own copy of its first material (made on first use).</summary>
        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set
            {
                sharedMaterial = value;
                EnsureFlags();
                if (m_Materials.Length > 0) m_Instanced[0] = true;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < m_Instanced.Length; i++) m_Instanced[i] = true;
            }
        }

        public void GetSharedMaterials(System.Collections.Generic.List<Material> m) { m.Clear(); m.AddRange(m_Materials); }
        public void GetMaterials(System.Collections.Generic.List<Material> m) { m.Clear(); m.AddRange(materials); }

        public bool HasPropertyBlock() { return m_Block != null && !m_Block.isEmpty; }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = properties == null ? null : properties.Copy();
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) { SetPropertyBlock(properties); }

        /// <summary>Fills <paramref name="dest"/> with the block set last (cleared when none was set).</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_Block != null) dest.CopyFrom(m_Block);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex) { GetPropertyBlock(dest); }
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }
    }

    public class BillboardRenderer : Renderer
    {
        public BillboardAsset billboard { get; set; }
    }

    /// <summary>Stand-in for the engine's BillboardAsset: a named asset with its size kept.</summary>
    public class BillboardAsset : Object
    {
        public float width { get; set; } = 1f;
        public float height { get; set; } = 1f;
        public float bottom { get; set; }
        public Material material { get; set; }
    }
}
