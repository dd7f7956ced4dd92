// The scene Enviro, the environment loaded beside the gameplay and the editor: its root objects, from the game's own classes.
using UnityEngine;

namespace Start
{
    public static class EnviroScene
    {
        public static void Build()
        {
        }
    }
}
