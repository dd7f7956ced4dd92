/*
 * Holds the editor's view toggles as properties whose setters store the value and raise a matching
 * bool event. The event fires on every assignment, even when the value does not change, so
 * subscribers receive each write. Start pushes the initial piles, waypoint line and waypoint path
 * visibility to the controllers that draw them.
 */
using UnityEngine;

public class SiegeEditorOptions : MonoBehaviour
{
    /// <summary>
    /// Defaults: waypoint lines and object outlines start on, and every other option starts off.
    /// </summary>
    private bool _isWaypointsLinesOn = true;
    private bool _isPilesViewOn = false;
    private bool _isWaypointsPathsOn = false;
    private bool _isObjectsOutlineOn = true;
    private bool _isHeaderModeReadOnly = false;
    private bool _isNavmeshValidationOn = false;
    private bool _isObjectsButtonVisibilityOn = false;


    #region [PROPERTIES]
    public bool IsHeaderModeReadOnly
    {
        get { return _isHeaderModeReadOnly; }
        // Every setter follows the same pattern: store the value first, then notify listeners with
        // the stored value.
        set
        {
            _isHeaderModeReadOnly = value;
            if (OnHeaderModeStateChanged != null)
            {
                OnHeaderModeStateChanged.Invoke(_isHeaderModeReadOnly);
            }
        }
    }

    public bool IsWaypointsLinesOn
    {
        get { return _isWaypointsLinesOn; }
        set
        {
            _isWaypointsLinesOn = value;
            if (OnWaypointsLinesStateChanged != null)
            {
                OnWaypointsLinesStateChanged.Invoke(_isWaypointsLinesOn);
            }
        }
    }
    public bool IsWaypointsPathsOn
    {
        get { return _isWaypointsPathsOn; }
        set
        {
            _isWaypointsPathsOn = value;
            if (OnWaypointsPathsStateChanged != null)
            {
                OnWaypointsPathsStateChanged.Invoke(_isWaypointsPathsOn);
            }
        }
    }

    public bool IsPileViewOn
    {
        get { return _isPilesViewOn; }
        set
        {
            _isPilesViewOn = value;
            if (OnPilesViewStateChanged != null)
            {
                OnPilesViewStateChanged.Invoke(_isPilesViewOn);
            }
        }
    }

    public bool IsNavmeshValidationOn
    {
        get { return _isNavmeshValidationOn; }
        set
        {
            _isNavmeshValidationOn = value;
            if (OnNavmeshValidationStateChanged != null)
            {
                OnNavmeshValidationStateChanged.Invoke(_isNavmeshValidationOn);
            }
        }
    }

    public bool IsObjectsOutlineOn
    {
        get { return _isObjectsOutlineOn; }
        set
        {
            _isObjectsOutlineOn = value;
            if (OnObjectsOutlineStateChanged != null)
            {
                OnObjectsOutlineStateChanged.Invoke(_isObjectsOutlineOn);
            }
        }
    }

    public bool IsObjectsButtonVisibilityOn
    {
        get { return _isObjectsButtonVisibilityOn; }
        set
        {
            _isObjectsButtonVisibilityOn = value;
            if (OnObjectsButtonVisibilityChanged != null)
            {
                OnObjectsButtonVisibilityChanged.Invoke(_isObjectsButtonVisibilityOn);
            }
        }
    }
    #endregion

    #region [EVENTS]
    public event System.Action<bool> OnPilesViewStateChanged;
    public event System.Action<bool> OnWaypointsLinesStateChanged;
    public event System.Action<bool> OnWaypointsPathsStateChanged;
    public event System.Action<bool> OnObjectsOutlineStateChanged;
    public event System.Action<bool> OnHeaderModeStateChanged;
    public event System.Action<bool> OnNavmeshValidationStateChanged;
    public event System.Action<bool> OnObjectsButtonVisibilityChanged;
    #endregion [EVENTS]

    void Start()
    {
        // Assigning the field's own value fires OnPilesViewStateChanged, so any subscriber
        // registered before Start receives the initial state.
        IsPileViewOn = _isPilesViewOn;
        EditorSTF.MainController.ObjectsEditorController.SetPilesButtonVisiblity(IsPileViewOn);
        // Waypoint lines and paths are applied directly to the waypoint controller; their change
        // events do not fire here.
        EditorSTF.WaypointsEditorController.SetWaypointLinesVisibility(IsWaypointsLinesOn);
        EditorSTF.WaypointsEditorController.SetWaypointPathsVisibility(IsWaypointsPathsOn);
    }
}
