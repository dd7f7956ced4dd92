// The scene SiegeMainScene: the night and the world's light. The guards' manager and weapons, the sun and the fog loop
// (they run on the game clock, so they live here rather than in Enviro, which the scenario editor loads too), and the
// parchment map (UiMap) with its marks, districts and the buttons that zoom and turn it.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>
        /// The guards' manager (their distances to the scavenger, ticked while a scavenge lasts, so it is in the scene
        /// before the first scavenge starts), the weapons the guards draw (in the equipment cache), the sun and fog, the map.
        /// </summary>
        static void Night()
        {
            Describe();
            Manager<AiManager>();
            Object.FindObjectOfType<EquipmentCache>().Prefabs.AddRange(GamePrefabs.GuardWeapons());
            Sky();
            Map(Object.FindObjectOfType<UiMap>());
            ScavengeHud();
        }

        /// <summary>
        /// The scavenge's HUD on the main canvas: the button that sends the scavenger back to the nearest scavenge point
        /// (with its glow while on the way; shown only during a scavenge) and the alert level of the district the
        /// scavenger walks in.
        /// </summary>
        static void ScavengeHud()
        {
            Transform canvas = UiManager.Instance.transform;
            ScavengeManager scavenge = Object.FindObjectOfType<ScavengeManager>();
            Object.DestroyImmediate(scavenge.ScavengeBackButton.gameObject);
            Object.DestroyImmediate(scavenge.ScavengeButtonGlow);
            scavenge.ScavengeBackButton = Make.Button(canvas, "ScavengeBackButton", null);
            scavenge.ScavengeButtonGlow = Make.Child(scavenge.ScavengeBackButton.transform, "Glow");
            scavenge.ScavengeButtonGlow.SetActive(false);
            scavenge.ScavengeBackButton.gameObject.SetActive(false);
            Object.FindObjectOfType<AlertManager>().UiAlertLevel.transform.SetParent(canvas, false);
        }

        static bool s_Described;

        /// <summary>
        /// What a show line tells of the sky and the fog of war (the game never reads it): the sun's height in degrees and
        /// its light; the weather and the day's light; the fog of war's colour and how many of its cells the viewers see.
        /// </summary>
        static void Describe()
        {
            if (s_Described) return;
            s_Described = true;
            UnityEngine.EventSystems.UiDevice.AddDescriber<SunMovement>(s => "sun " + Mathf.RoundToInt(Mathf.Asin(Mathf.Clamp(-s.Sun.forward.y, -1f, 1f)) * Mathf.Rad2Deg)
                + " degrees above the horizon, light " + (s.SunLight.enabled ? "on" : "off"));
            UnityEngine.EventSystems.UiDevice.AddDescriber<TimeController>(t => "weather " + StaticTagFinder.WeatherManager.CurrentWeather + ", daylight " + t.SunLight.intensity.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
            UnityEngine.EventSystems.UiDevice.AddDescriber<FowManager>(f =>
            {
                int seen = 0;
                byte[] mask = f.MainGrid.MaskColors1D;
                for (int i = 0; i < mask.Length; i += 4) if (mask[i] >= 127 || mask[i + 1] >= 127) seen++;
                return "fog of war colour " + f.FowColor + ", " + seen + " of " + mask.Length / 4 + " cells seen";
            });
        }

        /// <summary>
        /// The sky: the sun (SunMovement turns it with the clock and switches its light on from 5 to 19), the day's light
        /// that the time controller sets (full, two thirds under clouds and rain; its time-of-day animation, art that is not
        /// here, would shade it through the day), and the fog loop, which shifts the fog of war's colour to the night's at
        /// 22:00 and back to the day's at 6:00.
        /// </summary>
        static void Sky()
        {
            GameObject sun = Make.Root("Sun", typeof(Light));
            SunMovement movement = sun.AddComponent<SunMovement>();
            movement.Sun = sun.transform;
            movement.SunLight = sun.GetComponent<Light>();
            TimeController time = Object.FindObjectOfType<TimeController>();
            time.SunLightIntensity = 1f;
            time.CloudyWeatherSunLightIntensity = 0.5f;
            time.SunLightColor = Color.white;

            FogLoop fog = Make.Root<FogLoop>("FogLoop");
            fog.StartNightHour = 22;
            fog.StartNightLerpTime = 30f;
            fog.NightSaturation = 1f;
            fog.NightFowColor = new Color(0.05f, 0.07f, 0.12f, 1f);
            fog.StartDayHour = 6;
            fog.StartDayLerpTime = 30f;
            fog.DaySaturation = 0.5f;
            fog.DayFowColor = new Color(0.4f, 0.4f, 0.4f, 1f);
        }

        /// <summary>
        /// The map window as its prefab lays it out: the holder that opening shows with its mask and the image holder (the
        /// night-choices window borrows it), the part that turns with the camera, and the parchment itself with the
        /// districts, the three layers of marks and the click catcher (a double click zooms). The close, zoom and
        /// compass-rose buttons call their handlers; the HUD's map buttons show only during a scavenge. The marks'
        /// prefabs: an icon on a background with its tooltip, the scavenge points' marks click to select, the player's
        /// mark has its arrow.
        /// </summary>
        static void Map(UiMap map)
        {
            map.MapHolder.SetActive(false);
            map.MaskRect.SetParent(map.MapHolder.transform, false);
            map.MapImageHolder.SetParent(map.MapHolder.transform, false);
            map.MapImageRotationRect.SetParent(map.MapImageHolder, false);
            map.MapImageRect.SetParent(map.MapImageRotationRect, false);
            map.Map.transform.SetParent(map.MapImageRect, false);
            map.MapDistrictsController.transform.SetParent(map.MapImageRect, false);
            foreach (Transform layer in new[] { map.Layer0, map.Layer1, map.Layer2 }) layer.SetParent(map.MapImageRect, false);
            map.AllLayers = new[] { map.Layer0, map.Layer1, map.Layer2 };
            map.ClickRaycastRect.SetParent(map.MapImageRect, false);
            map.ClickRaycastRect.gameObject.AddComponent<Image>();
            map.ClickRaycastRect.gameObject.AddComponent<DoubleClickDetector>().OnDoubleClick.AddListener(map.PointerDoubleClick);
            foreach (Button b in new[] { map.CloseButton, map.ZoomButton, map.CompassRoseButton }) b.transform.SetParent(map.MapHolder.transform, false);
            map.CloseButton.onClick.AddListener(map.CloseWindowClick);
            map.CompassRoseButton.onClick.AddListener(map.OrientantionRoseClick);
            map.UiMapButton.gameObject.SetActive(false);
            map.UiSecondMapButton.gameObject.SetActive(false);
            map.MapHolder.AddComponent<MapMarksNamed>();

            MapDistrictsController districts = map.MapDistrictsController;
            districts.DefaultColor = new Color(1f, 1f, 1f, 0.2f);
            districts.HighlightedColor = new Color(1f, 0.9f, 0.6f, 0.5f);
            districts.TextColor = Color.black;
            districts.DistrictAlphaThreshold = 0.1f;
            foreach (District d in new[] { District.Castle, District.Marketplace })
            {
                UiMapDistrict district = Make.Child(districts.transform, d.ToString(), typeof(Image)).AddComponent<UiMapDistrict>();
                district.Image = district.GetComponent<Image>();
                district.DistrictName = Make.Child(district.transform, "DistrictName").AddComponent<TMPro.TextMeshProUGUI>();
                district.District = d;
                districts.UiMapDistricts.Add(district);
            }

            map.UiMapMarkPrefab = MapMark<UiMapMark>("UiMapMark");
            map.UiScavengeMapMarkPrefab = MapMark<UiScavengeMapMark>("UiScavengeMapMark");
            map.UiPlayerMapMarkPrefab = MapMark<UiPlayerMapMark>("UiPlayerMapMark");
        }

        static T MapMark<T>(string name) where T : UiMapMark
        {
            return Make.UiPrefab(name, go =>
            {
                T mark = go.AddComponent<T>();
                mark.RectTransform = (RectTransform)go.transform;
                mark.BackgroundImage = Make.Child(go.transform, "Background").AddComponent<Image>();
                mark.IconImage = Make.Child(go.transform, "Icon").AddComponent<Image>();
                mark.UiTextTooltip = go.AddComponent<UiTextTooltip>();
                var scavenge = mark as UiScavengeMapMark;
                if (scavenge != null)
                {
                    scavenge.Highlight = Make.Child(go.transform, "Highlight");
                    Button button = go.AddComponent<Button>();
                    button.targetGraphic = mark.BackgroundImage;
                    PersistentCall.Add(button, "onClick", scavenge, "SelectClick");
                }
                var player = mark as UiPlayerMapMark;
                if (player != null) player.ArrowPivot = (RectTransform)Make.Child(go.transform, "ArrowPivot").transform;
                FillSerializedDefaults(go, true);
            }).GetComponent<T>();
        }

        /// <summary>
        /// Names the map's marks after what they mark, the scavenge points with their number ("ScavengeSpawner2"), the
        /// player's mark "Player", so that a typed line can point at one (on the map and in the night-choices window,
        /// which borrows the map's image holder), and tells a show line what the player sees of the map: the parchment
        /// (the layer's map), its width (zoomed in or out), its turn and the marks shown with their places on it. The
        /// game never reads these names.
        /// </summary>
        public sealed class MapMarksNamed : MonoBehaviour
        {
            static MapMarksNamed()
            {
                UnityEngine.EventSystems.UiDevice.AddDescriber<MapMarksNamed>(m => m.Describe());
            }

            string Describe()
            {
                UiMap map = UiManager.Instance.UiMap;
                var marks = new System.Collections.Generic.List<string>();
                foreach (UiMapMark mark in GetComponentsInChildren<UiMapMark>())
                    marks.Add(mark.name + " at (" + Mathf.RoundToInt(mark.RectTransform.anchoredPosition.x) + ", " + Mathf.RoundToInt(mark.RectTransform.anchoredPosition.y) + ")");
                return "parchment " + (map.Map.sprite != null ? map.Map.sprite.name : "none") + ", " + Mathf.RoundToInt(map.MapImageRect.sizeDelta.x)
                    + " wide, turned " + Mathf.RoundToInt(map.MapImageRotationRect.localEulerAngles.z)
                    + "; marks: " + string.Join(", ", marks);
            }

            void LateUpdate()
            {
                foreach (UiMapMark mark in GetComponentsInChildren<UiMapMark>(true))
                {
                    var target = mark.MapMarkObject as InteractiveObjectBase;
                    string name = mark is UiPlayerMapMark ? "Player"
                        : target == null ? mark.name
                        : target.name.Replace("(Clone)", "") + (target is ScavengeSpawner && target.InteractiveData != null ? target.InteractiveData.ObjectID.ToString() : "");
                    if (mark.name != name) mark.name = name;
                }
            }
        }
    }
}
