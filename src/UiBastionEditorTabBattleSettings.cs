/*
 * Drives the battle-settings tab of the bastion editor, which edits what happens after each battle
 * result. A row of tab buttons picks a BastionBattleConsequenceType, and Init looks up the
 * matching entry in the bastion's BattleConsequences. It then builds or updates the threshold,
 * result, enemy-flee, item-loss and bombardment editors for that entry. Value editors are created
 * on the first Init and updated in place afterwards. Item-loss and bombardment labels are
 * destroyed and rebuilt on every pass. Each edit button changes the data and then calls Refresh,
 * which runs the whole Init again with the same bastion data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class UiBastionEditorTabBattleSettings : UiBastionEditorTab
{
    public List<Button> UiTabButtons;

    /// <summary>
    /// Selected consequence type; it starts at the enum's default value, and SelectTabClick sets it
    /// from a button index.
    /// </summary>
    private BastionBattleConsequenceType _tab;
    /// <summary>
    /// Consequence entry for _tab, cached between refreshes and looked up again only when the tab
    /// changes.
    /// </summary>
    private BastionBattleConsequencesData _resultData;

    public Transform ResultsHolder;
    private UiValueEditorEdit _uiVictoryTreshold;
    private UiValueEditorEdit _uiLossTreshold;
    private UiValueEditorEdit _uiDeadSoldiers;
    private UiValueEditorEdit[] _uiResultsValues;

    /// <summary>
    /// Width applied to the numeric input fields, once, by SetWidthOfInputs.
    /// </summary>
    private int _widthOfInputs = 330;
    private bool _isWidthSet;

    public Transform EnemyFleeHolder;
    public GameObject EnemyFleePanel;
    private UiValueEditorEdit[] _uiEnemyFleeValues;

    public GameObject AddLossButtonHolder;
    public UiBastionItemLossLabel UiBastionItemLossLabelPrefab;
    public Transform ItemsLossHolder;
    private List<UiBastionItemLossLabel> _uiItemLossLabels = new List<UiBastionItemLossLabel>();

    public Transform AddNewBombardmentButtonHolder;
    public Transform AmbientBombardmentsHolder;
    public UiBastionBombardmentLabel UiBastionBombardmentLabelPrefab;
    public Transform BombardmentLabelsHolder;
    private UiValueEditorEdit _uiStoneProjectileDamage;
    private UiValueEditorEdit[] _uiAmbientBombardments;
    private List<UiBastionBombardmentLabel> _uiBastionBombardmentLabels = new List<UiBastionBombardmentLabel>();
 
    private UiBastionHeader _bastionHeader
    {
        get
        {
            // Reached through the editor controller so the tab buttons reuse the header's selected
            // and unselected colours.
            return EditorSTF._UiBastionEditor.UiBastionHeader;
        }
    }

    private void InitBombardments()
    {
        // The stone-damage field edits ModGeneralSettings rather than the bastion data, so it
        // stays the same value whichever bastion is open.
        if (_uiStoneProjectileDamage == null)
        {
            _uiStoneProjectileDamage = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(StaticTagFinder.ModGeneralSettings, "TrebuchetStoneDamageOnBuilding", AmbientBombardmentsHolder, null, null, ValueEditorEditType.Bastion);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(StaticTagFinder.ModGeneralSettings, "TrebuchetStoneDamageOnBuilding", _uiStoneProjectileDamage);
        }

        if (_uiAmbientBombardments == null)
        {
            _uiAmbientBombardments = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_data, AmbientBombardmentsHolder, null, null, ValueEditorEditType.Bastion, new string[1]{"BastionBombardmentAmbienthots"});
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_data, _uiAmbientBombardments, new string[1]{"BastionBombardmentAmbienthots"});
        }

        // Labels are rebuilt from scratch, so after an add or a delete the list always matches
        // _data.Bombardments.
        for (int i = 0; i < _uiBastionBombardmentLabels.Count; i++)
        {
            Destroy(_uiBastionBombardmentLabels[i].gameObject);
        }

        _uiBastionBombardmentLabels.Clear();
        for (int i = 0; i < _data.Bombardments.Count; i++)
        {
            BastionBombardmentAttackData bombardment = _data.Bombardments[i];
            UiBastionBombardmentLabel ui = Instantiate(UiBastionBombardmentLabelPrefab, BombardmentLabelsHolder);
            ui.Init(this, _data.Bombardments, bombardment);
            _uiBastionBombardmentLabels.Add(ui);
        }

        // Keeps the add button after the freshly created labels.
        AddNewBombardmentButtonHolder.SetAsLastSibling();
    }

    public void AddBombardmentClick()
    {
        // The new entry takes the highest existing Id plus one and the highest Value plus one,
        // with Stones as its type. For example, Ids {1, 4} and Values {10, 20} give Id 5 and Value
        // 21. Unity's Mathf.Max returns 0 for an empty array, so the first bombardment gets Id 1
        // and Value 1.
        BastionBombardmentAttackData newBombardment = new BastionBombardmentAttackData();
        List<int> values = new List<int>();
        List<int> ids = new List<int>();
        for (int i = 0; i < _data.Bombardments.Count; i++)
        {
            ids.Add(_data.Bombardments[i].Id);
            values.Add(_data.Bombardments[i].Value);
        }
        newBombardment.Id = Mathf.Max(ids.ToArray()) + 1;
        newBombardment.Value = Mathf.Max(values.ToArray()) + 1;
        newBombardment.BombardmentType = BastionBombardmentType.Stones;
        _data.Bombardments.Add(newBombardment);
        Refresh();
    }

    public override void Init(BastionInitData data)
    {
        base.Init(data);

        // Finds the first consequence entry whose BattleResult equals the selected tab. Every step
        // below reads _resultData.
        if(_resultData == null || _resultData.BattleResult != _tab)
        {
            _resultData = _data.BattleConsequences.Find(x=>x.BattleResult == _tab);
        }

        // Order matters: SetWidthOfInputs reads the editors that InitResults and
        // InitEnemyFleeValues create, so both must run before it.
        SetTabButtons();
        InitResults();
        InitEnemyFleeValues();
        SetWidthOfInputs();
        InitItemLoss();
        InitBombardments();
    }

    private void InitItemLoss()
    {
        for(int i = 0; i < _uiItemLossLabels.Count; i++)
        {
            Destroy(_uiItemLossLabels[i].gameObject);
        }
        _uiItemLossLabels.Clear();

        // ItemChanges may be null until AddLossClick creates it; in that case no labels are built.
        if(_resultData.ItemChanges != null)
        {
            for(int i = 0; i < _resultData.ItemChanges.Count; i++)
            {
                UiBastionItemLossLabel ui = Instantiate(UiBastionItemLossLabelPrefab, ItemsLossHolder);
                ui.Init(this, _resultData, _resultData.ItemChanges[i]);
                _uiItemLossLabels.Add(ui);
            }
        }
        // Moves the add-loss button below the rebuilt labels.
        AddLossButtonHolder.transform.SetAsLastSibling();
    }

    private void InitResults()
    {
        if(_uiVictoryTreshold == null)
        {
            _uiVictoryTreshold = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_data, "BigVictoryThreshold", ResultsHolder, null, null, ValueEditorEditType.Bastion);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_data, "BigVictoryThreshold", _uiVictoryTreshold);
        }

        if(_uiLossTreshold == null)
        {
            _uiLossTreshold = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_data, "BigLossThreshold", ResultsHolder, null, null, ValueEditorEditType.Bastion);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_data, "BigLossThreshold", _uiLossTreshold);
        }

        // Dead soldiers are bound to the selected consequence entry and use the BastionSettings
        // edit type. After a tab switch, the update branch rebinds the field to the new entry's
        // value.
        if(_uiDeadSoldiers == null)
        {
            _uiDeadSoldiers = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_resultData, "DeadSoldiers", ResultsHolder, null, null, ValueEditorEditType.BastionSettings);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_resultData, "DeadSoldiers", _uiDeadSoldiers);
        }

        // Only the threshold that fits the selected result is shown: the victory threshold on
        // BigVictory, the loss threshold on BigLoss, neither on other tabs.
        _uiVictoryTreshold.gameObject.SetActive(_tab == BastionBattleConsequenceType.BigVictory);
        _uiLossTreshold.gameObject.SetActive(_tab == BastionBattleConsequenceType.BigLoss);
        // Generates every field of the consequence entry tagged "BastionBattleResults", in the
        // same holder as the fields above.
        if(_uiResultsValues == null)
        {
            _uiResultsValues = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_resultData, ResultsHolder, null, null, ValueEditorEditType.Bastion, new string[1] { "BastionBattleResults" });
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_resultData, _uiResultsValues, new string[1] { "BastionBattleResults" });
        }
    }

    public void AddLossClick()
    {
        // Creates the list on the first loss. Each new change starts with an empty
        // item-or-category list and is rendered by InitItemLoss during Refresh.
        if(_resultData.ItemChanges == null)
        {
            _resultData.ItemChanges = new List<BastionPackChange>();
        }

        BastionPackChange newItemChange = new BastionPackChange();
        newItemChange.ItemOrCategoryChanges = new List<BastionItemOrCategoryChange>();

        _resultData.ItemChanges.Add(newItemChange);

        Refresh();
    }

    private void SetWidthOfInputs()
    {
        // Runs once per tab instance. The editors are kept afterwards, so widths and order do not
        // need to be applied again. Only input-field editors are widened; other editor kinds keep
        // their own size.
        if(!_isWidthSet)
        {
            (_uiVictoryTreshold.transform as RectTransform).SetWidth(_widthOfInputs);
            (_uiLossTreshold.transform as RectTransform).SetWidth(_widthOfInputs);
            for (int i = 0; i < _uiResultsValues.Length; i++)
            {
                if(_uiResultsValues[i] is UiValueInputFieldEditorEdit)
                {
                    (_uiResultsValues[i].transform as RectTransform).SetWidth(_widthOfInputs);
                }
            }

            for (int i = 0; i < _uiEnemyFleeValues.Length; i++)
            {
                if (_uiEnemyFleeValues[i] is UiValueInputFieldEditorEdit)
                {
                    (_uiEnemyFleeValues[i].transform as RectTransform).SetWidth(_widthOfInputs);
                }
            }

            // Moves the dead-soldiers field two places later among its siblings in ResultsHolder.
            // The _isWidthSet flag keeps this from shifting it again on later refreshes.
            _uiDeadSoldiers.transform.SetSiblingIndex(_uiDeadSoldiers.transform.GetSiblingIndex() + 2);
            _isWidthSet = true;
        }
    }

    private void InitEnemyFleeValues()
    {
        // The enemy-flee settings live on the bastion data but are shown only on the BigVictory
        // tab.
        EnemyFleePanel.SetActive(_tab == BastionBattleConsequenceType.BigVictory);

        if(_uiEnemyFleeValues == null)
        {
            _uiEnemyFleeValues = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_data, EnemyFleeHolder, null, null, ValueEditorEditType.Bastion, new string[1] { "BastionEnemyFlee" });
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_data, _uiEnemyFleeValues, new string[1] { "BastionEnemyFlee" });
        }
    }

    public void SelectTabClick(int tabIndex)
    {
        // The button index is cast straight to the enum, so each button's index must equal the
        // underlying value of its consequence type.
        _tab = (BastionBattleConsequenceType)tabIndex;
        Refresh();
    }

    public void Refresh()
    {
        Init(_data);
    }

    private void SetTabButtons()
    {
        // GetValues returns the members sorted by value. UiTabButtons[i] is coloured for the i-th
        // member, so the button list needs at least as many entries as the enum, in the same
        // order.
        BastionBattleConsequenceType[] techLevels = (BastionBattleConsequenceType[])System.Enum.GetValues(typeof(BastionBattleConsequenceType));

        for(int i = 0; i < techLevels.Length; i++)
        {
            if(techLevels[i] == _tab)
            {
                UiTabButtons[i].image.color = _bastionHeader.SelectedColor;
            }
            else
            {
                UiTabButtons[i].image.color = _bastionHeader.NotSelectedColor;
            }
        }
    }
}
