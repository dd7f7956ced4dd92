// Stand-in for the engine's UnityEngine.Time: a game clock advanced by the player loop's frame step
// (a fixed step of game time a frame, chosen by the host; nothing reads the wall clock).
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        static float s_Time, s_Unscaled, s_FixedTime, s_Delta, s_UnscaledDelta;
        static bool s_InFixed;

        public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoad; } }
        internal static float s_LevelLoad;
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_Delta; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        public static float realtimeSinceStartup { get { return s_Unscaled; } }
        public static float fixedTime { get { return s_FixedTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        /// <summary>
        /// Returns this frame's deltaTime unchanged; Unity's value is smoothed over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return s_Delta; } }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Only stored; Unity ties the frame step to this rate when it is set.
        /// </summary>
        public static int captureFramerate { get; set; }
        public static bool inFixedTimeStep { get { return s_InFixed; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame(float unscaledDelta)
        {
            frameCount++;
            s_UnscaledDelta = unscaledDelta;
            s_Unscaled += unscaledDelta;
            s_Delta = Mathf.Min(unscaledDelta, maximumDeltaTime) * s_TimeScale;
            s_Time += s_Delta;
        }

        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || s_FixedTime + fixedDeltaTime > s_Time) return false;
            s_FixedTime += fixedDeltaTime;
            s_InFixed = true;
            return true;
        }

        internal static void EndFixed() { s_InFixed = false; }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = s_Delta = s_UnscaledDelta = s_LevelLoad = 0f;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            s_InFixed = false;
        }
    }
}
