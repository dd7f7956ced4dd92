// Stand-in for the engine's UnityEngine.SystemInfo: facts about the machine. The graphics device is a
// named discrete card ("Stand-in GPU"); the processor count, memory and operating system come from .NET.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static int graphicsMemorySize { get { return 4096; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }

        /// <summary>Physical memory in megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
    }
}
