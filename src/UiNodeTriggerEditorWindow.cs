/*
 * Builds and refreshes an editor window for the trigger settings of a selected map object: a pile,
 * an interactive building or small interactive, a character or NPC, or a text event. Init stores
 * the speakers and blocks the editor camera. Reading only the first speaker, it then recreates the
 * trigger toggle, the generated value editors, the map-mark toggles, one input row per trigger
 * effect and the requirement labels, destroying the previous set first. Requirements are edited on
 * the first trigger effect and copied to every other effect. Next and previous cycle through
 * same-type speakers and re-run Init, and CloseWindow unlocks the camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiNodeTriggerEditorWindow : UiEditorPopUpWindow
{
    public Transform EffectsInputsHolder;
    public Transform TogglesHolder;
    public Transform ShowMarksHolder;

    public UiMapMarkToggle UiMapMarkTogglePrefab;

    /// <summary>
    /// One toggle per entry of the current data's MapMarks, in the same order. The SetMark methods
    /// read MapMarks[i] for toggle i, so this list must never hold more toggles than the data has
    /// marks.
    /// </summary>
    private List<UiMapMarkToggle> _uiMapMarkToggles = new List<UiMapMarkToggle>();

    /// <summary>
    /// Generated value editors for a pile or a non-scavenge interactive. They are destroyed and
    /// nulled on every refresh before new ones are made.
    /// </summary>
    private UiValueEditorEdit[] _uiStartInteractiveToggles;
    /// <summary>
    /// Generated editors for a character or NPC. They are rebuilt on every refresh, like the other
    /// editor arrays.
    /// </summary>
    private UiValueEditorEdit[] _uiCharacterBaseInfo;
    /// <summary>
    /// Generated editors for a text event. They are rebuilt on every refresh.
    /// </summary>
    private UiValueEditorEdit[] _uiTextEventTriggerData;

    /// <summary>
    /// These three fields are filled only for scavenge spawners, by InitScavengeToggles. The
    /// callbacks on the active and blocked toggles keep those two flags from both being true.
    /// </summary>
    private UiValueEditorEdit _uiShowScavengeSpawnActiveToggle;
    private UiValueEditorEdit _uiShowScavengeSpawnBlockedToggle;
    private UiValueEditorEdit _uiScavengeSpawnerIsDemoToggle;
    

    [Header("Requirements")]
    public Transform ActivationRequirementsHolder;
    public UiRequirementLabelItem UiRequirementLabelItemPrefab;
    public UiTodoRequirementEditWindow UiRequirementEditWindowPrefab;
    public Button AddActivationRequirementButton;
    public UiAddTaskRequirementContextMenu UiAddTaskRequirementContextMenu;

    /// <summary>
    /// One label per requirement of the first trigger effect, at the same index.
    /// HighlightRequirements relies on that index match.
    /// </summary>
    private List<UiRequirementLabelItem> _uiActivationRequirements = new List<UiRequirementLabelItem>();

    [Header("Map")]
    public GameObject MapMarkLayerHolder;
    public TMPro.TMP_InputField MapMarkLayerInputField;

    [Header("Name panel")]
    public TMPro.TextMeshProUGUI ObjectNameText;
    public Button PreviousObjectButton;
    public Button NextObjectButton;


    [Header("Other")]
    public Transform RequirementsHolder;
    public Transform EffectsPropertiesHolder;

    /// <summary>
    /// Toggle for IsTriggered, or IsTriggeredBySomething for text events. SetIsTriggerToggle
    /// destroys and recreates it.
    /// </summary>
    private UiValueEditorEdit _uiIsTriggerInfo;
    /// <summary>
    /// BlockInDemo toggle, created only for piles and only while Application.isEditor is true.
    /// </summary>
    private UiValueEditorEdit _uiIsDemo;

    public UiTriggerEffectInput UiTriggerEffectInputPrefab;
    private List<UiTriggerEffectInput> _uiInputs = new List<UiTriggerEffectInput>();

    /// <summary>
    /// The speakers handed to Init. Every builder below reads only the first one through _speaker.
    /// </summary>
    private List<ObjectSpeaker> _speakers;
    /// <summary>
    /// An empty list makes this throw ArgumentOutOfRangeException and a null list a
    /// NullReferenceException, so Init must run before any handler that reads _speaker.
    /// </summary>
    private ObjectSpeaker _speaker => _speakers[0];

    /// <summary>
    /// Set by SetStartValueTogglesAndExpressionInputs from the current data's TriggerEffects. Index
    /// 0 holds the master requirement list.
    /// </summary>
    private List<TriggerElement> _triggerEffects = new List<TriggerElement>();

    private Dictionary<SpeakerType, int> _panelIndexes = new Dictionary<SpeakerType, int>() {
        [SpeakerType.Pile] = 0,
        [SpeakerType.Vegetable] = 0,
        [SpeakerType.InteractiveBuilding] = 0,
        [SpeakerType.Building] = 0,
        [SpeakerType.SmallInteractive] = 0,

        [SpeakerType.Character] = 1,
        [SpeakerType.NPC] = 1,

        [SpeakerType.TextEvent] = 2
    };

    #region Init 

    /// <summary>
    /// Wraps a single speaker in a list so both overloads share one build path.
    /// </summary>
    public void Init(ObjectSpeaker speaker)
    {
        Init(new List<ObjectSpeaker> { speaker });
    }

    /// <summary>
    /// Re-runs the full Init with the stored speakers, so every generated element is destroyed and
    /// rebuilt from the current data.
    /// </summary>
    public void RefreshWindow()
    {
        Init(_speakers);
    }

    /// <summary>
    /// The calls below must stay in this order. SetStartValueTogglesAndExpressionInputs assigns
    /// _triggerEffects, and InitActivationRequirements reads it. Swapped, the labels would show the
    /// previously edited object's requirements. The camera is blocked here and unlocked only in
    /// CloseWindow.
    /// </summary>
    public void Init(List<ObjectSpeaker> speakers)
    {
        EditorSTF.EditorCameraGizmoController.BlockCamera();

        // Stored before any builder runs, because each of them reads _speaker.
        _speakers = speakers;

        InitScreenBlock();

        gameObject.SetActive(true);

        SetIsTriggerToggle();
        SetStartValueTogglesAndExpressionInputs();
        InitActivationRequirements();

        InitNamePanelAndSetButtons();

        // Newly built labels start without highlight.
        EndHighlightingRequirements();
    }

    #endregion

    #region Requirements

    /// <summary>
    /// The requirement is added only to the first effect. CopyAllRequirementsForAllEffects then
    /// gives every other effect its own copy, and the labels are rebuilt. An empty effect list
    /// throws at _triggerEffects[0].
    /// </summary>
    public void AddRequirement(TodoRequirementType reqType)
    {
        var newReq = new TodoRequirement(reqType);

        _triggerEffects[0].ActivationRequirements.Add(newReq);

        CopyAllRequirementsForAllEffects();
        InitActivationRequirements();
    }

    /// <summary>
    /// Removes by reference from the first effect. A requirement that is not in the list is left
    /// alone by List.Remove, and the copy and redraw still run.
    /// </summary>
    public void RemoveRequirement(TodoRequirement requirement)
    {
        _triggerEffects[0].ActivationRequirements.Remove(requirement);

        CopyAllRequirementsForAllEffects();
        InitActivationRequirements();
    }

    public void CopyAllRequirementsForAllEffects()
    {
        var requirements = _triggerEffects[0].ActivationRequirements;

        for (int i = 1; i < _triggerEffects.Count; i++)
        {
            _triggerEffects[i].ActivationRequirements = new List<TodoRequirement>();

            for (int j = 0; j < requirements.Count; j++)
            {
                _triggerEffects[i].ActivationRequirements.Add(new TodoRequirement(requirements[j]));
            }
        }
    }

    /// <summary>
    /// Callback passed to the pile IsTriggered field. It re-reads the flag to show or hide the
    /// requirement and effect panels. The cast assumes the current speaker is still a pile.
    /// </summary>
    private void SetActiveRequirementsAndEffectsHolderByPile()
    {
        var pileSpeaker = (PileObjectSpeaker)_speaker;
        SetActiveRequirementsAndEffectsHolder(pileSpeaker.PileBaseData.IsTriggered);
    }

    /// <summary>
    /// Same as the pile callback, for interactive buildings and small interactives.
    /// </summary>
    private void SetActiveRequirementsAndEffectsHolderByInteractive()
    {
        var interactiveSpeaker = (InteractiveSpeaker)_speaker;
        SetActiveRequirementsAndEffectsHolder(interactiveSpeaker.InteractiveBaseData.IsTriggered);
    }

    /// <summary>
    /// Same as the pile callback, for characters and NPCs.
    /// </summary>
    private void SetActiveRequirementsAndEffectsHolderByCharacter()
    {
        var charSpeaker = (CharacterSpeaker)_speaker;
        SetActiveRequirementsAndEffectsHolder(charSpeaker.Data.IsTriggered);
    }

    /// <summary>
    /// Same as the pile callback, for text events, using IsTriggeredBySomething.
    /// </summary>
    private void SetActiveRequirementsAndEffectsHolderByTextEvent()
    {
        var textEvent = (TextEventSpeaker)_speaker;
        SetActiveRequirementsAndEffectsHolder(textEvent.TextEventTriggerData.IsTriggeredBySomething);
    }

    /// <summary>
    /// Requirements and effect properties are only meaningful when the object is triggered, so both
    /// panels share one state.
    /// </summary>
    private void SetActiveRequirementsAndEffectsHolder(bool state)
    {
        RequirementsHolder.gameObject.SetActive(state);
        EffectsPropertiesHolder.gameObject.SetActive(state);
    }

    /// <summary>
    /// Rebuilds the trigger toggle for the current speaker type. Vegetable and Building reach the
    /// default case, so they get no toggle, and the panels keep whatever visibility the previous
    /// speaker left.
    /// </summary>
    private void SetIsTriggerToggle()
    {
        if (_uiIsTriggerInfo != null)
        {
            Destroy(_uiIsTriggerInfo.gameObject);
            _uiIsTriggerInfo = null;
        }

        if(_uiIsDemo != null)
        {
            Destroy(_uiIsDemo.gameObject);
            _uiIsDemo = null;
        }

        switch (_speaker.Type)
        {
            case SpeakerType.Pile:
                var pileSpeaker = (PileObjectSpeaker)_speaker;

                _uiIsTriggerInfo = EditorSTF.UiValueEditorGenerator
                                        .GenerateSingleUiField(pileSpeaker.PileBaseData, 
                                                               nameof(PileBaseData.IsTriggered),
                                                               TogglesHolder, 
                                                               SetActiveRequirementsAndEffectsHolderByPile);

                // The BlockInDemo field is offered only when running inside the Unity editor.
                if (Application.isEditor)
                {
                    _uiIsDemo = EditorSTF.UiValueEditorGenerator
                                         .GenerateSingleUiField(pileSpeaker.PileBaseData,
                                                                nameof(PileBaseData.BlockInDemo),
                                                                TogglesHolder);
                }

                // Sets the panels to match the stored flag now. The callback handles later edits.
                SetActiveRequirementsAndEffectsHolder(pileSpeaker.PileBaseData.IsTriggered);

                break;

            case SpeakerType.InteractiveBuilding:
            case SpeakerType.SmallInteractive:
                var interactiveSpeaker = (InteractiveSpeaker)_speaker;

                _uiIsTriggerInfo = EditorSTF.UiValueEditorGenerator
                                        .GenerateSingleUiField(interactiveSpeaker.InteractiveBaseData, 
                                                               nameof(InteractiveBaseData.IsTriggered),
                                                               TogglesHolder, 
                                                               SetActiveRequirementsAndEffectsHolderByInteractive);

                SetActiveRequirementsAndEffectsHolder(interactiveSpeaker.InteractiveBaseData.IsTriggered);

                break;

            case SpeakerType.Character:
            case SpeakerType.NPC:
                var charSpeaker = (CharacterSpeaker)_speaker;

                _uiIsTriggerInfo = EditorSTF.UiValueEditorGenerator
                                        .GenerateSingleUiField(charSpeaker.Data, 
                                                               nameof(CharacterBaseData.IsTriggered),
                                                               TogglesHolder, 
                                                               SetActiveRequirementsAndEffectsHolderByCharacter);

                SetActiveRequirementsAndEffectsHolder(charSpeaker.Data.IsTriggered);

                break;

            case SpeakerType.TextEvent:
                var textEvent = (TextEventSpeaker)_speaker;

                _uiIsTriggerInfo = EditorSTF.UiValueEditorGenerator
                                        .GenerateSingleUiField(textEvent.TextEventTriggerData, 
                                                               nameof(TextEventTriggerData.IsTriggeredBySomething),
                                                               TogglesHolder,
                                                               SetActiveRequirementsAndEffectsHolderByTextEvent);

                SetActiveRequirementsAndEffectsHolder(textEvent.TextEventTriggerData.IsTriggeredBySomething);

                break;

            default:
                break;
        }
    }

    /// <summary>
    /// True only when the current speaker is an InteractiveSpeaker whose data is
    /// ScavengeSpawnerData. Any other speaker type returns false.
    /// </summary>
    private bool IsScavengeSpeaker()
    {
        var interactive = _speaker as InteractiveSpeaker;

        if (interactive == null)
        {
            return false;
        }

        return interactive.InteractiveBaseData is ScavengeSpawnerData;
    }

    /// <summary>
    /// Public entry that propagates the first effect's requirements to all effects and then redraws
    /// the labels.
    /// </summary>
    public void RefreshRequirements()
    {
        CopyAllRequirementsForAllEffects();

        InitActivationRequirements();
    }

    /// <summary>
    /// Destroys the old labels, then creates one label per requirement of the first effect. Each
    /// label receives this window, the whole effect list and its requirement. With a null or empty
    /// effect list, no labels are left.
    /// </summary>
    private void InitActivationRequirements()
    {
        for (int i = 0; i < _uiActivationRequirements.Count; i++)
        {
            Destroy(_uiActivationRequirements[i].gameObject);
        }

        _uiActivationRequirements.Clear();

        if (_triggerEffects == null || _triggerEffects.Count == 0)
        {
            return;
        }

        var requirements = _triggerEffects[0].ActivationRequirements;

        for (int i = 0; i < requirements.Count; i++)
        {
            var requirementItem = Instantiate(UiRequirementLabelItemPrefab, ActivationRequirementsHolder);
            requirementItem.Init(this, _triggerEffects, requirements[i]);
            _uiActivationRequirements.Add(requirementItem); 
        }

        // Moves the add button behind the new labels so it stays last in the holder's layout.
        AddActivationRequirementButton.transform.SetAsLastSibling();
    }

    #endregion

    #region Map marks
    /// <summary>
    /// Called by a mark toggle. Switching one on stores that mark's MapMarks index, and switching
    /// one off stores -1 for no mark. Every toggle is then rebound so only the stored index shows
    /// as on. For example, with 3 marks, turning on mark 1 gives MapMarkIndex 1, toggle 1 on and
    /// toggles 0 and 2 off. Turning mark 1 off again gives -1 and all toggles off.
    /// </summary>
    private void SetMarkForPileData(PileBaseData pileData, MapMarkData mapMarkData, bool state)
    {
        if(state)
        {
            pileData.MapMarkIndex = pileData.MapMarks.IndexOf(mapMarkData);
        }
        else
        {
            pileData.MapMarkIndex = -1;
        }

        for (int i = 0; i < _uiMapMarkToggles.Count; i++)
        {
            // markData is declared inside the loop, so each lambda captures its own mark.
            // Capturing the shared for-loop variable would make every lambda see the final value.
            var markData = pileData.MapMarks[i];
            var index = i;

            _uiMapMarkToggles[i].SetAction( (x) => { SetMarkForPileData(pileData, markData, x); }, 
                                            (pileData.MapMarkIndex == index));
        }
    }

    /// <summary>
    /// Same selection logic as SetMarkForPileData, applied to interactive data.
    /// </summary>
    private void SetMarkForInteractiveData(InteractiveBaseData interactiveData, MapMarkData mapMarkData, bool state)
    {
        if (state)
        {
            interactiveData.MapMarkIndex = interactiveData.MapMarks.IndexOf(mapMarkData);
        }
        else
        {
            interactiveData.MapMarkIndex = -1;
        }

        for (int i = 0; i < _uiMapMarkToggles.Count; i++)
        {
            var markData = interactiveData.MapMarks[i];
            var index = i;

            _uiMapMarkToggles[i].SetAction((x) => { SetMarkForInteractiveData(interactiveData, markData, x); },
                                            (interactiveData.MapMarkIndex == index));
        }
    }

    /// <summary>
    /// Same selection logic as SetMarkForPileData, applied to text event trigger data.
    /// </summary>
    private void SetMarkForTextEventTriggerData(TextEventTriggerData textEventTriggerData, MapMarkData mapMarkData, bool state)
    {
        if (state)
        {
            textEventTriggerData.MapMarkIndex = textEventTriggerData.MapMarks.IndexOf(mapMarkData);
        }
        else
        {
            textEventTriggerData.MapMarkIndex = -1;
        }

        for (int i = 0; i < _uiMapMarkToggles.Count; i++)
        {
            var markData = textEventTriggerData.MapMarks[i];
            var index = i;

            _uiMapMarkToggles[i].SetAction((x) => { SetMarkForTextEventTriggerData(textEventTriggerData, markData, x); },
                                            (textEventTriggerData.MapMarkIndex == index));
        }
    }

    /// <summary>
    /// Whatever TryIntParse leaves in inputVal is clamped to 0..2 and written to the matching data
    /// type, so "7" stores 2 and "-1" stores 0.
    /// </summary>
    public void UpdateLayerIndex(string input)
    {
        int inputVal;
        input.TryIntParse(out inputVal);

        inputVal = Mathf.Clamp(inputVal, 0, 2);

        switch (_speaker.Type)
        {
            case SpeakerType.Pile:
                ((PileObjectSpeaker)_speaker).PileBaseData.MapMarkLayer = inputVal;
                break;

            case SpeakerType.InteractiveBuilding:
            case SpeakerType.SmallInteractive:
                ((InteractiveSpeaker)_speaker).InteractiveBaseData.MapMarkLayer = inputVal;
                break;

            // Characters store no layer, and NPC has no case at all. For both, the field is only
            // rewritten with the clamped value.
            case SpeakerType.Character:
                break;

            case SpeakerType.TextEvent:
                ((TextEventSpeaker)_speaker).TextEventTriggerData.MapMarkLayer = inputVal;
                break;
        }

        // Rewrites the field with the clamped value so it shows what was accepted, not what was
        // typed.
        MapMarkLayerInputField.text = inputVal.ToString();
    }

    #endregion

    /// <summary>
    /// First destroys every generated element from the previous speaker: effect rows, mark toggles,
    /// scavenge toggles and all three editor arrays. It then builds the type-specific editors and
    /// mark toggles, sets _triggerEffects, and finally creates one input row per effect.
    /// </summary>
    private void SetStartValueTogglesAndExpressionInputs()
    {
        for (int i = 0; i < _uiInputs.Count; i++)
        {
            Destroy(_uiInputs[i].gameObject);
        }

        _uiInputs.Clear();

        // Old mark toggles must go before new ones are added. The SetMark methods pair toggle i
        // with MapMarks[i].
        ClearMarkToggles();

        // Scavenge toggles are removed on every refresh and recreated only for scavenge spawners.
        SetNullAndDestroyToggleGroupIfPossible();

        if (_uiStartInteractiveToggles != null)
        {
            for (int i = 0; i < _uiStartInteractiveToggles.Length; i++)
            {
                Destroy(_uiStartInteractiveToggles[i].gameObject);
            }

            _uiStartInteractiveToggles = null;
        }

        if (_uiCharacterBaseInfo != null)
        {
            for (int i = 0; i < _uiCharacterBaseInfo.Length; i++)
            {
                Destroy(_uiCharacterBaseInfo[i].gameObject);
            }

            _uiCharacterBaseInfo = null;
        }

        if (_uiTextEventTriggerData != null)
        {
            for (int i = 0; i < _uiTextEventTriggerData.Length; i++)
            {
                Destroy(_uiTextEventTriggerData[i].gameObject);
            }

            _uiTextEventTriggerData = null;
        }

        switch (_speaker.Type)
        {
            case SpeakerType.Pile:
                var pileSpeaker = (PileObjectSpeaker)_speaker;
                var pileData = pileSpeaker.PileBaseData;

                var exceptions = new string[] { "InteractiveBaseData" };
                _uiStartInteractiveToggles = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(pileData,
                                                                                              TogglesHolder,
                                                                                              null,
                                                                                              null,
                                                                                              ValueEditorEditType.Default,
                                                                                              exceptions);

                for (int i = 0; i < pileData.MapMarks.Count; i++)
                {
                    var mapMarkData = pileData.MapMarks[i];
                    var toggle = Instantiate(UiMapMarkTogglePrefab, ShowMarksHolder);

                    var index = i;

                    toggle.SetAction((x)=>{ SetMarkForPileData(pileData, mapMarkData, x); }, 
                                      (pileData.MapMarkIndex == index));

                    toggle.SetIcon(pileData.MapMarks[i]);

                    _uiMapMarkToggles.Add(toggle);
                }

                MapMarkLayerHolder.SetActive(pileData.MapMarks.Count > 0);
                MapMarkLayerInputField.text = pileData.MapMarkLayer.ToString();

                // TryInitTriggerEffects runs before the list is read, so the data has an effect
                // list to edit.
                pileData.TryInitTriggerEffects();
                _triggerEffects = pileData.TriggerEffects;

                break;

            case SpeakerType.InteractiveBuilding:
            case SpeakerType.SmallInteractive:
                var interactiveSpeaker = (InteractiveSpeaker)_speaker;
                var interactiveData = interactiveSpeaker.InteractiveBaseData;

                // Effects are set up before the scavenge check. Scavenge spawners therefore still
                // get effect rows and requirement labels, but no generated editors and no mark
                // toggles.
                interactiveData.TryInitTriggerEffects();
                _triggerEffects = interactiveData.TriggerEffects;

                MapMarkLayerHolder.SetActive(interactiveData.MapMarks.Count > 0);
                MapMarkLayerInputField.text = interactiveData.MapMarkLayer.ToString();

                // Scavenge spawners use the active, blocked and demo toggles instead of the
                // generated editors.
                if (interactiveData is ScavengeSpawnerData)
                {
                    InitScavengeToggles(interactiveData);
                    break;
                }

                _uiStartInteractiveToggles = EditorSTF.UiValueEditorGenerator
                    .GenerateUiEdits(interactiveData, TogglesHolder, 
                                     null, null, 
                                     ValueEditorEditType.Default, 
                                     new string[] { "InteractiveBaseData" });

                for (int i = 0; i < interactiveData.MapMarks.Count; i++)
                {
                    var mapMarkData = interactiveData.MapMarks[i];
                    var toggle = Instantiate(UiMapMarkTogglePrefab, ShowMarksHolder);

                    var index = i;
                    toggle.SetAction((x) => { SetMarkForInteractiveData(interactiveData, mapMarkData, x); },
                                      (interactiveData.MapMarkIndex == index));

                    toggle.SetIcon(interactiveData.MapMarks[i]);

                    _uiMapMarkToggles.Add(toggle);
                }

                break;

            // This branch makes no mark toggles and leaves MapMarkLayerHolder and its field
            // unchanged.
            case SpeakerType.Character:
            case SpeakerType.NPC:
                var charSpeaker = (CharacterSpeaker)_speaker;
                var characterData = charSpeaker.Data;

                characterData.TryInitTriggerEffects();

                // NPC and non-NPC characters pass different group names to GenerateUiEdits as
                // exceptions.
                if (characterData.IsNPC)
                {
                    _uiCharacterBaseInfo = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(characterData, TogglesHolder, 
                                                                                           null, null,
                                                                                           ValueEditorEditType.Default, 
                                                                                           new string[] { "NPCTriggerDataGroup" });
                }
                else
                {
                    _uiCharacterBaseInfo = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(characterData, 
                                                                                            TogglesHolder, 
                                                                                            null, null, 
                                                                                            ValueEditorEditType.Default,
                                                                                            new string[] { "CharacterBaseData" });
                }

                _triggerEffects = characterData.TriggerEffects;

                break;

            case SpeakerType.TextEvent:
                var textEvent = (TextEventSpeaker)_speaker;
                var textEventTriggerData = textEvent.TextEventTriggerData;

                // The group name passed as an exception depends on IsTrigger: TriggerEventBaseData
                // when true, InteractiveTextEventDataToggleGroup otherwise.
                var removeGroupNames = (textEventTriggerData.IsTrigger) ? "TriggerEventBaseData" : 
                                                                          "InteractiveTextEventDataToggleGroup";

                _uiTextEventTriggerData = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(textEventTriggerData, TogglesHolder, null, null,
                                                                                               ValueEditorEditType.Default,
                                                                                               new string[] { removeGroupNames });

                for (int i = 0; i < textEventTriggerData.MapMarks.Count; i++)
                {
                    var mapMarkData = textEventTriggerData.MapMarks[i];
                    var toggle = Instantiate(UiMapMarkTogglePrefab, ShowMarksHolder);

                    var index = i;
                    toggle.SetAction((x) => { SetMarkForTextEventTriggerData(textEventTriggerData, 
                                                                             mapMarkData, x); },
                                      (textEventTriggerData.MapMarkIndex == index));

                    toggle.SetIcon(textEventTriggerData.MapMarks[i]);

                    _uiMapMarkToggles.Add(toggle);
                }

                MapMarkLayerHolder.SetActive(textEventTriggerData.MapMarks.Count > 0);
                MapMarkLayerInputField.text = textEventTriggerData.MapMarkLayer.ToString();

                textEventTriggerData.TryInitTriggerEffects();
                _triggerEffects = textEventTriggerData.TriggerEffects;

                break;
        }


        // One input row per trigger effect, in list order.
        for (int i = 0; i < _triggerEffects.Count; i++)
        {
            var item = _triggerEffects[i];
            var inputItem = Instantiate(UiTriggerEffectInputPrefab, EffectsInputsHolder);

            var effectType = item.TriggerEfectType;

            // SetIcon and ShowMapMark rows also need the speaker, so they use InitForSetIcon.
            // Every other effect type uses the plain Init.
            if(effectType == TriggerEffectType.SetIcon ||
               effectType == TriggerEffectType.ShowMapMark)
            {
                inputItem.InitForSetIcon(item, this, _speaker);
            }
            else
            {
                inputItem.Init(item, this);
            }

            _uiInputs.Add(inputItem);
        }
    }

    /// <summary>
    /// Destroys any existing scavenge toggles and nulls the fields. Calling it again with nothing
    /// built does nothing.
    /// </summary>
    private void SetNullAndDestroyToggleGroupIfPossible()
    {
        if (_uiShowScavengeSpawnActiveToggle != null)
        {
            Destroy(_uiShowScavengeSpawnActiveToggle.gameObject);
            _uiShowScavengeSpawnActiveToggle = null;
        }

        if (_uiShowScavengeSpawnBlockedToggle != null)
        {
            Destroy(_uiShowScavengeSpawnBlockedToggle.gameObject);
            _uiShowScavengeSpawnBlockedToggle = null;
        }

        if(_uiScavengeSpawnerIsDemoToggle != null)
        {
            Destroy(_uiScavengeSpawnerIsDemoToggle.gameObject);
            _uiScavengeSpawnerIsDemoToggle = null;
        }

    }

    /// <summary>
    /// Keeps active and blocked exclusive. If IsActive is now true, IsBlocked is cleared and its
    /// checkbox unticked. For example, ticking Active while Blocked is on leaves Active on and
    /// Blocked off. Unticking Active changes nothing.
    /// </summary>
    private void OnEndSettingIsActiveToggle()
    {
        var interactiveData = ((InteractiveSpeaker)_speaker).InteractiveBaseData;
        var scavengeSpawnerData = (interactiveData as ScavengeSpawnerData);

        if (scavengeSpawnerData.IsActive)
        {
            scavengeSpawnerData.IsBlocked = false;
            (_uiShowScavengeSpawnBlockedToggle as UiCheckboxEditorEdit).SetToggle(false);
        }
    }

    /// <summary>
    /// Mirror of the active callback: setting IsBlocked true clears IsActive and unticks its
    /// checkbox.
    /// </summary>
    private void OnEndSettingIsBlockedToggle()
    {
        var interactiveData = ((InteractiveSpeaker)_speaker).InteractiveBaseData;
        var scavengeSpawnerData = (interactiveData as ScavengeSpawnerData);

        if (scavengeSpawnerData.IsBlocked)
        {
            scavengeSpawnerData.IsActive = false;
            (_uiShowScavengeSpawnActiveToggle as UiCheckboxEditorEdit).SetToggle(false);
        }
    }

    /// <summary>
    /// Clears any previous scavenge toggles, then creates the active and blocked fields with their
    /// exclusivity callbacks. The BlockInDemo field is added only inside the Unity editor.
    /// </summary>
    private void InitScavengeToggles(InteractiveBaseData interactiveData)
    { 
        SetNullAndDestroyToggleGroupIfPossible();
      
        var scavengeSpawnerData = (interactiveData as ScavengeSpawnerData);

        _uiShowScavengeSpawnActiveToggle = EditorSTF.UiValueEditorGenerator
                .GenerateSingleUiField(scavengeSpawnerData,
                                       nameof(ScavengeSpawnerData.IsActive),
                                       TogglesHolder,
                                       OnEndSettingIsActiveToggle); ;

        _uiShowScavengeSpawnBlockedToggle = EditorSTF.UiValueEditorGenerator
            .GenerateSingleUiField(scavengeSpawnerData,
                                   nameof(ScavengeSpawnerData.IsBlocked),
                                   TogglesHolder,
                                   OnEndSettingIsBlockedToggle); ;

        if (Application.isEditor)
        {
            _uiScavengeSpawnerIsDemoToggle = EditorSTF.UiValueEditorGenerator
                                                .GenerateSingleUiField(scavengeSpawnerData,
                                                                        nameof(ScavengeSpawnerData.BlockInDemo),
                                                                        TogglesHolder);
        }
    }

    /// <summary>
    /// Destroys the toggle objects and empties the list, which the SetMark loops iterate.
    /// </summary>
    private void ClearMarkToggles()
    {
        for (int i = 0; i < _uiMapMarkToggles.Count; i++)
        {
            Destroy(_uiMapMarkToggles[i].gameObject);
        }

        _uiMapMarkToggles.Clear();
    }

    /// <summary>
    /// The emptiness test reads the window's current _triggerEffects, not interactiveData's own
    /// list. When empty, the data gets six default effects in this order: ShowButton, HideButton,
    /// Activate, Deactivate, FlashButton, HideMapMark. _triggerEffects then points at the data's
    /// list.
    /// </summary>
    private void TryInitTriggerEffects(InteractiveBaseData interactiveData)
    {
        if (_triggerEffects == null || _triggerEffects.Count == 0)
        {
            interactiveData.TriggerEffects = new List<TriggerElement>() {
                new TriggerElement() { TriggerEfectType = TriggerEffectType.ShowButton },
                new TriggerElement() { TriggerEfectType =  TriggerEffectType.HideButton },
                new TriggerElement() { TriggerEfectType =  TriggerEffectType.Activate },
                new TriggerElement() { TriggerEfectType =  TriggerEffectType.Deactivate },
                new TriggerElement() { TriggerEfectType =  TriggerEffectType.FlashButton },
                new TriggerElement() { TriggerEfectType =  TriggerEffectType.HideMapMark }
                };
        }

        _triggerEffects = interactiveData.TriggerEffects;
    }

    /// <summary>
    /// Opens the requirement context menu with this window and the full effect list.
    /// </summary>
    public void AddActivationTaskRequirementClick()
    {
        UiAddTaskRequirementContextMenu.Init(this, _triggerEffects);
    }

    /// <summary>
    /// Pairs with BlockCamera in Init, so the camera is released before the base class closes the
    /// window.
    /// </summary>
    public override void CloseWindow()
    {
        EditorSTF.EditorCameraGizmoController.UnlockCamera();
        base.CloseWindow();
    }

    /// <summary>
    /// False when GetMapMarks returns null or an empty list.
    /// </summary>
    public bool HasCurrentSpeakerAnyMarks()
    {
        var speakerMarks = _speaker.GetMapMarks();

        return speakerMarks != null && _speaker.GetMapMarks().Count > 0;
    }

    /// <summary>
    /// Same test as IsScavengeSpeaker, exposed publicly.
    /// </summary>
    public bool IsCurrentSpeakerScavengeSpawner()
    {
        var intSpeaker = _speaker as InteractiveSpeaker;
        if (intSpeaker != null && intSpeaker.InteractiveBaseData is ScavengeSpawnerData){
            return true;
        }
        return false;
    }

    #region Next and previous
    /// <summary>
    /// The null check catches only a null first entry. An empty speaker list throws inside _speaker
    /// before reaching it.
    /// </summary>
    private void InitNamePanelAndSetButtons()
    {
        if (_speaker != null)
        {
            ObjectNameText.text = _speaker.GetNameToDisplay();
        }
        else
        {
            ObjectNameText.text = "Error. Can't load object";
        }
    }

    /// <summary>
    /// Finds the current speaker in the same-type list and steps with wrap-around. With 4 piles,
    /// forward from index 3 gives 0, and reversed from 0 gives 3. Vegetable and Building have no
    /// case, so nextZone stays null and nothing changes.
    /// </summary>
    private void MoveNext(bool reversed = false)
    {
        ObjectSpeaker nextZone = null;
        int currentIndex = 0;
        int newIndex = 0;

        switch (_speaker.Type)
        {
            case SpeakerType.Pile:
                var piles = EditorSTF.MainController.ObjectsEditorController.GetPileSpeakers();
                var pile = _speaker as PileObjectSpeaker;

                currentIndex = piles.IndexOf(pile);

                if (reversed)
                {
                    newIndex = (currentIndex == 0) ? piles.Count - 1 : currentIndex - 1;
                }
                else
                {
                    newIndex = (currentIndex == piles.Count - 1) ? 0 : currentIndex + 1;
                }

                nextZone = piles[newIndex];
                break;

            case SpeakerType.SmallInteractive:
                var interactives = EditorSTF.MainController.ObjectsEditorController.GetSmallInteractivesSpeakers();
                var interactive = _speaker as InteractiveSpeaker;

                currentIndex = interactives.IndexOf(interactive);

                if (reversed)
                {
                    newIndex = (currentIndex == 0) ? interactives.Count - 1 : currentIndex - 1;
                }
                else
                {
                    newIndex = (currentIndex == interactives.Count - 1) ? 0 : currentIndex + 1;
                }

                nextZone = interactives[newIndex];
                break;

            case SpeakerType.InteractiveBuilding:
                var interactivesBuilding = EditorSTF.MainController.ObjectsEditorController.GetBuildingInteractiveSpeakers();
                var interactiveBuilding = _speaker as InteractiveSpeaker;

                currentIndex = interactivesBuilding.IndexOf(interactiveBuilding);

                if (reversed)
                {
                    newIndex = (currentIndex == 0) ? interactivesBuilding.Count - 1 : currentIndex - 1;
                }
                else
                {
                    newIndex = (currentIndex == interactivesBuilding.Count - 1) ? 0 : currentIndex + 1;
                }

                nextZone = interactivesBuilding[newIndex];
                break;

            case SpeakerType.Character:
                var charSpeakers = EditorSTF.MainController.ObjectsEditorController.GetCharacterSpeakers();
                var charSpeaker = _speaker as CharacterSpeaker;

                currentIndex = charSpeakers.IndexOf(charSpeaker);

                if (reversed)
                {
                    newIndex = (currentIndex == 0) ? charSpeakers.Count - 1 : currentIndex - 1;
                }
                else
                {
                    newIndex = (currentIndex == charSpeakers.Count - 1) ? 0 : currentIndex + 1;
                }

                nextZone = charSpeakers[newIndex];
                break;

            case SpeakerType.NPC:
                var npcSpeakers = EditorSTF.MainController.ObjectsEditorController.GetNPCSpeakers();
                var npcSpeaker = _speaker as CharacterSpeaker;

                currentIndex = npcSpeakers.IndexOf(npcSpeaker);

                if (reversed)
                {
                    newIndex = (currentIndex == 0) ? npcSpeakers.Count - 1 : currentIndex - 1;
                }
                else
                { 
                    newIndex = (currentIndex == npcSpeakers.Count - 1) ? 0 : currentIndex + 1;
                }

                nextZone = npcSpeakers[newIndex];
                break;

            case SpeakerType.TextEvent:
                var textEvents = EditorSTF.MainController.ObjectsEditorController.GetTextEventSpeakers();
                var textEvent = _speaker as TextEventSpeaker;

                currentIndex = textEvents.IndexOf(textEvent);

                if (reversed)
                {
                    newIndex = (currentIndex == 0) ? textEvents.Count - 1 : currentIndex - 1;
                }
                else
                {
                    newIndex = (currentIndex == textEvents.Count - 1) ? 0 : currentIndex + 1;
                }

                nextZone = textEvents[newIndex];
                break;
        }

        // Selection moves to the new object, Init rebuilds the window for it alone, dropping any
        // multi-selection, and the selector is notified after the rebuild.
        if (nextZone != null)
        {
            EditorSTF.ObjectSelector.UnselectAllSelectedSpeakers();

            nextZone.IsSelected = true;

            Init(nextZone);

            EditorSTF.ObjectSelector.CallOnFinishSelectingOrDeselecting();
        }
    }

    public void PreviousObjectClick()
    {
        MoveNext(true);
    }

    public void NextObjectClick()
    {
        MoveNext(false);
    }
    #endregion

    #region Highlight requirements
    /// <summary>
    /// Indexes are positions in the first effect's requirement list, which match label positions.
    /// Listed labels are highlighted, all others cleared, and indexes out of range have no effect.
    /// </summary>
    public void HighlightRequirements(List<int> indexes)
    {
        for (int i = 0; i < _uiActivationRequirements.Count; i++)
        {
            if (indexes.Contains(i))
            {
                _uiActivationRequirements[i].SetHighlightActive(true);
            }
            else
            {
                _uiActivationRequirements[i].SetHighlightActive(false);
            }
        }
    }

    /// <summary>
    /// Clears the highlight on every current label.
    /// </summary>
    public void EndHighlightingRequirements()
    {
        for (int i = 0; i < _uiActivationRequirements.Count; i++)
        {
            _uiActivationRequirements[i].SetHighlightActive(false);
        }
    }
    #endregion

    /// <summary>
    /// Sets the static IsInputFieldActive flag while a field is in use.
    /// </summary>
    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    /// <summary>
    /// Clears the static flag set by SelectInputField.
    /// </summary>
    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;

    }
}
