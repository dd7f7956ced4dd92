// The scene Enviro, the environment loaded beside the gameplay and the editor: its root objects, from the game's own classes.
// The sun (its light moves with the game clock) and the fog loop (the fog-of-war colour by day and by night).
using UnityEngine;

namespace Start
{
    public static class EnviroScene
    {
        public static void Build()
        {
            MainScene.AsSaved(() =>
            {
                GameObject sun = Make.Root("Sun", typeof(Light));
                SunMovement movement = sun.AddComponent<SunMovement>();
                movement.Sun = sun.transform;
                movement.SunLight = sun.GetComponent<Light>();

                FogLoop fog = Make.Root<FogLoop>("FogLoop");
                fog.StartNightHour = 22;
                fog.StartNightLerpTime = 30f;
                fog.NightSaturation = 1f;
                fog.NightFowColor = new Color(0.05f, 0.07f, 0.12f, 1f);
                fog.StartDayHour = 6;
                fog.StartDayLerpTime = 30f;
                fog.DaySaturation = 0.5f;
                fog.DayFowColor = new Color(0.4f, 0.4f, 0.4f, 1f);
            });
        }
    }
}
