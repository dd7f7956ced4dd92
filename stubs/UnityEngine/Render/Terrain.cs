// Stand-in for the engine's UnityEngine.Terrain: a component that shows a TerrainData. It keeps its
// settings, samples its heightmap (SampleHeight) and draws nothing. activeTerrain(s) are the enabled
// terrains on active objects.
using System.Linq;

namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        public enum MaterialType { BuiltInStandard = 0, BuiltInLegacyDiffuse = 1, BuiltInLegacySpecular = 2, Custom = 3 }

        public TerrainData terrainData { get; set; }
        public float detailObjectDistance { get; set; } = 80f;
        public float detailObjectDensity { get; set; } = 1f;
        public float heightmapPixelError { get; set; } = 5f;
        public int heightmapMaximumLOD { get; set; }
        public float basemapDistance { get; set; } = 1000f;
        public bool drawTreesAndFoliage { get; set; } = true;
        public MaterialType materialType { get; set; }
        public Material materialTemplate { get; set; }

        static Terrain[] Active()
        {
            return Object.LiveOfType(typeof(Terrain), false).Cast<Terrain>().Where(t => t.enabled).ToArray();
        }

        public static Terrain activeTerrain { get { return Active().FirstOrDefault(); } }

        public static Terrain[] activeTerrains { get { return Active(); } }

        /// <summary>The height of the ground under <paramref name="worldPosition"/>, relative to the terrain's position.</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null) return 0f;
            Vector3 local = worldPosition - transform.position;
            Vector3 size = terrainData.size;
            float u = size.x != 0f ? local.x / size.x : 0f;
            float v = size.z != 0f ? local.z / size.z : 0f;
            return terrainData.GetInterpolatedHeight(u, v);
        }

        /// <summary>Nothing to push to a renderer.</summary>
        public void Flush() { }
    }
}
