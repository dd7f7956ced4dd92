// Stand-in for the engine's UnityEngine.Screen and Resolution: a 1920x1080 full-screen window at 60 Hz by
// default, a fixed list of display modes, and SetResolution that keeps what it is given.
using System;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        internal int m_RefreshRate;

        public override string ToString() { return width + " x " + height + " @ " + m_RefreshRate + "Hz"; }
    }

    public static class Screen
    {
        const int DefaultWidth = 1920, DefaultHeight = 1080, DefaultRate = 60;
        static int s_Width = DefaultWidth, s_Height = DefaultHeight, s_Rate = DefaultRate;
        static bool s_FullScreen = true;

        static Screen()
        {
            EngineHost.AddResetAction(() =>
            {
                s_Width = DefaultWidth; s_Height = DefaultHeight; s_Rate = DefaultRate;
                s_FullScreen = true;
            });
        }

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }

        /// <summary>
        /// Gives the size last set even in a window, where the engine reports the desktop's
        /// resolution.
        /// </summary>
        public static Resolution currentResolution
        {
            get { return new Resolution { width = s_Width, height = s_Height, m_RefreshRate = s_Rate }; }
        }

        /// <summary>The display modes offered (each at 60 Hz).</summary>
        public static Resolution[] resolutions
        {
            get
            {
                int[,] sizes = { { 1024, 768 }, { 1280, 720 }, { 1280, 768 }, { 1280, 800 }, { 1280, 1024 }, { 1366, 768 },
                                 { 1440, 900 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 1920, 1200 } };
                Resolution[] result = new Resolution[sizes.GetLength(0)];
                for (int i = 0; i < result.Length; i++)
                    result[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1], m_RefreshRate = DefaultRate };
                return result;
            }
        }

        public static bool fullScreen
        {
            get { return s_FullScreen; }
            set { s_FullScreen = value; }
        }

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }

        /// <param name="preferredRefreshRate">0 keeps the current rate.</param>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // Takes effect at once here; the engine applies a resolution change only when the
            // current frame ends.
            s_Width = Math.Max(1, width);
            s_Height = Math.Max(1, height);
            if (preferredRefreshRate > 0) s_Rate = preferredRefreshRate;
            s_FullScreen = fullscreen;
        }
    }
}
