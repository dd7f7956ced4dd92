// Stand-in for the engine's UnityEngine.Application. persistentDataPath comes from the environment
// variable GAME_DATA_DIR, else the folder GameData under the working directory; Quit stops the
// player loop; OpenURL prints the address.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string text, LogType type)
        {
            // The stack trace passed on is always empty, where Unity can pass the trace of the
            // logging call.
            LogCallback cb = logMessageReceived;
            if (cb != null) cb(text, "", type);
        }

        static string s_DataDir;

        public static string persistentDataPath
        {
            get
            {
                if (s_DataDir == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    s_DataDir = string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "GameData") : env;
                    Directory.CreateDirectory(s_DataDir);
                }
                return s_DataDir;
            }
        }

        internal static void ResetDataPath() { s_DataDir = null; }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        /// <summary>
        /// Both values here are fixed, where Unity reads the version and product name from the
        /// player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string productName { get { return "Game"; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// This stays English unless set from inside the stub, where Unity reports the operating
        /// system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;

        public static void Quit() { EngineLoop.s_QuitRequested = true; }

        public static void OpenURL(string url) { Console.Out.WriteLine("[OpenURL] " + url); }
    }
}
