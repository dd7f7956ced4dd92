/*
 * Drives the editor's properties panel for one selected interactive object, showing only the
 * sub-panel that matches the object's concrete data type. Init casts the object into one typed
 * field per kind, toggles the panels, and fills each visible panel's inputs and dropdowns from the
 * data. Dropdown listeners and the public input handlers then write user edits straight back into
 * whichever typed field is non-null. Init can be called again for another object: the generated
 * value editors are kept and rebound, and the dropdown options and listeners are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static EditorSTF;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiInteractiveProperties : MonoBehaviour
{
    [Header("Water")]
    public GameObject WaterPanel;
    public TMP_InputField UiStartAmountInputField;
    public Transform InfiniteAmountCheckmarkHolder;

    [Header("Corpse")]
    public GameObject CorpsePilePanel;
    public TMP_InputField UiBurningTimeInputField;
    public Transform EnableCrowsCheckmarkHolder;
    public TMP_Dropdown CorpseDistrictDropdown;


    [Header("Hangman")]
    public GameObject HangmanPanel;
    public TMP_InputField UiHangmanMinTimeInputField;
    public TMP_InputField UiHangmanMaxTimeInputField;
    public TMP_Dropdown HangmanDistrictDropdown;

    [Header("Demolish")]
    public GameObject DemolishPanel;
    public TMP_InputField UiInteractionTimeInputField;
    public TMP_Dropdown RequireItemDropdown;
    public TMP_Dropdown DemolishDistrictDropdown;


    [Header("Destination")]
    public GameObject DestinationObjectPanel;
    public Transform DestinationInputsHolder;

    [Header("Change Item Object")]
    public GameObject ChangeItemObjectPanel;
    public Transform ChangeItemInteractionTimeHolder;
    public TMP_Dropdown ChangeItemStartDropdown;
    public TMP_Dropdown ChangeItemEndDropdown;
    
    [Header("Scavenge spawner")]
    public GameObject ScavengeSpawnerPanel;
    public Transform ScavegeSpawnerCameraYRotationHolder;

    /// <summary>
    /// Every typed field below holds the same object as _interactiveData, cast with "as", so each
    /// is null unless the object is of that kind; the handlers rely on this to know which data to
    /// edit.
    /// </summary>
    private InteractiveBaseData _interactiveData;
    private WaterSourceBaseData _waterSourceData;
    private CorpsePileData _corpsePileData;
    private DemolishBaseData _demolishData;
    private HangmanData _hangmanData;
    private DestinationObjectData _destinationData;
    private ChangeItemObjectData _changeItemData;
    private ScavengeSpawnerData _scavengeSpawnerData;
    /// <summary>
    /// These value editors are generated on first need and kept across Init calls, so each holder
    /// gets at most one editor per field.
    /// </summary>
    private UiValueEditorEdit _uiInfiniteAmount;
    private UiValueEditorEdit _uiEnableCrows;
    private UiValueEditorEdit _uiNameDestinationEdit;
    private UiValueEditorEdit _uiChangeItemInteractionTimeEdit;
    private UiValueEditorEdit _uiScavengeSpawnerCameraYRotation;
    /// <summary>
    /// Rebuilt on each InitDistrictDropdown call; dropdown option i stands for element i, and
    /// SetDistrict uses this list to turn an index back into a District.
    /// </summary>
    private List<District> _availableDisctricts;

    /// <summary>
    /// Receives the object to edit; it can be called repeatedly and resets every panel to reflect
    /// the new object.
    /// </summary>
    public void Init(InteractiveBaseData interactiveData)
    {
        _waterSourceData = interactiveData as WaterSourceBaseData;
        _corpsePileData = interactiveData as CorpsePileData;
        _demolishData = interactiveData as DemolishBaseData;
        _hangmanData = interactiveData as HangmanData;
        _destinationData = interactiveData as DestinationObjectData;
        _changeItemData = interactiveData as ChangeItemObjectData;
        _scavengeSpawnerData = interactiveData as ScavengeSpawnerData;
        _interactiveData = interactiveData;

        // Each panel is shown exactly when its cast succeeded, so panels for the previous object's
        // kind are hidden on a later call.
        CorpsePilePanel.SetActive(_corpsePileData != null);
        WaterPanel.SetActive(_waterSourceData != null);
        DemolishPanel.SetActive(_demolishData != null);
        HangmanPanel.SetActive(_hangmanData != null);
        DestinationObjectPanel.SetActive(_destinationData != null);
        ChangeItemObjectPanel.SetActive(_changeItemData != null);
        ScavengeSpawnerPanel.SetActive(_scavengeSpawnerData != null);

        if (_waterSourceData != null)
        {
            // The first call creates the editor under its holder; later calls only rebind that
            // existing editor to the new data object, so editors don't pile up.
            if (_uiInfiniteAmount == null)
            {
                _uiInfiniteAmount = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_waterSourceData, "InfinityAmount", this.InfiniteAmountCheckmarkHolder, null, null, ValueEditorEditType.Default);
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_waterSourceData, "InfinityAmount", this._uiInfiniteAmount);
            }
            UiStartAmountInputField.text = _waterSourceData.StartAmount.ToString();
        }

        if (_corpsePileData != null)
        {
            UiBurningTimeInputField.text = _corpsePileData.BurningTime.ToString();
            if (_uiEnableCrows == null)
            {
                _uiEnableCrows = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_corpsePileData, "EnableCrows", this.EnableCrowsCheckmarkHolder, null, null, ValueEditorEditType.Default);
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_corpsePileData, "EnableCrows", this._uiEnableCrows);
            }
            // Fills CorpseDistrictDropdown with options and selects the stored district.
            InitDistrictDropdown(_corpsePileData, CorpseDistrictDropdown);
        }

        if (_hangmanData != null)
        {
            // Min and max spawn days are shown and edited separately.
            UiHangmanMinTimeInputField.text = _hangmanData.MinSpawnDay.ToString();
            UiHangmanMaxTimeInputField.text = _hangmanData.MaxSpawnDay.ToString();
            InitDistrictDropdown(_hangmanData, HangmanDistrictDropdown);
        }

        if (_demolishData != null)
        {
            UiInteractionTimeInputField.text = _demolishData.InteractionTimeMultiplier.ToString();
            // For demolish data, both the required item dropdown and the district dropdown are
            // rebuilt on every Init.
            InitRequireItemToDemolishDropdown();
            InitDistrictDropdown(_demolishData, DemolishDistrictDropdown);
        }

        if (_destinationData != null)
        {
            if (_uiNameDestinationEdit == null)
            {
                _uiNameDestinationEdit = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_destinationData, "ObjectName", this.DestinationInputsHolder, null, null, ValueEditorEditType.Default);
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_destinationData, "ObjectName", this._uiNameDestinationEdit);
            }
        }

        if (_changeItemData != null)
        {
            if (_uiChangeItemInteractionTimeEdit == null)
            {
                _uiChangeItemInteractionTimeEdit = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_changeItemData, "InteractionTime", this.ChangeItemInteractionTimeHolder, null, null, ValueEditorEditType.Default);
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_changeItemData, "InteractionTime", this._uiChangeItemInteractionTimeEdit);
            }
            // Fills both the start and end item dropdowns from the item database.
            InitItemDropdown();
        }

        if (_scavengeSpawnerData != null)
        {
            if (_uiScavengeSpawnerCameraYRotation == null)
            {
                _uiScavengeSpawnerCameraYRotation = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_scavengeSpawnerData, "CameraYRotation", this.ScavegeSpawnerCameraYRotationHolder, null, null, ValueEditorEditType.Default);
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_scavengeSpawnerData, "CameraYRotation", this._uiScavengeSpawnerCameraYRotation);
            }
        }
    }

    /*DropDowns*/
    private void InitDistrictDropdown(InteractiveBaseData data, TMP_Dropdown dropdown)
    {
        // Builds options from every District value except Castle, in enum order; None is shown as
        // the literal text "None" and every other district as "[prefix] translated name". A
        // district with no entry in DistrictPrefixes gets an empty prefix, so its text reads "[] "
        // followed by the name. The selected option is picked from whichever of the corpse,
        // hangman and demolish fields is non-null, checked in that order, not from the dropdown
        // passed in.
        List<TMP_Dropdown.OptionData> optionList = new List<TMP_Dropdown.OptionData>();

        this._availableDisctricts = ((District[])Enum.GetValues(typeof(District))).ToList();
        _availableDisctricts.Remove(District.Castle);

        for (int i = 0; i < this._availableDisctricts.Count; i++)
        {
            if (this._availableDisctricts[i] == District.None)
            {
                TMP_Dropdown.OptionData optionNone = new TMP_Dropdown.OptionData
                {
                    text = "None"
                };
                optionList.Add(optionNone);
            }
            else
            {
                string districtName = LanguageManager.Translate(MapDistrictsController.GetTagForDistrict(this._availableDisctricts[i]));
                string districtPref = string.Empty;
                if (UiPropertyLabel.DistrictPrefixes.ContainsKey(this._availableDisctricts[i]))
                {
                    districtPref = UiPropertyLabel.DistrictPrefixes[this._availableDisctricts[i]];
                }

                TMP_Dropdown.OptionData optionDistict = new TMP_Dropdown.OptionData
                {
                    text = $"[{districtPref}] {districtName}"
                };
                optionList.Add(optionDistict);
            }

        }

        // Replaces any options left from an earlier Init instead of appending to them.
        dropdown.ClearOptions();
        dropdown.AddOptions(optionList);

        if (_corpsePileData != null)
        {
            dropdown.value = this._availableDisctricts.IndexOf(_corpsePileData.District);
        }
        else if (_hangmanData != null)
        {
            dropdown.value = this._availableDisctricts.IndexOf(_hangmanData.District);
        }
        else if (_demolishData != null)
        {
            dropdown.value = this._availableDisctricts.IndexOf(_demolishData.District);
        }

        // Clearing first keeps repeated Init calls from stacking listeners, so one change calls
        // SetDistrict only once.
        dropdown.onValueChanged.RemoveAllListeners();
        dropdown.onValueChanged.AddListener((x) =>
        {
            SetDistrict(x);
        });
    }

    /// <summary>
    /// Converts a dropdown index to a District through _availableDisctricts and stores it on the
    /// first non-null data field, using the same corpse, hangman, demolish order as
    /// InitDistrictDropdown.
    /// </summary>
    private void SetDistrict(int value)
    {
        if (this._corpsePileData != null)
        {
            this._corpsePileData.District = this._availableDisctricts[value];
        }
        else if (this._hangmanData != null)
        {
            this._hangmanData.District = this._availableDisctricts[value];
        }
        else if (this._demolishData != null)
        {
            this._demolishData.District = this._availableDisctricts[value];
        }
    }

    /// <summary>
    /// Option 0 is "None" and database item i sits at option i + 1; for example, the item at
    /// database index 3 is shown as option 4.
    /// </summary>
    private void InitRequireItemToDemolishDropdown()
    {
        List<Item> itemsInDatabase = StaticTagFinder.ItemDatabase.Items;
        List<TMP_Dropdown.OptionData> optionList = new List<TMP_Dropdown.OptionData>
        {
            new TMP_Dropdown.OptionData
            {
                text = "None"
            }
        };
        for (int i = 0; i < itemsInDatabase.Count; i++)
        {
            TMP_Dropdown.OptionData itemOption = new TMP_Dropdown.OptionData
            {
                text = LanguageManager.Translate(itemsInDatabase[i].Name),
            };
            optionList.Add(itemOption);
        }

        RequireItemDropdown.ClearOptions();
        RequireItemDropdown.AddOptions(optionList);

        // The stored ID is looked up in the database; when no item matches, the dropdown falls
        // back to option 0, "None".
        Item selectedItem = StaticTagFinder.ItemDatabase.GetItemRefByItemID(this._demolishData.NeededItemToDemolish);

        if (selectedItem != null)
        {
            RequireItemDropdown.value = itemsInDatabase.IndexOf(selectedItem) + 1;
        }
        else
        {
            RequireItemDropdown.value = 0;
        }

        RequireItemDropdown.onValueChanged.RemoveAllListeners();
        RequireItemDropdown.onValueChanged.AddListener((index) =>
        {
            OnRequiredItemDropdownValueChanged(index);
        });
    }

    /// <summary>
    /// Reverses the +1 offset from InitRequireItemToDemolishDropdown: option 0 stores -1, and
    /// option 4 stores the Id of Items[3].
    /// </summary>
    private void OnRequiredItemDropdownValueChanged(int selectedIndex)
    {
        if (selectedIndex == 0)
        {
            this._demolishData.NeededItemToDemolish = -1;
        }
        else
        {
            this._demolishData.NeededItemToDemolish = StaticTagFinder.ItemDatabase.Items[selectedIndex - 1].Id;
        }
    }

    /// <summary>
    /// Unlike the demolish dropdown, there is no "None" entry, so the dropdown index equals the
    /// database index; both dropdowns are given the same option list.
    /// </summary>
    private void InitItemDropdown()
    {
        List<TMP_Dropdown.OptionData> optionList = new List<TMP_Dropdown.OptionData>();

        List<Item> itemsInDatabase = StaticTagFinder.ItemDatabase.Items;

        for (int i = 0; i < itemsInDatabase.Count; i++)
        {
            TMP_Dropdown.OptionData itemOption = new TMP_Dropdown.OptionData
            {
                text = LanguageManager.Translate(itemsInDatabase[i].Name),
            };
            optionList.Add(itemOption);
        }

        ChangeItemStartDropdown.ClearOptions();
        ChangeItemStartDropdown.AddOptions(optionList);

        ChangeItemEndDropdown.ClearOptions();
        ChangeItemEndDropdown.AddOptions(optionList);

        Item startItem = StaticTagFinder.ItemDatabase.GetItemRefByItemID(this._changeItemData.StartItemID);
        Item endItem = StaticTagFinder.ItemDatabase.GetItemRefByItemID(this._changeItemData.EndItemID);

        // When the stored ID matches no item, the first item is shown, but the data keeps its old
        // ID until the user picks an item.
        if (startItem != null)
        {
            ChangeItemStartDropdown.value = itemsInDatabase.IndexOf(startItem);
        }
        else
        {
            ChangeItemStartDropdown.value = 0;
        }

        if (endItem != null)
        {
            ChangeItemEndDropdown.value = itemsInDatabase.IndexOf(endItem);
        }
        else
        {
            ChangeItemEndDropdown.value = 0;
        }

        ChangeItemStartDropdown.onValueChanged.RemoveAllListeners();
        ChangeItemStartDropdown.onValueChanged.AddListener((x) =>
        {
            SelectStartItem(x);
        });
        ChangeItemEndDropdown.onValueChanged.RemoveAllListeners();
        ChangeItemEndDropdown.onValueChanged.AddListener((x) =>
        {
            SelectEndItem(x);
        });
    }

    /// <summary>
    /// Stores the Id of the item at the chosen index, relying on the option order matching
    /// ItemDatabase.Items.
    /// </summary>
    private void SelectStartItem(int index)
    {
        List<Item> itemsInDatabase = StaticTagFinder.ItemDatabase.Items;
        this._changeItemData.StartItemID = itemsInDatabase[index].Id;
    }

    private void SelectEndItem(int index)
    {
        List<Item> itemsInDatabase = StaticTagFinder.ItemDatabase.Items;
        this._changeItemData.EndItemID = itemsInDatabase[index].Id;
    }

    /*Inputs*/

    public void TryChangeStartAmount(string input)
    {
        int waterAmount;
        if (input.TryPositiveIntParse(out waterAmount))
        {
            this._waterSourceData.StartAmount = waterAmount;
        }
        UiStartAmountInputField.text = this._waterSourceData.StartAmount.ToString();
    }

    /// <summary>
    /// Follows the same parse, store, rewrite pattern with a float; rejected input restores the
    /// previous burning time.
    /// </summary>
    public void UpdateBurningTime(string input)
    {
        float time;
        if (input.TryPositiveFloatParse(out time))
        {
            this._corpsePileData.BurningTime = time;
        }
        UiBurningTimeInputField.text = this._corpsePileData.BurningTime.ToString();
    }

    /// <summary>
    /// Follows the same parse-and-revert pattern for the demolish interaction time multiplier.
    /// </summary>
    public void UpdateInteractionTimeMultiplier(string input)
    {
        float time;
        if (input.TryPositiveFloatParse(out time))
        {
            this._demolishData.InteractionTimeMultiplier = time;
        }
        UiInteractionTimeInputField.text = this._demolishData.InteractionTimeMultiplier.ToString();
    }

    /// <summary>
    /// Uses the int parse-and-revert pattern; each spawn day is stored on its own without being
    /// compared to the other.
    /// </summary>
    public void UpdateMinTimeHangman(string input)
    {
        int time;
        if (input.TryPositiveIntParse(out time))
        {
            this._hangmanData.MinSpawnDay = time;
        }
        UiHangmanMinTimeInputField.text = this._hangmanData.MinSpawnDay.ToString();
    }

    public void UpdateMaxTimeHangman(string input)
    {
        int time;
        if (input.TryPositiveIntParse(out time))
        {
            this._hangmanData.MaxSpawnDay = time;
        }
        UiHangmanMaxTimeInputField.text = this._hangmanData.MaxSpawnDay.ToString();
    }

    /// <summary>
    /// Sets a static flag on EditorHotkeysController while an input field is focused;
    /// DeselectInputField clears it, so the two must be called as a pair or the flag stays set.
    /// </summary>
    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
