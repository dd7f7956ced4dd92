// Stand-in for the engine's UnityEngine.Profiling: Profiler (the memory a texture would take by its size
// and format, nothing for other objects) and CustomSampler (named samplers that measure nothing).
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetRuntimeMemorySizeLong(Object o)
        {
            Texture t = o as Texture;
            return t != null ? t.MemorySize : 0L;
        }
    }

    public sealed class CustomSampler
    {
        readonly string m_Name;

        CustomSampler(string name) { m_Name = name; }

        public static CustomSampler Create(string name) { return new CustomSampler(name); }
    }
}
