/*
 * Base for map objects that a character walks to and works at, built on CombatParticipant. It
 * picks the approach point: approach points around the object are placed on the navmesh, and the
 * one with the shortest walkable path from the selected character is chosen. It decides whether
 * the interaction button is visible by combining the request, the working state and trigger-node
 * flags, then notifies subscribers and the UI panel. It applies trigger effects to buttons, model,
 * map marks and glow, and writes each change back into InteractiveData. It also saves the item
 * held at the start of an interaction and re-equips it afterwards. RegisterObject reads
 * InteractiveData, so the data must be assigned before it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;



/// <summary>
/// Subclasses must supply StartInteraction; most other members are virtual with default behaviour,
/// and several hooks here are empty.
/// </summary>
public abstract class InteractiveObjectBase : CombatParticipant, IInteractiveObject, ITriggerActivator, IMapMark
{
    #region serialize variables
    /// <summary>
    /// Approach points; when non-empty, Transform and IsInDistanceToInteractive use these instead
    /// of WorkPoint, and UpdateWorkpointPositions tops the list up to four.
    /// </summary>
    public List<Transform> WorkPoints = new List<Transform>();
    public Building Building;
    public Transform ButtonPlace;
    /// <summary>
    /// Single approach point used when WorkPoints is empty; also the reference whose forward and
    /// right axes orient generated work points.
    /// </summary>
    public Transform WorkPoint;
    public float TickTime = 10;
    #endregion
    #region public fields
    public bool IsHidden;
    #endregion

    #region private fields
    private GameObject _workpointRef;
    #endregion

    #region protected variables
    /// <summary>
    /// While true, SetInteractionVisibilityState forces the button hidden; BreakWork clears it for
    /// the matching character.
    /// </summary>
    protected bool _interacting;
    protected UiBaseInteractiveObject _uiBaseObject;
    /// <summary>
    /// The character action currently interacting; BreakWork(CharacterAction) only releases the
    /// object when the caller matches it.
    /// </summary>
    protected CharacterAction _characterAction;
    protected Transform _transform;
    protected UiInteractionPanel _uiInteractionPanel;
    protected BuildingBaseData _buildingData;
    /// <summary>
    /// Set from InteractiveData in RegisterObject and from trigger effects; a hidden-by-node button
    /// stays hidden whatever visibility is requested.
    /// </summary>
    protected bool _isButtonHiddenByNode;
    protected bool _isModelHiddenByNode;
    protected bool _isMapMarkActive;
    /// <summary>
    /// Index into InteractiveData.MapMarks; a negative value means no mark, and GetMapMarkData then
    /// returns null.
    /// </summary>
    protected int _currentMapMarkIndex;
    /// <summary>
    /// Copied from InteractiveData in RegisterMapMark and read through the overridable
    /// _mapMarkLayer property.
    /// </summary>
    protected int mapMarkLayer_;
    #endregion
    [SerializeField, Header("w niektórych skryptach przypisany na sztywno i zmiana z inspektora nic nie da")]
    protected WorkType _workType = WorkType.Hiding;
    protected bool _isVisible = true;
    public event Action<bool> OnInteractionVisibilityStateChange;
    #region public properties
    /// <summary>
    /// Loads the work point prefab from Resources on first use and caches it; Unity's null check
    /// reloads it if the cached object was destroyed.
    /// </summary>
    private GameObject WorkpointRef
    {
        get
        {
            if (_workpointRef == null)
            {
                _workpointRef = Resources.Load<GameObject>("PalettePrefabs/WorkPoint");
            }
            return _workpointRef;
        }
    }
    public bool HasWorkpoints { get { return WorkPoints.Count > 0; } }
    public virtual InteractiveBaseData InteractiveData { get; set; }
    protected virtual int _mapMarkLayer
    {
        get { return mapMarkLayer_; }
    }
    /// <summary>
    /// Straight-line radius in world units used by IsInDistanceToInteractive; a distance of exactly
    /// 5 counts as in range.
    /// </summary>
    protected virtual float _interactiveDistance { get { return 5f; } }
    #endregion

    public bool ItemInHandSaved { get; protected set; }
    /// <summary>
    /// Guid.Empty means no item was in hand when the interaction started.
    /// </summary>
    protected Guid _itemInHandBeforeInteraction = Guid.Empty;

    #region public methods
    public virtual BuildingComponentDataBase ComponentData { get { return null; } }
    public bool IsButtonHiddenByNode
    {
        get { return _isButtonHiddenByNode; }
    }
    public bool IsModelHiddenByNode
    {
        get { return _isModelHiddenByNode; }
    }
    public int CurrentMapMarkIndex
    {
        get { return _currentMapMarkIndex; }
    }
    #endregion

    public bool IsVisible { get { return _isVisible; } }

    #region COMMON INTERFACES
    public abstract bool StartInteraction(CharacterAction characterAction, int actionNumber = 0);

    /// <summary>
    /// Only Drinking and Eating get their own animations; every other work type, including the
    /// default Hiding, uses the default interaction animation.
    /// </summary>
    public CharacterInterruptableActivityType ReturnAnimationForWorkType(WorkType workType)
    {
        if (workType == WorkType.Drinking)
        {
            return CharacterInterruptableActivityType.Drinking;
        }
        else if (workType == WorkType.Eating)
        {
            return CharacterInterruptableActivityType.Eating;
        }

        return CharacterInterruptableActivityType.DefaultInteraction;
    }

    /// <summary>
    /// Caches on first read: WorkPoint if assigned, otherwise this object's transform. A WorkPoint
    /// assigned later is not picked up unless the cache is set again; both setters write the same
    /// cache.
    /// </summary>
    public virtual Transform SimpleTransform
    {
        get
        {
            if (_transform == null)
            {
                if (WorkPoint != null)
                {
                    _transform = WorkPoint;
                }
                else
                {
                    _transform = transform;
                }
            }

            return _transform;
        }
        set { _transform = value; }
    }
    public Transform MyTransform { get { return transform; } }

    /// <summary>
    /// Without work points, or with no selected character, this returns SimpleTransform. Otherwise
    /// it repositions the work points and returns the one with the shortest complete navmesh path.
    /// Incomplete paths are skipped, so if none completes, index stays 0 and the first work point
    /// is returned. Example: path lengths 12, incomplete, 7 and 9 give index 2.
    /// </summary>
    public virtual Transform Transform
    {
        get
        {
            if (WorkPoints.Count > 0)
            {
                if (StaticTagFinder.UnitsManager.SelectedCharacter == null)
                {
                    return SimpleTransform;
                }
                else
                {
                    // Runs on every read, so work points are re-placed, and created if fewer than
                    // four, before distances are measured.
                    UpdateWorkpointPositions();
                    float minDistance = float.MaxValue;
                    int index = 0;
                    Vector3 characterPosition = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position;
                    // One NavMeshPath is reused for every query to avoid allocating per work
                    // point.
                    NavMeshPath path = new NavMeshPath();
                    for (int i = 0; i < WorkPoints.Count; i++)
                    {
                        NavmeshController.GetPath(path, characterPosition, WorkPoints[i].transform.position, -1);
                        if (path.status == NavMeshPathStatus.PathComplete)
                        {
                            float distance = NavmeshController.GetPathLength(path);

                            if (distance < minDistance)
                            {
                                minDistance = distance;
                                index = i;
                            }
                        }
                    }
                    return WorkPoints[index];
                }
            }
            else
            {
                return SimpleTransform;
            }
        }
        set
        {
            _transform = value;
        }
    }
    /// <summary>
    /// Resolves the button anchor lazily, preferring the building model's ButtonPlace and falling
    /// back to SimpleTransform; the result is stored in the public field, so later reads skip the
    /// lookup.
    /// </summary>
    public Transform GetButtonPlaceAndSetIfNeeded
    {
        get
        {
            if (ButtonPlace == null)
            {
                if (Building != null && Building.BuildingModel != null && Building.BuildingModel.ButtonPlace != null)
                {
                    ButtonPlace = Building.BuildingModel.ButtonPlace;
                }
                else
                {
                    ButtonPlace = SimpleTransform;
                }
            }
            return ButtonPlace;
        }
    }

    public WorkType WorkType { get { return _workType; } }
    public virtual float Progress { get { return 0; } set { } }

    /// <summary>
    /// Can run as an OnCharactersInitialized handler; it unsubscribes itself so a repeated event
    /// does not register twice, then pushes the current visibility to listeners.
    /// </summary>
    protected virtual void RegisterToVisibilityManager()
    {
        StaticTagFinder.InteractiveObjectsVisibilityManager.RegisterInteractiveObject(this);
        StaticTagFinder.CharactersManager.OnCharactersInitialized -= RegisterToVisibilityManager;
        MadeOnInteractionVisibilityStateChange();
    }

    /// <summary>
    /// The button is visible only when visibility is requested, no character is interacting and no
    /// node has hidden it. The event fires only when the result differs from _isVisible. Example:
    /// while _interacting is true, a request for true becomes false, and nothing is raised if the
    /// button was already hidden.
    /// </summary>
    public virtual void SetInteractionVisibilityState(bool state)
    {
        if (_interacting == false && state == true && _isButtonHiddenByNode == false)
        {
            state = true;
        }
        else
        {
            state = false;
        }

        if (state != _isVisible)
        {
            _isVisible = state;
            MadeOnInteractionVisibilityStateChange();
        }
    }

    /// <summary>
    /// Raises the event with the current value and refreshes the panel sprites; it is also called
    /// on registration and panel assignment, so listeners may receive an unchanged value.
    /// </summary>
    protected virtual void MadeOnInteractionVisibilityStateChange()
    {
        if (OnInteractionVisibilityStateChange != null)
        {
            OnInteractionVisibilityStateChange(_isVisible);
        }
        if (_uiInteractionPanel != null)
        {
            _uiInteractionPanel.RefreshSprites();
        }
    }

    /// <summary>
    /// Removes the map mark so the map does not keep a reference to a destroyed object.
    /// </summary>
    protected virtual void OnDestroy()
    {
        UnregisterMapMark();
    }

    /// <summary>
    /// Sends the selected character to the approach point chosen by Transform, which is the nearest
    /// reachable work point when there are any.
    /// </summary>
    public virtual bool SendSelectedCharacterToWork()
    {
        return StaticTagFinder.UnitsManager.SelectedCharacterAction.GoToWork(Transform, this);
    }

    /// <summary>
    /// Releases the object only if the given action is the current one, but always requests
    /// visibility; that request still respects node hiding and any remaining interaction.
    /// </summary>
    public virtual void BreakWork(CharacterAction characterAction)
    {
        if (_characterAction == characterAction)
        {
            _interacting = false;
            _characterAction = null;
        }

        SetInteractionVisibilityState(true);
    }

    /// <summary>
    /// Asks the current character action to stop working; does nothing when no character is
    /// interacting.
    /// </summary>
    public virtual void BreakWork()
    {
        if (_characterAction != null)
        {
            _characterAction.BreakWork();
        }
    }

    public virtual void SetData(BuildingBaseData baseData)
    {
        _buildingData = baseData;
    }

    /// <summary>
    /// Refreshes straight away so the newly assigned panel matches the current visibility.
    /// </summary>
    public virtual void SetInteractionPanelRefAndButtonVisibility(UiInteractionPanel uiInteractionPanel)
    {
        _uiInteractionPanel = uiInteractionPanel;
        MadeOnInteractionVisibilityStateChange();
    }

    /// <summary>
    /// Empty hook for subclasses, called with the working character.
    /// </summary>
    public virtual void FinishOneTick(CharacterAction characterAction)
    {
    }

    /// <summary>
    /// Empty hook for subclasses.
    /// </summary>
    public virtual void FinishWork(CharacterAction characterAction)
    {
    }

    /// <summary>
    /// Only acts when a panel exists; it also clears FlashUntilFirstInteraction on the building's
    /// data so the glow is not restored later.
    /// </summary>
    public virtual void TryStopButtonGlow()
    {
        if (_uiInteractionPanel != null)
        {
            _uiInteractionPanel.StopButtonGlow();
            if (Building != null)
            {
                if (Building.InteractiveData != null)
                {
                    Building.InteractiveData.FlashUntilFirstInteraction = false;
                }
            }
        }
    }

    /// <summary>
    /// Uses straight-line distance, not path length. With work points, any single point within
    /// range is enough. Without them it measures from WorkPoint, or from the object itself after
    /// logging an error.
    /// </summary>
    public virtual bool IsInDistanceToInteractive(Vector3 characterPosition, Vector3 desiredPosition)
    {
        if (WorkPoints.Count == 0)
        {
            if (WorkPoint == null)
            {
                Debug.LogErrorFormat("object {0} dont have workpoint!", gameObject.name);
                return PrineRel.Tools.CalculateDistance(transform.position, characterPosition) <= _interactiveDistance;
            }
            return PrineRel.Tools.CalculateDistance(WorkPoint.position, characterPosition) <= _interactiveDistance;
        }
        else
        {
            for (int i = 0; i < WorkPoints.Count; i++)
            {
                if (PrineRel.Tools.CalculateDistance(WorkPoints[i].position, characterPosition) <= _interactiveDistance)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Makes the selected character the current interactor and points it at this object before
    /// starting the interaction.
    /// </summary>
    public virtual void StartInteractionFromWindowButton()
    {
        _characterAction = StaticTagFinder.UnitsManager.SelectedCharacterAction;
        _characterAction.TargetInteractive = this;
        _characterAction.StartInteractionWithObject();
    }

    public virtual UiInteractionPanel GetInteractionPanel()
    {
        return _uiInteractionPanel;
    }
    #endregion

    #region ITriggerActivator
    public virtual void RegisterObject()
    {
        _isButtonHiddenByNode = !InteractiveData.ShowButtonAtStart;
        _isModelHiddenByNode = !InteractiveData.ShowModelAtStart;
        ActivateOrDeactivateModel(!_isModelHiddenByNode);
        if (InteractiveData.TriggerEffects.Count > 1)
        {
            int numberOfConditions = InteractiveData.TriggerEffects[0].ActivationRequirements.Count;
            for (int size = 1; size < InteractiveData.TriggerEffects.Count; size++)
            {
                // A new list with copied requirements, so effects never share the first effect's
                // list or requirement instances.
                InteractiveData.TriggerEffects[size].ActivationRequirements = new List<TodoRequirement>();
                for (int i = 0; i < numberOfConditions; i++)
                {
                    InteractiveData.TriggerEffects[size].ActivationRequirements.Add(new TodoRequirement(InteractiveData.TriggerEffects[0].ActivationRequirements[i]));
                }

            }
        }
        if (InteractiveData != null)
        {
            for (int i = 0; i < InteractiveData.TriggerEffects.Count; i++)
            {
                InteractiveData.TriggerEffects[i].TryToRegisterToTaskManager(this, StaticTagFinder.TodoManager);
            }
        }
    }

    public virtual void UnregisterObject()
    {
        if (InteractiveData != null)
        {
            for (int i = 0; i < InteractiveData.TriggerEffects.Count; i++)
            {
                InteractiveData.TriggerEffects[i].TryToUnregisterFromTaskManager(this, StaticTagFinder.TodoManager);
            }
        }
    }

    /// <summary>
    /// Activations are ignored when no data is assigned, since every effect writes into
    /// InteractiveData.
    /// </summary>
    public virtual void Activate(TriggerEffectType effectType, int index)
    {
        if (InteractiveData == null)
        {
            return;
        }
        OnNodeActivated(effectType, index);
    }

    /// <summary>
    /// Each case updates both the runtime flag and the matching InteractiveData field, so stored
    /// data reflects the current state. The index argument is only used by ShowMapMark.
    /// </summary>
    protected virtual void OnNodeActivated(TriggerEffectType effectType, int index)
    {
        Debug.Log("On node activated " + effectType + "  go: " + gameObject.name);
        switch (effectType)
        {
            case TriggerEffectType.ShowButton:
                _isButtonHiddenByNode = false;
                InteractiveData.ShowButtonAtStart = true;
                // The node flag is cleared first; otherwise SetInteractionVisibilityState would
                // still force the button hidden.
                SetInteractionVisibilityState(true);
                SetButtonFlash();
                break;
            case TriggerEffectType.HideButton:
                _isButtonHiddenByNode = true;
                InteractiveData.ShowButtonAtStart = false;
                SetInteractionVisibilityState(false);
                break;
            case TriggerEffectType.Activate:
                _isModelHiddenByNode = false;
                InteractiveData.ShowModelAtStart = true;
                ActivateOrDeactivateModel(true);
                break;
            case TriggerEffectType.Deactivate:
                _isModelHiddenByNode = true;
                InteractiveData.ShowModelAtStart = false;
                ActivateOrDeactivateModel(false);
                break;
            case TriggerEffectType.ShowMapMark:
                _currentMapMarkIndex = index;
                InteractiveData.MapMarkIndex = index;
                ChangeMapMarkActivity(true);
                break;
            case TriggerEffectType.HideMapMark:
                // HideMapMark resets the stored index to -1 but leaves _currentMapMarkIndex
                // unchanged.
                ChangeMapMarkActivity(false);
                InteractiveData.MapMarkIndex = -1;
                break;
            case TriggerEffectType.FlashButton:
                TryFlashButton();
                break;
        }
    }

    /// <summary>
    /// The data flag is set even without a panel, so the glow can be applied when a panel appears.
    /// </summary>
    protected virtual void TryFlashButton()
    {
        if (_uiInteractionPanel != null)
        {
            _uiInteractionPanel.SetButtonGlowUntilFirstInteraction();
        }
        if (InteractiveData != null)
        {
            InteractiveData.FlashUntilFirstInteraction = true;
        }
    }

    /// <summary>
    /// Toggles the whole GameObject this component is on, not just a child model.
    /// </summary>
    protected virtual void ActivateOrDeactivateModel(bool state)
    {
        gameObject.SetActive(state);
    }

    /// <summary>
    /// Uses _uiBaseObject when present and the panel only otherwise, never both.
    /// FlashAtFirstApperance triggers a one-off flash; FlashUntilFirstInteraction turns on a
    /// lasting glow.
    /// </summary>
    protected virtual void SetButtonFlash()
    {
        Debug.Log("SetButtonFlash " + gameObject.name);
        if (InteractiveData != null)
        {
            if (_uiBaseObject != null)
            {
                if (InteractiveData.FlashAtFirstApperance == true)
                {
                    _uiBaseObject.PlayFlashAnimation();
                }
                if (InteractiveData.FlashUntilFirstInteraction == true)
                {
                    if (_uiBaseObject.Glow != null)
                    {
                        _uiBaseObject.Glow.gameObject.SetActive(true);
                    }
                }
            }
            else if (_uiInteractionPanel != null)
            {
                if (InteractiveData.FlashAtFirstApperance == true)
                {
                    _uiInteractionPanel.SetOneFlashButtonGlow();
                }
                if (InteractiveData.FlashUntilFirstInteraction == true)
                {
                    _uiInteractionPanel.SetButtonGlowUntilFirstInteraction();
                }
            }
        }
    }

    /// <summary>
    /// Only the runtime flag changes; in the editor IsMapMarkActive reads
    /// InteractiveData.ShowMapMark instead.
    /// </summary>
    public void ChangeMapMarkActivity(bool state)
    {
        _isMapMarkActive = state;
    }

    #region IMapMark
    /// <summary>
    /// In the editor the index is re-read from data on every call; any non-negative index is used
    /// directly as a position in MapMarks.
    /// </summary>
    public virtual MapMarkData GetMapMarkData()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            _currentMapMarkIndex = InteractiveData.MapMarkIndex;
        }

        if (_currentMapMarkIndex >= 0)
        {
            return InteractiveData.MapMarks[_currentMapMarkIndex];
        }
        return null;
    }

    /// <summary>
    /// In the editor the mark is always registered. In game it is registered only when the data
    /// defines at least one mark, after copying the index and layer from data. The layer applied is
    /// the overridable _mapMarkLayer.
    /// </summary>
    public virtual UiMapMark RegisterMapMark()
    {
        UiMapMark mapMark = null;
        if (SiegeEditorMainController.IsEditor)
        {
            mapMark = EditorSTF.UiEditorManager.UiMap.RegisterMapMark(this);
        }
        else if (InteractiveData.MapMarks.Count > 0)
        {
            _currentMapMarkIndex = InteractiveData.MapMarkIndex;
            mapMarkLayer_ = InteractiveData.MapMarkLayer;
            mapMark = UiManager.Instance.UiMap.RegisterMapMark(this);
        }
        if (mapMark != null)
        {
            mapMark.SetLayerIndex(_mapMarkLayer);
        }
        return mapMark;
    }

    float GetFarthestWorkPointDistance()
    {
        return WorkPoints.Max(x => PrineRel.Tools.CalculateDistance(transform.position, x.position));
    }

    /// <summary>
    /// Ensures at least four work points, then places the first four forward, right, behind and
    /// left of the reference transform. For each direction it tries distances 5, 9, 13 and so on,
    /// sampling the navmesh within 4 units; the first hit fixes the point.
    /// </summary>
    public void UpdateWorkpointPositions()
    {
        // Creates points until there are four; any extra points already in the list are kept, and
        // those past index 3 also use the left direction.
        while (WorkPoints == null || WorkPoints.Count < 4)
        {
            if (WorkPoints == null)
            {
                WorkPoints = new List<Transform>();
            }
            // New points are parented to this object and then moved to its pivot, until the
            // placement loop below positions them.
            GameObject workpoint = Instantiate(WorkpointRef, transform, true);
            WorkPoints.Add(workpoint.transform);
            if (SiegeEditorMainController.IsEditor)
            {
                workpoint.layer = Layers.NavmeshValidationEditor;
            }
            workpoint.transform.localPosition = Vector3.zero;
        }
        bool found = false;
        int amountOfTrials = 6;
        float distanceFromBuilding = 4f;

        for (int i = 0; i < WorkPoints.Count; i++)
        {
            bool foundAccurateSpot = false;
            NavMeshHit navMeshHit;
            Transform referenceTransform = WorkPoint != null ? WorkPoint : transform;
            for (int j = 0; foundAccurateSpot == false && j < amountOfTrials; j++)
            {
                float distanceFromPoint = 5f + 4f * j;
                // Index 0 uses forward, 1 right, 2 backward, and 3 or higher left.
                Vector3 referenceVector = i == 0 ? referenceTransform.forward : i == 1 ? referenceTransform.right : i == 2 ? -referenceTransform.forward : -referenceTransform.right;
                // Example: trial j = 0 targets 5 units out, j = 2 targets 13 units.
                Vector3 targetVector = referenceTransform.position + referenceVector * distanceFromPoint;
                if (NavMesh.SamplePosition(targetVector, out navMeshHit, distanceFromBuilding, -1))
                {
                    WorkPoints[i].transform.position = navMeshHit.position;
                    found = true;
                    foundAccurateSpot = true;
                    // Later directions try at most j + 2 distances, never more than the current
                    // limit. Example: a hit at j = 1 (9 units) leaves three trials, so following
                    // points try only 5, 9 and 13.
                    amountOfTrials = Mathf.Clamp(j + 2, 0, amountOfTrials);
                    // In the editor with scene check, points are coloured blue on a navmesh hit
                    // and yellow on a miss, and all turn red when no direction hit.
                    if (SiegeEditorMainController.IsEditorWithSceneCheck)
                    {
                        MeshRenderer renderer = WorkPoints[i].GetComponent<MeshRenderer>();
                        if (renderer != null)
                        {
                            renderer.material.color = Color.blue;
                        }
                        else if (SiegeEditorMainController.IsEditor == false)
                        {
                            Debug.Log("No mesh renderer in object work point: " + gameObject.name);
                        }
                    }
                }
                else
                {
                    // On a miss the point is left at the raw, off-navmesh target; a later trial
                    // overwrites it, so if every trial misses it stays at the farthest target.
                    WorkPoints[i].transform.position = targetVector;
                    if (SiegeEditorMainController.IsEditorWithSceneCheck)
                    {
                        MeshRenderer renderer = WorkPoints[i].GetComponent<MeshRenderer>();
                        if (renderer != null)
                        {
                            renderer.material.color = Color.yellow;
                        }
                        else
                        {
                            Debug.Log("No mesh renderer in object work point: " + gameObject.name);
                        }
                    }
                }
            }
        }
        // Red is applied only when not a single point found the navmesh.
        if (SiegeEditorMainController.IsEditorWithSceneCheck == true && found == false)
        {
            for (int i = 0; i < WorkPoints.Count; i++)
            {
                MeshRenderer renderer = WorkPoints[i].GetComponent<MeshRenderer>();
                if (renderer != null)
                {
                    renderer.material.color = Color.red;
                }
                else
                {
                    Debug.Log("No mesh renderer in object work point: " + gameObject.name);
                }
            }
        }
    }

    /// <summary>
    /// In game it skips unregistering when UiManager no longer exists, which can happen during
    /// teardown.
    /// </summary>
    public virtual void UnregisterMapMark()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            EditorSTF.UiEditorManager.UiMap.UnregisterMapMark(this);
        }
        else if (UiManager.Instance != null)
        {
            UiManager.Instance.UiMap.UnregisterMapMark(this);
        }
    }

    public virtual void OnBuildingRepaired()
    {
    }

    public virtual void OnBuildingDestroyed()
    {
    }

    public Vector3 GetPostion()
    {
        return transform.position;
    }

    /// <summary>
    /// The editor reports the authored ShowMapMark setting; in game the runtime flag set by
    /// ChangeMapMarkActivity is used.
    /// </summary>
    public virtual bool IsMapMarkActive()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            return InteractiveData.ShowMapMark;
        }
        return _isMapMarkActive;
    }
    #endregion
    #endregion

    /// <summary>
    /// Sets _isVisible directly without raising the visibility event, and applies the saved model
    /// state.
    /// </summary>
    public void SetActivityFromRow(InteractiveBaseDataSaveGameRow smallInteractiveRow)
    {
        _isVisible = smallInteractiveRow.ShowButtonAtStart;
        ActivateOrDeactivateModel(smallInteractiveRow.ShowModelAtStart);
    }

    /// <summary>
    /// Acts only after SaveEquippedItemOnInteractionStart. A delayed item takes priority; otherwise
    /// it re-equips the saved item found by Guid in the backpack, or empties the hand when that
    /// item is gone or nothing was held. The saved Guid is cleared in every branch.
    /// </summary>
    protected virtual void EquipItemUsedBeforeInteraction()
    {
        if (_characterAction != null && ItemInHandSaved == true)
        {
            ItemInHandSaved = false;
            if (_characterAction.Equipment.TryEquippingDelayedItem())
            {
                _itemInHandBeforeInteraction = Guid.Empty;
            }
            else
            {
                if (_itemInHandBeforeInteraction != Guid.Empty)
                {
                    Item item = _characterAction.Equipment.Backpack.GetItemWithGuid(_itemInHandBeforeInteraction);
                    if (item != null)
                    {
                        _characterAction.Equipment.TryToEquipItem(item, false);
                    }
                    else
                    {
                        _characterAction.Equipment.TryToEquipItem(null, false);
                    }
                }
                else
                {
                    _characterAction.Equipment.TryToEquipItem(null, false);
                }
                _itemInHandBeforeInteraction = Guid.Empty;
            }
        }
    }

    /// <summary>
    /// Records the held item's CustomId, or Guid.Empty for an empty hand, and marks it saved so
    /// EquipItemUsedBeforeInteraction restores it when the interaction ends.
    /// </summary>
    protected virtual void SaveEquippedItemOnInteractionStart()
    {
        if (_characterAction != null)
        {
            if (_characterAction.Equipment.CurrentEquippedItem != null)
            {
                _itemInHandBeforeInteraction = _characterAction.Equipment.CurrentEquippedItem.CustomId;
            }
            else
            {
                _itemInHandBeforeInteraction = Guid.Empty;
            }
            ItemInHandSaved = true;
        }
    }
}
