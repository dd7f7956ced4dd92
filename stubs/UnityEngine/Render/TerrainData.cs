// Stand-in for the engine's UnityEngine.TerrainData and its prototypes (DetailPrototype, SplatPrototype,
// TreePrototype, TreeInstance): the size, real detail layers (grass counts per cell, one layer per detail
// prototype), and the prototypes and trees, read and written as copies as in the engine. Kept in flat
// arrays so that Instantiate's copy gets its own data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's DetailPrototype carries fields such as its prototype object, texture, sizes and
    /// colours; this stub's has none, so detail layers here hold only per-cell counts.
    /// </summary>
    [Serializable]
    public sealed class DetailPrototype { }

    [Serializable]
    public sealed class SplatPrototype
    {
        public Texture2D texture { get; set; }
        public Texture2D normalMap { get; set; }
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);

        internal SplatPrototype Copy() { return (SplatPrototype)MemberwiseClone(); }
    }

    [Serializable]
    public sealed class TreePrototype
    {
        public GameObject prefab { get; set; }

        internal TreePrototype Copy() { return (TreePrototype)MemberwiseClone(); }
    }

    /// <summary>
    /// Unity's TreeInstance also holds the tree's position, height scale, rotation and colours;
    /// this stub keeps only the width scale and the prototype index.
    /// </summary>
    [Serializable]
    public struct TreeInstance
    {
        public float widthScale;
        public int prototypeIndex;
    }

    public sealed class TerrainData : Object
    {
        const int DefaultDetailResolution = 64;

        /// <summary>
        /// The detail resolution stays at 64 cells per side here, because the stub has no
        /// SetDetailResolution, which Unity uses to change it.
        /// </summary>
        int m_DetailRes = DefaultDetailResolution;
        List<int[]> m_Details = new List<int[]>();
        DetailPrototype[] m_DetailPrototypes = new DetailPrototype[0];
        SplatPrototype[] m_Splats = new SplatPrototype[0];
        TreePrototype[] m_TreePrototypes = new TreePrototype[0];
        TreeInstance[] m_Trees = new TreeInstance[0];

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        // ---- detail (grass) layers ----

        /// <summary>Detail cells per side.</summary>
        public int detailResolution { get { return m_DetailRes; } }
        public int detailWidth { get { return m_DetailRes; } }
        public int detailHeight { get { return m_DetailRes; } }

        public DetailPrototype[] detailPrototypes
        {
            get { return (DetailPrototype[])m_DetailPrototypes.Clone(); }
            set
            {
                m_DetailPrototypes = value != null ? (DetailPrototype[])value.Clone() : new DetailPrototype[0];
                while (m_Details.Count < m_DetailPrototypes.Length) m_Details.Add(new int[m_DetailRes * m_DetailRes]);
                if (m_Details.Count > m_DetailPrototypes.Length) m_Details.RemoveRange(m_DetailPrototypes.Length, m_Details.Count - m_DetailPrototypes.Length);
            }
        }

        int[] Layer(int layer)
        {
            if (layer < 0 || layer >= m_Details.Count) throw new ArgumentException("Detail layer " + layer + " does not exist.");
            return m_Details[layer];
        }

        static void Check(int xBase, int yBase, int width, int height, int res)
        {
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > res || yBase + height > res)
                throw new ArgumentException("Trying to access out-of-bounds terrain data.");
        }

        /// <summary>Detail counts as [y, x].</summary>
        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            int[] data = Layer(layer);
            Check(xBase, yBase, width, height, m_DetailRes);
            int[,] result = new int[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[y, x] = data[(yBase + y) * m_DetailRes + xBase + x];
            return result;
        }

        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
        {
            int[] data = Layer(layer);
            int h = details.GetLength(0), w = details.GetLength(1);
            Check(xBase, yBase, w, h, m_DetailRes);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    data[(yBase + y) * m_DetailRes + xBase + x] = details[y, x];
        }

        // ---- textures and trees ----

        public SplatPrototype[] splatPrototypes
        {
            get { return Array.ConvertAll(m_Splats, p => p != null ? p.Copy() : null); }
            set { m_Splats = value != null ? Array.ConvertAll(value, p => p != null ? p.Copy() : null) : new SplatPrototype[0]; }
        }

        public TreePrototype[] treePrototypes
        {
            get { return Array.ConvertAll(m_TreePrototypes, p => p != null ? p.Copy() : null); }
            set { m_TreePrototypes = value != null ? Array.ConvertAll(value, p => p != null ? p.Copy() : null) : new TreePrototype[0]; }
        }

        public TreeInstance[] treeInstances
        {
            get { return (TreeInstance[])m_Trees.Clone(); }
            set { m_Trees = value != null ? (TreeInstance[])value.Clone() : new TreeInstance[0]; }
        }

        /// <summary>Nothing is cached from the prototypes, so there is nothing to refresh.</summary>
        public void RefreshPrototypes() { }
    }
}
