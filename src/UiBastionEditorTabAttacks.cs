/*
 * Edits the bastion attack list held in the tab's init data, with one attack selected at a time.
 * Every panel of the tab is built from that attack: select labels, delay and day fields, main
 * values, bombardment dropdowns and hours, and battle ticks. Most handlers write straight into the
 * selected BastionAttack or into _data and then call Refresh, which re-enters Init and rebuilds or
 * updates every panel. Generated value editors are created on the first pass and only updated
 * against the current object on later passes. Label lists are destroyed and re-instantiated on
 * every pass.
 */
using System.Collections.Generic;
using UnityEngine;
using static EditorSTF;
using TMPro;

public class UiBastionEditorTabAttacks : UiBastionEditorTab
{
    public Transform AttackSelectLabelsHolder;
    public UiBastionAttackSelectLabel UiBastionAttackSelectLabelPrefab;
    public Transform AddNewAttackButtonHolder;
    private BastionAttack _selectedAttack;
    /// <summary>
    /// False until the first Init; that first pass only picks an attack and lets the Refresh it
    /// triggers do the building.
    /// </summary>
    private bool _selectedAttackForFirstTime;

    public Transform DelayModifiersHolder;    
    private UiValueInputFieldEditorEdit _uiMinDelay;
    private UiValueInputFieldEditorEdit _uiMaxDelay;


    public Transform NGPlusModifiersHolder;
    public GameObject NGPlusPanel;


    private UiValueInputFieldEditorEdit _uiDelayRarelyModifier;
    private UiValueInputFieldEditorEdit _uiDelayOftenModifier;
    private UiValueInputFieldEditorEdit _uiEasyModifier;
    private UiValueInputFieldEditorEdit _uiHardModifier;

    public Transform DayCheckboxesHolder;
    public Transform DayValuesHolder;
    public UiCheckboxEditorEdit UiCheckboxEditorEditPrefab;
    private UiValueInputFieldEditorEdit _uiDelayModifier;
    private UiValueInputFieldEditorEdit _uiDay;
    private UiCheckboxEditorEdit _uiSetExactDay;
    private UiCheckboxEditorEdit _uiUseDelay;
    private List<UiBastionAttackSelectLabel> _uiSelectLabels = new List<UiBastionAttackSelectLabel>();
    /// <summary>
    /// Applied to the day fields only when they are created.
    /// </summary>
    private int _dayValueWidth = 225;
    public Transform MainValuesHolder;
    private UiValueEditorEdit[] _uiMainValues;


    public TMP_Dropdown BombardmentDropdown;
    public TMP_Dropdown ExcludeFromTickDropdown;
    /// <summary>
    /// The exclude-from-tick dropdown shows these in this order, so dropdown index i always means
    /// entry i of this list.
    /// </summary>
    private List<BastionConsequenceCategory> _bombardmentOptions = new List<BastionConsequenceCategory>
    {
        BastionConsequenceCategory.None,
        BastionConsequenceCategory.Defenders,
        BastionConsequenceCategory.Armament,
        BastionConsequenceCategory.Fortifications
    };
    public Transform AttackPowerHolder;
    public Transform BattlesNumberHolder;
    public Transform BombardmentHoursValuesHolder;
    private UiValueEditorEdit[] _uiBombardmentHours;

    public Transform AddBattleTickButtonHolder;
    public UiBattleTickLabel UiBattleTickLabelPrefab;
    public Transform BattleTicksHolder;
    private List<UiBattleTickLabel> _uiBattleTickLabels = new List<UiBattleTickLabel>();
    private UiValueEditorEdit[] _uiBattlesNumber;

    /// <summary>
    /// The first call sets the flag and selects the first attack; SelectFirstAttack's Refresh
    /// re-enters Init, which then takes the else branch, so the first outside call builds the tab
    /// once. With no attack selected the else branch does nothing and leaves earlier panels as they
    /// were.
    /// </summary>
    public override void Init(BastionInitData data)
    {        

        base.Init(data);
        if (_selectedAttackForFirstTime == false)
        {
            _selectedAttackForFirstTime = true;
            SelectFirstAttack();
        }
        else
        {
            if (_selectedAttack != null)
            {
                InitLabels();
                InitDelayValues();
                InitDayValues();
                InitMainValues();
                InitBombardmentDropdowns();
                InitBombardmentHours();
                // Runs before InitBattleTicks reads BattleTicks.Count, so a null list is replaced
                // before that read.
                if (_selectedAttack.BattleTicks == null)
                {
                    _selectedAttack.BattleTicks = new List<BattleTick>();
                }
                InitBattleTicks();
            }
        }
    }

