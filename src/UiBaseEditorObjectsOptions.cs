/*
 * Builds the transform and action panel for the objects selected in the editor. Init takes the
 * selection and does several things: it shows or hides the spawner button, fills the nine
 * transform input fields, creates the layer buttons and shows only the rotation fields the
 * transform gizmo allows. Edits typed into the fields go through the Update*Pos, Update*Rot and
 * Update*Scale handlers. Each handler writes the parsed value to every selected speaker.
 * LateUpdate checks the field text against the live transform on every frame and tints any field
 * that differs. TryUpdateOnTransformChanged rewrites the text when the object moves by other
 * means.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiBaseEditorObjectsOptions : MonoBehaviour
{
    /// <summary>
    /// Tints for an input field's image: OkColor when the field text equals the object's current
    /// value as formatted here, ErrorColor when it does not.
    /// </summary>
    public Color OkColor;
    public Color ErrorColor;

    /// <summary>
    /// Fixed order, as SetInitialValues fills them: 0-2 are position x/y/z, 3-5 are rotation x/y/z
    /// in degrees, and 6-8 are scale x/y/z. The rotation visibility and validation code addresses
    /// the fields by these indexes.
    /// </summary>
    public TMP_InputField[] InputFields;

    public GameObject SpawnerButton;
    /// <summary>
    /// Init shows SpawnerButton only when the first selected object's type is in this list, and the
    /// other selected objects are not checked.
    /// </summary>
    private List<SpeakerType> _validSpeakersForSpawner = new List<SpeakerType>()
    {
        SpeakerType.Pile,
        SpeakerType.Vegetable,
        SpeakerType.Character,
        SpeakerType.NPC,
        SpeakerType.TextEvent,
        SpeakerType.InteractiveBuilding,
        SpeakerType.Building,
        SpeakerType.SmallInteractive
    };

    public TextMeshProUGUI LayersText;
    public GameObject LayersHolder;
    public UiObjectLayerButton UiObjectLayerButtonPrefab;
    public RectTransform UiObjectLayerButtonsHolder;

    /// <summary>
    /// Speaker types for which SetLayerOptionsVisibility hides the layer buttons and their label,
    /// even when only one object is selected.
    /// </summary>
    private List<SpeakerType> _invalidLayerSpeakers = new List<SpeakerType>()
    {
        SpeakerType.Character
    };

    /// <summary>
    /// The selection handed to Init, stored by reference. Delete, node trigger and the transform
    /// edits act on every entry. Centring, map marks, copying and the layer buttons use only the
    /// first entry.
    /// </summary>
    private List<ObjectSpeaker> _speakers = new List<ObjectSpeaker>();
    /// <summary>
    /// Filled once, on the first UpdateLayerButtons call, and reused for every later selection.
    /// </summary>
    private List<UiObjectLayerButton> _uiLayerButtons = new List<UiObjectLayerButton>();

    void Start()
    {
        // Layer options are editor-only, so in a player build the whole holder is hidden once at
        // start.
        if (!Application.isEditor)
        {
            LayersHolder.SetActive(false);
        }
    }
    /// <summary>
    /// UpdateTransform runs first, so a multi-selection clears and locks the fields before anything
    /// else reads them. For an empty list the spawner button keeps its previous state.
    /// </summary>
    public void Init(List<ObjectSpeaker> objectSpeakers)
    {
        _speakers = objectSpeakers;

        UpdateTransform();

        if (objectSpeakers.Count > 0)
        {
            SpawnerButton.SetActive(_validSpeakersForSpawner.Contains(objectSpeakers[0].Type));
        }

        // Values are shown only for a single selection. A second check then hides the spawner
        // button when the one object is an interactive speaker whose data is BastionBoxData.
        if (_speakers.Count == 1)
        {
            ObjectSpeaker tmpSpeaker = _speakers[0];

            SpawnerButton.SetActive(SpawnerButton.activeSelf && !IsSpeakerBastionBox(tmpSpeaker));
            SetInitialValues(tmpSpeaker);
        }
        UpdateLayerButtons();
        SetLayerOptionsVisibility();
        UpdateRotateButtonsVisibility();
    }

    private bool IsSpeakerBastionBox(ObjectSpeaker objectSpeaker)
    {
        var speaker = objectSpeaker as InteractiveSpeaker;
        return speaker != null && speaker.InteractiveBaseData is BastionBoxData;
    }

    private void UpdateRotateButtonsVisibility()
    {
        RuntimeGizmos.TransformGizmo transformGizmo = EditorSTF.TransformGizmo;
        // Each rotation field stays visible only if the gizmo reports that axis or Axis.Any. For
        // example, a gizmo limited to Y shows only field 4.
        Axis axis = transformGizmo.GetAvailableRotateAxis();
        InputFields[3].gameObject.SetActive(axis == Axis.Any || axis == Axis.X);
        InputFields[4].gameObject.SetActive(axis == Axis.Any || axis == Axis.Y);
        InputFields[5].gameObject.SetActive(axis == Axis.Any || axis == Axis.Z);
    }

    private void SetLayerOptionsVisibility()
    {
        // True only for exactly one selected object whose type is not listed in
        // _invalidLayerSpeakers.
        bool visibility = _speakers.Count == 1 && !_invalidLayerSpeakers.Contains(_speakers[0].Type);
        UiObjectLayerButtonsHolder.gameObject.SetActive(visibility);
        LayersText.gameObject.SetActive(visibility);
    }

    public void UpdateLayerButtons()
    {
        if (_uiLayerButtons.Count == 0)
        {
            // Five layer buttons are created under the holder. Each later call skips this step and
            // only re-initialises them.
            for (int i = 0; i < 5; i++)
            {
                UiObjectLayerButton uiLayerButton = Instantiate(UiObjectLayerButtonPrefab, UiObjectLayerButtonsHolder);
                _uiLayerButtons.Add(uiLayerButton);
            }
        }

        if (_speakers.Count > 0)
        {
            // Each button gets its index as the layer number, the first selected speaker and this
            // panel, which the button is expected to call back through SwitchObjectLayer.
            for (int i = 0; i < _uiLayerButtons.Count; i++)
            {
                UiObjectLayerButton uiLayerButton = _uiLayerButtons[i];
                uiLayerButton.Init(i, _speakers[0], this);
            }
        }
    }

    void LateUpdate()
    {
        // Only the field tints are refreshed, never the text. The refresh is skipped while
        // SelectInputField has marked a field as focused.
        if (_speakers.Count == 1 && !EditorHotkeysController.IsInputFieldActive)
        {
            UpdateInputFieldsForSpeaker(_speakers[0]);
        }
    }

    public void DeleteClick()
    {
        EditorSTF.DeleteObjectsController.DeleteSpeakersWithConfirmation(_speakers);
    }

    public void SwitchObjectLayer(ObjectSpeaker objSpeaker, int layerToSwitch)
    {
        var siblingIndex = objSpeaker.SwitchOnLayer(layerToSwitch);
        // If the object has left every selected layer, the selection is cleared and the properties
        // panel is rebuilt for this object alone. If it is still on a selected layer but not
        // selected, it is reselected.
        if (!objSpeaker.IsOnAnySelectedLayer())
        {
            EditorSTF.ObjectSelector.UnselectAllSelectedSpeakers();
            EditorSTF.UiEditorManager.UiPropertiesPanel.Init(new List<ObjectSpeaker>() { objSpeaker }, true);
        }
        else if(!objSpeaker.IsSelected)
        {
            objSpeaker.IsSelected = true;
        }

        // Both refresh calls run in either case, so the item containers and the label follow the
        // new layer.
        EditorSTF.UiEditorManager.UiPropertiesPanel.TryRefreshItemContainers();
        EditorSTF.UiEditorManager.UiPropertiesPanel.RefreshLabelWithSpeaker(objSpeaker);
    }

    public void CenterClick()
    {
        _speakers[0].CenterCamera();
    }

    public void MapMarkClick()
    {
        EditorSTF.UiEditorManager.UiMapMarkEditorWindow.Init(_speakers[0]);
    }

    public void CopyClick()
    {
        if (_speakers.Count == 1)
        {
            _speakers[0].CopyAndSpawnObject();
        }
        else
        {
            Debug.LogWarning("Multiple copying not implemented.");
        }
    }

    public void NodeTriggerClick()
    {
        EditorSTF.UiEditorManager.UiNodeTriggerEditorWindow.Init(_speakers);
    }

    public void HideObjectClick()
    {

    }

    public void HideButtonClick()
    {

    }

    private void UpdateTransform()
    {
        // With one object the fields become editable. With none or several, the text is emptied
        // and the fields are locked, so no stale value is shown for a mixed selection.
        if (_speakers.Count == 1)
        {
            for (int i = 0; i < InputFields.Length; i++)
            {
                InputFields[i].interactable = true;
            }
        }
        else
        {
            for (int i = 0; i < InputFields.Length; i++)
            {
                InputFields[i].text = string.Empty;
                InputFields[i].interactable = false;
            }
        }
    }

    public void MakeTemplateClick()
    {
        Debug.LogWarning("Not implmeneted yet.");
    }

    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

    public void UpdateXPos(string input)
    {
        float result;
        // The input is used only if the parse helper accepts it and the float's own ToString gives
        // back exactly the typed text. So "2.50" or "2." are ignored until the text is canonical,
        // such as "2.5". Each selected speaker gets the new x, keeping its own y and z.
        if (ExtensionMethods.TryPositiveFloatParse(input, out result) && input == result.ToString())
        {
            for (int i = 0; i < _speakers.Count; i++)
            {
                Vector3 objPos = _speakers[i].GetPosition().ToVector3();
                _speakers[i].UpdatePostionByTransformEdit(new Vector3(result, objPos.y, objPos.z));  
            }
        }
    }

    public void UpdateYPos(string input)
    {
        float result;
        // Same acceptance rule as UpdateXPos. Only y is replaced, and each speaker keeps its own x
        // and z.
        if (ExtensionMethods.TryPositiveFloatParse(input, out result) && input == result.ToString())
        {
            for (int i = 0; i < _speakers.Count; i++)
            {
                Vector3 objPos = _speakers[i].GetPosition().ToVector3();
                _speakers[i].UpdatePostionByTransformEdit(new Vector3(objPos.x, result, objPos.z));
            }
        }
    }

    public void UpdateZPos(string input)
    {
        float result;
        // Same acceptance rule as UpdateXPos. Only z is replaced, and each speaker keeps its own x
        // and y.
        if (ExtensionMethods.TryPositiveFloatParse(input, out result) && input == result.ToString())
        {
            for (int i = 0; i < _speakers.Count; i++)
            {
                Vector3 objPos = _speakers[i].GetPosition().ToVector3();
                _speakers[i].UpdatePostionByTransformEdit(new Vector3(objPos.x, objPos.y, result));
            }
        }
    }

    /// <summary>
    /// Rotation edits write without raising the transform event while typing. That event is raised
    /// here, once per speaker, when editing ends.
    /// </summary>
    public void OnRotationInputFieldEndEdit()
    {
        for (int i = 0; i < _speakers.Count; i++)
        {
            _speakers[i].CallOnTransformChangedEvent();
        }
    }

    /// <summary>
    /// C# % keeps the dividend's sign, so negatives are handled apart. For example, -30 % -360 =
    /// -30 gives 330, -400 gives -40 and then 320, and 370 % 360 gives 10.
    /// </summary>
    private float GetCorrectDegree(float parsed)
    {
        if (parsed < 0)
        {
            return 360 + parsed % -360;
        }
        else
        {
            return parsed % 360;
        }
    }

    public void UpdateXRot(string input)
    {
        float result;
        // Any float range is accepted, but the text must still match the parsed value's ToString.
        // The value is then folded into degrees by GetCorrectDegree.
        if (ExtensionMethods.TryFloatParse(input, out result, float.MinValue, float.MaxValue) && input == result.ToString())
        {
            result = GetCorrectDegree(result);
            for (int i = 0; i < _speakers.Count; i++)
            {
                // Only the x Euler angle is replaced. The stored rotation is converted to a
                // Quaternion, and its other two Euler angles are written back unchanged.
                Quaternion tmpRot = _speakers[i].GetRotation().ToQuaternion();
                Vector3 tmpRotEuler = tmpRot.eulerAngles;
                tmpRotEuler.x = result;
                tmpRot.eulerAngles = tmpRotEuler;
                _speakers[i].UpdateRotationByTransformEditWithoutEvent(tmpRot);
            }
        }

        // The tint is set straight away, because LateUpdate skips validation while this field has
        // focus.
        SetColorValidationOnRotationInputField(InputFields[3], result);
    }

    public void UpdateYRot(string input)
    {
        float result;
        // Same parsing and degree folding as UpdateXRot, but only the Euler y angle changes.
        if (ExtensionMethods.TryFloatParse(input, out result, float.MinValue, float.MaxValue) && input == result.ToString())
        {
            result = GetCorrectDegree(result);
            for (int i = 0; i < _speakers.Count; i++)
            {
                Quaternion tmpRot = _speakers[i].GetRotation().ToQuaternion();
                Vector3 tmpRotEuler = tmpRot.eulerAngles;
                tmpRotEuler.y = result;
                tmpRot.eulerAngles = tmpRotEuler;
                _speakers[i].UpdateRotationByTransformEditWithoutEvent(tmpRot);
            }
        }

        SetColorValidationOnRotationInputField(InputFields[4], result);
    }

    public void UpdateZRot(string input)
    {
        float result;
        // Same parsing and degree folding as UpdateXRot, but only the Euler z angle changes.
        if (ExtensionMethods.TryFloatParse(input, out result, float.MinValue, float.MaxValue) && input == result.ToString())
        {
            result = GetCorrectDegree(result);
            for (int i = 0; i < _speakers.Count; i++)
            {
                Quaternion tmpRot = _speakers[i].GetRotation().ToQuaternion();
                Vector3 tmpRotEuler = tmpRot.eulerAngles;
                tmpRotEuler.z = result;
                tmpRot.eulerAngles = tmpRotEuler;
                _speakers[i].UpdateRotationByTransformEditWithoutEvent(tmpRot);
            }
        }

        // The field text is compared with the folded value rounded to three places. For example,
        // typing "-30" is tinted with ErrorColor, because the folded value is 330.
        SetColorValidationOnRotationInputField(InputFields[5], result);
    }

    public void UpdateXScale(string input)
    {
        float result;
        // Same canonical-text rule as the position handlers. Only the x scale is replaced, and
        // each speaker keeps its other two scale values.
        if (ExtensionMethods.TryPositiveFloatParse(input, out result) && input == result.ToString())
        {
            for (int i = 0; i < _speakers.Count; i++)
            {
                Vector3 scale = _speakers[i].GetScale().ToVector3();
                _speakers[i].UpdateScaleByTransformEdit(new Vector3(result, scale.y, scale.z));
            }
        }
    }

    public void UpdateYScale(string input)
    {
        float result;
        // Same rule as UpdateXScale, applied to y.
        if (ExtensionMethods.TryPositiveFloatParse(input, out result) && input == result.ToString())
        {
            for (int i = 0; i < _speakers.Count; i++)
            {
                Vector3 scale = _speakers[i].GetScale().ToVector3();
                _speakers[i].UpdateScaleByTransformEdit(new Vector3(scale.x, result, scale.z));
            }
        }
    }

    public void UpdateZScale(string input)
    {
        float result;
        // Same rule as UpdateXScale, applied to z.
        if (ExtensionMethods.TryPositiveFloatParse(input, out result) && input == result.ToString())
        {
            for (int i = 0; i < _speakers.Count; i++)
            {
                Vector3 scale = _speakers[i].GetScale().ToVector3();
                _speakers[i].UpdateScaleByTransformEdit(new Vector3(scale.x, scale.y, result));
            }
        }
    }

    public void TryUpdateOnTransformChanged(ObjectSpeaker objectSpeaker)
    {
        // Text is rewritten only when the changed speaker is the single selected one. Otherwise
        // the fields are either locked or belong to another object.
        if (_speakers.Count == 1 && _speakers[0] == objectSpeaker)
        {
            SetInitialValues(objectSpeaker);
        }
    }

    private void SetInitialValues(ObjectSpeaker objectSpeaker)
    {
        // Rotation text is rounded to three decimals. This matches
        // SetColorValidationOnRotationInputField, so freshly written values tint with OkColor.
        SiegeVector3 objPosVector = objectSpeaker.GetPosition();
        Quaternion objRot = objectSpeaker.GetRotation().ToQuaternion();
        SiegeVector3 objScaleVector = objectSpeaker.GetScale();

        InputFields[0].text = objPosVector.x.ToString();
        InputFields[1].text = objPosVector.y.ToString();
        InputFields[2].text = objPosVector.z.ToString();
        InputFields[3].text = System.Math.Round(objRot.eulerAngles.x,3).ToString();
        InputFields[4].text = System.Math.Round(objRot.eulerAngles.y,3).ToString();
        InputFields[5].text = System.Math.Round(objRot.eulerAngles.z,3).ToString();
        InputFields[6].text = objScaleVector.x.ToString();
        InputFields[7].text = objScaleVector.y.ToString();
        InputFields[8].text = objScaleVector.z.ToString();
    }

    public void UpdateInputFieldsForSpeaker(ObjectSpeaker objectSpeaker)
    {
        // Reads the live transform and checks all nine fields without touching their text.
        SiegeVector3 objPosVector = objectSpeaker.GetPosition();
        Quaternion objRot = objectSpeaker.GetRotation().ToQuaternion();
        SiegeVector3 objScaleVector = objectSpeaker.GetScale();

        SetColorValidationOnInputField(InputFields[0], objPosVector.x);
        SetColorValidationOnInputField(InputFields[1], objPosVector.y);
        SetColorValidationOnInputField(InputFields[2], objPosVector.z);
        SetColorValidationOnRotationInputField(InputFields[3], objRot.eulerAngles.x);
        SetColorValidationOnRotationInputField(InputFields[4], objRot.eulerAngles.y);
        SetColorValidationOnRotationInputField(InputFields[5], objRot.eulerAngles.z);
        SetColorValidationOnInputField(InputFields[6], objScaleVector.x);
        SetColorValidationOnInputField(InputFields[7], objScaleVector.y);
        SetColorValidationOnInputField(InputFields[8], objScaleVector.z);
    }

    private void SetColorValidationOnRotationInputField(TMP_InputField inputField, float value)
    {
        // Compares with the value rounded to three decimals, the same form SetInitialValues
        // writes.
        if (inputField.text.Equals(System.Math.Round(value,3).ToString()))
        {
            inputField.image.color = OkColor;
        }
        else
        {
            inputField.image.color = ErrorColor;
        }
    }

    private void SetColorValidationOnInputField(TMP_InputField inputField, float value)
    {
        // Exact string comparison with the float's default ToString, the same form
        // SetInitialValues writes for position and scale.
        if (inputField.text == value.ToString())
        {
            inputField.image.color = OkColor;
        }
        else
        {
            inputField.image.color = ErrorColor;
        }
    }
}
