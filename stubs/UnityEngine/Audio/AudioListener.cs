// Stand-in for the engine's UnityEngine.AudioListener: the ears of the scene (a component that can be
// switched off); nothing is heard.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour { }
}
