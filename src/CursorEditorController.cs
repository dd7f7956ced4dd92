/*
 * Chooses the editor's mouse cursor image using a small state machine driven by mode-change events
 * from the delete, waypoint and building-move controllers. Each event handler calls SetCursor,
 * which records the old and new state and passes the new one to SetCursorGraphics. That method
 * picks the texture: the blocked-placement cursor comes first, then the default cursor over UI or
 * in the Default state unless the camera is looking, then add, delete or camera-move. Update runs
 * alongside this: it shows the default cursor while the pointer is over a UI element and restores
 * the stored state's graphics when it leaves. Start needs the EditorSTF controllers to be
 * assigned, since it subscribes to their events; OnDestroy removes those subscriptions.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CursorEditorController : MonoBehaviour 
{
    /// <summary>
    /// Cursor images, one per visual state; the blocked texture is used whenever a building being
    /// moved can't be placed.
    /// </summary>
    public Texture2D DefaultCursorTexture;
    public Texture2D DeleteCursorTexture;
    public Texture2D AddCursorTexture;
    public Texture2D MovingCameraCursorTexture;
    public Texture2D ActionBlockedCursorTexture;

    /// <summary>
    /// Hotspot offsets in texture pixels passed to Cursor.SetCursor. The default and blocked
    /// cursors click at (5,5) and the moving cursor at (20,20), while the add and delete cursors
    /// use the top-left corner.
    /// </summary>
    private Vector2 _defaultCursorOffset = new Vector2(5, 5);
    private Vector2 _movingCameraCursorOffset = new Vector2(20, 20);

    /// <summary>
    /// True while Update shows the default cursor because the pointer is over UI. It keeps Update
    /// from calling Cursor.SetCursor every frame, and it tells Update to restore the state's
    /// graphics when the pointer leaves.
    /// </summary>
    private bool _isTempDefaultCursor;

    /// <summary>
    /// The last two logical states. SetCursor shifts _cursorState into _previousCursorState before
    /// storing the new one. The visible image may differ from _cursorState while the pointer is
    /// over UI or placement is blocked.
    /// </summary>
    private CursorState _previousCursorState;
    private CursorState _cursorState;
    private enum CursorState
    {
        Default,
        Delete,
        Add,
        CameraMove,
        ActionBlocked,
    }

    /// <summary>
    /// Read live from the main controller; when on, SetCursorGraphics shows the delete cursor even
    /// for the Add state.
    /// </summary>
    private bool _isRemovingModeOn { get { return EditorSTF.MainController.IsRemovingModeOn; } }

    // ------- MONO BEHAVIOUR METHODS -------

    private void Start()
    {
        // Shows the default image before any mode event arrives; _cursorState already holds
        // Default, the enum's first value.
        SetDefaultCursor();

        EditorSTF.DeleteObjectsController.OnDeleteModeChangedState += OnDeleteModeChangedState;
        EditorSTF.WaypointsEditorController.OnWaypointsAddModeChangedState += OnWaypointsAddModeChangedState;
        EditorSTF.WaypointsEditorController.OnSearchPointsAddModeChangedState += OnSearchPointsAddModeChangedState;
        EditorSTF.WaypointsEditorController.OnWaypointsMoveFromAddModeChangedState += OnWaypointsMoveFromAddModeChangedState;
        EditorSTF.WaypointsEditorController.OnWaypointsMoveToAddModeChangedState += OnWaypointsMoveToAddModeChangedState;
        EditorSTF.WaypointsEditorController.OnAssignedNPCModeChangedState += OnAssignedNPCModeChangedState;
        EditorSTF.WaypointsEditorController.OnAssignedWaypointToNPCChangedState += OnAssignedWaypointToNPCChangedState;
        EditorSTF.MoveBuildingController.OnMoveBuildingChangeState += OnMoveBuildingChangeState;
    }

    /// <summary>
    /// Each controller is checked for null first, so one that is already gone at teardown is
    /// skipped instead of throwing.
    /// </summary>
    private void OnDestroy()
    {
        if (EditorSTF.DeleteObjectsController != null)
        {
            EditorSTF.DeleteObjectsController.OnDeleteModeChangedState -= OnDeleteModeChangedState;
        }
        if (EditorSTF.WaypointsEditorController != null)
        {
            EditorSTF.WaypointsEditorController.OnWaypointsMoveToAddModeChangedState -= OnWaypointsMoveToAddModeChangedState;
            EditorSTF.WaypointsEditorController.OnWaypointsMoveFromAddModeChangedState -= OnWaypointsMoveFromAddModeChangedState;
            EditorSTF.WaypointsEditorController.OnWaypointsAddModeChangedState -= OnWaypointsAddModeChangedState;
            EditorSTF.WaypointsEditorController.OnSearchPointsAddModeChangedState -= OnSearchPointsAddModeChangedState;
            EditorSTF.WaypointsEditorController.OnAssignedNPCModeChangedState -= OnAssignedNPCModeChangedState;
            EditorSTF.WaypointsEditorController.OnAssignedWaypointToNPCChangedState -= OnAssignedWaypointToNPCChangedState;
        }
        if (EditorSTF.MoveBuildingController != null)
        {
            EditorSTF.MoveBuildingController.OnMoveBuildingChangeState -= OnMoveBuildingChangeState;
        }
    }

    // ------- METHODS -------

    private void Update()
    {
        // The default cursor is forced over UI only while the camera isn't looking, so a camera
        // drag that crosses a panel keeps its cursor.
        if (EventSystem.current.IsPointerOverGameObject() && !EditorSTF.EditorCameraGizmoController.Cam1.IsLooking)
        {
            if (!_isTempDefaultCursor)
            {
                _isTempDefaultCursor = true;
                SetDefaultCursor();
            }
        }
        else
        {
            if (_isTempDefaultCursor)
            {
                // Re-applies the stored state's graphics without going through SetCursor, so the
                // previous/current pair is left untouched.
                SetCursorGraphics(_cursorState);
                _isTempDefaultCursor = false;
            }
        }
    }

    /// <summary>
    /// Re-applies the current state through SetCursor, which also copies it into
    /// _previousCursorState. With current Add and previous Default, both become Add after a
    /// refresh.
    /// </summary>
    public void RefreshCursor()
    {
        SetCursor(_cursorState);
    }

    /// <summary>
    /// Swaps current and previous. With current Delete and previous Add, the call leaves current
    /// Add and previous Delete, so two calls in a row toggle back.
    /// </summary>
    public void SetPreviousCursorState()
    {
        SetCursor(_previousCursorState);
    }

    private void SetCursor(CursorState state, bool resetPreviousIfDefault = false)
    {
        _previousCursorState = _cursorState;
        _cursorState = state;

        // Mode handlers pass true so that turning a mode off also clears the remembered state;
        // SetPreviousCursorState then can't bring back a mode that was closed.
        if (resetPreviousIfDefault && _cursorState == CursorState.Default)
        {
            _previousCursorState = CursorState.Default;
        }

        SetCursorGraphics(state);
    }

    private void SetCursorGraphics(CursorState state)
    {
        // Without the gizmo controller the camera's looking flag can't be read, so the cursor is
        // left as it is.
        if (EditorSTF.EditorCameraGizmoController == null)
        {
            return;
        }

        // Blocked placement overrides every state, including the default cursor over UI.
        if (EditorSTF.MoveBuildingController.IsMovingObject && !EditorSTF.MoveBuildingController.CanPlaceObjects)
        {
            SetBlockedCursor();
        }
        else
        {
            if (EventSystem.current.IsPointerOverGameObject() || state == CursorState.Default)
            {
                // While the camera is looking, this falls through to the state checks. For the
                // Default state none of them match unless removing mode is on, so the cursor stays
                // as it was.
                if (!EditorSTF.EditorCameraGizmoController.Cam1.IsLooking)
                {
                    SetDefaultCursor();
                    return;
                }
            }

            // Add wins only while removing mode is off. Otherwise the next branch shows delete for
            // Add, for Delete, or for any state while removing mode is on. CameraMove is reached
            // only with removing mode off.
            if (state == CursorState.Add && !_isRemovingModeOn)
            {
                SetAddCursor();
            }
            else if (state == CursorState.Delete || _isRemovingModeOn)
            {
                SetDeleteCursor();
            }
            else if (state == CursorState.CameraMove)
            {
                SetMovingCursor();
            }
        }
    }

    /// <summary>
    /// The bool is ignored; the refresh re-runs the blocked-placement check in SetCursorGraphics.
    /// </summary>
    public void OnCanPlaceObjectStateChanged(bool state)
    {
        RefreshCursor();
    }

    /// <summary>
    /// The palette object type doesn't affect the cursor; only the on/off flag does.
    /// </summary>
    private void OnDeleteModeChangedState(bool state, PaletteObjectType objectType)
    {
        SetCursor(state ? CursorState.Delete : CursorState.Default, true);
    }

    private void OnWaypointsAddModeChangedState(bool state)
    {
        SetCursor(state ? CursorState.Add : CursorState.Default, true);
        // The selection box is blocked while points are being added and released when the mode
        // ends; the search-point handler below does the same.
        EditorSTF.SelectionBox.IsBlocked = state;
    }

    private void OnSearchPointsAddModeChangedState(bool state)
    {
        SetCursor(state ? CursorState.Add : CursorState.Default, true);
        EditorSTF.SelectionBox.IsBlocked = state;
    }

    /// <summary>
    /// The move-to, move-from and NPC-assignment modes share the add cursor but leave the selection
    /// box alone.
    /// </summary>
    private void OnWaypointsMoveToAddModeChangedState(bool state)
    {
        SetCursor(state ? CursorState.Add : CursorState.Default, true);
    }

    private void OnWaypointsMoveFromAddModeChangedState(bool state)
    {
        SetCursor(state ? CursorState.Add : CursorState.Default, true);
    }

    private void OnAssignedNPCModeChangedState(bool state)
    {
        SetCursor(state ? CursorState.Add : CursorState.Default, true);
    }

    private void OnAssignedWaypointToNPCChangedState(bool state)
    {
        SetCursor(state ? CursorState.Add : CursorState.Default, true);
    }

    private void OnMoveBuildingChangeState(bool state)
    {
        // Moving a building keeps the logical state and only refreshes, so the blocked cursor can
        // appear while the selection box is disabled.
        EditorSTF.SelectionBox.IsBlocked = state;
        RefreshCursor();
    }

    /// <summary>
    /// These public setters change only the image, not _cursorState, so the next RefreshCursor or
    /// the pointer leaving UI replaces them. TextEventEditRect calls them directly during
    /// right-button drags.
    /// </summary>
    public void SetDefaultCursor()
    {
        Cursor.SetCursor(DefaultCursorTexture, _defaultCursorOffset, CursorMode.Auto);
    }

    public void SetDeleteCursor()
    {
        Cursor.SetCursor(DeleteCursorTexture, Vector2.zero, CursorMode.Auto);
    }

    public void SetAddCursor()
    {
        Cursor.SetCursor(AddCursorTexture, Vector2.zero, CursorMode.Auto);
    }

    public void SetMovingCursor()
    {
        Cursor.SetCursor(MovingCameraCursorTexture, _movingCameraCursorOffset, CursorMode.Auto);
    }

    private void SetBlockedCursor()
    {
        Cursor.SetCursor(ActionBlockedCursorTexture, _defaultCursorOffset, CursorMode.Auto);
    }
}
