// Prefabs loaded from Resources by path: the scenario editor's prefabs.
using UnityEngine;

namespace Start
{
    public static class EditorPrefabs
    {
        public static void Register()
        {
        }
    }
}
