// Stand-in for the engine's UnityEngine.RenderSettings: the scene's fog colour and density, ambient colours and skybox
// material, kept as set.
namespace UnityEngine
{
    public static class RenderSettings
    {
        static RenderSettings()
        {
            EngineHost.AddResetAction(() =>
            {
                fogDensity = 0.01f; fogColor = new Color(0.5f, 0.5f, 0.5f, 1f); skybox = null;
                ambientSkyColor = ambientEquatorColor = ambientGroundColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            });
        }

        public static float fogDensity { get; set; } = 0.01f;
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color ambientSkyColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color ambientEquatorColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color ambientGroundColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Material skybox { get; set; }
    }
}
