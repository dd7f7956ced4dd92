/*
 * An edit tab for a building's Rummage component. It fills an item editor, a
 * "ShowIfCharacterHasItem" toggle and three number fields from that component. When the building
 * has no Rummage component, Init stops after the base setup and leaves the fields as they were.
 * Each input handler writes only valid input and then rewrites its field from the stored value, so
 * rejected text reverts to the current value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRummageEditTab : UiEditTab
{
    public UiRummageInventoryEditor UiInventory;
    public Transform ShowIfHasItemToggleHolder;
    public GameObject NeededItemIdHolder;
    public TMP_InputField UiInteractionTimeInputField;
    public TMP_InputField UiResourcesNumberField;
    public TMP_InputField UiItemIdInputField;

    private RummageComponentData _rummageComponent;
    private UiValueEditorEdit _uiShowIfHasItemToggle;

    public override void Init(BuildingBaseData buildingBaseData)
    {
        base.Init(buildingBaseData);
        if (buildingBaseData.HasComponent(BuildingType.Rummage, out BuildingComponentDataBase component))
        {
            _rummageComponent = (RummageComponentData)component;
        }
        else
        {
            return;
        }

        UiInventory.Init(_rummageComponent.ItemsToDraw);

        if (_uiShowIfHasItemToggle == null)
        {
            // The toggle editor is generated on the first Init. Later Inits rebind it to the new
            // component's flag. Its change callback shows or hides the needed-item row.
            _uiShowIfHasItemToggle = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_rummageComponent, "ShowIfCharacterHasItem", ShowIfHasItemToggleHolder, UpdateNeededItemIdHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_rummageComponent, "ShowIfCharacterHasItem", _uiShowIfHasItemToggle);
        }
        // This call is needed because generating or updating the toggle does not, within this
        // code, apply the current flag to the row.
        UpdateNeededItemIdHolder();

        UiInteractionTimeInputField.text = _rummageComponent.InteractionTime.ToString();
        UiResourcesNumberField.text = _rummageComponent.ResourcesToDraw.ToString();
        UiItemIdInputField.text = _rummageComponent.NeededItemId.ToString();
    }

    /// <summary>
    /// The needed-item Id row is shown only while ShowIfCharacterHasItem is true.
    /// </summary>
    private void UpdateNeededItemIdHolder()
    {
        NeededItemIdHolder.SetActive(_rummageComponent.ShowIfCharacterHasItem);
    }

    public void UpdateItemId(string input)
    {
        // The Id is stored only when TryPositiveIntParse succeeds. The field is reset to the
        // stored value in either case.
        if (input.TryPositiveIntParse(out int value))
        {
            _rummageComponent.NeededItemId = value;

        }

        UiItemIdInputField.text = _rummageComponent.NeededItemId.ToString();
    }

    public void UpdateInteractionTime(string input)
    {
        // The time is stored only when TryPositiveFloatParse succeeds.
        if (input.TryPositiveFloatParse(out float value))
        {
            _rummageComponent.InteractionTime = value;
        }

        UiInteractionTimeInputField.text = _rummageComponent.InteractionTime.ToString();
    }

    public void UpdateResourcesNumber(string input)
    {
        if (input.TryPositiveIntParse(out int value))
        {
            _rummageComponent.ResourcesToDraw = value;
        }

        UiResourcesNumberField.text = _rummageComponent.ResourcesToDraw.ToString();
    }
}
