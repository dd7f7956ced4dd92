/*
 * Flies the editor camera in free-look mode from keyboard, gamepad axes, mouse and scroll wheel,
 * writing straight to this transform each frame. Update first checks the editor mode and text or
 * console input. It then applies either analog-stick movement or WASD/arrow movement, always adds
 * the vertical keys, turns with the mouse while IsLooking is set, and ends with scroll zoom.
 * IsLooking follows the right mouse button unless IsMouseMovingBlocked is set from outside.
 * Starting or stopping a look also changes the editor cursor when a cursor controller exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EditorFreeCamera : MonoBehaviour
{
    /// <summary>
    /// Yaw being built for this frame, taken from the Euler y angle.
    /// </summary>
    private float _rotationX;
    /// <summary>
    /// Pitch being built for this frame, taken from the Euler x angle and kept out of the 90..270
    /// band.
    /// </summary>
    private float _rotationY;

    public float movementSpeed = 100;
    public float rotationSpeed = 100;
    public float zoomSensitivity = 10f;
    public float fastZoomSensitivity = 50f;

    /// <summary>
    /// Dead zone for the gamepad axes: a value counts as input only when its magnitude reaches
    /// 0.001.
    /// </summary>
    private float _analogClamp = 0.001f;

    /// <summary>
    /// When true, Update skips the right-mouse check, so looking can neither start nor stop from
    /// the mouse.
    /// </summary>
    public bool IsMouseMovingBlocked { get; set; }

    public bool IsLooking { get; private set; }

    private void OnDestroy() => IsMouseMovingBlocked = false;

    public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
    }

    private void GetMouseKeyDown()
    {
        if (!EditorSTF.MainController.IsEditorInGivenMode(EditorMode.FREE_LOOK))
        {
            return;
        }

        // A press starts looking and a release ends it, so IsLooking normally lasts only while the
        // right button is held.
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            StartLooking();
        }
        else if (Input.GetKeyUp(KeyCode.Mouse1))
        {
            StopLooking();
        }
    }

    private void Update()
    {
        // Typing into a field or the console must not move the camera, and nothing here runs
        // outside free-look mode.
        if (EditorHotkeysController.IsInputFieldActive ||
            SiegeInput.IsConsoleRunning || 
            !EditorSTF.MainController.IsEditorInGivenMode(EditorMode.FREE_LOOK))
        {
            return;
        }

        // unity analog movement
        var unityAnalog1X = Input.GetAxis("Joy2 X");
        var unityAnalog1Y = Input.GetAxis("Joy2 Y");

        if (!IsMouseMovingBlocked)
        {
            GetMouseKeyDown();
        }

        bool fastMove = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        // Holding either Shift triples the speed, e.g. 100 becomes 300 units per second. Unscaled
        // delta time keeps the camera moving when the game's time scale is zero.
        float appliedMovementSpeed = fastMove ? movementSpeed * 3 : movementSpeed;
        var unity1X = Input.GetAxis("Joy X");
        var unity1Y = Input.GetAxis("Joy Y");
        var unity2X = Input.GetAxis("Gamepad Trigger");

        // Any analog axis past the dead zone switches this frame to stick control and skips the
        // WASD block entirely.
        if (IsValueOutOfClamp(unity1X) || IsValueOutOfClamp(unity1Y) || IsValueOutOfClamp(unity2X) ||
            IsValueOutOfClamp(unityAnalog1X) || IsValueOutOfClamp(unityAnalog1Y))
        {
            if (unity1X != 0)
            {
                // The two negations cancel, so a positive axis moves right. Stick movement is ten
                // times the key speed, e.g. full tilt at speed 100 gives 1000 units per second.
                transform.position += -transform.right * appliedMovementSpeed * Time.unscaledDeltaTime * -unity1X * 10;
            }

            if (unity1Y != 0)
            {
                transform.position += -transform.forward * appliedMovementSpeed * Time.unscaledDeltaTime * unity1Y * 10;
            }

            if (unity2X != 0)
            {
                transform.position += transform.up * appliedMovementSpeed * Time.unscaledDeltaTime * unity2X * 10;
            }

            // Stick rotation is applied per frame, not per second: at rotationSpeed 100 a full
            // tilt turns 10 degrees each frame.
            _rotationX = transform.localEulerAngles.y + unityAnalog1X * (rotationSpeed / 10);
            _rotationY = transform.localEulerAngles.x + unityAnalog1Y * (rotationSpeed / 10);

            // Euler x comes back in 0..360, so looking up gives values near 360 and looking down
            // gives values near 90. A result strictly between 90 and 270 would tip past vertical,
            // so the old pitch is kept: e.g. 85 plus 10 gives 95, which falls back to 85.
            if (_rotationY > 90 && _rotationY < 270)
            {
                _rotationY = transform.localEulerAngles.x;
            }

            transform.localEulerAngles = new Vector3(_rotationY, _rotationX, 0);
        }
        else
        {
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            {
                transform.position += -transform.right * appliedMovementSpeed * Time.unscaledDeltaTime;
            }

            if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            {
                transform.position += transform.right * appliedMovementSpeed * Time.unscaledDeltaTime;
            }

            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            {
                transform.position += transform.forward * appliedMovementSpeed * Time.unscaledDeltaTime;
            }

            if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            {
                transform.position += -transform.forward * appliedMovementSpeed * Time.unscaledDeltaTime;
            }
        }

        // E and Q move along the camera's own up axis, while R/F and the Page keys below move
        // along world up regardless of tilt.
        if (Input.GetKey(KeyCode.E))
        {
            transform.position += transform.up * appliedMovementSpeed * Time.unscaledDeltaTime;
        }
        if (Input.GetKey(KeyCode.Q))
        {
            transform.position += -transform.up * appliedMovementSpeed * Time.unscaledDeltaTime;
        }
        if (Input.GetKey(KeyCode.R) || Input.GetKey(KeyCode.PageUp))
        {
            transform.position += Vector3.up * appliedMovementSpeed * Time.unscaledDeltaTime;
        }
        if (Input.GetKey(KeyCode.F) || Input.GetKey(KeyCode.PageDown))
        {
            transform.position += -Vector3.up * appliedMovementSpeed * Time.unscaledDeltaTime;
        }

        // looking around
        if (IsLooking)
        {
            // Mouse deltas are scaled by rotationSpeed/50, which is 2 degrees per axis unit at the
            // default. Mouse Y is subtracted, so moving the mouse up pitches the view up.
            _rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * (rotationSpeed / 50);
            _rotationY = transform.localEulerAngles.x - Input.GetAxis("Mouse Y") * (rotationSpeed / 50);

            if (_rotationY > 90 && _rotationY < 270)
            {
                _rotationY = transform.localEulerAngles.x;
            }

            transform.localEulerAngles = new Vector3(_rotationY, _rotationX, 0);
        }

        // While the static scrolling flag is set, the wheel is left alone and no zoom happens this
        // frame.
        if (EditorHotkeysController.IsScrolling)
        {
            return;
        }

        // moving forward and backward through scrolling
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0)
        {
            float appliedZoomSensitivity = fastMove ? fastZoomSensitivity : zoomSensitivity;
            transform.position += transform.forward * scroll * appliedZoomSensitivity;
        }
    }

    /// <summary>
    /// The test is inclusive, so exactly 0.001 or -0.001 counts as input.
    /// </summary>
    private bool IsValueOutOfClamp(float value) => value >= _analogClamp || value <= -_analogClamp;

    public void StartLooking()
    {
        IsLooking = true;

        if (EditorSTF.CursorEditorController != null)
        {
            EditorSTF.CursorEditorController.SetMovingCursor();
        }
    }

    /// <summary>
    /// Disabling the component ends looking, so the cursor set by StartLooking is put back.
    /// </summary>
    private void OnDisable()
    {
        StopLooking();
    }

    public void StopLooking()
    {
        IsLooking = false;

        if (EditorSTF.CursorEditorController != null)
        {
            EditorSTF.CursorEditorController.SetPreviousCursorState();
        }
    }
}
