// Stand-in for the engine's UnityEngine.AudioClip: a named sound of a given length (samples at a
// frequency); no sound data is kept. A placeholder clip loaded by name (Resources) lasts one second.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() : this(44100, 1, 44100) { }

        AudioClip(int samples, int channels, int frequency)
        {
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        /// <summary>Length in seconds.</summary>
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>A silent clip of <paramref name="lengthSamples"/> samples (the engine's way to make a clip in code).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip(lengthSamples, channels, frequency) { name = name };
        }
    }
}
