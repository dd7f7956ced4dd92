// The scene Enviro, the environment loaded beside the gameplay and the scenario editor: the world's art (terrain
// details, houses, rocks), which nothing here draws, so the scene holds no objects. The sun and the fog loop run on the
// game clock, game modes and load balancer of the gameplay, so they are in SiegeMainScene (MainScene.Night.cs).
namespace Start
{
    public static class EnviroScene
    {
        public static void Build()
        {
        }
    }
}
