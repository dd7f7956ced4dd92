// Stand-in for the engine's UnityEngine.AudioSource: no sound is made, but the play state is real. Play
// starts the clip, which ends after clip.length seconds (divided by the pitch); Pause, UnPause, Stop and
// PlayOneShot move that state as the engine would; `time` is the position in the clip. The clock is the
// stand-in's unscaled game time, since the engine's audio ignores the time scale. A disabled source or one
// on an inactive object does not play. Settings are kept as values.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        enum State { Stopped, Playing, Paused }

        [NonSerialized] State m_State;
        [NonSerialized] float m_StartAt;      // unscaled time at which the clip was at position 0
        [NonSerialized] float m_Position;     // position while paused or stopped (where the next Play starts)
        [NonSerialized] float m_OneShotsEnd;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float maxDistance { get; set; } = 500f;

        static float Now { get { return Time.unscaledTime; } }

        float Rate { get { return Math.Max(Math.Abs(pitch), 0.0001f); } }

        bool CanPlay { get { return isActiveAndEnabled; } }

        /// <summary>Ends the play state when the clip has run out or the source can no longer play.</summary>
        void Refresh()
        {
            if (m_State == State.Playing && (!CanPlay || clip == null || (Now - m_StartAt) * Rate >= clip.length))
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
                Refresh();
                return m_State == State.Playing || Now < m_OneShotsEnd;
            }
        }

        /// <summary>Position in the clip, in seconds.</summary>
        public float time
        {
            get
            {
                Refresh();
                if (m_State != State.Playing) return m_Position;
                return Math.Min(Math.Max(0f, (Now - m_StartAt) * Rate), clip.length);
            }
            set
            {
                Refresh();
                if (m_State == State.Playing) m_StartAt = Now - value / Rate;
                else m_Position = value;
            }
        }

        /// <summary>Starts the clip from the position set while stopped (else from the start).</summary>
        public void Play() { Play(0UL); }

        /// <summary>Starts the clip after <paramref name="delay"/> samples at 44.1 kHz.</summary>
        public void Play(ulong delay)
        {
            if (!CanPlay)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip == null) return;
            float from = m_State == State.Stopped ? m_Position : 0f;
            m_StartAt = Now + delay / 44100f - from / Rate;
            m_Position = 0f;
            m_State = State.Playing;
        }

        /// <summary>Plays <paramref name="clip"/> over whatever plays; the source counts as playing until it ends.</summary>
        public void PlayOneShot(AudioClip clip)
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
            Refresh();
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
