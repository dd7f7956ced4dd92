// Stand-in for the engine's UnityEngine.Terrain: a component that shows a TerrainData. It keeps its
// settings and draws nothing. activeTerrain(s) are the enabled terrains on active objects.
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
        public bool drawHeightmap { get; set; } = true;
        public MaterialType materialType { get; set; }
        public Material materialTemplate { get; set; }

        public static Terrain activeTerrain { get { return activeTerrains.FirstOrDefault(); } }

        public static Terrain[] activeTerrains
        {
            get { return Object.LiveOfType(typeof(Terrain), false).Cast<Terrain>().Where(t => t.enabled).ToArray(); }
        }
    }
}
