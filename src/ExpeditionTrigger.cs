/*
 * Places a map object that starts a text-event expedition in one of two ways. In trigger mode, a
 * playable character starts it by touching the collider. In button mode, a character starts it by
 * using an interaction button. InitData must run first: it stores the TextEventTriggerData that
 * most members read, then sets up the collider, button panel, visibility, map mark and
 * trigger-system registration. The trigger system then drives the object through Activate, which
 * can destroy, show, hide, re-icon or re-mark it and writes those changes back into the data.
 * OnDestroy undoes the registrations made in InitData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// It can activate expedition or call text event without expedition
/// </summary>
public class ExpeditionTrigger : InteractiveObjectBase, ITriggerActivator, IEditorPaletteObject
{
    /// <summary>
    /// Picks the mode: TextEventTriggers means the collider trigger, any other value the button.
    /// IsTrigger reads this field, so the collision handlers and the button setup in InitData
    /// follow it, while the collider setup in InitData follows _data.IsTrigger instead.
    /// </summary>
    public SmallInteractivePaletteType ObjectType;
    public BoxCollider BoxCollider;
    public GameObject EditorCube;
    /// <summary>
    /// True while the start data or a trigger effect keeps the object hidden.
    /// SetInteractionVisibilityState then forces invisibility whatever the aggro state, and
    /// ShouldBeActivatedAtEndOfDay returns false.
    /// </summary>
    private bool _isHiddenByTriggerSystem = false;
    /// <summary>
    /// Fetched in Start outside the editor and again in Activate; SetInteractionVisibilityState
    /// reads IsAggroOn from it.
    /// </summary>
    private ScavengeAggroController _scavengeAggroController;
    private TextEventTriggerData _data;

    public TextEventTriggerSaveGameRow SaveGameRow;

    public bool IsTrigger { get { return ObjectType == SmallInteractivePaletteType.TextEventTriggers; } }
    /// <summary>
    /// Set whenever an expedition starts from this object. The collision handlers skip once it is
    /// set, and nothing in this class clears it.
    /// </summary>
    public bool TriggerActivated { get; private set; }
    public bool GetIsHidden { get { return _isHiddenByTriggerSystem; } }
    public bool FlashAtFlashAtFirstApperance { get { return _data.FlashAtFirstApperance; } }
    public bool FlashUntilFirstInteraction { get { return _data.FlashUntilFirstInteraction; } }
    public bool DontHideOnAggro { get { return _data.NeverHide; } }
    public TextEventTriggerData Data { get { return _data; } }

    #region IEditorPaletteObject

    /// <summary>
    /// Editor palette metadata: the category follows ObjectType, there is no model, icon or icon
    /// paths, the component itself serves as the prefab, and the label follows IsTrigger.
    /// </summary>
    public SmallInteractivePaletteType Category { get { return ObjectType; } }

    public int ModelId { get { return 0; } }

    public InteractiveObjectBase InteractiveObjectPrefab { get { return this; } }

    public string IconPath { get { return string.Empty; } }

    public string LabelName { get { return IsTrigger ? "Trigger" : "Button"; } }

    public InteractiveButtonIconPaths IconPaths { get { return null; } }

    #endregion

    /// <summary>
    /// Outside the editor, caches the aggro controller and removes the editor-only cube; the work
    /// type is set in both modes.
    /// </summary>
    void Start()
    {
        if (!SiegeEditorMainController.IsEditor)
        {
            _scavengeAggroController = StaticTagFinder.ScavengeAggroController;

            if (EditorCube != null)
            {
                Destroy(EditorCube);
            }
        }

        _workType = WorkType.TextEvent;
    }

    /// <summary>
    /// Runs the base cleanup first, then, in play mode only, drops the end-of-day and visibility
    /// registrations, the button panel and the trigger-effect registrations. Each step is guarded,
    /// so an object that never ran InitData, or whose managers are null, skips that step.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (!SiegeEditorMainController.IsEditor)
        {
            if (StaticTagFinder.RootNodeManager != null)
            {
                StaticTagFinder.RootNodeManager.UnregisterTextEventToActivateAtEndOfDay(this);
            }

            if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
            {
                StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
            }

            if (_uiInteractionPanel != null)
            {
                Destroy(_uiInteractionPanel.gameObject);
            }

            if (_data != null)
            {
                UnregisterObject();
            }

            if (SaveGameRow != null)
            {
                SaveGameRow.IsDestroyed = true;
            }
        }
    }

    /// <summary>
    /// Trigger-mode path: a playable character entering the volume starts the expedition for this
    /// data Id in the district found at this object's position. Non-playable characters, and
    /// entries while the object is inactive (CanStart), are ignored.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (IsTrigger && !TriggerActivated && other.TryGetComponent<Character>(out Character character))
        {
            List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
            if (characters.Contains(character))
            {
                if (CanStart(character))
                {
                    StaticTagFinder.CastleExpeditionManager.StartExpedition(character, _data.Id, StaticTagFinder.
                            SplatMapManager.GetDistrictForPosition(transform.position));
                    TriggerActivated = true;
                }
            }
        }
    }

    /// <summary>
    /// Same path as OnTriggerEnter, reached through a solid contact instead of a trigger volume.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (IsTrigger && !TriggerActivated)
        {
            Character character;
            if (collision.collider.TryGetComponent<Character>(out character))
            {
                List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
                if (characters.Contains(character))
                {
                    if (CanStart(character))
                    {
                        StaticTagFinder.CastleExpeditionManager.StartExpedition(character, _data.Id, StaticTagFinder.
                            SplatMapManager.GetDistrictForPosition(transform.position));
                        TriggerActivated = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Must run before the object is used, since most members read _data. The map mark is
    /// registered in both editor and play mode; everything else runs only in play mode.
    /// </summary>
    public void InitData(TextEventTriggerData data)
    {
        _data = data;

        _currentMapMarkIndex = _data.MapMarkIndex;
        _isMapMarkActive = _data.ShowMapMark;
        RegisterMapMark();

        if (!SiegeEditorMainController.IsEditor)
        {
            // Trigger data keeps the collider as a trigger volume; other data has the collider
            // removed.
            if (_data.IsTrigger)
            {
                BoxCollider.isTrigger = true;
            }
            else
            {
                Destroy(BoxCollider);
            }

            BoxCollider.isTrigger = data.IsTrigger;

            // Button mode creates the panel before ChangeIcon and SetButtonFlash, which both use
            // it, then joins the visibility manager.
            if (!IsTrigger)
            {
                _uiInteractionPanel = UiManager.Instance.InstantiateInteractionPanel();
                _uiInteractionPanel.Init(this, GetButtonPlaceAndSetIfNeeded);

                ChangeIcon(0);
                SetButtonFlash();
                StaticTagFinder.InteractiveObjectsVisibilityManager.RegisterInteractiveObject(this);
            }

            // Objects not active at start begin inactive, hidden and invisible, so only an
            // Activate effect shows them later. Example: ActivateAtStart false gives activeSelf
            // false, hidden flag true and _isVisible false.
            gameObject.SetActive(_data.ActivateAtStart);
            _isHiddenByTriggerSystem = !_data.ActivateAtStart;
            _isVisible = _data.ActivateAtStart;
            MadeOnInteractionVisibilityStateChange();

            RegisterObject();

            // Objects whose data forces end-of-day activation are listed with the root node
            // manager; ShouldBeActivatedAtEndOfDay reports whether such an object qualifies.
            if (data.ForceActivationAtTheEndOfDay)
            {
                StaticTagFinder.RootNodeManager.RegisterTextEventToActivateAtEndOfDay(this);
            }
        }
    }

    /// <summary>
    /// Both flags can apply together: one glow on first appearance and a glow kept until first
    /// interaction. StartInteraction clears the second flag in the data, so a later call no longer
    /// restarts it.
    /// </summary>
    protected override void SetButtonFlash()
    {
        if (_data != null)
        {
            if (_data.FlashAtFirstApperance)
            {
                _uiInteractionPanel.SetOneFlashButtonGlow();
            }
            if (_data.FlashUntilFirstInteraction)
            {
                _uiInteractionPanel.SetButtonGlowUntilFirstInteraction();
            }
        }
    }

    /// <summary>
    /// The character is not consulted; only whether this object is active matters.
    /// </summary>
    public bool CanStart(Character character)
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Button path: returns false while any text event is already running. Otherwise it stops the
    /// glow, clears FlashUntilFirstInteraction and starts the expedition for the acting character.
    /// </summary>
    public override bool StartInteraction(CharacterAction charAction, int actionNumber = 0)
    {
        if (!StaticTagFinder.CastleExpeditionManager.IsAnyTextEventOn)
        {
            TryStopButtonGlow();
            _data.FlashUntilFirstInteraction = false;
            _characterAction = charAction;
            TriggerActivated = true;
            
            StaticTagFinder.CastleExpeditionManager.StartExpedition(_characterAction.Character, 
                _data.Id, StaticTagFinder.SplatMapManager.GetDistrictForPosition(transform.position));
            
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Ends the work and starts the expedition for the acting character; unlike StartInteraction,
    /// it does not check IsAnyTextEventOn.
    /// </summary>
    public override void FinishOneTick(CharacterAction characterAction)
    {
        BreakWork();
        
        StaticTagFinder.CastleExpeditionManager.StartExpedition(characterAction.Character,
            _data.Id, StaticTagFinder.SplatMapManager.GetDistrictForPosition(transform.position));
        
        TriggerActivated = true;
    }

    public override void RegisterObject()
    {
        if (_data != null && _data.IsTriggeredBySomething)
        {
            if (_data.TriggerEffects.Count > 1)
            {
                int count = _data.TriggerEffects[0].ActivationRequirements.Count;

                for (int i = 1; i < _data.TriggerEffects.Count; i++)
                {
                    _data.TriggerEffects[i].ActivationRequirements = new List<TodoRequirement>();
                    for (int j = 0; j < count; j++)
                    {
                        _data.TriggerEffects[i].ActivationRequirements.Add(new TodoRequirement(_data.TriggerEffects[0].ActivationRequirements[j]));
                    }
                }
            }
            for (int i = 0; i < _data.TriggerEffects.Count; i++)
            {
                _data.TriggerEffects[i].TryToRegisterToTaskManager(this, StaticTagFinder.TodoManager);
            }
        }
    }

    /// <summary>
    /// Unregisters every effect whether or not IsTriggeredBySomething is set.
    /// </summary>
    public override void UnregisterObject()
    {
        if (_data  != null)
        {
            for (int i = 0; i < _data.TriggerEffects.Count; i++)
            {
                _data.TriggerEffects[i].TryToUnregisterFromTaskManager(this, StaticTagFinder.TodoManager);
            }
        }
    }

    /// <summary>
    /// Trigger-system entry point; refetches the aggro controller before the effect, since Activate
    /// and Deactivate reach SetInteractionVisibilityState, which reads it.
    /// </summary>
    public override void Activate(TriggerEffectType effectType, int index)
    {
        _scavengeAggroController = StaticTagFinder.ScavengeAggroController;
        OnNodeActivated(effectType, index);
    }

    /// <summary>
    /// Activate and Deactivate set the active state, hidden flag and visibility together and store
    /// ActivateAtStart, so the data reflects the new state for a later InitData.
    /// </summary>
    protected override void OnNodeActivated(TriggerEffectType effectType, int index)
    {
        switch (effectType)
        {
            case TriggerEffectType.Destroy:
                Destroy(gameObject);
                break;
            case TriggerEffectType.Activate:
                gameObject.SetActive(true);
                _isHiddenByTriggerSystem = false;
                SetInteractionVisibilityState(true);
                Data.ActivateAtStart = true;
                break;
            case TriggerEffectType.Deactivate:
                gameObject.SetActive(false);
                _isHiddenByTriggerSystem = true;
                SetInteractionVisibilityState(false);
                Data.ActivateAtStart = false;
                break;
            case TriggerEffectType.SetIcon:
                ChangeIcon(index);
                break;
            // index picks the MapMarks entry that GetMapMarkData returns; HideMapMark stores -1 so
            // GetMapMarkData returns null.
            case TriggerEffectType.ShowMapMark:
                _currentMapMarkIndex = index;
                ChangeMapMarkActivity(true);
                Data.MapMarkIndex = index;
                break;
            case TriggerEffectType.HideMapMark:
                ChangeMapMarkActivity(false);
                _currentMapMarkIndex = -1;
                Data.MapMarkIndex = -1;
                break;
        }
    }

    /// <summary>
    /// True only for an active object whose data forces end-of-day activation and that the trigger
    /// system has not hidden.
    /// </summary>
    public bool ShouldBeActivatedAtEndOfDay()
    {
        if (gameObject.activeSelf && Data.ForceActivationAtTheEndOfDay && !_isHiddenByTriggerSystem)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A request for true survives only if the object is not trigger-hidden and either aggro is off
    /// or DontHideOnAggro (NeverHide) is set; anything else becomes false. Example: true with aggro
    /// on and NeverHide false gives false. The change handler runs only when _isVisible actually
    /// changes.
    /// </summary>
    public override void SetInteractionVisibilityState(bool state)
    {
        if (state && !_isHiddenByTriggerSystem)
        {
            if (!_scavengeAggroController.IsAggroOn || DontHideOnAggro)
            {
                state = true;
            }
            else
            {
                state = false;
            }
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
    /// Button mode only: an index past the end of InteractiveButtonIconPaths logs an error and
    /// leaves the icon as it was.
    /// </summary>
    void ChangeIcon(int index)
    {
        Debug.Log("try change icon: " + index);

        if (!IsTrigger)
        {
            if (_data.InteractiveButtonIconPaths.Count > index)
                _uiInteractionPanel.SetButtonSpritesForMainButton(_data.InteractiveButtonIconPaths[index]);
            else
                Debug.LogErrorFormat("[Trigger System] Can't change icon for text event ID:{0} index: {1}", _data.Id, index);
        }
        
    }

    /// <summary>
    /// In the editor the index is reread from the data's MapMarkIndex on each call. A negative
    /// index, null data or an index past the end of MapMarks returns null.
    /// </summary>
    public override MapMarkData GetMapMarkData()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            _currentMapMarkIndex = _data.MapMarkIndex;
        }

        if (_currentMapMarkIndex >= 0 && _data != null && _data.MapMarks.Count > _currentMapMarkIndex)
        {
            return _data.MapMarks[_currentMapMarkIndex];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// In play mode a mark is registered only when the data has mark entries, with the layer taken
    /// from the data first; any returned mark gets its layer index set.
    /// </summary>
    public override UiMapMark RegisterMapMark()
    {
        UiMapMark mapMark = null;
        if (SiegeEditorMainController.IsEditor)
        {
            mapMark = EditorSTF.UiEditorManager.UiMap.RegisterMapMark(this);
        }
        else if (_data.MapMarks.Count > 0)
        {
            mapMarkLayer_ = _data.MapMarkLayer;
            mapMark = UiManager.Instance.UiMap.RegisterMapMark(this);
        }

        if (mapMark != null)
        {
            mapMark.SetLayerIndex(_mapMarkLayer);
        }
        return mapMark;
    }

    /// <summary>
    /// Play mode skips the call when UiManager.Instance is null.
    /// </summary>
    public override void UnregisterMapMark()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            EditorSTF.UiEditorManager.UiMap.UnregisterMapMark(this);
        }
        else if(UiManager.Instance != null)
        {
            UiManager.Instance.UiMap.UnregisterMapMark(this);
        }
    }

    /// <summary>
    /// The editor reads the data's ShowMapMark directly; play mode uses the runtime flag seeded
    /// from it in InitData.
    /// </summary>
    public override bool IsMapMarkActive()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            return _data.ShowMapMark;
        }
        else
        {
            return _isMapMarkActive;
        }
    }

    /// <summary>
    /// The row pulls what it stores from this object through SetData.
    /// </summary>
    public void SaveRequested(ISaveGameRow saveGameRow)
    {
        saveGameRow.SetData(this);
    }

}
