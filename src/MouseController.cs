/*
 * Turns mouse input into game actions each frame: selecting playable characters, choosing a cursor
 * over enemies, ordering the selected character to move or attack, panning the camera with button
 * 2 or Alt, and showing a block cursor when no complete navmesh path reaches the pointer. Update
 * samples the buttons once, and when that frame's click selects a unit, the hover, move and pan
 * steps are skipped. A left press stores a ground point in _mouseHit, and the release acts on it
 * together with the enemy cached while hovering. Init must run before Update because it sets the
 * camera and the units manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MouseController : MonoBehaviour
{
    /// <summary>
    /// Distance in world units. In scavenge mode a hidden character ignores move clicks closer than
    /// this, so a point 10 units away is ignored and one 20 units away is not.
    /// </summary>
    private const int MinDistanceToMoveWhenInHide = 15;

    public Texture2D HoldMoveCamera;
    public Texture2D NormalCursor;
    public Texture2D FistCursor;
    public Texture2D SwordCursor;
    public Texture2D BowCursor;
    public Texture2D BlockCursor;
    public Texture2D AssasinationSwordCursor;
    public Texture2D AssasinationPunchCursor;
    public Texture2D TooFarFistCursor;
    public Texture2D TooFarSwordCursor;

    private FightTarget _cachedEnemy;
    /// <summary>
    /// True while the normal cursor shows; SetCursorFromPath only acts while it is set, and
    /// SetProperCursor uses it to restore the default just once.
    /// </summary>
    private bool _isNormalCursorSet;
    private Vector3 _mousePosition;
    /// <summary>
    /// Set while a pan is active, so releasing the left button during a pan gives no move order.
    /// </summary>
    private bool _mouseButtonHeld;
    /// <summary>
    /// True while the pan cursor shows; enemy cursors are not applied until panning ends.
    /// </summary>
    private bool _swithedCursorGraphics;
    private UnitsManager _unitsManager;
    /// <summary>
    /// Ground point taken on left press and used on release; Vector3.zero means no pending target.
    /// </summary>
    private Vector3 _mouseHit;
    private Vector2 MoveCameraCursorOffset = new Vector2(20, 20);
    private Vector2 NormalCursorOffset = new Vector2(5, 5);
    private Vector2 FistCursorOffset = new Vector2(5, 5);
    private Vector2 SwordCursorOffset = new Vector2(5, 5);
    private Vector2 BowCursorOffset = new Vector2(5, 5);
    private Vector2 BlockCursorOffset = new Vector2(5, 5);
    private Vector2 AssasinationSwordCursorOffset = new Vector2(5, 5);
    private Vector2 AssasinationPunchCursorOffset = new Vector2(5, 5);
    private Vector2 TooFarFistCursorOffset = new Vector2(5, 5);
    private Vector2 TooFarSwordCursorOffset = new Vector2(5, 5);

    private float _camRayLength = 500f;
    private Camera _camera;

    private bool _characterSelected;

    // Speed purposes to get double clicks
    private Pair<float, float> _lastClickTimeForControllerSpeedPurposes = new Pair<float, float>();

    private const float _maxAnimalTooltipRaycastRange = 4000f;
    private UiTooltipAnimal _uiAnimalTooltip;
    /// <summary>
    /// Cached so the tooltip coroutine does not allocate a new wait object every 0.1 seconds.
    /// </summary>
    private WaitForSecondsRealtime _waitForSecondsAnimalUiRaycast;

    /// <summary>
    /// These three are filled from mouse button 2 in SetMouseClickState: release, press and held.
    /// </summary>
    private bool _scrollUp;
    private bool _scrollDown;
    private bool _scrollHeld;

    public bool LeftMouseUp { get; private set; }
    public bool LeftMouseDown { get; private set; }

    public bool RightMouseUp { get; private set; }
    public bool RightMouseDown { get; private set; }

    public bool LeftMouseHeld { get; private set; }
    public bool RightMouseHeld { get; private set; }

    public Vector3 ThisFrameDestinstion { get; private set; }

    /// <summary>
    /// True when the last two move releases were under 0.5 seconds apart; releases at 12.1 and 12.4
    /// differ by 0.3, so they count as a double click.
    /// </summary>
    public bool IsMovementDoubleClick => _lastClickTimeForControllerSpeedPurposes.Second -
                                         _lastClickTimeForControllerSpeedPurposes.First < 0.5f;

    private string _currentCursor;

    private PointerEventData _eventData;
    private NavMeshPath _path;
    /// <summary>
    /// Cleared at the start of each CalculateMousePath, so SetCursorFromPath only uses a path built
    /// this frame.
    /// </summary>
    private bool _werePathGeneratedThisFrame;

    private BuildingController _buildingController => StaticTagFinder.BuildingController;

    private bool _pressedAlt => Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);

    private void Start()
    {
        _waitForSecondsAnimalUiRaycast = new WaitForSecondsRealtime(0.1f);
        _uiAnimalTooltip = UiManager.Instance.UiTooltipAnimal;
        // The animal tooltip raycast runs in its own coroutine rather than in Update.
        StartCoroutine(RaycastForAnimalTooltip());

        _eventData = new PointerEventData(EventSystem.current);

        // Restores the normal cursor when time slows or stops; both handlers are removed again in
        // OnDestroy.
        TimeController.OnTimeSlowedDownOrStopped += SetDefaultCursor;
        StaticTagFinder.ScavengeManager.OnScavengeStarted += NavmeshController.CalculateGeometry;
    }

    private void OnDestroy()
    {
        TimeController.OnTimeSlowedDownOrStopped -= SetDefaultCursor;
        StaticTagFinder.ScavengeManager.OnScavengeStarted -= NavmeshController.CalculateGeometry;
    }

    public void Init()
    {
        _camera = Camera.main;
        _isNormalCursorSet = true;
        SetCursor(NormalCursor, NormalCursorOffset, CursorMode.Auto);
        _unitsManager = StaticTagFinder.UnitsManager;
    }

    /// <summary>
    /// Button states are sampled first because every later step reads them; a click consumed by
    /// selection skips hover, move and pan this frame, while the path cursor still updates.
    /// </summary>
    public void Update()
    {
        SetMouseClickState();

        if (!TryToSelectUnit())
        {
            TryToChangeCursorOnEnemy();
            TryToSetUnitDestination();
            TryToMoveCamera();
        }

        CalculateMousePath();
        SetCursorFromPath();
    }

    private void CalculateMousePath()
    {
        _werePathGeneratedThisFrame = false;
        
        // No path is built while time is stopped, so the cursor keeps its last look.
        if (TimeController.IsTimeStopped())
            return;
        
        if (_path == null)
            _path = new NavMeshPath();
        
        if (StaticTagFinder.UnitsManager.SelectedCharacter != null)
        {
            var ray = _camera.ScreenPointToRay(Input.mousePosition);

            // Characters are left out of the ray so the path targets the ground behind them.
            if (Physics.Raycast(ray, out var hit, _camRayLength, MaskConstans.NoCharacters))
            {
                // The one _path instance created above is passed on every frame.
                StaticTagFinder.UnitsManager.GetPath(hit.point,
                    StaticTagFinder.UnitsManager.SelectedCharacter.transform.position, _path, 1);
                _werePathGeneratedThisFrame = true;
            }
        }
    }

    private void SetMouseClickState()
    {
        LeftMouseUp = Input.GetMouseButtonUp(0);
        LeftMouseDown = Input.GetMouseButtonDown(0);

        RightMouseUp = Input.GetMouseButtonUp(1);
        RightMouseDown = Input.GetMouseButtonDown(1);

        LeftMouseHeld = Input.GetMouseButton(0);
        RightMouseHeld = Input.GetMouseButton(1);

        _scrollUp = Input.GetMouseButtonUp(2);
        _scrollDown = Input.GetMouseButtonDown(2);
        _scrollHeld = Input.GetMouseButton(2);
    }

    private void SetMouseHitPosition()
    {
        var ray = _camera.ScreenPointToRay(Input.mousePosition);

        // A miss leaves _mouseHit unchanged, which after the reset in TryToSetUnitDestination is
        // Vector3.zero, so the release gives no order.
        if (Physics.Raycast(ray, out var hit, _camRayLength, MaskConstans.NoCharacters))
        {
            _mouseHit = hit.point;
        }
    }

    public void WarpSelectedUnitToMouseHit()
    {
        // Points within 10 units of the world origin are ignored, which also covers the
        // Vector3.zero no-target value.
        if (Vector3.Distance(Vector3.zero, _mouseHit) > 10)
        {
            _unitsManager.SelectedCharacter.Action.NavMeshAgent.Warp(_mouseHit);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawSphere(_mouseHit, 2f);
    }

    private bool ClickIfGameObjectIsUnit()
    {
        var ray = _camera.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out var hit, _camRayLength, MaskConstans.CharactersClickOn))
        {
            if (hit.collider.CompareTag("Character") && hit.collider.TryGetComponentInParent(out Character character))
            {
                var playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();

                // Clicking the already selected character returns false, so the click goes on to
                // move handling.
                if (character == StaticTagFinder.UnitsManager.SelectedCharacter)
                {
                    return false;
                }

                if (playableCharacters.Contains(character))
                {
                    _unitsManager.TryToSelectUnit(character);
                    StaticTagFinder.AudioController.PlayCloseButtonClickSoundEffect();

                    _characterSelected = true;
                    return true;
                }

                // A non-playable actor consumes the click with a refusal sound and clears
                // _mouseHit, so nothing is ordered on release.
                if (character.IsActor)
                {
                    StaticTagFinder.AudioController.PlayCantWorkSound();
                    _mouseHit = Vector3.zero;
                    return true;
                }
            }
        }

        return false;
    }

    private bool TryToSelectUnit()
    {
        // SelectedCharacter is read without a null check, so a selected character must exist;
        // clicks over UI never select.
        if (LeftMouseDown && !_buildingController.BuildingNow && _unitsManager.SelectedCharacter.IsAlive)
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                return ClickIfGameObjectIsUnit();
            }
        }
        else if (_characterSelected && LeftMouseUp)
        {
            // The release after a selecting press is also consumed, once, so it does not become a
            // move order.
            _characterSelected = false;
            return true;
        }

        return false;
    }

    private void TryToChangeCursorOnEnemy()
    {
        var worldRay = StaticTagFinder.CameraMain.ScreenPointToRay(Input.mousePosition);

        bool isEnemyUnderMouse = false;
        bool canAssasinate = false;

        // Ray length is int.MaxValue, so an enemy or animal on the mask is found at any distance.
        if (Physics.Raycast(worldRay, out var hitInfo, int.MaxValue, MaskConstans.EnemyAndAnimals))
        {
            FightTarget enemy = hitInfo.transform.GetComponent<FightTarget>();

            if (enemy != null && enemy.IsVisible && !TimeController.IsTimeStopped())
            {
                // Moving straight from one enemy to another hides the previous health bar before
                // the new one is shown.
                if (_cachedEnemy != null && _cachedEnemy != enemy)
                {
                    NullCachedEnemy();
                }

                if (enemy is EnemyDie)
                {
                    var enemyDie = enemy as EnemyDie;
                    enemyDie.UiEnemy.SetHealthBarActive(true);
                }

                _cachedEnemy = enemy;
                isEnemyUnderMouse = true;
                canAssasinate = StaticTagFinder.UnitsManager.CanAssasinate(enemy);
            }
            else
            {
                NullCachedEnemy();
            }
        }
        else
        {
            NullCachedEnemy();
        }

        SetProperCursor(isEnemyUnderMouse, canAssasinate);
    }

    private void NullCachedEnemy()
    {
        // Only a living EnemyDie gets its health bar hidden; dead ones are left as they are.
        if (_cachedEnemy != null && _cachedEnemy.IsAlive && _cachedEnemy is EnemyDie)
        {
            var cachedEnemyDie = _cachedEnemy as EnemyDie;
            cachedEnemyDie.UiEnemy.SetHealthBarActive(false);
        }

        _cachedEnemy = null;
    }

    private void SetProperCursor(bool isEnemyUnderMouse, bool canAssasinate)
    {
        // While panning, hover cursors are not applied at all.
        if (!_swithedCursorGraphics)
        {
            if (isEnemyUnderMouse)
            {
                SetCursorBasedOnWieldedWeapon(canAssasinate,
                    CanMeleAttack(canAssasinate));
                _isNormalCursorSet = false;
            }
            else if (!_isNormalCursorSet)
            {
                // Reached only when another cursor is showing.
                SetDefaultCursor();
            }
        }
    }

    private bool CanMeleAttack(bool canAssasinate)
    {
        // Melee counts as possible when an assassination is possible or aggro is on; otherwise the
        // too-far cursors are used.
        return canAssasinate || StaticTagFinder.ScavengeAggroController.IsAggroOn;
    }

    private void SetCursorBasedOnWieldedWeapon(bool canAssasinate, bool canMeleAttack)
    {
        var characterEquipment = StaticTagFinder.UnitsManager.SelectedCharacter.Equipment;
        var equippedItem = StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.CurrentEquippedItem;

        // Priority is melee weapon, then a ranged weapon with ammo, then fists; within melee and
        // fists, assassination beats too-far, which beats the plain cursor.
        if (equippedItem != null && equippedItem.HasComponent(ItemComponentType.MeleeWeapon))
        {
            SetCursor(canAssasinate
                    ? AssasinationSwordCursor
                    : !canMeleAttack
                        ? TooFarSwordCursor
                        : SwordCursor,
                canAssasinate
                    ? AssasinationSwordCursorOffset
                    : !canMeleAttack
                        ? TooFarSwordCursorOffset
                        : SwordCursorOffset,
                CursorMode.Auto);
        }
        else if (IsUsingBow())
        {
            SetCursor(BowCursor, BowCursorOffset, CursorMode.Auto);
        }
        else
        {
            SetCursor(canAssasinate
                    ? AssasinationPunchCursor
                    : !canMeleAttack
                        ? TooFarFistCursor
                        : FistCursor,
                canAssasinate
                    ? AssasinationPunchCursorOffset
                    : !canMeleAttack
                        ? TooFarFistCursorOffset
                        : FistCursorOffset,
                CursorMode.Auto);
        }
    }

    private bool IsUsingBow()
    {
        var characterEquipment = StaticTagFinder.UnitsManager.SelectedCharacter.Equipment;
        return characterEquipment.HasEquippedRangedWeaponAndAmmo();
    }

    private void TryToSetUnitDestination()
    {
        // Press and release handling is skipped entirely while building.
        if (_buildingController.BuildingNow) return;

        if (LeftMouseDown)
        {
            FightingObject.LastClickWereAssassination = false;
            if (_buildingController.BuildingNow)
            {
                return;
            }

            // Reset before the checks below, so any early return leaves no pending target for the
            // release.
            _mouseHit = Vector3.zero;

            if (TimeController.IsTimeStopped() || !_unitsManager.SelectedCharacter.IsAlive)
                return;

            if (_unitsManager.SelectedCharacter.Statistics.IsVerySick ||
                _unitsManager.SelectedCharacter.Statistics.IsVeryWounded)
            {
                StaticTagFinder.SpeechManager.SpeakIfCan(
                    new SpeechInfo(Situation.TooSickOrTiredToMove, SpeechType.Error),
                    _unitsManager.SelectedCharacter);
                return;
            }

            if (_unitsManager.SelectedCharacter.Statistics.IsVerySick ||
                _unitsManager.SelectedCharacter.Statistics.IsVeryWounded)
            {
                StaticTagFinder.SpeechManager.SpeakIfCan(
                    new SpeechInfo(Situation.TooSickOrTiredToMove, SpeechType.Error),
                    _unitsManager.SelectedCharacter);
            }

            // A press over UI stores no hit point, so its release gives no order.
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                SetMouseHitPosition();
            }
        }
        else if (LeftMouseUp && !_mouseButtonHeld && _mouseHit != Vector3.zero && !TimeController.IsTimeStopped())
        {
            // Shifts the previous release time into First and stores the current one, for
            // IsMovementDoubleClick to compare.
            _lastClickTimeForControllerSpeedPurposes.First = _lastClickTimeForControllerSpeedPurposes.Second;
            _lastClickTimeForControllerSpeedPurposes.Second = Time.time;

            // In scavenge mode, a hidden character clicked near its own position keeps its place
            // instead of moving.
            bool canSelfMove = StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) &&
                               StaticTagFinder.UnitsManager.SelectedCharacter.IsHidden &&
                               Vector3.Distance(_mouseHit,
                                   StaticTagFinder.UnitsManager.SelectedCharacter.transform.position) <
                               MinDistanceToMoveWhenInHide;

            // A hovered enemy turns the click into an attack when melee is possible or a bow is
            // ready; otherwise the character says it is too far.
            if (_cachedEnemy != null)
            {
                if (CanMeleAttack(StaticTagFinder.UnitsManager.CanAssasinate(_cachedEnemy)) || IsUsingBow())
                {
                    _unitsManager.SendCharacterToAttack(_cachedEnemy);
                }
                else
                {
                    StaticTagFinder.SpeechManager.SpeakIfCan(
                        new SpeechInfo(Situation.TooFarToAttack, SpeechType.Error),
                        _unitsManager.SelectedCharacter);
                }
            }
            else if (!canSelfMove)
            {
                // In CASTLE_NO_PAUSE every accepted move sprints; elsewhere a move sprints only
                // when the right button is released in the same frame.
                bool setCharacterToContinousSprint = StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE_NO_PAUSE);

                if (_unitsManager.SetDestinationOfSelectedUnit(_mouseHit))
                {
                    if (RightMouseUp || setCharacterToContinousSprint)
                        _unitsManager.SelectedCharacterAction.ForceSprint();
                }
            }
        }
    }

    private void TryToMoveCamera()
    {
        if (TimeController.IsTimeStoppedBySystem()) return;

        bool panButtonHeld = _scrollHeld || _pressedAlt;
        bool noItemDragged = !StaticTagFinder.InventoryManager.IsItemBeingDragged;
        bool notScavenging = !StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE);
        
        // Panning needs button 2 or Alt held, no dragged item and a mode other than scavenge.
        if (panButtonHeld == true && noItemDragged && notScavenging)
        {
            // On the frame button 2 is released, the held state ends without moving the camera.
            if (_scrollUp)
            {
                _mouseButtonHeld = false;
            }
            else if (!LeftMouseHeld)
            {
                // A held left button blocks panning, so a left drag is not mixed with a pan.
                _mouseButtonHeld = true;

                if (!_swithedCursorGraphics)
                {
                    // The first pan frame swaps the cursor and takes the start position, so the
                    // first delta is zero.
                    _swithedCursorGraphics = true;
                    SetMoveCursor();
                    _mousePosition = Input.mousePosition;
                }

                CameraSystem.BlockCamera();
                // The camera moves by the pointer delta since the last frame; going from (100,100)
                // to (90,100) passes (10,0).
                StaticTagFinder.CameraSystem.HoldMoveCamera(_mousePosition - Input.mousePosition);
                _mousePosition = Input.mousePosition;
            }
        }
        else if (_swithedCursorGraphics)
        {
            // Leaving the pan unblocks the camera and restores the default cursor once.
            CameraSystem.UnblockCamera();
            _swithedCursorGraphics = false;
            SetDefaultCursor();
            _mouseButtonHeld = false;
        }
    }

    private void SetCursorFromPath()
    {
        // Acts only while the normal cursor shows and a fresh path exists; hover and pan cursors
        // are left alone.
        if (_isNormalCursorSet && _path != null && _werePathGeneratedThisFrame)
        {
            // && binds before ||, so over UI the normal cursor is kept even without a complete
            // path.
            if (_path.status == NavMeshPathStatus.PathComplete && _path.corners.Length > 0 ||
                IsPointerOverUIElement())
            {
                SetCursor(NormalCursor, NormalCursorOffset, CursorMode.Auto);
            }
            else
            {
                SetCursor(BlockCursor, BlockCursorOffset, CursorMode.Auto);
            }
        }
    }

    private void SetCursor(Texture2D texture2D, Vector2 offset, CursorMode mode)
    {
        // Compares by texture name, so the system cursor is set only when the name changes; two
        // textures sharing a name would not swap.
        if (texture2D.name != _currentCursor)
        {
            Cursor.SetCursor(texture2D, offset, mode);

            _currentCursor = texture2D.name;
        }
    }

    public bool IsPointerOverUIElement()
    {
        _eventData.position = Input.mousePosition;

        // A new result list is allocated on each call, and any UI raycast result counts as over
        // UI.
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(_eventData, results);
        return results.Count > 0;
    }

    public void SetMoveCursor()
    {
        SetCursor(HoldMoveCamera, MoveCameraCursorOffset, CursorMode.Auto);
        _isNormalCursorSet = false;
    }

    public void SetDefaultCursor()
    {
        SetCursor(NormalCursor, NormalCursorOffset, CursorMode.Auto);
        _isNormalCursorSet = true;
    }

    public void SetToFarToAttackCursor()
    {
        SetCursor(NormalCursor, NormalCursorOffset, CursorMode.Auto);
        _isNormalCursorSet = true;
    }

    private IEnumerator RaycastForAnimalTooltip()
    {
        // Repeats every 0.1 seconds of real time, so it keeps running whatever the time scale; a
        // hit on a collider without AnimalAI leaves the tooltip as it was.
        while (gameObject.activeSelf)
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out var hit, _maxAnimalTooltipRaycastRange, MaskConstans.Animals))
            {
                if (hit.transform.TryGetComponent(out AnimalAI animal))
                {
                    // While time is stopped the tooltip is hidden, even over an animal.
                    if (!TimeController.IsTimeStopped())
                    {
                        _uiAnimalTooltip.ShowTooltipAnimal(animal);
                    }
                    else
                    {
                        _uiAnimalTooltip.HideTooltip();
                    }
                }
            }
            else
            {
                _uiAnimalTooltip.HideTooltip();
            }

            yield return _waitForSecondsAnimalUiRaycast;
        }
    }
}
