/*
 * Drives a camera rig made of three holder transforms: the move holder pans, the rotate holder
 * yaws, and the zoom holder carries the local offset. The actual Camera eases toward the zoom
 * holder and looks at the move holder. The load balancer calls UpdateTick after InitCameraSystem
 * registers it, and OnDestroy unregisters it. Each tick uses scavenge handling, which follows the
 * selected character at a fixed offset, or castle handling, which covers bounded panning, yaw,
 * stepped zoom or an eased centering. Input stays off until the loading screen fades out. A static
 * block flag and stopped time freeze the controls, but an active centering keeps running.
 */
using System;
using UnityEngine;

public class CameraSystem : MonoBehaviour, ILoadBalancerTick, ILoadBalancer {
    /// <summary>
    /// Distance in pixels from a screen edge that triggers edge sliding.
    /// </summary>
    private const float Border = 2f;
    private const float HoldMoveSensitivity = 2f;
    /// <summary>
    /// World distance above which centering starts and below which it ends.
    /// </summary>
    private const float DistanceAfterCenteringIsNeeded = 5f;
    /// <summary>
    /// Multiplied by unscaled delta time to get a per-tick lerp fraction: at 60 fps, 5 × 0.0167 ≈
    /// 0.083.
    /// </summary>
    private const float MoveCameraLerpTimeMod = 5f;
    /// <summary>
    /// The terrain ray starts this far above the move holder's height and is cast the same length
    /// downward.
    /// </summary>
    private const float MinDistanceAboveTerrain = 250f;

    public Camera Camera;
    public Transform CameraMoveHolder;
    public Transform CameraRotateHolder;
    public Transform CameraZoomHolder;
    public AudioListener AudioListener;
    public AudioSource WeatherAudioSource;
    public float KeyboardMoveSpeed = 80f;
    public float CastleCentreSpeed = 10f;
    public float ScavangeCentreSpeed = 0.1f;
    public float CastleRadius = 200f;
    public float CastleHeightModificator = 200f;
    public float ScavangeRadius = 100f;
    public float ScavangeHeightModificator = 100f;
    /// <summary>
    /// Clamped to 0..MaxZoom in ZoomCamera and mapped to an angle between MinAngle and MaxAngle.
    /// </summary>
    public int ZoomStep = 0;
    public int MaxAngle = 120;
    public int MinAngle = 90;
    public int MaxZoom = 2;
    public float ZoomLerpSpeed = 0.1f;
    public Vector3 CameraPositionOnScavange = new Vector3(0f, 120f, -110f);

    [Header("Castle borders")]
    public float MinX = 2150f;
    public float MaxX = 2400f;
    public float MinZ = 1800f;
    public float MaxZ = 2300f;

    private bool _blockZoom = false;
    private bool _blockEdgeSliding = false;
    private bool _centering = false;
    private float _thisFrameLerpTime;
    private float _thisFrameCentreSpeed;
    private float _currentAngle = 90f;
    private float _mouseWheelAxis = 0f;
    /// <summary>
    /// Static, so every instance shares it through BlockCamera and UnblockCamera.
    /// </summary>
    private static bool _isBlocked = false;
    private Vector3 _desiredPositon;
    private Vector3 _leftRightMove;
    private Vector3 _forwardBackwardMove;
    private Vector3 _cameraTargetZoomPosition;
    private Vector3 _spawnPosition;
    private Vector3 _spawnRotation;
    private Vector3 _spawnZoom;
    private Vector3 _targetDestinationScavange;
    private int _loadBalancerId;

    /// <summary>
    /// Read on each call, so it follows the current game mode.
    /// </summary>
    public float Radius {
        get {
            return StaticTagFinder.GameModeManager.ActualMode == GameMode.Scavenge ? ScavangeRadius : CastleRadius;
        }
    }

    public float HeightModificator {
        get {
            return StaticTagFinder.GameModeManager.ActualMode == GameMode.Scavenge ? ScavangeHeightModificator : CastleHeightModificator;
        }
    }

    public bool BlockInteraction { get; private set; }

    public void InitCameraSystem() {
        AddLoadBalancerTick();
        _desiredPositon = CameraMoveHolder.position;
    }

