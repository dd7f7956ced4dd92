// Stand-in for the engine's UnityEngine.AudioClip: a named sound of a given length (samples at a
// frequency); no sound data is kept. A placeholder clip loaded by name (Resources) lasts one second.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int m_Samples = 44100;
        int m_Frequency = 44100;

        AudioClip() { }

        internal AudioClip(string name, float seconds)
        {
            this.name = name;
            m_Samples = (int)(seconds * m_Frequency);
        }

        /// <summary>Length in seconds.</summary>
        public float length { get { return (float)m_Samples / m_Frequency; } }
    }
}
