// Stand-in for the engine's UnityEngine.SystemInfo: facts about the machine. The graphics device is a
// named discrete card ("Stand-in GPU").
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
    }
}
