// The prefabs that the game loads from Resources by path (the engine's asset folders): each is built
// from the game's own classes when first loaded.
using UnityEngine;

namespace Start
{
    public static class Prefabs
    {
        public static void Register()
        {
            MenuPrefabs.Register();
            GamePrefabs.Register();
            EditorPrefabs.Register();
        }
    }
}
