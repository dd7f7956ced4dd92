/*
 * Edits one ItemComponentInfo inside a NodeRequirement, as a row with a component-type dropdown
 * and an amount field. Init stores the owning window, the requirement and the entry, then fills
 * the controls from the entry. The add and remove buttons change the requirement's
 * ItemComponentInfos list and then call RefreshAll on the owning window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static EditorSTF;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiItemComponentRequirement : MonoBehaviour
{
    public Button RemoveButton;
    public Button AddButton;
    public TMP_Dropdown ComponentDropdown;
    public TMP_InputField ItemAmountInputField;

    private UiRequirementEditWindow _controller;
    private NodeRequirement _nodeRequirement;
    private ItemComponentInfo _itemComponentInfo;

    public void Init(UiRequirementEditWindow controller,NodeRequirement nodeRequirement, ItemComponentInfo itemComponentInfo)
    {
        this._controller = controller;
        this._nodeRequirement = nodeRequirement;
        this._itemComponentInfo = itemComponentInfo;
        // Options are every ItemComponentType except None, in declaration order, labelled with the
        // enum names.
        List<ItemComponentType> components = ((ItemComponentType[])Enum.GetValues(typeof(ItemComponentType))).ToList();
        components.Remove(ItemComponentType.None);
        List<TMP_Dropdown.OptionData> optionList = new List<TMP_Dropdown.OptionData>();
        for (int i = 0;i < components.Count;i++)
        {
            TMP_Dropdown.OptionData itemOption = new TMP_Dropdown.OptionData
            {
                text = components[i].ToString(),
            };
            optionList.Add(itemOption);
        }

        ComponentDropdown.ClearOptions();
        ComponentDropdown.AddOptions(optionList);

        // The dropdown index and the enum's integer value are treated as the same number here and
        // in SetComponentType.
        ComponentDropdown.value = (int)this._itemComponentInfo.Type;

        ComponentDropdown.onValueChanged.RemoveAllListeners();
        ComponentDropdown.onValueChanged.AddListener((x) =>
        {
            SetComponentType(x);
        });

        ItemAmountInputField.text = this._itemComponentInfo.Amount.ToString();
    }

    /// <summary>
    /// Stores the amount only when TryPositiveIntParse accepts it, then rewrites the field so
    /// rejected text reverts to the stored amount.
    /// </summary>
    public void UpdateValue(string input)
    {
        int value;
        if (input.TryPositiveIntParse(out value))
        {
            this._itemComponentInfo.Amount = value;
        }

        ItemAmountInputField.text = this._itemComponentInfo.Amount.ToString();
    }

    private void SetComponentType(int index)
    {
        this._itemComponentInfo.Type = (ItemComponentType) index;
    }

    public void AddClick()
    {
        // Appends a default-constructed entry; the window refresh is what makes it appear as a new
        // row.
        this._nodeRequirement.ItemComponentInfos.Add(new ItemComponentInfo());
        this._controller.RefreshAll();
    }

    public void RemoveClick()
    {
        // Removes this row's entry by reference and then refreshes the window.
        this._nodeRequirement.ItemComponentInfos.Remove(this._itemComponentInfo);
        this._controller.RefreshAll();
    }
}
