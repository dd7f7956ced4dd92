// Stand-in for the engine's UnityEngine.AudioSource: no sound is made, but the play state is real. Play
// starts the clip, which ends after clip.length seconds (divided by the pitch) unless it loops; Pause,
// UnPause, Stop, PlayDelayed and PlayOneShot move that state as the engine would; `time` is the position
// in the clip. The clock is the stand-in's unscaled game time, since the engine's audio ignores the time
// scale. A disabled source or one on an inactive object does not play. Settings are kept as values.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioSource : Behaviour
    {
        enum State { Stopped, Playing, Paused }

        [NonSerialized] State m_State;
        [NonSerialized] float m_StartAt;      // unscaled time at which the clip was at position 0
        [NonSerialized] float m_Position;     // position while paused or stopped (what the next Play starts from)
        [NonSerialized] float m_OneShotsEnd;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerPause { get; set; }

        static float Now { get { return Time.unscaledTime; } }

        float Rate { get { return Math.Abs(pitch) > 0.0001f ? Math.Abs(pitch) : 0.0001f; } }

        bool CanPlay { get { return isActiveAndEnabled; } }

        void Update()
        {
            if (m_State == State.Playing && (!CanPlay || clip == null))
            {
                m_State = State.Stopped;
                m_Position = 0f;
            }
            if (m_State == State.Playing && !loop && (Now - m_StartAt) * Rate >= clip.length)
            {
                m_State = State.Stopped;
                m_Position = 0f;
            }
            if (!CanPlay) m_OneShotsEnd = 0f;
        }

        public bool isPlaying
        {
            get
            {
                Update();
                return m_State == State.Playing || Now < m_OneShotsEnd;
            }
        }

        /// <summary>Position in the clip, in seconds.</summary>
        public float time
        {
            get
            {
                Update();
                if (m_State != State.Playing || clip == null) return m_Position;
                float t = Math.Max(0f, (Now - m_StartAt) * Rate);
                return loop && clip.length > 0f ? t % clip.length : Math.Min(t, clip.length);
            }
            set
            {
                Update();
                if (m_State == State.Playing) m_StartAt = Now - value / Rate;
                else m_Position = value;
            }
        }

        public void Play()
        {
            if (!CanPlay)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip == null) return;
            m_StartAt = Now - (m_State == State.Paused ? 0f : m_Position) / Rate;
            m_Position = 0f;
            m_State = State.Playing;
        }

        /// <summary>Plays after <paramref name="delay"/> samples at 44.1 kHz (the engine's old form of PlayDelayed).</summary>
        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }

        public void PlayDelayed(float delay)
        {
            Play();
            if (m_State == State.Playing) m_StartAt += Math.Max(0f, delay);
        }

        /// <summary>Plays <paramref name="clip"/> over whatever plays; the source counts as playing until it ends.</summary>
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay) return;
            m_OneShotsEnd = Math.Max(m_OneShotsEnd, Now + clip.length / Rate);
        }

        public void Stop()
        {
            m_State = State.Stopped;
            m_Position = 0f;
            m_OneShotsEnd = 0f;
        }

        public void Pause()
        {
            Update();
            if (m_State != State.Playing) return;
            m_Position = time;
            m_State = State.Paused;
        }

        public void UnPause()
        {
            if (m_State != State.Paused || !CanPlay) return;
            m_StartAt = Now - m_Position / Rate;
            m_State = State.Playing;
        }
    }
}
