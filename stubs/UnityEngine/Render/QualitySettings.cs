// Stand-in for the engine's UnityEngine.QualitySettings and its enums (ShadowQuality, ShadowResolution,
// AnisotropicFiltering): the quality values kept as set; nothing is rendered with them.
namespace UnityEngine
{
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }

    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public static class QualitySettings
    {
        static QualitySettings()
        {
            EngineHost.AddResetAction(() =>
            {
                lodBias = 1f; masterTextureLimit = 0; anisotropicFiltering = AnisotropicFiltering.Enable;
                softVegetation = true; shadows = ShadowQuality.All; shadowResolution = ShadowResolution.Medium;
                shadowDistance = 150f; vSyncCount = 1; antiAliasing = 0;
            });
        }

        /// <summary>
        /// Starts at a fixed value, as do the others here; the engine takes these from the
        /// project's current quality level instead.
        /// </summary>
        public static float lodBias { get; set; } = 1f;
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static bool softVegetation { get; set; } = true;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static float shadowDistance { get; set; } = 150f;
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
    }
}
