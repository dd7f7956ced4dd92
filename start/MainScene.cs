// The scene SiegeMainScene, the gameplay: its root objects, from the game's own classes.
using UnityEngine;

namespace Start
{
    public static class MainScene
    {
        public static void Build()
        {
        }
    }
}
