// Stand-in for the engine's UnityEngine.TerrainData and its prototypes (DetailPrototype, SplatPrototype,
// TreePrototype, TreeInstance): a real heightmap (0..1 samples scaled by size.y), real detail layers
// (counts per cell) and alphamaps, the prototypes and trees kept as given. Kept in flat arrays so that
// Instantiate's copy gets its own data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum DetailRenderMode { GrassBillboard = 0, VertexLit = 1, Grass = 2 }

    [Serializable]
    public sealed class DetailPrototype
    {
        public GameObject prototype { get; set; }
        public Texture2D prototypeTexture { get; set; }
        public bool usePrototypeMesh { get; set; }
        public float minWidth { get; set; } = 1f;
        public float maxWidth { get; set; } = 2f;
        public float minHeight { get; set; } = 1f;
        public float maxHeight { get; set; } = 2f;
        public Color healthyColor { get; set; } = Color.white;
        public Color dryColor { get; set; } = Color.white;
        public DetailRenderMode renderMode { get; set; } = DetailRenderMode.Grass;
    }

    [Serializable]
    public sealed class SplatPrototype
    {
        public Texture2D texture { get; set; }
        public Texture2D normalMap { get; set; }
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
        public Vector2 tileOffset { get; set; } = Vector2.zero;
        public float metallic { get; set; }
        public float smoothness { get; set; }
    }

    [Serializable]
    public sealed class TreePrototype
    {
        public GameObject prefab { get; set; }
        public float bendFactor { get; set; }
    }

    [Serializable]
    public struct TreeInstance
    {
        public Vector3 position;
        public float widthScale;
        public float heightScale;
        public float rotation;
        public Color32 color;
        public Color32 lightmapColor;
        public int prototypeIndex;
    }

    public sealed class TerrainData : Object
    {
        int m_HeightRes;
        float[] m_Heights;
        int m_DetailRes;
        int m_DetailPerPatch = 16;
        List<int[]> m_Details = new List<int[]>();
        DetailPrototype[] m_DetailPrototypes = new DetailPrototype[0];
        int m_AlphaRes;
        float[] m_Alphamaps;
        SplatPrototype[] m_Splats = new SplatPrototype[0];
        TreePrototype[] m_TreePrototypes = new TreePrototype[0];
        TreeInstance[] m_Trees = new TreeInstance[0];

        public TerrainData()
        {
            heightmapResolution = 33;
            SetDetailResolution(64, 16);
            alphamapResolution = 16;
        }

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        // ---- heightmap ----

        /// <summary>Samples per side (the engine uses 2^n + 1).</summary>
        public int heightmapResolution
        {
            get { return m_HeightRes; }
            set
            {
                m_HeightRes = Math.Max(1, value);
                m_Heights = new float[m_HeightRes * m_HeightRes];
            }
        }

        public int heightmapWidth { get { return m_HeightRes; } }
        public int heightmapHeight { get { return m_HeightRes; } }

        /// <summary>Heights 0..1 as [y, x], y counting along z.</summary>
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            Check(xBase, yBase, width, height, m_HeightRes, m_HeightRes);
            float[,] result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[y, x] = m_Heights[(yBase + y) * m_HeightRes + xBase + x];
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            int h = heights.GetLength(0), w = heights.GetLength(1);
            Check(xBase, yBase, w, h, m_HeightRes, m_HeightRes);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    m_Heights[(yBase + y) * m_HeightRes + xBase + x] = Mathf.Clamp01(heights[y, x]);
        }

        /// <summary>The height in world units at a heightmap sample.</summary>
        public float GetHeight(int x, int y)
        {
            x = Mathf.Clamp(x, 0, m_HeightRes - 1);
            y = Mathf.Clamp(y, 0, m_HeightRes - 1);
            return m_Heights[y * m_HeightRes + x] * size.y;
        }

        /// <summary>The height in world units at a point given 0..1 across the terrain, blended between samples.</summary>
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (m_HeightRes - 1), fy = Mathf.Clamp01(y) * (m_HeightRes - 1);
            int x0 = (int)fx, y0 = (int)fy;
            int x1 = Math.Min(x0 + 1, m_HeightRes - 1), y1 = Math.Min(y0 + 1, m_HeightRes - 1);
            float tx = fx - x0, ty = fy - y0;
            float a = Mathf.Lerp(GetHeight(x0, y0), GetHeight(x1, y0), tx);
            float b = Mathf.Lerp(GetHeight(x0, y1), GetHeight(x1, y1), tx);
            return Mathf.Lerp(a, b, ty);
        }

        static void Check(int xBase, int yBase, int width, int height, int resX, int resY)
        {
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > resX || yBase + height > resY)
                throw new ArgumentException("Trying to access out-of-bounds terrain data.");
        }

        // ---- detail (grass) layers ----

        public int detailResolution { get { return m_DetailRes; } }
        public int detailResolutionPerPatch { get { return m_DetailPerPatch; } }
        public int detailWidth { get { return m_DetailRes; } }
        public int detailHeight { get { return m_DetailRes; } }

        public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
        {
            m_DetailRes = Math.Max(0, detailResolution);
            m_DetailPerPatch = resolutionPerPatch;
            for (int i = 0; i < m_Details.Count; i++) m_Details[i] = new int[m_DetailRes * m_DetailRes];
        }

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

        /// <summary>Detail counts as [y, x].</summary>
        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            int[] data = Layer(layer);
            Check(xBase, yBase, width, height, m_DetailRes, m_DetailRes);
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
            Check(xBase, yBase, w, h, m_DetailRes, m_DetailRes);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    data[(yBase + y) * m_DetailRes + xBase + x] = details[y, x];
        }

        // ---- splat maps ----

        public int alphamapResolution
        {
            get { return m_AlphaRes; }
            set
            {
                m_AlphaRes = Math.Max(1, value);
                m_Alphamaps = new float[m_AlphaRes * m_AlphaRes * Math.Max(1, m_Splats.Length)];
            }
        }

        public int alphamapWidth { get { return m_AlphaRes; } }
        public int alphamapHeight { get { return m_AlphaRes; } }
        public int alphamapLayers { get { return m_Splats.Length; } }

        /// <summary>Blend weights as [y, x, layer].</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            Check(x, y, width, height, m_AlphaRes, m_AlphaRes);
            int layers = alphamapLayers;
            float[,,] result = new float[height, width, layers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < layers; l++)
                        result[j, i, l] = m_Alphamaps[((y + j) * m_AlphaRes + x + i) * layers + l];
            return result;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            int h = map.GetLength(0), w = map.GetLength(1), layers = Math.Min(map.GetLength(2), alphamapLayers);
            Check(x, y, w, h, m_AlphaRes, m_AlphaRes);
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                    for (int l = 0; l < layers; l++)
                        m_Alphamaps[((y + j) * m_AlphaRes + x + i) * alphamapLayers + l] = map[j, i, l];
        }

        public SplatPrototype[] splatPrototypes
        {
            get { return (SplatPrototype[])m_Splats.Clone(); }
            set
            {
                m_Splats = value != null ? (SplatPrototype[])value.Clone() : new SplatPrototype[0];
                m_Alphamaps = new float[m_AlphaRes * m_AlphaRes * Math.Max(1, m_Splats.Length)];
            }
        }

        // ---- trees ----

        public TreePrototype[] treePrototypes
        {
            get { return (TreePrototype[])m_TreePrototypes.Clone(); }
            set { m_TreePrototypes = value != null ? (TreePrototype[])value.Clone() : new TreePrototype[0]; }
        }

        public TreeInstance[] treeInstances
        {
            get { return (TreeInstance[])m_Trees.Clone(); }
            set { m_Trees = value != null ? (TreeInstance[])value.Clone() : new TreeInstance[0]; }
        }

        public int treeInstanceCount { get { return m_Trees.Length; } }

        /// <summary>Nothing is cached from the prototypes, so there is nothing to refresh.</summary>
        public void RefreshPrototypes() { }
    }
}
