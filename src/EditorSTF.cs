/*
 * Static lookup point for editor-wide components and data, each found on first access and then
 * cached in a private static field. Most scene components come from Object.FindObjectOfType, the
 * camera from Camera.main and the interactive objects database from Resources. ModData and
 * _UiBastionEditor are read from other cached lookups, so using them triggers those lookups first.
 * Nullreferences drops every cache, so the next access searches again.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using RuntimeGizmos;

public static class EditorSTF
{
    private static SiegeEditorMainController _siegeEditorMainController;
    private static Camera _camera;
    private static UiEditorManager _uiEditorManager;
    private static ModData _modData;
    private static IODatabase _ioDatabase;
    private static EditorItemsController _editorItemsController;
    private static WaypointsEditorController _waypointsEditorController;
    private static SiegeEditorOptions _siegeEditorOptions;
    private static ObjectSelector _objectSelector;
    private static DeleteObjectsController _deleteObjectsController;
    private static EnemyEditorController _enemyEditorController;
    private static PropertiesPanelController _propertiesPanelController;
    private static SelectionBox _selectionBox;
    private static CursorEditorController _cursorEditorController;
    private static EditorCameraGizmoController _editorCameraGizmoController;
    private static TransformGizmo _transformGizmo;
    private static NavmeshVisualisationController _navmeshVisualisationController;
    private static UiValueEditorGenerator _uiValueEditorGenerator;
    private static ScrollLockManager _scrollLockManager;
    private static MouseHoveredSceneEditorPanelManager _mouseHoveredSceneEditorPanelManager;
    private static _UiBastionEditor _uiBastionEditor;
    private static NavmeshVisualisation _navmeshVisualisation;
    private static LayerEditorController _layerEditorController;

    /// <summary>
    /// The ?? operator tests plain reference null, not Unity's destroyed-object check, so a cached
    /// component destroyed with its scene is still returned until Nullreferences clears it. If
    /// FindObjectOfType finds nothing, null is stored and the search repeats on every access.
    /// </summary>
    public static SiegeEditorMainController MainController => _siegeEditorMainController ?? (_siegeEditorMainController = Object.FindObjectOfType<SiegeEditorMainController>());
    /// <summary>
    /// Camera.main is read once; a later change of main camera is not seen until the cache is
    /// cleared.
    /// </summary>
    public static Camera Camera => _camera ?? (_camera = Camera.main);
    public static UiEditorManager UiEditorManager => _uiEditorManager ?? (_uiEditorManager = Object.FindObjectOfType<UiEditorManager>());
    /// <summary>
    /// Taken from MainController.EditedData on first use, so a later replacement of EditedData is
    /// not seen until the cache is cleared.
    /// </summary>
    public static ModData ModData => _modData ?? (_modData = MainController.EditedData);
    /// <summary>
    /// Loaded by name from a Resources folder.
    /// </summary>
    public static IODatabase IODatabase => _ioDatabase ?? (_ioDatabase = Resources.Load<IODatabase>("InteractiveObjectsDB"));
    public static EditorItemsController EditorItemsController => _editorItemsController ?? (_editorItemsController = Object.FindObjectOfType<EditorItemsController>());
    public static WaypointsEditorController WaypointsEditorController => _waypointsEditorController ?? (_waypointsEditorController = Object.FindObjectOfType<WaypointsEditorController>());
    public static SiegeEditorOptions SiegeEditorOptions 
    {
        get
        {
            // Uses Unity's == null check. If the scene has no options object, a new GameObject
            // named Editor Options is created with the component, so callers get an instance even
            // when the scene has none.
            if (_siegeEditorOptions == null)
            {
                _siegeEditorOptions = Object.FindObjectOfType <SiegeEditorOptions>();
                if(_siegeEditorOptions == null)
                {
                    GameObject obj = new GameObject("Editor Options");
                    _siegeEditorOptions = obj.AddComponent<SiegeEditorOptions>();
                }
            }            

            return _siegeEditorOptions;
        }
    }
    public static ObjectSelector ObjectSelector => _objectSelector ?? (_objectSelector = Object.FindObjectOfType<ObjectSelector>());
    public static DeleteObjectsController DeleteObjectsController => _deleteObjectsController ?? (_deleteObjectsController = Object.FindObjectOfType<DeleteObjectsController>());
    /// <summary>
    /// Not cached: this is read through MainController on every access, so it follows any change
    /// there.
    /// </summary>
    public static EditorMoveBuildingController MoveBuildingController => MainController.ObjectsEditorController.MoveBuildingController;
    public static EnemyEditorController EnemyEditorController => _enemyEditorController ?? (_enemyEditorController = Object.FindObjectOfType<EnemyEditorController>());
    public static PropertiesPanelController PropertiesPanelController => _propertiesPanelController ?? (_propertiesPanelController = Object.FindObjectOfType<PropertiesPanelController>());
    public static SelectionBox SelectionBox => _selectionBox ?? (_selectionBox = Object.FindObjectOfType<SelectionBox>());
    public static CursorEditorController CursorEditorController => _cursorEditorController ?? (_cursorEditorController = Object.FindObjectOfType<CursorEditorController>());
    public static EditorCameraGizmoController EditorCameraGizmoController => _editorCameraGizmoController ?? (_editorCameraGizmoController = Object.FindObjectOfType<EditorCameraGizmoController>());
    public static TransformGizmo TransformGizmo => _transformGizmo ?? (_transformGizmo = Object.FindObjectOfType<TransformGizmo>());
    public static NavmeshVisualisationController NavmeshVisualisationController => _navmeshVisualisationController ?? (_navmeshVisualisationController = Object.FindObjectOfType<NavmeshVisualisationController>());
    public static UiValueEditorGenerator UiValueEditorGenerator => _uiValueEditorGenerator ?? (_uiValueEditorGenerator = Object.FindObjectOfType<UiValueEditorGenerator>());
    public static ScrollLockManager ScrollLockManager => _scrollLockManager ?? (_scrollLockManager = Object.FindObjectOfType<ScrollLockManager>());
    public static MouseHoveredSceneEditorPanelManager MouseHoveredSceneEditorPanelManager => _mouseHoveredSceneEditorPanelManager ?? (_mouseHoveredSceneEditorPanelManager = Object.FindObjectOfType<MouseHoveredSceneEditorPanelManager>());
    /// <summary>
    /// Read from the UiEditorManager property, which runs that lookup first if needed.
    /// </summary>
    public static _UiBastionEditor _UiBastionEditor => _uiBastionEditor ?? (_uiBastionEditor = UiEditorManager._UiBastionEditor);
    public static NavmeshVisualisation NavmeshVisualisation => _navmeshVisualisation ?? (_navmeshVisualisation = Object.FindObjectOfType<NavmeshVisualisation>());
    public static LayerEditorController LayerEditorController => _layerEditorController ?? (_layerEditorController = Object.FindObjectOfType<LayerEditorController>());

    /// <summary>
    /// Clears every cached field and also CastleObjectsController.Instance, so each property
    /// searches afresh on its next access.
    /// </summary>
    public static void Nullreferences()
    {
        CastleObjectsController.Instance = null;
        _siegeEditorMainController = null;
        _camera = null;
        _uiEditorManager = null;
        _modData = null;
        _ioDatabase = null;
        _editorItemsController = null;
        _waypointsEditorController = null;
        _siegeEditorOptions = null;
        _objectSelector = null;
        _deleteObjectsController = null;
        _enemyEditorController = null;
        _propertiesPanelController = null;
        _selectionBox = null;
        _cursorEditorController = null;
        _transformGizmo = null;
        _editorCameraGizmoController = null;
        _navmeshVisualisationController = null;
        _uiValueEditorGenerator = null;
        _scrollLockManager = null;
        _mouseHoveredSceneEditorPanelManager = null;
        _uiBastionEditor = null;
        _navmeshVisualisation = null;
        _layerEditorController = null;
    }
}