    /// <summary>
    /// Destroys all existing tick labels and creates one per BattleTick of the selected attack, in
    /// list order; the add button is then moved to the end of the holder so it stays below the
    /// labels.
    /// </summary>
    private void InitBattleTicks()
    {
        for (int i = 0; i < _uiBattleTickLabels.Count; i++)
        {
            Destroy(_uiBattleTickLabels[i].gameObject);
        }
        _uiBattleTickLabels.Clear();
        for (int i = 0; i < _selectedAttack.BattleTicks.Count; i++)
        {
            UiBattleTickLabel newLabel = Instantiate(UiBattleTickLabelPrefab, BattleTicksHolder);
            newLabel.Init(this,_selectedAttack.BattleTicks[i], _selectedAttack);
            _uiBattleTickLabels.Add(newLabel);
        }
        AddBattleTickButtonHolder.SetAsLastSibling();
    }

    /// <summary>
    /// Appends a default tick and rebuilds the whole tab; BattleTicks must be non-null, which Init
    /// and AddAttackClick ensure for the selected attack.
    /// </summary>
    public void AddBattleTick()
    {
        BattleTick newTick = new BattleTick();
        _selectedAttack.BattleTicks.Add(newTick);
        Refresh();
    }

    private void InitBombardmentHours()
    {
        // Generated once; later passes update the same editors against the selected attack's
        // Bombardment, so switching attacks reuses them.
        if (_uiBombardmentHours == null)
        {
            _uiBombardmentHours = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_selectedAttack.Bombardment, BombardmentHoursValuesHolder, null, null, ValueEditorEditType.Bastion, new string[]{"BastionBombardment"});
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_selectedAttack.Bombardment, _uiBombardmentHours, new string[] { "BastionBombardment" });
        }
    }

    private void InitBombardmentDropdowns()
    {        
        List<TMP_Dropdown.OptionData> newOptions = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < _bombardmentOptions.Count; i++)
        {          
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData
            {
                text = _bombardmentOptions[i].ToString().ToProperCase()
            };
            newOptions.Add(option);
        }
        ExcludeFromTickDropdown.ClearOptions();
        ExcludeFromTickDropdown.AddOptions(newOptions);
        // A stored category is shown through IndexOf on the same list that
        // SetExcludeFromRandomTick indexes when reading it back.
        ExcludeFromTickDropdown.value = _bombardmentOptions.IndexOf(_selectedAttack.ExcludeFromRandomTick);
        // This method runs on every Refresh, so old handlers are removed first; otherwise each
        // rebuild would add another handler.
        ExcludeFromTickDropdown.onValueChanged.RemoveAllListeners();
        ExcludeFromTickDropdown.onValueChanged.AddListener(x => SetExcludeFromRandomTick(x));

        newOptions = new List<TMP_Dropdown.OptionData>();
        // Three fixed entries take indices 0 to 2 ahead of the real bombardments, which is what
        // _bombardmentsSpecialOptionsCount accounts for.
        newOptions.Add(new TMP_Dropdown.OptionData { text = "No bombardment" });
        newOptions.Add(new TMP_Dropdown.OptionData { text = "Autobalancer" });
        newOptions.Add(new TMP_Dropdown.OptionData { text = "Random" });
        for (int i = 0; i < _data.Bombardments.Count; i++)
        {
            BastionBombardmentAttackData bombardment = _data.Bombardments[i];
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData
            {
                text = $"#{bombardment.Id} {bombardment.BombardmentType} x{bombardment.GetCount()}"
            };
            newOptions.Add(option);
        }
        BombardmentDropdown.ClearOptions();
        BombardmentDropdown.AddOptions(newOptions);
        // BombardmentId is offset by the fixed entries: -3 shows "No bombardment", -2
        // "Autobalancer", -1 "Random", and 0 shows index 3, the first entry of _data.Bombardments.
        // An id of k selects Bombardments[k] by list position, not by its Id field.
        BombardmentDropdown.value = _selectedAttack.Bombardment.BombardmentId + _bombardmentsSpecialOptionsCount;
        BombardmentDropdown.onValueChanged.RemoveAllListeners();
        BombardmentDropdown.onValueChanged.AddListener(x => SetBombardment(x));
    }
    /// <summary>
    /// Must equal the number of fixed options added before the bombardment list; both the dropdown
    /// value and SetBombardment rely on it.
    /// </summary>
    private int _bombardmentsSpecialOptionsCount = 3;
    /// <summary>
    /// Example: picking dropdown index 5 stores 5 - 3 = 2, the third entry of _data.Bombardments,
    /// and picking "Random" at index 2 stores -1. No Refresh follows.
    /// </summary>
    private void SetBombardment(int value)
    {
        _selectedAttack.Bombardment.BombardmentId = value - _bombardmentsSpecialOptionsCount;
    }

    /// <summary>
    /// Maps a dropdown index back to its category; no Refresh follows.
    /// </summary>
    private void SetExcludeFromRandomTick(int value)
    {
        _selectedAttack.ExcludeFromRandomTick = _bombardmentOptions[value];
    }

    /// <summary>
    /// Created on the first pass and, on later passes, updated against whichever attack is now
    /// selected.
    /// </summary>
    private void InitMainValues()
    {
        if (_uiMainValues == null)
        {
            _uiMainValues = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_selectedAttack, MainValuesHolder, InitLabels, null, ValueEditorEditType.Bastion, new string[] { "BastionAttackMainValues" });
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_selectedAttack, _uiMainValues, new string[] { "BastionAttackMainValues" });
        }
    }

    /// <summary>
    /// The attack's single SetExactDay flag is shown as two opposite checkboxes: "Use delay" is
    /// ticked when it is false and "Set exact day" when it is true. Only the field that matches the
    /// current mode can be edited: DelayModifier in delay mode and Day in exact-day mode.
    /// </summary>
    private void InitDayValues()
    {        
        if (_uiUseDelay == null)
        {
            _uiUseDelay = Instantiate(UiCheckboxEditorEditPrefab, DayCheckboxesHolder);
            _uiUseDelay.SetAction(x => SetUseDay(x), "Use delay", _selectedAttack.SetExactDay == false);
        }
        else
        {
            _uiUseDelay.SetToggle(_selectedAttack.SetExactDay == false);
        }
        if (_uiSetExactDay == null)
        {
            _uiSetExactDay = Instantiate(UiCheckboxEditorEditPrefab, DayCheckboxesHolder);
            _uiSetExactDay.SetAction(x => SetExactDay(x), "Set exact day", _selectedAttack.SetExactDay);
        }
        else
        {
            _uiSetExactDay.SetToggle(_selectedAttack.SetExactDay);
        }
        if (_uiDelayModifier == null)
        {
            // The width is set only when the field is created; later updates keep its existing
            // size.
            _uiDelayModifier = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_selectedAttack, "DelayModifier", DayValuesHolder, InitLabels, null, ValueEditorEditType.BastionAttackDelay) as UiValueInputFieldEditorEdit;
            (_uiDelayModifier.transform as RectTransform).SetWidth(_dayValueWidth);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_selectedAttack, "DelayModifier", _uiDelayModifier);
        }
        if (_uiDay == null)
        {
            _uiDay = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_selectedAttack, "Day", DayValuesHolder, InitLabels, null, ValueEditorEditType.BastionAttackDelay) as UiValueInputFieldEditorEdit;
            (_uiDay.transform as RectTransform).SetWidth(_dayValueWidth);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_selectedAttack, "Day", _uiDay);
        }
        // Re-evaluated on every pass, so toggling either checkbox, which triggers a Refresh, flips
        // which field is editable.
        _uiDelayModifier.SetInteractable(!_selectedAttack.SetExactDay);
        _uiDay.SetInteractable(_selectedAttack.SetExactDay);
    }

    /// <summary>
    /// Refresh re-syncs the opposite "Use delay" checkbox and the field interactability.
    /// </summary>
    private void SetExactDay(bool state)
    {
        _selectedAttack.SetExactDay = state;
        Refresh();
    }

    /// <summary>
    /// Inverted because "Use delay" means the opposite of SetExactDay; Refresh then re-syncs "Set
    /// exact day".
    /// </summary>
    private void SetUseDay(bool state)
    {
        _selectedAttack.SetExactDay = !state;
        Refresh();
    }

    /// <summary>
    /// Takes the first attack in the list's current order, or null when the list is null or empty,
    /// then refreshes. GetNextUniqueIdForNewAttack sorts the list by Id, so after an attack is
    /// added, the first attack is the one with the lowest Id.
    /// </summary>
    private void SelectFirstAttack()
    {
        List<BastionAttack> attacks = _data.Attacks;
        if (attacks != null && attacks.Count > 0)
        {
            _selectedAttack = attacks[0];
        }
        else
        {
            _selectedAttack = null;
        }
        Refresh();

    }

    /// <summary>
    /// Min/max delay and the NG+ modifiers are bound to _data, shared by all attacks, so they stay
    /// the same when switching attacks; only the battles-number editors bind to the selected
    /// attack.
    /// </summary>
    private void InitDelayValues()
    {
        if (_uiMinDelay == null)
        {
            _uiMinDelay = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_data, "MinDelayBetweenBattles", DelayModifiersHolder, InitLabels, null, ValueEditorEditType.BastionAttackDelay) as UiValueInputFieldEditorEdit;
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_data, "MinDelayBetweenBattles", _uiMinDelay);
        }
        if (_uiMaxDelay == null)
        {
            _uiMaxDelay = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_data, "MaxDelayBetweenBattles", DelayModifiersHolder, InitLabels, null, ValueEditorEditType.BastionAttackDelay) as UiValueInputFieldEditorEdit;
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_data, "MaxDelayBetweenBattles", _uiMaxDelay);
        }

        // Set after every create or update, so each pass ends with these short captions.
        _uiMinDelay.FieldText.text = "Min";
        _uiMaxDelay.FieldText.text = "Max";

        // NG+ controls are shown only when running inside the Unity Editor; elsewhere the panel is
        // hidden and none of its fields are created.
        if (Application.isEditor)
        {
            NGPlusPanel.SetActive(true);
            if (_uiDelayRarelyModifier == null)
            {
                _uiDelayRarelyModifier = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_data, "NGPlusRarelyModifier", NGPlusModifiersHolder, null, null, ValueEditorEditType.BastionAttackDelay) as UiValueInputFieldEditorEdit;
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_data, "NGPlusRarelyModifier", _uiDelayRarelyModifier);
            }

            if (_uiDelayOftenModifier == null)
            {
                _uiDelayOftenModifier = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_data, "NGPlusOftenModifier", NGPlusModifiersHolder, null, null, ValueEditorEditType.BastionAttackDelay) as UiValueInputFieldEditorEdit;
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_data, "NGPlusOftenModifier", _uiDelayOftenModifier);
            }
            _uiDelayOftenModifier.FieldText.text = "Often";
            _uiDelayRarelyModifier.FieldText.text = "Rarely";

            if (_selectedAttack != null)
            {
                if (_uiBattlesNumber == null)
                {
                    _uiBattlesNumber = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_selectedAttack, BattlesNumberHolder, null, null, ValueEditorEditType.Bastion, new string[] { "BastionBattleNgPlus" });
                }
                else
                {
                    EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_selectedAttack, _uiBattlesNumber, new string[] { "BastionBattleNgPlus" });
                }
            }
        }
        else
        {
            NGPlusPanel.SetActive(false);
        }
        
    }

    /// <summary>
    /// Destroys and recreates one select label per attack, then highlights the label whose attack
    /// is the selected instance, compared by reference; with nothing selected, no label is
    /// highlighted.
    /// </summary>
    private void InitLabels()
    {
        for (int i = 0; i < _uiSelectLabels.Count; i++)
        {
            Destroy(_uiSelectLabels[i].gameObject);
        }
        _uiSelectLabels.Clear();
        for (int i = 0; i < _data.Attacks.Count; i++)
        {
            UiBastionAttackSelectLabel newLabel = Instantiate(UiBastionAttackSelectLabelPrefab, AttackSelectLabelsHolder);
            newLabel.Init(this,_data.Attacks, _data.Attacks[i], _data);
            _uiSelectLabels.Add(newLabel);
        }
        for (int i = 0; i < _uiSelectLabels.Count; i++)
        {
            UiBastionAttackSelectLabel label = _uiSelectLabels[i];
            label.SetSelectedColor(_selectedAttack != null && label.GetAttack() == _selectedAttack);

        }
          
        AddNewAttackButtonHolder.SetAsLastSibling();
    }

    public void Refresh()
    {
        Init(_data);
    }

    /// <summary>
    /// Any attack can be passed in; the whole tab is then rebuilt around it.
    /// </summary>
    public void SelectAttack(BastionAttack attack)
    {
        _selectedAttack = attack;
        Refresh();
    }

    /// <summary>
    /// Bombardment and BattleTicks are created here so the bombardment panels and tick list can
    /// read them once this attack is selected. Only the labels are rebuilt, and the selection stays
    /// on the current attack.
    /// </summary>
    public void AddAttackClick()
    {
        int id = GetNextUniqueIdForNewAttack();
        BastionAttack attack = new BastionAttack();
        attack.Bombardment = new BattleBombardment();
        attack.BattleTicks = new List<BattleTick>();
        attack.Id = id;
        _data.Attacks.Add(attack);
        InitLabels();
    }

    /// <summary>
    /// Returns the first index whose sorted Id exceeds its position, or the count when there is no
    /// such gap. Example: ids 0, 1, 3 give 2 at i = 2; ids 0, 1, 2 give 3; ids 0, 0, 1 never pass
    /// the check and give 3.
    /// </summary>
    private int GetNextUniqueIdForNewAttack()
    {
        // Sorting reorders the shared list in place, which also changes the label order and which
        // attack SelectFirstAttack picks.
        _data.Attacks.Sort((x, y) => x.Id - y.Id);
        for (int i = 0; i < _data.Attacks.Count; i++)
        {
            if (_data.Attacks[i].Id > i)
            {
                return i;
            }
        }
        return _data.Attacks.Count;
    }
}
