// Stand-in for the engine's UnityEngine.Rendering enums that the game sets on meshes and renderers
// (IndexFormat, ShadowCastingMode): plain values.
namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }

    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
