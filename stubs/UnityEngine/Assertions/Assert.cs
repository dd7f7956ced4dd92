// Stand-in for the engine's UnityEngine.Assertions.Assert: a failed assertion is logged as an error of
// type Assert, as the engine does when assertions are on; the game goes on.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition) { IsTrue(condition, null); }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition) Debug.Write(LogType.Assert, "Assertion failure. Value was False\nExpected: True" + (message != null ? "\n" + message : ""));
        }
    }
}
