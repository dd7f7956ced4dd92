// Stand-in for the engine's UnityEngine.AudioListener: the ears of the scene. Nothing is heard; the
// global volume and pause flag are kept as values.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        static AudioListener()
        {
            EngineHost.AddResetAction(() => { volume = 1f; pause = false; });
        }

        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
