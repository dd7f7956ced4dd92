// Stand-in for the engine's UnityEngine.Video.VideoPlayer: shows nothing, but plays in game time. Prepare
// completes on the next frame (prepareCompleted); Play starts it (prepared first when needed), raising
// `started`; it reaches the clip's end after clip.length seconds (divided by playbackSpeed) and raises
// loopPointReached, then stops or, when looping, starts over. Pause, Stop, time and frame act on that
// clock. The audio routing and target settings are kept as values.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        static readonly List<VideoPlayer> s_Running = new List<VideoPlayer>();
        static readonly Action s_Tick = Tick;

        static VideoPlayer()
        {
            EngineHost.AddResetAction(() => s_Running.Clear());
        }

        [NonSerialized] bool m_Prepared, m_Preparing, m_Playing, m_Paused, m_PlayWhenPrepared;
        [NonSerialized] double m_Time;
        [NonSerialized] readonly Dictionary<ushort, AudioSource> m_AudioTargets = new Dictionary<ushort, AudioSource>();
        [NonSerialized] readonly Dictionary<ushort, bool> m_AudioTracks = new Dictionary<ushort, bool>();

        public VideoClip clip { get; set; }
        public string url { get; set; }
        public VideoSource source { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.CameraFarPlane;
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public ushort controlledAudioTrackCount { get; set; } = 1;

        /// <summary>The picture: the target texture, or a blank one for API use.</summary>
        public Texture texture
        {
            get
            {
                if (!m_Prepared) return null;
                if (targetTexture != null) return targetTexture;
                if (m_Texture == null) m_Texture = new RenderTexture(clip != null ? (int)clip.width : 1920, clip != null ? (int)clip.height : 1080, 0);
                return m_Texture;
            }
        }

        [NonSerialized] RenderTexture m_Texture;

        public bool isPrepared { get { return m_Prepared; } }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }

        public double length { get { return clip != null ? clip.length : 0.0; } }
        public double frameRate { get { return clip != null ? clip.frameRate : 0.0; } }
        public ulong frameCount { get { return clip != null ? clip.frameCount : 0UL; } }

        /// <summary>Position in seconds.</summary>
        public double time
        {
            get { return m_Time; }
            set { m_Time = Math.Max(0.0, Math.Min(value, length)); }
        }

        public long frame
        {
            get { return (long)Math.Floor(m_Time * frameRate); }
            set { time = frameRate > 0 ? value / frameRate : 0.0; }
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { m_AudioTracks[trackIndex] = enabled; }
        public bool IsAudioTrackEnabled(ushort trackIndex) { bool e; return !m_AudioTracks.TryGetValue(trackIndex, out e) || e; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { m_AudioTargets[trackIndex] = source; }
        public AudioSource GetTargetAudioSource(ushort trackIndex) { AudioSource s; return m_AudioTargets.TryGetValue(trackIndex, out s) ? s : null; }

        bool HasSource { get { return source == VideoSource.Url ? !string.IsNullOrEmpty(url) : clip != null; } }

        public void Prepare()
        {
            if (m_Prepared || m_Preparing) return;
            m_Preparing = true;
            Track();
        }

        public void Play()
        {
            if (!isActiveAndEnabled) return;
            if (m_Paused) { m_Paused = false; Track(); return; }
            if (m_Playing) return;
            if (!m_Prepared)
            {
                m_PlayWhenPrepared = true;
                Prepare();
                return;
            }
            Start();
        }

        void Start()
        {
            m_Playing = true;
            m_Paused = false;
            Track();
            EventHandler h = started;
            if (h != null) h(this);
        }

        public void Pause()
        {
            if (m_Playing) m_Paused = true;
        }

        public void Stop()
        {
            m_Playing = m_Paused = m_PlayWhenPrepared = false;
            m_Prepared = m_Preparing = false;
            m_Time = 0.0;
            s_Running.Remove(this);
        }

        void Track()
        {
            if (!s_Running.Contains(this)) s_Running.Add(this);
            // The player loop forgets its hooks on a reset, so the hook is added again when missing.
            if (!EngineLoop.s_UpdateHooks.Contains(s_Tick)) EngineLoop.s_UpdateHooks.Add(s_Tick);
        }

        /// <summary>Once a frame: finishes preparing and advances playing videos.</summary>
        static void Tick()
        {
            foreach (VideoPlayer v in s_Running.ToArray())
            {
                if (v == null || !v.isActiveAndEnabled) { s_Running.Remove(v); if (!ReferenceEquals(v, null)) v.Stop(); continue; }
                if (v.m_Preparing)
                {
                    v.m_Preparing = false;
                    if (!v.HasSource)
                    {
                        s_Running.Remove(v);
                        ErrorEventHandler e = v.errorReceived;
                        if (e != null) e(v, "No video source");
                        continue;
                    }
                    v.m_Prepared = true;
                    EventHandler p = v.prepareCompleted;
                    if (p != null) p(v);
                    if (v.m_PlayWhenPrepared && !v.m_Playing)
                    {
                        v.m_PlayWhenPrepared = false;
                        v.Start();
                    }
                    continue;
                }
                if (!v.m_Playing) { s_Running.Remove(v); continue; }
                if (v.m_Paused) continue;
                v.m_Time += Time.deltaTime * v.playbackSpeed;
                if (v.m_Time >= v.length)
                {
                    if (v.isLooping) v.m_Time = v.length > 0 ? v.m_Time % v.length : 0.0;
                    else
                    {
                        v.m_Time = v.length;
                        v.m_Playing = false;
                        s_Running.Remove(v);
                    }
                    EventHandler l = v.loopPointReached;
                    if (l != null) l(v);
                }
            }
        }
    }
}
