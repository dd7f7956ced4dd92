// Stand-in for the engine's UnityEngine.Audio.AudioMixer and AudioMixerGroup: a mixer asset whose exposed
// parameters (SetFloat) are kept by name, and whose groups are found by name. The mixer has no group list
// of its own, so FindMatchingGroups gives the one group of that name (made on first use).
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [NonSerialized] Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        [NonSerialized] Dictionary<string, AudioMixerGroup> m_Groups = new Dictionary<string, AudioMixerGroup>();

        public bool SetFloat(string name, float value)
        {
            m_Floats[name] = value;
            return true;
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = subPath ?? "";
            AudioMixerGroup g;
            if (!m_Groups.TryGetValue(key, out g) || g == null)
            {
                g = new AudioMixerGroup { name = key.Length == 0 ? "Master" : key };
                m_Groups[key] = g;
            }
            return new[] { g };
        }
    }

    public class AudioMixerGroup : Object { }
}
