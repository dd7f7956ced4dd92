// Stand-in for the engine's UnityEngine.Projector: a component that projects a material; nothing is projected.
namespace UnityEngine
{
    public sealed class Projector : Behaviour { }
}
