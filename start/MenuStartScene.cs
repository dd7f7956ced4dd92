// The scene MenuStart, the main menu: its root objects, from the game's own classes.
using UnityEngine;

namespace Start
{
    public static class MenuStartScene
    {
        public static void Build()
        {
        }
    }
}
