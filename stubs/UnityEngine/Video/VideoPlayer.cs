// Stand-in for the engine's UnityEngine.Video.VideoPlayer: shows nothing, but plays in game time. Prepare
// completes on the next frame (isPrepared); Play starts it (preparing it first when needed); it reaches
// the clip's end after the clip's length and stops. Stop rewinds and unprepares it. The audio routing is
// kept as values; the picture is a blank render texture.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        static readonly List<VideoPlayer> s_Running = new List<VideoPlayer>();
        static readonly Action s_Tick = Tick;

        static VideoPlayer()
        {
            EngineHost.AddResetAction(() => s_Running.Clear());
        }

        [NonSerialized] bool m_Prepared, m_Preparing, m_Playing, m_PlayWhenPrepared;
        [NonSerialized] double m_Time;
        [NonSerialized] RenderTexture m_Texture;
        [NonSerialized] readonly Dictionary<ushort, AudioSource> m_AudioTargets = new Dictionary<ushort, AudioSource>();
        [NonSerialized] readonly Dictionary<ushort, bool> m_AudioTracks = new Dictionary<ushort, bool>();

        public VideoClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>The picture once prepared: a blank render texture.</summary>
        public Texture texture
        {
            get
            {
                if (!m_Prepared) return null;
                if (m_Texture == null) m_Texture = new RenderTexture(1920, 1080, 0);
                return m_Texture;
            }
        }

        public bool isPrepared { get { return m_Prepared; } }
        public bool isPlaying { get { return m_Playing; } }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { m_AudioTracks[trackIndex] = enabled; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { m_AudioTargets[trackIndex] = source; }

        public void Prepare()
        {
            if (m_Prepared || m_Preparing) return;
            m_Preparing = true;
            Track();
        }

        public void Play()
        {
            if (!isActiveAndEnabled || m_Playing) return;
            if (!m_Prepared)
            {
                m_PlayWhenPrepared = true;
                Prepare();
                return;
            }
            m_Playing = true;
            Track();
        }

        public void Stop()
        {
            m_Playing = m_PlayWhenPrepared = m_Prepared = m_Preparing = false;
            m_Time = 0.0;
            s_Running.Remove(this);
        }

        void Track()
        {
            if (!s_Running.Contains(this)) s_Running.Add(this);
            // The player loop forgets its hooks on a reset, so the hook is added again when missing.
            if (!EngineLoop.s_UpdateHooks.Contains(s_Tick)) EngineLoop.s_UpdateHooks.Add(s_Tick);
        }

        /// <summary>Once a frame: finishes preparing, and advances playing videos to their end.</summary>
        static void Tick()
        {
            foreach (VideoPlayer v in s_Running.ToArray())
            {
                if (v == null || !v.isActiveAndEnabled)
                {
                    s_Running.Remove(v);
                    if (!ReferenceEquals(v, null)) v.Stop();
                    continue;
                }
                if (v.m_Preparing)
                {
                    v.m_Preparing = false;
                    if (v.clip == null) { s_Running.Remove(v); continue; }
                    v.m_Prepared = true;
                    if (v.m_PlayWhenPrepared)
                    {
                        v.m_PlayWhenPrepared = false;
                        v.m_Playing = true;
                    }
                    continue;
                }
                if (!v.m_Playing) { s_Running.Remove(v); continue; }
                v.m_Time += Time.deltaTime;
                if (v.clip == null || v.m_Time >= v.clip.m_Length)
                {
                    v.m_Playing = false;
                    s_Running.Remove(v);
                }
            }
        }
    }
}