    /// <summary>
    /// The single UpdateTick runs before the spawn values are captured, so
    /// _cameraTargetZoomPosition and _desiredPositon hold computed values. DefaultCameraPosition
    /// then reapplies what was captured.
    /// </summary>
    private void Start() {
        _blockEdgeSliding = true;
        BlockInteraction = true;
        StaticTagFinder.LoadingScreen.AddOrInvokeOnLoadingSceenFadeOutAction(UnlockCameraMovement);
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.PlacingBuilding, true, () => _blockZoom = true);
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.PlacingBuilding, false, () => _blockZoom = false);
        // Entering castle mode resets the camera unless the previous mode was placing a building
        // or a castle text event.
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Castle, true, TryResetCameraOnChangedToCastleMode);

        UpdateTick();
        _spawnZoom = _cameraTargetZoomPosition;
        _spawnRotation = CameraRotateHolder.transform.localEulerAngles;
        _spawnPosition = _desiredPositon;
        DefaultCameraPosition();
    }
    /// <summary>
    /// Removes itself so it runs once. Edge sliding is re-enabled only outside the editor.
    /// </summary>
    private void UnlockCameraMovement() {
        StaticTagFinder.LoadingScreen.RemoveOnLoadingSceenFadeOutAction(UnlockCameraMovement);

        if (!Application.isEditor) {
            _blockEdgeSliding = false;
        }
        BlockInteraction = false;
    }

    private void TryResetCameraOnChangedToCastleMode() {
        GameMode previousGameMode = StaticTagFinder.GameModeManager.PreviousMode;
        if (previousGameMode != GameMode.PlacingBuilding && 
            (previousGameMode != GameMode.CastleTextEvent)) {
            DefaultCameraPosition();
        }
    }

    private void DefaultCameraPosition() {
        CameraZoomHolder.transform.localPosition = _spawnZoom;
        CameraRotateHolder.transform.localEulerAngles = _spawnRotation;
        CameraMoveHolder.transform.position = _spawnPosition;
        _cameraTargetZoomPosition = _spawnZoom;
        ZoomStep = 0;
    }

    /// <summary>
    /// Only ScavengeSpawnerData changes the yaw; any other type, and null, just logs an error.
    /// </summary>
    public void SetCameraYRotation(InteractiveBaseData interactiveBaseData) {
        if (interactiveBaseData is ScavengeSpawnerData) {
            ScavengeSpawnerData scavengeSpawnerData = interactiveBaseData as ScavengeSpawnerData;
            Vector3 newScavangeCameraYAxis = CameraRotateHolder.transform.localEulerAngles;
            newScavangeCameraYAxis.y = scavengeSpawnerData.CameraYRotation;
            CameraRotateHolder.transform.localEulerAngles = newScavangeCameraYAxis;
        } else {
            Debug.LogError("[CameraSystem] Can't change camera rotation, because interactive base data is null");
        }
    }

    void OnDestroy() {
        RemoveLoadBalancerTick();
    }

    private void InitFrameData() {
        // Uses unscaled time, so movement still eases while the time scale is zero.
        _thisFrameLerpTime = Time.unscaledDeltaTime * MoveCameraLerpTimeMod;
    }

    public void UpdateTick() {
        InitFrameData();
        // && binds before ||, so an active centering runs even when the camera is blocked or time
        // is stopped.
        if (!_isBlocked && !TimeController.IsTimeStoppedBySystem() || _centering) {
            if (GameMode.Scavenge == StaticTagFinder.GameModeManager.ActualMode) {
                ScavengeCameraUpdate();
                _thisFrameCentreSpeed = ScavangeCentreSpeed;
            } else {
                NormalCameraUpdate();
                _thisFrameCentreSpeed = CastleCentreSpeed;
            }
        }
        // Runs every tick, even while blocked, so the camera keeps catching up with the zoom
        // holder.
        CameraFollow();
    }

    private void ScavengeCameraUpdate() {
        RotateCamera();
        MoveCameraScavange();
    }

    private void NormalCameraUpdate() {
        if (_centering) {
            CenterCamera();
        } else {
            SetMouseWheelAxis();
            KeyboardMove();
            RotateCamera();
            ZoomCamera();
        }
    }

    private void CameraFollow() {
        // The fraction is not scaled by delta time. Lerp clamps it to 1, so the castle value of 10
        // snaps the camera into place, while the scavenge value of 0.1 closes 10% of the gap per
        // tick.
        Camera.transform.position = Vector3.Lerp(Camera.transform.position, CameraZoomHolder.transform.position, _thisFrameCentreSpeed);
        Camera.transform.LookAt(CameraMoveHolder);
    }

    /// <summary>
    /// The mouse wheel moves the zoom step by one. The next-zoom key cycles it 0→1→2→0 when MaxZoom
    /// is 2. The step becomes an angle, and the angle becomes a local y/z offset on a circle of
    /// Radius, lifted when terrain rises above it.
    /// </summary>
    private void ZoomCamera() {
        if (_blockZoom) {
            return;
        }

        if (!BlockInteraction) {
            if (_mouseWheelAxis > float.Epsilon) {
                ZoomStep++;
            } else if (_mouseWheelAxis < -float.Epsilon) {
                ZoomStep--;
            }
        }

        if (SiegeInput.GetKeyDown(SiegeKeyCode.CameraNextZoom) && !TimeController.IsTimeStoppedBySystem()) {
            ZoomStep++;
            if (ZoomStep > MaxZoom) {
                ZoomStep = 0;
            }
        }

        ZoomStep = Mathf.Clamp(ZoomStep, 0, MaxZoom);
        // This is integer arithmetic and needs MaxZoom above zero. With the defaults, step 1 gives
        // 90 + 1×30/2 = 105 and step 2 gives 120.
        _currentAngle = MinAngle + ZoomStep * (MaxAngle - MinAngle) / (MaxZoom);

        RaycastHit rayHit;
        // Cast down from MinDistanceAboveTerrain above the move holder's height, at the zoom
        // holder's x/z, against terrain and indestructible models.
        bool didHitSomething = Physics.Raycast(new Vector3(CameraZoomHolder.transform.position.x, CameraMoveHolder.transform.position.y + MinDistanceAboveTerrain, CameraZoomHolder.transform.position.z),
            Vector3.down, out rayHit, MinDistanceAboveTerrain, LayerMasks.TerrainAndIndestructableModels);

        if (didHitSomething && rayHit.point.y > CameraZoomHolder.transform.position.y) {
            // Ground above the zoom holder sets y to 50 above the hit point, relative to the move
            // holder's height.
            float yOffset = rayHit.point.y - CameraMoveHolder.position.y + 50f;
            var newCameraHeight = (float)(Radius * Math.Cos((90f + _currentAngle) * Math.PI / 180));
            _cameraTargetZoomPosition = new Vector3(CameraZoomHolder.transform.localPosition.x, yOffset, newCameraHeight);
        } else {
            _currentAngle = Mathf.Clamp(_currentAngle, MinAngle, MaxAngle);
            // With castle radius 200 and height 200: at 90°, cos 180° = -1 and sin 180° = 0,
            // giving z = -200 and y = 200. At 120°, z ≈ -173 and y = 200 - 100 = 100, which is
            // lower and closer.
            var z = (float)(Radius * Math.Cos((90f + _currentAngle) * Math.PI / 180));
            var y = (float)(HeightModificator + (Radius * Math.Sin((90f + _currentAngle) * Math.PI / 180)));

            // If the hit lies at or above that height, the previous target is kept.
            if (!didHitSomething || rayHit.point.y < y + CameraMoveHolder.transform.position.y) {
                _cameraTargetZoomPosition = new Vector3(CameraZoomHolder.transform.localPosition.x, y, z);
            }
        }

        // Within 2 units (squared 4), the target snaps to the current position so easing stops.
        // Otherwise the holder closes a ZoomLerpSpeed fraction of the gap per call.
        if ((CameraZoomHolder.transform.localPosition - _cameraTargetZoomPosition).sqrMagnitude < 4f) {
            _cameraTargetZoomPosition = CameraZoomHolder.transform.localPosition;
        } else {
            CameraZoomHolder.transform.localPosition = Vector3.Lerp(CameraZoomHolder.transform.localPosition, _cameraTargetZoomPosition, ZoomLerpSpeed);
        }
    }

    /// <summary>
    /// Needs a selected character. X and z follow it exactly, and height eases by ZoomLerpSpeed
    /// only when it differs by more than 1 unit.
    /// </summary>
    private void MoveCameraScavange() {
        CameraZoomHolder.transform.localPosition = CameraPositionOnScavange;
        if (Mathf.Abs(CameraMoveHolder.transform.position.y - StaticTagFinder.UnitsManager.SelectedCharacter.transform.position.y) > 1f) {
            _targetDestinationScavange.x = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position.x;
            _targetDestinationScavange.y = Mathf.Lerp(CameraMoveHolder.transform.position.y, StaticTagFinder.UnitsManager.SelectedCharacter.transform.position.y, ZoomLerpSpeed);
            _targetDestinationScavange.z = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position.z;
        } else {
            _targetDestinationScavange.x = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position.x;
            _targetDestinationScavange.y = CameraMoveHolder.transform.position.y;
            _targetDestinationScavange.z = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position.z;
        }
        CameraMoveHolder.transform.position = _targetDestinationScavange;
    }

    private void RotateCamera() {
        float yRotation = 0f;

        // A right-drag adds 3° per unit of Mouse X, and keys add a flat 3° per tick, not scaled by
        // time.
        if (Input.GetMouseButton(1) && !BlockInteraction) {
            yRotation += Input.GetAxis("Mouse X") * 3f;
        }

        if (SiegeInput.GetKey(SiegeKeyCode.CameraRotateLeft)) {
            yRotation +=  3f;
        }

        if (SiegeInput.GetKey(SiegeKeyCode.CameraRotateRight)) {
            yRotation -= 3f;
        }

        // Only yaw is applied; the existing x and z angles are left as they are.
        CameraRotateHolder.Rotate(new Vector3(0f,
            yRotation,
            0f));
    }

    private void KeyboardMove() {
        Vector3 move;
        if (!BlockInteraction) {
            var horizontal = Input.GetAxis("Horizontal");
            var vertical = Input.GetAxis("Vertical");
            // Axis input runs along the zoom holder's facing. Edge and key movement below add
            // KeyboardMoveSpeed on top.
            move = CameraZoomHolder.forward * vertical + CameraZoomHolder.right * horizontal;
        } else {
            move = Vector3.zero;
        }

        _forwardBackwardMove = Vector3.zero;
        _leftRightMove = Vector3.zero;

        _desiredPositon = CameraMoveHolder.position;
        // Because of the else-if, left wins over right and down wins over up when both are active.
        if ((Input.mousePosition.x < Border && !_blockEdgeSliding) || SiegeInput.GetKey(SiegeKeyCode.CameraLeft)) {
            _leftRightMove += -CameraZoomHolder.right * KeyboardMoveSpeed;
        } else if ((Input.mousePosition.x > Screen.width - Border && !_blockEdgeSliding) || SiegeInput.GetKey(SiegeKeyCode.CameraRight)) {
            _leftRightMove += CameraZoomHolder.right * KeyboardMoveSpeed;
        }

        if ((Input.mousePosition.y < Border && !_blockEdgeSliding) || SiegeInput.GetKey(SiegeKeyCode.CameraDown)) {
            _forwardBackwardMove += -CameraZoomHolder.forward * KeyboardMoveSpeed;
        } else if ((Input.mousePosition.y > Screen.height - Border && !_blockEdgeSliding) || SiegeInput.GetKey(SiegeKeyCode.CameraUp)) {
            _forwardBackwardMove += CameraZoomHolder.forward * KeyboardMoveSpeed;
        }
        move += _forwardBackwardMove + _leftRightMove;

        // Example: one held key at speed 80 and 60 fps gives 80 × 20 × 0.0167 ≈ 27 units of target
        // offset. The holder is clamped and then moves about 8% of the gap this tick.
        _desiredPositon = CameraMoveHolder.transform.position + (move * 20f * Time.unscaledDeltaTime);
        ClampDesiredPosition();
        CameraMoveHolder.position = Vector3.Lerp(CameraMoveHolder.position, _desiredPositon, _thisFrameLerpTime);
    }

    private void SetMouseWheelAxis() {
        _mouseWheelAxis = SiegeInput.MouseScrollAxis;
    }

    public static void BlockCamera() {
        _isBlocked = true;
    }

    public static void UnblockCamera() {
        _isBlocked = false;
    }

    /// <summary>
    /// Moves along the rotate holder's axes at 2 units per moveFactor unit, with no delta time. It
    /// reuses the last tick's lerp fraction, and then runs ZoomCamera so the zoom follows the
    /// terrain.
    /// </summary>
    public void HoldMoveCamera(Vector3 moveFactor) {
        _forwardBackwardMove = Vector3.zero;
        _leftRightMove = Vector3.zero;

        _desiredPositon = CameraMoveHolder.position;
        _leftRightMove += CameraRotateHolder.right * moveFactor.x * HoldMoveSensitivity;
        _forwardBackwardMove += CameraRotateHolder.forward * moveFactor.y * HoldMoveSensitivity;
        _desiredPositon += _forwardBackwardMove + _leftRightMove;
        ClampDesiredPosition();
        CameraMoveHolder.position = Vector3.Lerp(CameraMoveHolder.position, _desiredPositon, _thisFrameLerpTime);
        ZoomCamera();
    }

    public void InstantCenterOnPosition(Vector3 pos) {
        _centering = false;
        // Cancels centering and jumps on x/z while keeping the current height.
        CameraMoveHolder.position = new Vector3(pos.x, CameraMoveHolder.position.y, pos.z);
    }

    public void CenterOnPosition(Vector3 pos) {
        _desiredPositon = pos;
        // Centering starts only beyond 5 units. CenterCamera then eases on castle ticks until
        // within 5 units.
        if (Vector3.Distance(_desiredPositon, CameraMoveHolder.transform.position) > DistanceAfterCenteringIsNeeded) {
            _centering = true;
        } else {
            _centering = false;
        }
    }

    /// <summary>
    /// Index 0 stays the zero vector; only index 1 holds the move holder position. LoadCamera reads
    /// that index and applies the rotation to the move holder.
    /// </summary>
    public Vector3[] SaveCamera() {
        Vector3[] value = new Vector3[ 2];
        value[1] = new Vector3(CameraMoveHolder.position.x, CameraMoveHolder.position.y, CameraMoveHolder.position.z);
        return value;
    }

    public void LoadCamera(Vector3[] positions, Quaternion quaternion) {
        CameraMoveHolder.position = positions[1];
        CameraMoveHolder.transform.rotation = quaternion;
    }

    private void CenterCamera() {
        if (Vector3.Distance(CameraMoveHolder.position, _desiredPositon) > DistanceAfterCenteringIsNeeded) {
            CameraMoveHolder.position = Vector3.Slerp(CameraMoveHolder.position, _desiredPositon, _thisFrameLerpTime);
        } else {
            _centering = false;
        }
    }

    /// <summary>
    /// Returns true when any axis was clamped.
    /// </summary>
    private bool ClampDesiredPosition() {
        bool needToClamp = false;

        if (_desiredPositon.x < MinX) {
            _desiredPositon = new Vector3(MinX, _desiredPositon.y, _desiredPositon.z);
            needToClamp = true;
        } else if (_desiredPositon.x > MaxX) {
            _desiredPositon = new Vector3(MaxX, _desiredPositon.y, _desiredPositon.z);
            needToClamp = true;
        }

        if (_desiredPositon.z < MinZ) {
            _desiredPositon = new Vector3(_desiredPositon.x, _desiredPositon.y, MinZ);
            needToClamp = true;
        } else if (_desiredPositon.z > MaxZ) {
            _desiredPositon = new Vector3(_desiredPositon.x, _desiredPositon.y, MaxZ);
            needToClamp = true;
        }

        return needToClamp;
    }

    public void RemoveLoadBalancerTick() {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick() {
        // The returned id is kept so the tick can be removed later and reported by GetId.
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId() {
        return _loadBalancerId;
    }
}
