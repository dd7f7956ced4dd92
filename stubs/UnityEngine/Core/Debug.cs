// Stand-in for the engine's UnityEngine.Debug: messages go to the console with their level, and to the
// player's log, output_log.txt in the data folder, which is started fresh at launch as the engine does.
// Lines and rays are not drawn.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>Where messages go; the host may redirect them.</summary>
        internal static Action<LogType, string> s_Sink = (type, message) =>
        {
            Console.Out.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + message);
        };

        static StreamWriter s_LogFile;
        static string s_LogPath;

        /// <summary>Adds the line to the player's log of the data folder, started fresh when the process first writes there;
        /// the log stays readable (and copyable) while it is open.</summary>
        static void WriteLogFile(LogType type, string text)
        {
            string path = Path.Combine(Application.persistentDataPath, "output_log.txt");
            if (path != s_LogPath)
            {
                if (s_LogFile != null) s_LogFile.Dispose();
                s_LogPath = path;
                s_LogFile = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)) { AutoFlush = true };
            }
            s_LogFile.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text);
        }

        internal static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            s_Sink(type, text);
            WriteLogFile(type, text);
            Application.RaiseLog(text, type);
        }

        /// <summary>The start runs as a release player.</summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }
}
