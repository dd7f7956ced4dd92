// Stand-in for the engine's UnityEngine.Mesh: vertex, index and colour arrays kept as given, with bounds
// computed from the vertices. Nothing is uploaded or drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        Color[] m_Colors = new Color[0];
        Bounds m_Bounds;

        public Mesh() { }

        /// <summary>
        /// Kept only as a value; nothing here limits the vertex count, though the engine's 16-bit
        /// format supports at most 65535 vertices.
        /// </summary>
        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                RecalculateBounds();
            }
        }

        /// <summary>The indices of all sub-meshes together.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] s in m_SubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            // Stored without checking indices against the vertex array and without recalculating
            // bounds; the engine rejects out-of-range indices with an error and recalculates
            // bounds when triangles are set.
            set
            {
                m_SubMeshes.Clear();
                m_SubMeshes.Add(value != null ? (int[])value.Clone() : new int[0]);
            }
        }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
                if (value >= 0 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
            }
        }

        public Color[] colors
        {
            get { return (Color[])m_Colors.Clone(); }
            set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; }
        }

        public void SetColors(List<Color> inColors) { m_Colors = inColors.ToArray(); }

        public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_Vertices); }

        public void GetColors(List<Color> colors) { colors.Clear(); colors.AddRange(m_Colors); }

        public Bounds bounds
        {
            get { return m_Bounds; }
            set { m_Bounds = value; }
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            m_Bounds = b;
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_SubMeshes.Clear();
            m_SubMeshes.Add(new int[0]);
            m_Colors = new Color[0];
            m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        /// <summary>Uploads nothing.</summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }
}
