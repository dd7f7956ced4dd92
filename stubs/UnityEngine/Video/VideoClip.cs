// Stand-in for the engine's UnityEngine.Video.VideoClip: a named video of a given length; no pictures are
// kept. A placeholder clip loaded by name (Resources) lasts ten seconds.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        VideoClip() { }

        internal VideoClip(string name, double seconds)
        {
            this.name = name;
            m_Length = seconds;
        }

        /// <summary>Length in seconds.</summary>
        internal double m_Length = 10.0;
    }
}
