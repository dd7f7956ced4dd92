// Stand-in for the engine's UnityEngine.LODGroup and LOD: the detail levels (each with its renderers)
// kept as given; no level is switched.
namespace UnityEngine
{
    public struct LOD
    {
        public Renderer[] renderers;
    }

    public class LODGroup : Component
    {
        LOD[] m_Lods = new LOD[0];

        public int lodCount { get { return m_Lods.Length; } }

        public LOD[] GetLODs() { return (LOD[])m_Lods.Clone(); }

        public void SetLODs(LOD[] lods) { m_Lods = lods != null ? (LOD[])lods.Clone() : new LOD[0]; }

        /// <summary>Nothing to do: no bounds are used for switching.</summary>
        public void RecalculateBounds() { }
    }
}
