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
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>Nothing is drawn, so a renderer counts as visible while it is enabled and active.</summary>
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        /// <summary>World bounds: the mesh's bounds placed by the transform, else a box of the object's scale at its position.</summary>
        public Bounds bounds
        {
            get
            {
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
        }

        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale); } }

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

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block = properties == null ? null : properties.Copy();
        }
    }

    public class MeshRenderer : Renderer { }

    public class BillboardRenderer : Renderer { }
}
