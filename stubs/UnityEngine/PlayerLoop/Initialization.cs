// Stand-in for the engine's UnityEngine.PlayerLoop namespace: Initialization names the first phase of a
// frame in the engine's player loop. The stand-in's own loop is EngineLoop.
namespace UnityEngine.PlayerLoop
{
    public struct Initialization
    {
    }
}
