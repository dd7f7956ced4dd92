// Prefabs of the gameplay for building: the bodies of the building models, the construction site's sound and its
// button panel over the world (InteractiveObjectsDB.json names these by their paths).
using UnityEngine;

namespace Start
{
    public static partial class GamePrefabs
    {
        /// <summary>A building's extent on the ground and its height.</summary>
        static readonly Vector3 BuildingSize = new Vector3(4f, 3f, 4f);

        static void RegisterBuilding()
        {
            Register("Audio/TemplateObjectAudioSource", () => MainScene.Prefab("TemplateObjectAudioSource", go => go.AddComponent<AudioSource>()));
            Register("Audio/TemplateFireplaceBuildingAudioSource", () => MainScene.Prefab("TemplateFireplaceBuildingAudioSource", go => go.AddComponent<AudioSource>()));
            Register("GUI/UiTemplateBuildingPrefab", () => MainScene.UiPrefab<TemplateBuildingUI>("UiTemplateBuildingPrefab").gameObject);
        }

        /// <summary>
        /// The model's solid body (tagged Building, as what a projectile hits; on the default layer, which a building being
        /// placed must not overlap) and the footprint that the placing check tests, both the building's extent.
        /// </summary>
        static void BuildingBody(GameObject model, BoxCollider footprint)
        {
            BoxCollider body = Make.Child(model.transform, "Body", typeof(BoxCollider)).GetComponent<BoxCollider>();
            body.gameObject.tag = TagNames.Building;
            body.center = footprint.center = new Vector3(0f, BuildingSize.y / 2f, 0f);
            body.size = footprint.size = BuildingSize;
        }
    }
}
