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
            EngineHost.RegisterScene("MenuStart", MenuStart);
            EngineHost.RegisterScene("IntroScene", IntroScene);
            EngineHost.RegisterScene("SiegeMainScene", SiegeMainScene);
            EngineHost.RegisterScene("Enviro", Enviro);
            EngineHost.RegisterScene("SiegeEditor", SiegeEditor);
        }

        static void MenuStart() { }

        static void IntroScene() { }

        static void SiegeMainScene() { }

        static void Enviro() { }

        static void SiegeEditor() { }
    }
}
