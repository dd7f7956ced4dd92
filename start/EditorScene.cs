// The scene SiegeEditor, the scenario editor: its root objects, from the game's own classes.
using UnityEngine;

namespace Start
{
    public static class EditorScene
    {
        public static void Build()
        {
        }
    }
}
