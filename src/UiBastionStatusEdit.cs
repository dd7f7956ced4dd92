/*
 * Binds one BastionRequirementData record to an editor panel. Init stores the record, writes a
 * header from its requirement type, fills the two dropdowns, the value editors and both toggle
 * groups from the record, and then shows or hides controls by type. Dropdown listeners and the
 * public toggle handlers write each change straight back into that same record, so the panel keeps
 * no copy of the values. Init can run again for another record: the value editors are then updated
 * in place instead of being generated again, and the dropdown listeners are replaced.
 */
using System;
using System.Collections.Generic;
using static EditorSTF;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiBastionStatusEdit : MonoBehaviour
{
    public TextMeshProUGUI BastionStatusHeader;
    public TMP_Dropdown SoldiersTypeDropdown;
    public TMP_Dropdown ApprovisationDropdown;
    public Toggle[] ValueToggles;
    public Toggle[] RelationshipOfOrderToggles;

    private BastionRequirementData _bastionRequirement;

    public Transform UiValueEditHolder;
    private UiValueEditorEdit _uiValueEdit;

    public Transform ValueTogglesHolder;

    public Transform DaysOfStatusPersistingHolder;
    private UiValueEditorEdit _uiDayPersistingEdit;

    public void Init(BastionRequirementData bastionRequirement)
    {
        _bastionRequirement = bastionRequirement;
        // The header is "Bastion " plus the requirement type's enum name run through ToProperCase.
        BastionStatusHeader.text = "Bastion " + bastionRequirement.RequirementType.ToString().ToProperCase();

        SetInitialValueToggles();
        InitSoldiersDropdown();
        InitApprovisationDropdown();
        InitValueEdit();

        SetInitialStateRelationshipOfOrderToggles(RelationshipOfOrderToggles);

        // This runs after every control is filled, so which controls are visible depends only on
        // the requirement type.
        HideUiElements();
    }

    /// <summary>
    /// Only Approvisation shows the approvisation dropdown, and only Soldiers shows the soldier
    /// dropdown. Soldiers, Approvisation and Morale hide the relative/absolute toggles, and every
    /// other type shows them.
    /// </summary>
    private void HideUiElements()
    {
        var bastionRequirementType = _bastionRequirement.RequirementType;
        ApprovisationDropdown.gameObject.SetActive(bastionRequirementType == BastionRequirementType.Approvisation);
        if (bastionRequirementType == BastionRequirementType.Soldiers)
        {
            ValueTogglesHolder.gameObject.SetActive(false);
            SoldiersTypeDropdown.gameObject.SetActive(true);
        }
        else
        {
            ValueTogglesHolder.gameObject.SetActive(bastionRequirementType != BastionRequirementType.Approvisation &&
                                                    bastionRequirementType != BastionRequirementType.Morale);
            SoldiersTypeDropdown.gameObject.SetActive(false);
        }
    }

    private void InitValueEdit()
    {
        // On the first Init a field is generated under its holder and bound to the member named
        // "Value". On later Inits the existing editor is rebound to the new record, so no
        // duplicate field is created.
        if (_uiValueEdit == null)
        {
            _uiValueEdit = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_bastionRequirement, "Value",
                UiValueEditHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_bastionRequirement, "Value", _uiValueEdit);
        }

        if (_uiDayPersistingEdit == null)
        {
            _uiDayPersistingEdit = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_bastionRequirement,
                "DaysOfStatusPersisting", DaysOfStatusPersistingHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_bastionRequirement, "DaysOfStatusPersisting",
                _uiDayPersistingEdit);
        }
    }

    private void InitApprovisationDropdown()
    {
        // The order of the options is the contract: index 0 means Food and index 1 means Water,
        // both here and in SetApprovisation.
        var listData = new List<TMP_Dropdown.OptionData>();
        var data = new TMP_Dropdown.OptionData();
        data.text = "Food";
        listData.Add(data);

        data = new TMP_Dropdown.OptionData();
        data.text = "Water";
        listData.Add(data);

        ApprovisationDropdown.ClearOptions();
        ApprovisationDropdown.AddOptions(listData);

        // Setting the value can fire a listener left over from an earlier Init. Because that
        // listener reads the _bastionRequirement field, it writes the same value into the current
        // record.
        if (_bastionRequirement.IsFood)
            ApprovisationDropdown.value = 0;
        else
            ApprovisationDropdown.value = 1;

        // Clearing the listeners first leaves exactly one listener after repeated Init calls.
        ApprovisationDropdown.onValueChanged.RemoveAllListeners();
        ApprovisationDropdown.onValueChanged.AddListener(delegate { SetApprovisation(ApprovisationDropdown.value); });
    }

    /// <summary>
    /// Any index other than 0 or 1 leaves IsFood unchanged.
    /// </summary>
    private void SetApprovisation(int x)
    {
        if (x == 0)
            _bastionRequirement.IsFood = true;
        else if (x == 1)
            _bastionRequirement.IsFood = false;
    }

    private void InitSoldiersDropdown()
    {
        // One option is added per enum value, in Enum.GetValues order. The casts between dropdown
        // index and BastionDefenderState below therefore rely on the enum values running 0, 1, 2
        // and so on.
        var soldierTypes = (BastionDefenderState[])Enum.GetValues(typeof(BastionDefenderState));
        var listData = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < soldierTypes.Length; i++)
        {
            var data = new TMP_Dropdown.OptionData();
            data.text = soldierTypes[i].ToString().ToProperCase();
            listData.Add(data);
        }

        SoldiersTypeDropdown.ClearOptions();
        SoldiersTypeDropdown.AddOptions(listData);

        SoldiersTypeDropdown.value = (int)_bastionRequirement.BastionDefenderState;

        SoldiersTypeDropdown.onValueChanged.RemoveAllListeners();
        SoldiersTypeDropdown.onValueChanged.AddListener(delegate { SetSoldiersType(SoldiersTypeDropdown.value); });
    }

    private void SetSoldiersType(int x)
    {
        _bastionRequirement.BastionDefenderState = (BastionDefenderState)x;
    }

    private void SetInitialValueToggles()
    {
        // The pair assumes at least two toggles: index 0 means relative and index 1 means
        // absolute, and exactly one of them starts on.
        ValueToggles[0].isOn = _bastionRequirement.IsRelativeValue;
        ValueToggles[1].isOn =
            !_bastionRequirement.IsRelativeValue;
    }

    /// <summary>
    /// Only a toggle being checked changes the flag. The uncheck event that the other toggle in the
    /// pair fires is ignored, and so is a check that matches the current value.
    /// </summary>
    public void UpdateIsRelativeValue(bool isChecked)
    {
        if (isChecked && _bastionRequirement.IsRelativeValue == false)
            _bastionRequirement.IsRelativeValue = true;
    }

    public void UpdateIsAbsoluteValue(bool isChecked)
    {
        if (isChecked && _bastionRequirement.IsRelativeValue == true)
            _bastionRequirement.IsRelativeValue = false;
    }

    /// <summary>
    /// All toggles are turned off, then the toggle at the enum's int value is turned on. The array
    /// order must therefore match the RelationshipOfOrder values.
    /// </summary>
    private void SetInitialStateRelationshipOfOrderToggles(Toggle[] toggles)
    {
        foreach (var t in toggles)
        {
            t.isOn = false;
        }

        toggles[(int)_bastionRequirement.RelationshipOfOrder].isOn = true;
    }

    public void SetRelationshipOfOrder(int value)
    {
        //We need to know which toggle triggered this action (from the value that is passed) to know if its state is on, and then we set the relationship of order based on it
        var toggle = RelationshipOfOrderToggles[value];
        if (toggle.isOn)
        {
            _bastionRequirement.RelationshipOfOrder = (RelationshipOfOrder)value;
        }
    }
}
