// Stand-in for the engine's UnityEngine.Profiling: Profiler (memory sizes reported from what the stand-in
// holds: a texture's pixels at four bytes each, else nothing) and CustomSampler (named samplers that
// measure nothing).
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetRuntimeMemorySizeLong(Object o)
        {
            Texture t = o as Texture;
            return t != null ? (long)t.width * t.height * 4 : 0L;
        }
    }

    public class Sampler
    {
        public string name { get; internal set; }
    }

    public sealed class CustomSampler : Sampler
    {
        CustomSampler() { }

        public static CustomSampler Create(string name) { return new CustomSampler { name = name }; }
    }
}
