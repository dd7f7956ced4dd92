// The scene SiegeEditor, the scenario editor: its root objects, from the game's own classes. The
// controllers, the camera and the ground (Ground, Ground/Castle, Ground/Marketplace: a click there sets down
// the object being placed) are here; the canvas and its windows are in EditorScene.<Area>.cs.
using RuntimeGizmos;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.PostProcessing;
using UnityEngine.UI.Extensions;

namespace Start
{
    public static partial class EditorScene
    {
        /// <summary>Builds the scene as the engine's editor saved it: every serialized list and plain serializable object present, empty where nothing was set.</summary>
        public static void Build()
        {
            MainScene.AsSaved(BuildObjects);
        }

        static void BuildObjects()
        {
            // Runs before BuildControllers reads EditorPrefabs fields such as PileEditorButton,
            // Line, Path and ValueEdits, so every one of those is read after the clear.
            EditorPrefabs.Clear();
            BuildGround();
            // The camera is built before the controllers because the camera-gizmo controller is
            // handed the EditorFreeCamera on it, and the canvas comes last because it is given the
            // main controller that BuildControllers returns.
            Camera camera = BuildCamera();
            SiegeEditorMainController main = BuildControllers(camera);
            BuildCanvas(main);
        }

        /// <summary>
        /// The ground the placed objects stand on, on the terrain layer that the ray of a moved object meets: the terrain's
        /// extent, and over it the castle (Ground/Castle) and the marketplace (Ground/Marketplace), where a click puts a
        /// moved object at the district's centre.
        /// </summary>
        static void BuildGround()
        {
            // Only the terrain's x and z extent are used; the height comes from
            // MainScene.GroundHeight. If the "Terrain_Main" resource is missing, Resources.Load
            // returns null and reading terrainData throws.
            Vector3 size = Resources.Load<Terrain>("Terrain_Main").terrainData.size;
            GameObject ground = Make.Root("Ground");
            GroundPatch(ground, Vector3.up * MainScene.GroundHeight, size.x, size.z);
            GroundPatch(Make.Child(ground.transform, "Castle"), Vector3.up * MainScene.GroundHeight, MainScene.CastleSize.x, MainScene.CastleSize.z);
            // The marketplace patch is centred halfway between MarketFrom and MarketTo at z 0 and
            // spans their distance, with the castle's depth; for example, from 100 to 140 gives a
            // centre x of 120 and a width of 40.
            GroundPatch(Make.Child(ground.transform, "Marketplace"), new Vector3(MainScene.MarketFrom + (MainScene.MarketTo - MainScene.MarketFrom) / 2f, MainScene.GroundHeight, 0f), MainScene.MarketTo - MainScene.MarketFrom, MainScene.CastleSize.z);
        }

        static void GroundPatch(GameObject go, Vector3 centre, float width, float depth)
        {
            go.layer = 14;
            go.transform.position = centre;
            BoxCollider box = go.AddComponent<BoxCollider>();
            // A one-unit-thick box lowered by half its height puts its top face exactly at the
            // patch's position. At GroundHeight 0, the box runs from -1 to 0, so a ray from above
            // meets it at the ground height.
            box.center = new Vector3(0f, -0.5f, 0f);
            box.size = new Vector3(width, 1f, depth);
        }

        /// <summary>The editor's camera: tagged MainCamera, with the post-processing profile OpenMod turns depth of field off in, and the free-look script.</summary>
        static Camera BuildCamera()
        {
            GameObject go = Make.Root("Main Camera", typeof(Camera), typeof(PostProcessingBehaviour), typeof(EditorFreeCamera));
            go.tag = "MainCamera";
            // Sixty units up and sixty back with a 45° pitch, the camera's forward ray falls 60
            // while it moves 60 forward, so it meets the ground at the origin, where the castle
            // patch is centred.
            go.transform.position = new Vector3(0f, MainScene.GroundHeight + 60f, -60f);
            go.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
            // CreateInstance makes a profile with default settings in memory rather than loading
            // one from an asset.
            go.GetComponent<PostProcessingBehaviour>().profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            return go.GetComponent<Camera>();
        }

