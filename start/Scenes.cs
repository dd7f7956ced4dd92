// The scenes' contents: for each scene name that the game loads, its root objects, created from the
// game's own classes, with only the placeholder children that their Awake/Start read.
using UnityEngine;

namespace Start
{
    public static class Scenes
    {
        public const string First = "MenuStart";

        public static void Register()
        {
            Prefabs.Register();
            EngineHost.RegisterScene("MenuStart", MenuStartScene.Build);
            EngineHost.RegisterScene("IntroScene", IntroScene.Build);
            EngineHost.RegisterScene("SiegeMainScene", MainScene.Build);
            EngineHost.RegisterScene("Enviro", EnviroScene.Build);
            EngineHost.RegisterScene("SiegeEditor", EditorScene.Build);
        }
    }
}
