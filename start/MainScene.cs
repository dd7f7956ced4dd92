// The scene SiegeMainScene, the gameplay: its root objects, from the game's own classes. Areas:
// MainScene.Managers.cs (the game systems), MainScene.Ui.cs (the canvas, HUD and windows),
// MainScene.SceneData.cs and MainScene.Wiring.cs (what the engine's editor saves with a scene).
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace Start
{
    public static partial class MainScene
    {
        public static void Build()
        {
            AsSaved(BuildObjects);
        }

        static void BuildObjects()
        {
            s_Placed.Clear();
            Place(Make.Root<LoadBalancer>("LoadBalancer")).gameObject.tag = "LoadBalancer";
            Terrain();
            Camera();
            Managers();
            Ui();
            foreach (Component c in s_Placed.Values.ToArray()) Wire(c);
            Place(Make.Root<LoadingManager>("LoadingManager"));
        }

        /// <summary>The ground: the terrain (its data is the asset Resources "Terrain_Main" holds), tagged MainTerrain.</summary>
        static void Terrain()
        {
            TerrainData data = Resources.Load<Terrain>("Terrain_Main").terrainData;
            GameObject go = Make.Root("MainTerrain", typeof(UnityEngine.Terrain), typeof(TerrainCollider));
            go.tag = "MainTerrain";
            go.transform.position = new Vector3(-2000f, 0f, -2000f);
            go.GetComponent<Terrain>().terrainData = data;
            go.GetComponent<TerrainCollider>().terrainData = data;
        }

        static void Camera()
        {
            GameObject go = Make.Root("MainCamera", typeof(UnityEngine.Camera), typeof(PostProcessingBehaviour), typeof(AudioListener));
            go.tag = "MainCamera";
            Place(go.GetComponent<UnityEngine.Camera>());
            Place(go.GetComponent<AudioListener>());
            CameraSystem cs = Place(Make.Root<CameraSystem>("CameraSystem"));
            cs.Camera = go.GetComponent<UnityEngine.Camera>();
            cs.AudioListener = go.GetComponent<AudioListener>();
        }
    }
}