        static SiegeEditorMainController BuildControllers(Camera camera)
        {
            GameObject root = Make.Root("EditorControllers");
            Transform t = root.transform;

            var main = Make.Child<SiegeEditorMainController>(t, "MainController");
            main.BuildingPrefabs = new System.Collections.Generic.List<Building>();
            main.SiegeDemoChecker = Make.Child<SiegeEditorDemoChecker>(t, "DemoChecker");
            main.SiegeDemoChecker.GameObjectsToActivate = new GameObject[0];

            var objects = Make.Child<ObjectsEditorController>(t, "ObjectsEditorController");
            // The move-building controller is its own child object; the same instance is handed to
            // the object selector below, so both work on one mover.
            objects.MoveBuildingController = Make.Child<EditorMoveBuildingController>(t, "MoveBuildingController");
            objects.MoveBuildingController.MoveUpDownSpeed = 1f;
            objects.Triggers = new System.Collections.Generic.List<ExpeditionTrigger>();
            objects.UiDefaultEditorButton = EditorPrefabs.PileEditorButton;
            main.ObjectsEditorController = objects;

            // Connected and referenced objects share cyan (0, 1, 1), and blocked and pre-deleted
            // objects share red, so those pairs of states highlight alike.
            var selector = Make.Child<ObjectSelector>(t, "ObjectSelector");
            selector.ObjectsEditorController = objects;
            selector.EditorMoveBuildingController = objects.MoveBuildingController;
            selector.DefaultHighlightColor = Color.white;
            selector.SelectedHighlightColor = Color.green;
            selector.ConnectedHighlightColor = new Color(0f, 1f, 1f);
            selector.BlockedHighlightColor = Color.red;
            selector.PreDeletedHighlightColor = Color.red;
            selector.PreSelectedHighlightColor = Color.yellow;
            selector.PreRemovedHighlightColor = new Color(1f, 0f, 1f);
            selector.PreAddedHighlightColor = Color.blue;
            selector.ReferencedObjectHighlightColor = new Color(0f, 1f, 1f);

            var delete = Make.Child<DeleteObjectsController>(t, "DeleteObjectsController");
            delete.ObjectsController = objects;

            Make.Child<EditorItemsController>(t, "EditorItemsController").UiItemEditContextMenuPrefab = EditorPrefabs.ItemEditContextMenu;
            var waypoints = Make.Child<WaypointsEditorController>(t, "WaypointsEditorController");
            waypoints.WaypointPrefab = GamePrefabs.EnemyWaypoint();
            waypoints.SearchPointPrefab = GamePrefabs.EnemySearchpoint().gameObject;
            waypoints.UiLinePrefab = EditorPrefabs.Line;
            waypoints.UiPathPrefab = EditorPrefabs.Path;
            waypoints.SelectedWaypointMaterial = new Material((Shader)null) { name = "SelectedWaypoint" };
            waypoints.DefaultWaypointMaterial = new Material((Shader)null) { name = "DefaultWaypoint" };
            Make.Child<EnemyEditorController>(t, "EnemyEditorController").UiLinePrefab = EditorPrefabs.Line;
            Make.Child<PropertiesPanelController>(t, "PropertiesPanelController");
            Make.Child<CursorEditorController>(t, "CursorEditorController");
            // Cam1 is the EditorFreeCamera added in BuildCamera, which is why the camera is passed
            // into this method.
            Make.Child<EditorCameraGizmoController>(t, "CameraGizmoController").Cam1 = camera.GetComponent<EditorFreeCamera>();
            Make.Child<TransformGizmo>(t, "TransformGizmo");
            Make.Child<ScrollLockManager>(t, "ScrollLockManager");
            Make.Child<MouseHoveredSceneEditorPanelManager>(t, "MouseHoveredPanelManager");
            Make.Child<SiegeEditorOptions>(t, "EditorOptions");
            Make.Child<EditorHotkeysController>(t, "HotkeysController").HideUiHotkey = KeyCode.F12;
            Make.Child<SelectionBox>(t, "SelectionBox");
            var generator = Make.Child<UiValueEditorGenerator>(t, "ValueEditorGenerator");
            generator.EditPrefabs = EditorPrefabs.ValueEdits;
            generator.UiMultipleInputFieldEditorEditPrefab = EditorPrefabs.MultipleInputFieldEdit;

            var navmesh = Make.Child<NavmeshController>(t, "NavmeshController");
            navmesh.DynamicNavmesh = true;
            // The NavMeshSurface sits on the navmesh controller's own object, not on a separate
            // child.
            navmesh.NavMeshSurface = navmesh.gameObject.AddComponent<NavMeshSurface>();
            var navView = Make.Child<NavmeshVisualisationController>(t, "NavmeshVisualisationController");
            navView.NavmeshController = navmesh;
            // The visualisation cube is a child of the visualisation controller and starts
            // inactive.
            navView.VisualisationCube = Make.Child<MeshFilter>(navView.transform, "VisualisationCube");
            navView.VisualisationCube.gameObject.SetActive(false);
            Make.Child<NavmeshVisualisation>(t, "NavmeshVisualisation").Material = new Material((Shader)null) { name = "Navmesh" };

            // The gameplay's managers that the editor's objects use: the castle's objects, the districts
            // map, the equipment, and the characters (shown as previews).
            Make.Child<CastleObjectsController>(t, "CastleObjectsController");
            var splat = Make.Child<SplatMapManager>(t, "SplatMapManager");
            // The same splat-map manager is first wired and then passed to BuildDistricts, so the
            // districts are built on the wired instance.
            MainScene.Wire(splat, 1);
            MainScene.BuildDistricts(splat);
            var cache = Make.Child<EquipmentCache>(t, "EquipmentCache");
            cache.gameObject.tag = "Cache";
            cache.Prefabs = GamePrefabs.EquipmentCachePrefabs();
            Make.Child<CharactersRefManager>(t, "CharactersRefManager");
            var characters = Make.Child<CharactersManager>(t, "CharactersManager");
            // The character prefab is the Character component of GamePrefabs.Character(). Both
            // holders are the manager's own transform, so spawned characters and slots are
            // parented under it.
            characters.IsEditorMode = true;
            characters.CharacterPrefab = GamePrefabs.Character().GetComponent<Character>();
            characters.CharactersHolder = characters.transform;
            characters.SlotsHolder = characters.transform;

            var layers = Make.Child<LayerEditorController>(t, "LayerEditorController");
            layers.SelectedLayer = 1;
            // The main controller is returned for BuildCanvas, whose windows are attached to it.
            return main;
        }
    }
}
