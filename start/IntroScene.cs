// The scene IntroScene, the trailer and the intro story: its root objects, from the game's own classes.
using UnityEngine;

namespace Start
{
    public static class IntroScene
    {
        public static void Build()
        {
        }
    }
}
