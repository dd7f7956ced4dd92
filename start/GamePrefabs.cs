// Prefabs loaded from Resources by path: the gameplay's prefabs (buildings, piles, characters, enemies, the terrain ...).
using UnityEngine;

namespace Start
{
    public static class GamePrefabs
    {
        public static void Register()
        {
        }
    }
}
