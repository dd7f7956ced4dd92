// Stand-in for the engine's UnityEngine.Video.VideoClip: a named video of a given length and frame rate;
// no pictures are kept. A placeholder clip loaded by name (Resources) lasts ten seconds at 30 frames a second.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        VideoClip() { }

        /// <summary>Length in seconds.</summary>
        public double length { get; internal set; } = 10.0;
        public double frameRate { get; internal set; } = 30.0;
        public ulong frameCount { get { return (ulong)System.Math.Round(length * frameRate); } }
        public uint width { get; internal set; } = 1920;
        public uint height { get; internal set; } = 1080;
    }
}
