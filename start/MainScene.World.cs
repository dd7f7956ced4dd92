// The scene SiegeMainScene: the world around the game systems. The base game's places (src/Resources/BaseGame)
// lie around the origin: the castle within 60 units of it, the town's streets from 80 to 220 units east. The ground
// lies at the height the game's code takes for it (GroundHeight).
using UnityEngine;
using UnityEngine.PostProcessing;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>The castle's extent, centred on the origin; it reaches over the point 60 units above the ground where the enemy trebuchets take their aim.</summary>
        public static readonly Vector3 CastleSize = new Vector3(120f, 160f, 120f);

        /// <summary>The ground's height: the enemy trebuchets' stones end their fall at 500, their stone piles and corpses lie at 500.</summary>
        public const float GroundHeight = 500f;

        const int TerrainLayer = 14;
        const int ClickOnPeopleLayer = 25;

        /// <summary>
        /// The ground: the terrain (its data is the asset Resources "Terrain_Main" holds), tagged MainTerrain, with the
        /// flat collider that the mouse's ray meets.
        /// </summary>
        static void Terrain()
        {
            TerrainData data = Resources.Load<Terrain>("Terrain_Main").terrainData;
            GameObject go = Make.Root("MainTerrain", typeof(UnityEngine.Terrain), typeof(TerrainCollider));
            go.tag = "MainTerrain";
            go.layer = TerrainLayer;
            go.transform.position = new Vector3(-data.size.x / 2f, GroundHeight, -data.size.z / 2f);
            go.GetComponent<Terrain>().terrainData = data;
            go.GetComponent<TerrainCollider>().terrainData = data;
            GameObject ground = Make.Child(go.transform, "Ground");
            ground.tag = "MainTerrain";
            ground.layer = TerrainLayer;
            BoxCollider box = ground.AddComponent<BoxCollider>();
            box.center = new Vector3(data.size.x / 2f, -0.5f, data.size.z / 2f);
            box.size = new Vector3(data.size.x, 1f, data.size.z);
        }

        /// <summary>The camera rig: the move holder over the castle, turned by the rotate holder, the zoom holder at the
        /// camera's distance; the camera (tagged MainCamera) follows the zoom holder and looks at the move holder.</summary>
        static void Camera()
        {
            GameObject go = Make.Root("MainCamera", typeof(UnityEngine.Camera), typeof(PostProcessingBehaviour), typeof(AudioListener));
            go.tag = "MainCamera";
            go.GetComponent<PostProcessingBehaviour>().profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            go.transform.position = new Vector3(0f, GroundHeight + 200f, -200f);
            go.transform.LookAt(Vector3.up * GroundHeight);
            Place(go.GetComponent<UnityEngine.Camera>());
            Place(go.GetComponent<AudioListener>());
            CameraSystem cs = Place(Make.Root<CameraSystem>("CameraSystem"));
            cs.Camera = go.GetComponent<UnityEngine.Camera>();
            cs.AudioListener = go.GetComponent<AudioListener>();
            cs.WeatherAudioSource = go.AddComponent<AudioSource>();
            cs.CameraMoveHolder = Make.Child(cs.transform, "CameraMoveHolder").transform;
            cs.CameraMoveHolder.position = Vector3.up * GroundHeight;
            cs.CameraRotateHolder = Make.Child(cs.CameraMoveHolder, "CameraRotateHolder").transform;
            cs.CameraZoomHolder = Make.Child(cs.CameraRotateHolder, "CameraZoomHolder").transform;
            cs.CameraZoomHolder.localPosition = new Vector3(0f, 200f, -200f);
            cs.MinX = -150f;
            cs.MaxX = 250f;
            cs.MinZ = -150f;
            cs.MaxZ = 150f;
        }

        /// <summary>
        /// The castle's extent (CastleCollider: who is inside) and the district map (SplatMapManager: the district
        /// under a point, by the colour of its map pixel): the castle, and the marketplace east of it.
        /// </summary>
        static void Castle()
        {
            CastleCollider castle = Object.FindObjectOfType<CastleCollider>();
            castle.BoxCollider = castle.gameObject.AddComponent<BoxCollider>();
            castle.BoxCollider.size = CastleSize;
            castle.BoxCollider.center = Vector3.up * GroundHeight;
            castle.BoxCollider.isTrigger = true;
            // The ground the enemy trebuchets aim at; their aim passes through it (layer Ignore Raycast).
            GameObject hitArea = Make.Child(castle.transform, "TrebuchetHitArea");
            hitArea.layer = 2;
            castle.BoxColliderForTrebucheHit = hitArea.AddComponent<BoxCollider>();
            castle.BoxColliderForTrebucheHit.size = new Vector3(CastleSize.x, 1f, CastleSize.z);
            castle.BoxColliderForTrebucheHit.center = Vector3.up * GroundHeight;
            castle.BoxColliderForTrebucheHit.isTrigger = true;

            BuildDistricts(Object.FindObjectOfType<SplatMapManager>());
        }

        /// <summary>The east and west ends of the marketplace, east of the castle.</summary>
        internal const float MarketFrom = 80f, MarketTo = 220f;

        /// <summary>The district map: the castle around the origin, the marketplace east of it.</summary>
        internal static void BuildDistricts(SplatMapManager splat)
        {
            Color castleColour = new Color(1f, 0f, 0f, 1f), marketColour = new Color(0f, 1f, 0f, 1f);
            splat.SplatMapColorsData = new System.Collections.Generic.List<SplatMapColorData>
            {
                new SplatMapColorData { Color = castleColour, District = District.Castle },
                new SplatMapColorData { Color = marketColour, District = District.Marketplace },
            };
            const int size = 704;
            var map = new Texture2D(size, size) { name = "SplatMap" };
            var pixels = new Color[size * size];
            for (int x = 0; x < size; x++)
            {
                float worldX = OtherConstants.MapWorldBordersX.x + (OtherConstants.MapWorldBordersX.y - OtherConstants.MapWorldBordersX.x) * (x + 0.5f) / size;
                Color c = Mathf.Abs(worldX) <= CastleSize.x / 2f ? castleColour : worldX >= MarketFrom && worldX <= MarketTo ? marketColour : Color.clear;
                for (int y = 0; y < size; y++) pixels[y * size + x] = c;
            }
            map.SetPixels(pixels);
            splat.SplatMapTexture = map;
        }
    }
}
