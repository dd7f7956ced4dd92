/*
 * Runs the in-scene waypoint editor. Update reads input each frame and turns clicks into new
 * waypoints or search points, removals, or mode exits, while a template object follows the cursor
 * during the add modes. Each mode property sets its flag, syncs the camera's mouse block with
 * IsAnyEditionModeIsOn and raises a change event. Links are stored as next-waypoint ids in
 * waypoint data and as first-waypoint ids on enemies. RefreshConnectionLines rebuilds the line
 * visuals from that data and the selection lists: white for every link, then green and yellow for
 * chains around each selected waypoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class WaypointsEditorController : MonoBehaviour
{
    public EnemyWaypoint WaypointPrefab;
    public GameObject SearchPointPrefab;

    public UiLine UiLinePrefab;
    public UiPath UiPathPrefab;

    public Material SelectedWaypointMaterial;
    public Material DefaultWaypointMaterial;

    /// <summary>
    /// Holding LeftAlt while placing links the new waypoint from the last one and shows the
    /// template line. It also makes RefreshConnectionLines trace from the last added waypoint
    /// instead of each selected one.
    /// </summary>
    private KeyCode _templateConnectHotkey = KeyCode.LeftAlt;
    /// <summary>
    /// While this key is down, the waypoint line and path holders are shown.
    /// </summary>
    private KeyCode _previewLinesHotkey = KeyCode.F9;

    public event Action<bool> OnWaypointsAddModeChangedState;
    public event Action<bool> OnSearchPointsAddModeChangedState;
    public event Action<bool> OnWaypointsMoveToAddModeChangedState;
    public event Action<bool> OnWaypointsMoveFromAddModeChangedState;
    public event Action<bool> OnAssignedNPCModeChangedState;
    public event Action<bool> OnAssignedWaypointToNPCChangedState;

    /// <summary>
    /// Each flag backs one of the mode properties below. The setters, not the fields, keep the
    /// camera block and events in step, so writes should go through the properties.
    /// </summary>
    private bool _isEditWaypointsModeOn;
    private bool _isEditSearchPointsModeOn;
    private bool _isMoveToModeOn;
    private bool _isMoveFromModeOn;
    private bool _isAssignedNPCModeOn;
    private bool _isAssignedWaypointToNPCModeOn;

    /// <summary>
    /// _uiLines holds the connection and NPC-link lines rebuilt by RefreshConnectionLines.
    /// _uiEnemyLines holds only the enemy-to-first-waypoint lines of RefreshEnemyLines, so each
    /// list can be cleared without touching the other.
    /// </summary>
    private List<UiLine> _uiLines = new List<UiLine>();
    private List<UiLine> _uiEnemyLines = new List<UiLine>();

    /// <summary>
    /// Most recently placed waypoint. It anchors the template line and is the source of the link
    /// made when the connect hotkey is held.
    /// </summary>
    private WaypointSpeaker _lastAddedWaypoint;

    /// <summary>
    /// Created once on first use and reused afterwards; hiding moves it to the origin rather than
    /// destroying it.
    /// </summary>
    private WaypointSpeaker _templateWaypointSpeaker;
    private SearchPointSpeaker _templateSearchPointSpeaker;
    private UiLine _uiLineTemplateWaypoint;

    private bool _isTemplateInitialized;
    private bool _isTemplateSearchPointInitialized;

    /// <summary>
    /// Reset on each press and release of the connect hotkey. MoveTemplateWaypoint sets it after
    /// showing or hiding the template line, so that work and the redraw run once per key change
    /// rather than every frame.
    /// </summary>
    private bool _templateShowRefreshed;

    /// <summary>
    /// Current selections. Index 0 of the waypoint list is the target of the connect and
    /// enemy-assignment calls, and while adding waypoints the list holds only the template.
    /// </summary>
    private List<WaypointSpeaker> _selectedWaypointSpeakers = new List<WaypointSpeaker>();
    private List<EnemyObjectSpeaker> _selectedEnemySpeakers = new List<EnemyObjectSpeaker>();
    private List<SearchPointSpeaker> _selectedSearchPointSpeakers = new List<SearchPointSpeaker>();

    private List<UiPath> _uiPaths = new List<UiPath>();

    /// <summary>
    /// Working copy of all waypoint speakers for the backward search; RefreshConnectionLines
    /// recreates it for each selected speaker.
    /// </summary>
    private List<WaypointSpeaker> _allSpeakers;
    /// <summary>
    /// Speakers still eligible as search targets. Searches remove entries as they visit them, which
    /// keeps a speaker from being expanded again within the same pass.
    /// </summary>
    private List<WaypointSpeaker> _endSpeakersToSearch = new List<WaypointSpeaker>();

    private List<EnemyObjectSpeaker> _enemySpeakers;

    private Color _connectedNPCColor = new Color(1f, 0f, 147f);

    /// <summary>
    /// Turning this on also turns search-point mode off. The nested setter receives false, so it
    /// does not switch this mode back off.
    /// </summary>
    public bool IsAddWaypointsModeOn
    {
        get => _isEditWaypointsModeOn;
        set
        {
            Debug.Log("_isEditWaypointsModeOn: " + value);
            // Runs before the field changes, so the template is created and selected (or hidden)
            // before listeners hear of the new state.
            InitTemplateOnMouse(value);
            _isEditWaypointsModeOn = value;

            // Called after the field is set so IsAnyEditionModeIsOn sees the new value.
            SetIsCameraMovingBlocker();

            if (value && IsAddSearchPointsModeOn)
                IsAddSearchPointsModeOn = false;

            if (OnWaypointsAddModeChangedState != null)
                OnWaypointsAddModeChangedState(_isEditWaypointsModeOn);
        }
    }
    public bool IsAddSearchPointsModeOn
    {
        get => _isEditSearchPointsModeOn;
        set
        {
            Debug.Log("_isEditSearchPointsModeOn: " + value);
            // Same order as the waypoint setter: template first, then the flag, the camera block
            // and mutual exclusion with waypoint mode.
            InitSearchPointTemplateOnMouse(value);
            _isEditSearchPointsModeOn = value;

            SetIsCameraMovingBlocker();

            if (value && IsAddWaypointsModeOn)
                IsAddWaypointsModeOn = false;

            if (OnSearchPointsAddModeChangedState != null)
                OnSearchPointsAddModeChangedState(_isEditSearchPointsModeOn);
        }
    }

    public bool IsWaypointMoveToModeOn
    {
        get => _isMoveToModeOn;
        set
        {
            Debug.Log("_isMoveToModeOn: " + value);
            _isMoveToModeOn = value;

            SetIsCameraMovingBlocker();
            if (OnWaypointsMoveFromAddModeChangedState != null)
                OnWaypointsMoveFromAddModeChangedState(_isMoveToModeOn);
        }
    }

    public bool IsWaypointMoveFromModeOn
    {
        get => _isMoveFromModeOn;
        set
        {
            Debug.Log("_isMoveFromModeOn: " + value);
            _isMoveFromModeOn = value;

            SetIsCameraMovingBlocker();
            if (OnWaypointsMoveToAddModeChangedState != null)
                OnWaypointsMoveToAddModeChangedState(_isMoveFromModeOn);
        }
    }

    public bool IsAssignedNPCModeOn
    {
        get => _isAssignedNPCModeOn;
        set
        {
            Debug.Log("_isAssignedNPCModeOn: " + value);
            _isAssignedNPCModeOn = value;

            SetIsCameraMovingBlocker();
            if (OnAssignedNPCModeChangedState != null)
                OnAssignedNPCModeChangedState(_isAssignedNPCModeOn);
        }
    }

    public bool IsAssignedWaypointToNPCModeOn
    {
        get => _isAssignedWaypointToNPCModeOn;
        set
        {
            Debug.Log("_isAssignedWaypointToNPCModeOn: " + value);
            _isAssignedWaypointToNPCModeOn = value;

            SetIsCameraMovingBlocker();
            if (OnAssignedWaypointToNPCChangedState != null)
                OnAssignedWaypointToNPCChangedState(_isAssignedWaypointToNPCModeOn);
        }
    }

    /// <summary>
    /// True while any of the six modes is on; SetIsCameraMovingBlocker copies it to the camera's
    /// mouse block.
    /// </summary>
    public bool IsAnyEditionModeIsOn => IsAddWaypointsModeOn || IsAddSearchPointsModeOn || IsWaypointMoveToModeOn || IsWaypointMoveFromModeOn || IsAssignedNPCModeOn || IsAssignedWaypointToNPCModeOn;

    /// <summary>
    /// These read through the global editor hub on every access, so they reflect the current editor
    /// options and panel rather than a cached copy.
    /// </summary>
    private List<WaypointBaseData> _waypointsData { get { return EditorSTF.ModData.EnemiesModule.WaypointsData; } }

    private UiPropertiesPanel _uiPanel { get { return EditorSTF.UiEditorManager.UiPropertiesPanel; } }
    private bool _isLinesVisible { get { return EditorSTF.SiegeEditorOptions.IsWaypointsLinesOn; } }
    private bool _isPathsVisible { get { return EditorSTF.SiegeEditorOptions.IsWaypointsPathsOn; } }

    /// <summary>
    /// Each subscription here is removed in OnDestroy, so no handler outlives the component.
    /// </summary>
    void Start()
    {
        EditorSTF.SiegeEditorOptions.OnWaypointsLinesStateChanged += SetWaypointLinesVisibility;
        EditorSTF.SiegeEditorOptions.OnWaypointsPathsStateChanged += SetWaypointPathsVisibility;
        // Listening to its own event: toggling assigned-NPC mode redraws the enemy lines, which
        // only appear while that mode is on.
        OnAssignedNPCModeChangedState += SetEnemyLinesPathsVisibility;
    }

    void OnDestroy()
    {
        EditorSTF.SiegeEditorOptions.OnWaypointsLinesStateChanged -= SetWaypointLinesVisibility;
        EditorSTF.SiegeEditorOptions.OnWaypointsPathsStateChanged -= SetWaypointPathsVisibility;
        OnAssignedNPCModeChangedState -= SetEnemyLinesPathsVisibility;
    }

    /// <summary>
    /// A left click acts on the scene only when the pointer is not over UI. Clicking on UI while
    /// adding waypoints ends that mode instead.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                // Only one action runs per click: add waypoint, else add search point, else
                // delete.
                if (IsAddWaypointsModeOn)
                    TryAddNewWaypoint();
                else if (IsAddSearchPointsModeOn)
                    TryAddNewSearchPoint();
                else if (EditorSTF.DeleteObjectsController.IsDeleteModeActive)
                    TryRemoveWaypoint();
            }
            else
            {
                if (IsAddWaypointsModeOn)
                {
                    IsAddWaypointsModeOn = false;
                }
            }
        }
        // Right click or Escape leaves every active mode. The four panel-driven modes are left
        // through the panel's label click rather than by setting the flag here.
        if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape))
        {
            if (IsAddWaypointsModeOn)
            {
                IsAddWaypointsModeOn = false;
            }
            if (IsAddSearchPointsModeOn)
            {
                IsAddSearchPointsModeOn = false;
            }
            if (IsWaypointMoveToModeOn)
            {
                _uiPanel.InternalLabelClick(PropertyLabelType.MoveTo);
            }
            if (IsWaypointMoveFromModeOn)
            {
                _uiPanel.InternalLabelClick(PropertyLabelType.MoveFrom);
            }
            if (IsAssignedNPCModeOn)
            {
                _uiPanel.InternalLabelClick(PropertyLabelType.AssignedNPC);
            }
            if (IsAssignedWaypointToNPCModeOn)
            {
                _uiPanel.InternalLabelClick(PropertyLabelType.EnemyMoveTo);
            }
        }

        // Reset on both edges so the next MoveTemplateWaypoint call updates the template line and
        // redraws once.
        if(Input.GetKeyDown(_templateConnectHotkey) || Input.GetKeyUp(_templateConnectHotkey))
        {
            _templateShowRefreshed = false;
        }

        // Hides the template line on every frame the hotkey is up, whether or not add mode is on.
        if (!Input.GetKey(_templateConnectHotkey) && _uiLineTemplateWaypoint != null)
        {
            _uiLineTemplateWaypoint.Hide();
        }

        if (Input.GetKeyDown(_previewLinesHotkey))
        {
            EditorSTF.UiEditorManager.SetWaypointLinesAndPathsHoldersActive(true);
        }
        
        // A release leaves the holders active while the Characters palette is open.
        if (Input.GetKeyUp(_previewLinesHotkey) && EditorSTF.UiEditorManager.UiEditorObjectsPalette.CurrentPalette != PaletteObjectType.Characters)
        {
            EditorSTF.UiEditorManager.SetWaypointLinesAndPathsHoldersActive(false);
        }

        if (IsAddWaypointsModeOn)
        {
            MoveTemplateWaypoint();
        }

        if (IsAddSearchPointsModeOn)
        {
            MoveTemplateSearchPoint();
        }
    }

    /// <summary>
    /// Turning lines off destroys only the connection lines; enemy lines are cleared by
    /// RefreshEnemyLines on its own visibility check.
    /// </summary>
    public void SetWaypointLinesVisibility(bool isWaypointsLinesOn)
    {
        if(isWaypointsLinesOn)
        {
            RefreshConnectionLines();
        }
        else
        {
            ClearAllLines();
        }
    }



    /// <summary>
    /// Entering placement switches delete mode off first. The selection is then cleared, the
    /// template is created on first use, and it is selected or parked according to value.
    /// </summary>
    public void InitSearchPointTemplateOnMouse(bool value)
    {
        if (value && EditorSTF.DeleteObjectsController.IsDeleteModeActive)
            EditorSTF.DeleteObjectsController.SetDeleteModeOff();

        UnselectAllSpeakers();
        InitTemplateSearchPoint();
        SetTemplateSearchPoint(value);
    }

    public void InitTemplateOnMouse(bool value)
    {
        if (value && EditorSTF.DeleteObjectsController.IsDeleteModeActive)
            EditorSTF.DeleteObjectsController.SetDeleteModeOff();

        UnselectAllSpeakers();
        InitTemplateWaypoint();
        SetTemplateWaypoint(value);
    }

    /// <summary>
    /// Returns every waypoint whose next-waypoint list contains the speaker's id, that is, its
    /// incoming links. Example: with A→C and B→C, asking for C gives [A, B]; the list is empty when
    /// nothing leads in.
    /// </summary>
    public List<WaypointSpeaker> GetSpeakersConnectedTo(WaypointSpeaker speaker)
    {
        var waypoints = EditorSTF.MainController.ObjectsEditorController.GetWaypointSpeakers();
        var connected = new List<WaypointSpeaker>();

        for (int i = 0; i < waypoints.Count; i++)
        {
            if (waypoints[i].ContainsNextWaypoint(speaker.WaypointBaseData.Id))
            {
                connected.Add(waypoints[i]);
            }
        }

        return connected;
    }

    /// <summary>
    /// Adds the link in the data first. The redraw and panel refresh are skipped when more than two
    /// speakers are preselected, so a caller looping over a larger selection gets no per-item
    /// refresh from here.
    /// </summary>
    public void AddNextWaypoint(WaypointSpeaker speaker, int nextWaypoint)
    {
        speaker.WaypointBaseData.AddNextWaypoint(nextWaypoint);

        int count = EditorSTF.ObjectSelector.GetPreselectedSpeakersCount();
        if (count <= 2)
        {
            RefreshConnectionLines();
            _uiPanel.Refresh(true);
        }
    }

    /// <summary>
    /// Mirrors AddNextWaypoint, including the preselected-count rule for the redraw.
    /// </summary>
    public void RemoveNextWaypoint(WaypointSpeaker speaker, int nextWaypoint)
    {
        speaker.WaypointBaseData.RemoveNextWaypoint(nextWaypoint);
        int count = EditorSTF.ObjectSelector.GetPreselectedSpeakersCount();
        if (count <= 2)
        {
            RefreshConnectionLines();
            _uiPanel.Refresh(true);
        }
    }

    public void TryConnectFromSelectedSpeaker()
    {
        TryConnectFromSelectedSpeaker(EditorSTF.ObjectSelector.SelectedSpeakers);
    }

    public void TryConnectFromSelectedSpeaker(ObjectSpeaker speaker)
    {
        TryConnectFromSelectedSpeaker(new List<ObjectSpeaker>() { speaker });
    }

    /// <summary>
    /// Each waypoint in the list gets a link into _selectedWaypointSpeakers[0]; in removing mode
    /// that link is deleted instead. Non-waypoints are ignored, and the selection must hold at
    /// least one entry because index 0 is read. Example: with S selected and list [A, B], this adds
    /// A→S and B→S, skipping any link that already exists.
    /// </summary>
    public void TryConnectFromSelectedSpeaker(List<ObjectSpeaker> speakers)
    {
        for (int i = 0; i < speakers.Count; i++)
        {
            var speaker = speakers[i];
            if (speaker is WaypointSpeaker)
            {
                var waypoint = (WaypointSpeaker)speaker;

                var isRemovingmode = EditorSTF.MainController.IsRemovingModeOn;
                if (isRemovingmode)
                {
                    if (waypoint.ContainsNextWaypoint(_selectedWaypointSpeakers[0].WaypointBaseData.Id))
                    {
                        RemoveNextWaypoint(waypoint, _selectedWaypointSpeakers[0].WaypointBaseData.Id);
                    }
                }
                else
                {
                    if (!waypoint.ContainsNextWaypoint(_selectedWaypointSpeakers[0].WaypointBaseData.Id))
                    {
                        AddNextWaypoint(waypoint, _selectedWaypointSpeakers[0].WaypointBaseData.Id);
                    }
                }
            }
        }
    }

    public void TryConnectToSelectedSpeaker()
    {
        TryConnectToSelectedSpeaker(EditorSTF.ObjectSelector.SelectedSpeakers);
    }

    public void TryConnectToSelectedSpeaker(ObjectSpeaker speaker)
    {
        TryConnectToSelectedSpeaker(new List<ObjectSpeaker>() { speaker });
    }

    /// <summary>
    /// The reverse of the method above: _selectedWaypointSpeakers[0] gets a link to each waypoint
    /// in the list. Example: with S selected and list [A, B], this adds S→A and S→B; removing mode
    /// deletes those links.
    /// </summary>
    public void TryConnectToSelectedSpeaker(List<ObjectSpeaker> speakers)
    {
        for (int i = 0; i < speakers.Count; i++)
        {
            var speaker = speakers[i];
            if (speaker is WaypointSpeaker)
            {
                var waypoint = (WaypointSpeaker)speaker;

                var isRemovingmode = EditorSTF.MainController.IsRemovingModeOn;
                if (isRemovingmode)
                {
                    if (_selectedWaypointSpeakers[0].ContainsNextWaypoint(waypoint.WaypointBaseData.Id))
                    {
                        RemoveNextWaypoint(_selectedWaypointSpeakers[0], waypoint.WaypointBaseData.Id);
                    }
                }
                else
                {
                    if (!_selectedWaypointSpeakers[0].ContainsNextWaypoint(waypoint.WaypointBaseData.Id))
                    {
                        AddNextWaypoint(_selectedWaypointSpeakers[0], waypoint.WaypointBaseData.Id);
                    }
                }
            }
        }
    }

    public void SetWaypointPathsVisibility(bool isWaypointsPathsOn)
    {
        Debug.Log("Paths Visibility Not implemented.");
    }

    private void SetIsCameraMovingBlocker()
    {
        // Blocks mouse-driven camera movement while any edit mode is on, so clicks used for
        // placing do not also move the view.
        EditorSTF.EditorCameraGizmoController.Cam1.IsMouseMovingBlocked = IsAnyEditionModeIsOn;
    }

    /// <summary>
    /// Parks the template agent at the origin with Warp and hides its line. Does nothing before the
    /// template has been created.
    /// </summary>
    private void HideTemplateWaypoint()
    {
        if (_templateWaypointSpeaker != null)
        {
            _templateWaypointSpeaker.Agent.Warp(new Vector3(0, 0, 0));
            _uiLineTemplateWaypoint.Hide();
        }
    }

    /// <summary>
    /// Casts a ray of up to 2000 units against the building mask; on a miss the template keeps its
    /// last position. It uses the template without creating it, relying on
    /// InitSearchPointTemplateOnMouse having run from the mode setter.
    /// </summary>
    private void MoveTemplateSearchPoint()
    {
        Ray ray = EditorSTF.Camera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hitData;

        if (Physics.Raycast(ray, out hitData, 2000f, MaskConstans.BuildingController))
        {
            _templateSearchPointSpeaker.transform.position = hitData.point;
        }
    }

    private void MoveTemplateWaypoint()
    {

        // Cheap after the first call, because the initialized flag makes later calls return at
        // once.
        InitTemplateWaypoint();
        Ray ray = EditorSTF.Camera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hitData;

        if (Physics.Raycast(ray, out hitData, 2000f, MaskConstans.BuildingController))
        {
            _templateWaypointSpeaker.transform.position = hitData.point;
            // Each branch acts only once per hotkey change because of _templateShowRefreshed. The
            // refresh is needed because RefreshConnectionLines picks its search start from the
            // hotkey state.
            if (Input.GetKey(_templateConnectHotkey))
            {
                if (!_templateShowRefreshed)
                {
                    _uiLineTemplateWaypoint.Show();
                    _templateShowRefreshed = true;
                    RefreshConnectionLines();
                }
            }
            else
            {
                if (!_templateShowRefreshed)
                {
                    _uiLineTemplateWaypoint.Hide();
                    _templateShowRefreshed = true;
                    RefreshConnectionLines();
                }
            }
        }
    }

    /// <summary>
    /// When on, the template becomes the only selected waypoint, so connection highlights follow
    /// it. Its line starts at the last added waypoint, or has a null start when none has been
    /// placed yet.
    /// </summary>
    private void SetTemplateWaypoint(bool state)
    {
        if (!state)
        {
            HideTemplateWaypoint();
        }
        else
        {
            _selectedWaypointSpeakers.Clear();
            _selectedWaypointSpeakers.Add(_templateWaypointSpeaker);
            _selectedWaypointSpeakers[0].OnObjectSelected();

            if (_lastAddedWaypoint != null)
                _uiLineTemplateWaypoint.Set(_lastAddedWaypoint.EnemyWaypoint.transform, _templateWaypointSpeaker.EnemyWaypoint.transform);
            else
                _uiLineTemplateWaypoint.Set(null, _templateWaypointSpeaker.EnemyWaypoint.transform);
        }
    }

    /// <summary>
    /// When off, the search-point template is parked at the origin; when on, it becomes the only
    /// selected search point.
    /// </summary>
    private void SetTemplateSearchPoint(bool state)
    {
        if (!state)
        {
            _templateSearchPointSpeaker.transform.position = Vector3.zero;
        }
        else
        {
            _selectedSearchPointSpeakers.Clear();
            _selectedSearchPointSpeakers.Add(_templateSearchPointSpeaker);
            _selectedSearchPointSpeakers[0].OnObjectSelected();
        }
    }

    /// <summary>
    /// RaycastAll has no layer mask, so every waypoint along the ray is removed, not only the
    /// nearest one. Lines are redrawn even when nothing was hit.
    /// </summary>
    private void TryRemoveWaypoint()
    {
        Ray ray = EditorSTF.Camera.ScreenPointToRay(Input.mousePosition);

        RaycastHit[] hits = Physics.RaycastAll(ray, 2000f);

        WaypointSpeaker waypointSpeaker;
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.TryGetComponent(out waypointSpeaker))
            {
                EditorSTF.MainController.ObjectsEditorController.RemoveWaypoint(waypointSpeaker);
            }
        }

        RefreshConnectionLines();
    }

    /// <summary>
    /// Adds a link from the previous waypoint to the new one, building a chain; does nothing for
    /// the first waypoint placed.
    /// </summary>
    private void ConnectToLastWaypoint(WaypointSpeaker speaker)
    {
        if (_lastAddedWaypoint != null)
            _lastAddedWaypoint.WaypointBaseData.AddNextWaypoint(speaker.WaypointBaseData.Id);
    }

    /// <summary>
    /// Places a search point at the building hit point; a miss adds nothing.
    /// </summary>
    private void TryAddNewSearchPoint()
    {
        Ray ray = EditorSTF.Camera.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out RaycastHit hitData, 2000f, MaskConstans.BuildingController))
        {
            var data = new SearchPointData();
            data.Position = hitData.point.ToSiegeVector3();

            var speaker = EditorSTF.MainController.ObjectsEditorController.AddNewSearchPoint(data);
        }
    }

    /// <summary>
    /// Order matters here: the link is made before _lastAddedWaypoint is replaced, then the
    /// previous waypoint is unselected and the template line is re-anchored. Example: a click
    /// places A; with LeftAlt held, the next click places B, A gains B's id, and B becomes the last
    /// added waypoint.
    /// </summary>
    private void TryAddNewWaypoint()
    {
        Ray ray = EditorSTF.Camera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hitData;

        if (Physics.Raycast(ray, out hitData, 2000f, MaskConstans.BuildingController))
        {
            var data = new WaypointBaseData();
            data.Position = hitData.point.ToSiegeVector3();
            var speaker = EditorSTF.MainController.ObjectsEditorController.AddNewWaypoint(data);
            if (Input.GetKey(_templateConnectHotkey))
            {
                ConnectToLastWaypoint(speaker);
            }

            if (_lastAddedWaypoint != null)
            {
                _lastAddedWaypoint.OnObjectUnselected();
            }
            _uiLineTemplateWaypoint.Hide();
            _lastAddedWaypoint = speaker;
            _uiLineTemplateWaypoint.Set(_lastAddedWaypoint.EnemyWaypoint.transform, _templateWaypointSpeaker.EnemyWaypoint.transform);
            _uiLineTemplateWaypoint.Show();
        }

        RefreshConnectionLines();
    }

    /// <summary>
    /// Makes the line holders active, then draws the current links.
    /// </summary>
    public void InitWaypointsController()
    {
        EditorSTF.UiEditorManager.SetWaypointLinesAndPathsHoldersActive(true);
        RefreshConnectionLines();
    }

    /// <summary>
    /// Adds the enemy without creating a duplicate, then redraws so NPC-related highlights update.
    /// </summary>
    public void SelectEnemySpeaker(EnemyObjectSpeaker enemySpeaker)
    {
        if (!_selectedEnemySpeakers.Contains(enemySpeaker))
        {
            _selectedEnemySpeakers.Add(enemySpeaker);
        }

        RefreshConnectionLines();
    }

	public void UnselectEnemy(EnemyObjectSpeaker enemySpeaker)
	{
		if(_selectedEnemySpeakers.Contains(enemySpeaker))
		{
            _selectedEnemySpeakers.Remove(enemySpeaker);
        }

        RefreshConnectionLines();
    }

    /// <summary>
    /// Adds the speaker without creating a duplicate. The redraw runs only when two or fewer
    /// speakers are preselected.
    /// </summary>
    public void SelectSpeaker(WaypointSpeaker speaker)
    {
        if (!_selectedWaypointSpeakers.Contains(speaker))
        {
            _selectedWaypointSpeakers.Add(speaker);
        }

        int count = EditorSTF.ObjectSelector.GetPreselectedSpeakersCount();

        if (count <= 2)
            RefreshConnectionLines();
    }

    /// <summary>
    /// No redraw here, because search points have no lines drawn in this controller.
    /// </summary>
    public void SelectSpeaker(SearchPointSpeaker speaker)
    {
        if (!_selectedSearchPointSpeakers.Contains(speaker))
        {
            _selectedSearchPointSpeakers.Add(speaker);
        }
    }

    /// <summary>
    /// Clears the waypoint and enemy selections but leaves the search-point list untouched. With
    /// nothing selected, the following calls only destroy enemy lines and redraw white connection
    /// lines.
    /// </summary>
    public void UnselectAllSpeakers()
    {
        EditorSTF.ObjectSelector.UnselectAllSelectedSpeakers();
        _selectedWaypointSpeakers.Clear();
        _selectedEnemySpeakers.Clear();

        RefreshEnemyLines();
        RefreshConnectionLines();
    }

    public void UnselectSpeaker(SearchPointSpeaker speaker)
    {
        if (_selectedSearchPointSpeakers.Contains(speaker))
        {
            _selectedSearchPointSpeakers.Remove(speaker);
        }
    }

	/// <summary>
	/// The redraw is skipped while any enemy is still selected.
	/// </summary>
	public void UnselectSpeaker(WaypointSpeaker speaker)
	{
		if(_selectedWaypointSpeakers.Contains(speaker))
		{
            _selectedWaypointSpeakers.Remove(speaker);
        }

        if (_selectedEnemySpeakers.Count == 0)
        {
            RefreshEnemyLines();
            RefreshConnectionLines();
        }
    }

    /// <summary>
    /// Builds the search-point template once at the origin under the search points holder, marked
    /// as a template and highlighted.
    /// </summary>
    public void InitTemplateSearchPoint()
    {
        if (!_isTemplateSearchPointInitialized)
        {
            var templateData = new SearchPointData();
            templateData.Position = new SiegeVector3(0, 0, 0);

            var parent = EditorSTF.MainController.ObjectsEditorController.SearchPointsHolder;
            var prefab = InstantiateSearchPoint(templateData, parent);
            prefab.name = "template search point";

            _templateSearchPointSpeaker = prefab.AddComponent<SearchPointSpeaker>();
            _templateSearchPointSpeaker.Init(templateData);
            _templateSearchPointSpeaker.IsTemplateObject = true;
            _templateSearchPointSpeaker.Type = SpeakerType.SearchPoint;
            _templateSearchPointSpeaker.SetSelectedHighlight();
            _isTemplateSearchPointInitialized = true;
        }
    }

    /// <summary>
    /// Builds the template waypoint once and gives it Id -1. Its yellow line is not added to
    /// _uiLines, so ClearAllLines leaves it in place.
    /// </summary>
    public void InitTemplateWaypoint()
	{
        if (!_isTemplateInitialized)
        {
            var templateData = new WaypointBaseData();
            templateData.Position = new SiegeVector3(0, 0, 0);
            templateData.Rotation = new SiegeVector3(0, 0, 0);

            var parent = EditorSTF.MainController.ObjectsEditorController.WaypointsHolder;
            var prefab = InstantiateWaypoint(templateData, parent);

            _templateWaypointSpeaker = prefab.gameObject.AddComponent<WaypointSpeaker>();
            _templateWaypointSpeaker.Init(templateData, prefab);
            _templateWaypointSpeaker.IsTemplateObject = true;
            _templateWaypointSpeaker.WaypointBaseData.Id = -1;
            _templateWaypointSpeaker.Type = SpeakerType.Waypoint;
            _templateWaypointSpeaker.SetSelectedHighlight();
            prefab.gameObject.name = "template waypoint";

            _uiLineTemplateWaypoint = Instantiate(UiLinePrefab, EditorSTF.UiEditorManager.WaypointLinesHolder);
            _uiLineTemplateWaypoint.gameObject.name = "UiLine - template waypoint";
            _uiLineTemplateWaypoint.SetColor(Color.yellow);

            _isTemplateInitialized = true;
        }
	}

    /// <summary>
    /// Spawns the prefab at the data's position and rotation and disables the NavMeshObstacle
    /// components in its children. The name is reset to the prefab's name, which drops Unity's
    /// "(Clone)" suffix.
    /// </summary>
    public EnemyWaypoint InstantiateWaypoint(WaypointBaseData data, Transform parent)
    {
        var instance = Instantiate(WaypointPrefab, data.Position.ToVector3(), Quaternion.Euler(data.Rotation.ToVector3()), parent);
        foreach (var obs in instance.GetComponentsInChildren<NavMeshObstacle>())
        {
            obs.enabled = false;
        }
        instance.name = WaypointPrefab.name;
        return instance;
    }

    /// <summary>
    /// Spawns the prefab at the data position with no rotation and resets the name the same way.
    /// </summary>
    public GameObject InstantiateSearchPoint(SearchPointData data, Transform parent)
    {
        var instance = Instantiate(SearchPointPrefab, data.Position.ToVector3(), Quaternion.identity, parent);
        instance.name = SearchPointPrefab.name;
        return instance;
    }

    public void GoToNPC(EnemyObjectSpeaker enemySpeaker)
    {
        Debug.Log("GO TO NPC: " + enemySpeaker.EnemyBaseData.Id);
    }

    private void SetEnemyLinesPathsVisibility(bool state)
    {
        RefreshEnemyLines();
    }

    /// <summary>
    /// Old enemy lines are always destroyed first. New ones are drawn only when lines are visible,
    /// assigned-NPC mode is on and a waypoint is selected: one yellow line from each enemy to each
    /// selected waypoint in its first waypoints. Example: enemy E has first waypoints {3, 5} and
    /// waypoints 5 and 7 are selected, giving one line, E→5.
    /// </summary>
    public void RefreshEnemyLines()
    {
        for (int i = 0; i < _uiEnemyLines.Count; i++)
        {
            Destroy(_uiEnemyLines[i].gameObject);
        }

        _uiEnemyLines.Clear();

        if (!_isLinesVisible || !_isAssignedNPCModeOn || _selectedWaypointSpeakers.Count == 0)
            return;

        var allEnemySpeakers = EditorSTF.MainController.ObjectsEditorController.GetEnemySpeakers();

        for (int i = 0; i < allEnemySpeakers.Count; i++)
        {
            for (int j = 0; j < _selectedWaypointSpeakers.Count; j++)
            {
                var waypointSpeaker = _selectedWaypointSpeakers[j];

                if (allEnemySpeakers[i].ContainsFirstWaypoint(waypointSpeaker.WaypointBaseData.Id))
                {
                    DrawLine(allEnemySpeakers[i], waypointSpeaker, Color.yellow, _uiEnemyLines);
                }
            }
        }
    }

    /// <summary>
    /// Base layer: one white line for every stored next-waypoint link, after clearing all earlier
    /// connection lines.
    /// </summary>
    public void DrawAllWaypointLines()
    {
        ClearAllLines();
        var waypoints = EditorSTF.MainController.ObjectsEditorController.GetWaypointSpeakers();

        for (int i = 0; i < waypoints.Count; i++)
        {
            var waypointSpeaker = waypoints[i];

            for (int j = 0; j < waypointSpeaker.WaypointBaseData.NextWaypoints.Count; j++)
            {
                var nextWaypoint = waypointSpeaker.WaypointBaseData.NextWaypoints[j];
                int nextWaypointId = nextWaypoint.Id;
                // If no speaker has this id, DrawLine skips the null target.
                WaypointSpeaker speakerToPoint = EditorSTF.MainController.ObjectsEditorController.GetWaypointObjectSpeaker(nextWaypointId);
                DrawLine(waypointSpeaker, speakerToPoint, Color.white, _uiLines);
            }
        }
    }

    /// <summary>
    /// Returns early when lines are hidden. Otherwise it draws all white lines, then for each
    /// selected waypoint runs a backward search (who leads here) and a forward trace (where it
    /// leads), drawing coloured lines over the white ones.
    /// </summary>
    public void RefreshConnectionLines()
    {
        if (!_isLinesVisible)
        {
            Debug.LogWarning("Lines not visible. Nothing to draw");
            return;
        }

        DrawAllWaypointLines();

        if (_selectedWaypointSpeakers.Count == 0)
        {
            Debug.LogWarning("No last added waypoint assigned. Drawing only white lines.");
            return;
        }

        var allSpeakers = EditorSTF.MainController.ObjectsEditorController.GetWaypointSpeakers();

        // For the first selected speaker, the backward search list leaves out every selected
        // speaker.
        _endSpeakersToSearch.Clear();

        for (int i = 0; i < allSpeakers.Count; i++)
        {
            if(!_selectedWaypointSpeakers.Contains(allSpeakers[i]))
                _endSpeakersToSearch.Add(allSpeakers[i]);
        }

        _enemySpeakers = EditorSTF.MainController.ObjectsEditorController.GetEnemySpeakers();

        for (int i = 0; i < _selectedWaypointSpeakers.Count; i++)
        {
            // With the hotkey held, the search starts from the last added waypoint for every
            // selected entry.
            var speakerToSearch = Input.GetKey(_templateConnectHotkey) ? _lastAddedWaypoint : _selectedWaypointSpeakers[i];
            // A fresh copy for each pass, so one backward search does not change the list the next
            // one reads.
            _allSpeakers = new List<WaypointSpeaker>(allSpeakers);

            if(speakerToSearch != null)
                GetLeadingToSpeakers(_selectedWaypointSpeakers[i], speakerToSearch);

            // Refilled with all speakers before the forward trace, so the trace can reach any
            // speaker, selected ones included.
            _endSpeakersToSearch.Clear();
            for (int j = 0; j < allSpeakers.Count; j++)
            {
                _endSpeakersToSearch.Add(allSpeakers[j]);
            }

            if (speakerToSearch != null)
                DrawLeadingFromLines(speakerToSearch);
            
        }
    }

    /// <summary>
    /// Follows the next-waypoint ids, drawing a green line to each target still in
    /// _endSpeakersToSearch and recursing into it. The start is removed once it has drawn a line,
    /// so later links back into it are not followed. Example: A→B→C traced from A draws A→B, then
    /// B→C.
    /// </summary>
    private void DrawLeadingFromLines(WaypointSpeaker startSpeaker)
    {
        for (int j = 0; j < startSpeaker.WaypointBaseData.NextWaypoints.Count; j++)
        {
            int id = startSpeaker.WaypointBaseData.NextWaypoints[j].Id;
            // NPC lines for the start are drawn inside this loop, so they appear only when the
            // start has at least one next waypoint.
            DrawDifferentColorLinesConnectedNPC(startSpeaker);
            var endSpeaker = _endSpeakersToSearch.Find(x => x.WaypointBaseData.Id == id);

            if (endSpeaker != null)
            {
                DrawLine(startSpeaker, endSpeaker, Color.green, _uiLines);
                _endSpeakersToSearch.Remove(startSpeaker);
                DrawLeadingFromLines(endSpeaker);
            }
        }
    }

    /// <summary>
    /// Draws a line in the NPC colour from each enemy whose first waypoints include this speaker.
    /// </summary>
    private void DrawDifferentColorLinesConnectedNPC(WaypointSpeaker startSpeaker)
    {
        for (int i = 0; i < _enemySpeakers.Count; i++)
        {
            if (_enemySpeakers[i].ContainsFirstWaypoint(startSpeaker.WaypointBaseData.Id))
            {
                DrawLine(_enemySpeakers[i], startSpeaker, _connectedNPCColor, _uiLines);
            }

        }
    }

    /// <summary>
    /// Finds every speaker whose links point at endSpeaker and draws a line from it. The line is
    /// yellow when endSpeaker is the selected speaker itself and green further back. Then it
    /// removes endSpeaker and recurses into the found speakers still listed. Example: A→B→S with S
    /// selected draws B→S yellow, then searches B and draws A→B green.
    /// </summary>
    private void GetLeadingToSpeakers(WaypointSpeaker selectedSpeaker,  WaypointSpeaker endSpeaker)
    {
        List<int> foundSpeakersInThisLoop = new List<int>();
        int endWaypoint = endSpeaker.WaypointBaseData.Id;

        for (int i = 0; i < _allSpeakers.Count; i++)
        {
            WaypointSpeaker speaker = _allSpeakers[i];

            var speakerId = speaker.WaypointBaseData.Id;
            // Skips the target itself, so a self-link draws no line.
            if (speakerId == endWaypoint) continue;
            
            var nextWaypoints = speaker.WaypointBaseData.NextWaypoints;
            if (nextWaypoints.Find(x => x.Id == endWaypoint) != null)
            {
                foundSpeakersInThisLoop.Add(speakerId);
                if(endSpeaker.WaypointBaseData.Id == selectedSpeaker.WaypointBaseData.Id)
                    DrawLine(speaker, endSpeaker, Color.yellow, _uiLines);
                else
                    DrawLine(speaker, endSpeaker, Color.green, _uiLines);
            }
        }

        // Removed before recursing, so a cycle that leads back here stops at this speaker.
        _endSpeakersToSearch.Remove(endSpeaker);

        for (int i = 0; i < foundSpeakersInThisLoop.Count; i++)
        {
            var newSearchSpeaker = _endSpeakersToSearch.Find(x => x.WaypointBaseData.Id == foundSpeakersInThisLoop[i]);

            if (newSearchSpeaker != null)
            {
                GetLeadingToSpeakers(selectedSpeaker, newSearchSpeaker);
            }
        }
    }

    /// <summary>
    /// Skips null ends and speakers not on a selected layer. The start may be any speaker,
    /// including an enemy; the end is anchored at its EnemyWaypoint transform.
    /// </summary>
    private void DrawLine(ObjectSpeaker startSpeaker, WaypointSpeaker endSpeaker, Color color, List<UiLine> linesContainer)
    {
        if (startSpeaker == null || endSpeaker == null)
            return;

        if (!startSpeaker.IsOnAnySelectedLayer() || !endSpeaker.IsOnAnySelectedLayer()) return; 

        var newLine = Instantiate(UiLinePrefab, EditorSTF.UiEditorManager.WaypointLinesHolder);
        newLine.Set(startSpeaker.transform, endSpeaker.EnemyWaypoint.transform);
        newLine.SetColor(color);
        linesContainer.Add(newLine);
    }

    private void DrawPath(WaypointSpeaker startSpeaker, WaypointSpeaker endSpeaker)
    {
        if (startSpeaker == null || endSpeaker == null)
            return;

        var newPath = Instantiate(UiPathPrefab, EditorSTF.UiEditorManager.WaypointPathsHolder);
        newPath.SetPath(startSpeaker, endSpeaker);
        _uiPaths.Add(newPath);
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, while the list is cleared at once, so
    /// no stale entries are kept.
    /// </summary>
    private void ClearAllLines()
    {
        for (int i = 0; i < _uiLines.Count; i++)
        {
            Destroy(_uiLines[i].gameObject);
        }

        _uiLines.Clear();
    }

    #region Calling from ui panel

    /// <summary>
    /// Removes the id of _selectedWaypointSpeakers[0] from the enemy's first waypoints; needs a
    /// non-empty selection.
    /// </summary>
    public void RemoveWaypointToEnemy(EnemyObjectSpeaker enemySpeaker)
    {
        enemySpeaker.RemoveFirstWaypoint(_selectedWaypointSpeakers[0].WaypointBaseData.Id);
        RefreshEnemyLines();

        _uiPanel.Refresh(true);
    }

    public void AddOrRemoveWaypointToEnemy()
    {
        AddOrRemoveWaypointToEnemy(EditorSTF.ObjectSelector.SelectedSpeakers);
    }

    public void AddOrRemoveWaypointToEnemy(ObjectSpeaker speaker)
    {
        AddOrRemoveWaypointToEnemy(new List<ObjectSpeaker>() { speaker });
    }

    /// <summary>
    /// Each enemy in the list gets the id of selected waypoint 0 as a first waypoint, or loses it
    /// in removing mode. The checks keep ids from being added twice or removed when absent.
    /// </summary>
    public void AddOrRemoveWaypointToEnemy(List<ObjectSpeaker> speakers)
    {
        for (int i = 0; i < speakers.Count; i++)
        {
            var speaker = speakers[i];
            if (speaker is EnemyObjectSpeaker)
            {
                var enemyObjectSpeaker = (EnemyObjectSpeaker)speaker;

                int id = _selectedWaypointSpeakers[0].WaypointBaseData.Id;

                var isRemovingmode = EditorSTF.MainController.IsRemovingModeOn;
                if (isRemovingmode)
                {
                    if (enemyObjectSpeaker.ContainsFirstWaypoint(id))
                    {
                        enemyObjectSpeaker.RemoveFirstWaypoint(id);
                    }
                }
                else
                {
                    
                    if (!enemyObjectSpeaker.ContainsFirstWaypoint(id))
                    {
                        enemyObjectSpeaker.AddFirstWaypoint(id);
                    }
                }

                // The panel refresh and enemy redraw run only when one speaker or none is
                // preselected.
                int count = EditorSTF.ObjectSelector.GetPreselectedSpeakersCount();
                if (count <= 1)
                {
                    _uiPanel.Refresh(true);
                    RefreshEnemyLines();
                }
            }
        }
    }

    /// <summary>
    /// The reverse direction: the clicked waypoint's id is added to, or in removing mode removed
    /// from, every selected enemy. When one speaker or none is preselected, this also redraws the
    /// enemy editor's connection lines.
    /// </summary>
    public void AddWaypointToEnemy(ObjectSpeaker speaker)
    {
        Debug.Log("AddWaypointToEnemy");
        if(speaker is WaypointSpeaker)
        {
            var waypointSpeaker = (WaypointSpeaker)speaker;
            
            var isRemovingmode = EditorSTF.MainController.IsRemovingModeOn;
            if (isRemovingmode)
            {
                for (int i = 0; i < _selectedEnemySpeakers.Count; i++)
                {
                    _selectedEnemySpeakers[i].RemoveFirstWaypoint(waypointSpeaker.WaypointBaseData.Id);
                }
            }
            else
            {
                for (int i = 0; i < _selectedEnemySpeakers.Count; i++)
                {
                    _selectedEnemySpeakers[i].AddFirstWaypoint(waypointSpeaker.WaypointBaseData.Id);
                }
            }

            int count = EditorSTF.ObjectSelector.GetPreselectedSpeakersCount();
            if (count <= 1)
            {
                _uiPanel.Refresh(true);
                RefreshEnemyLines();
                EditorSTF.EnemyEditorController.RefreshConnectionLines();
            }
        }
    }

    #endregion
}
