/*
 * Edits one bastion bombardment entry. The row has a type dropdown and a set of generated value
 * editors, and it shows only the editors the current type uses. Changing the type in the dropdown
 * updates the data and calls Refresh, which re-runs Init on the same objects. That rebuilds the
 * options, updates the editors' values and reapplies their visibility. Deleting goes through a
 * confirmation window. The window removes the entry from the controller's list and refreshes the
 * controller.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UiBastionBombardmentLabel : MonoBehaviour
{
    public TMP_Dropdown TypeDropdown;
    public TextMeshProUGUI IndexText;
    public Transform ValuesHolder;

    /// <summary>
    /// Dropdown options follow this order, so a dropdown index maps back to a type by the same
    /// position in SetType.
    /// </summary>
    private List<BastionBombardmentType> _availableOptions = new List<BastionBombardmentType>()
    {
        BastionBombardmentType.Stones,
        BastionBombardmentType.Arrows,
        BastionBombardmentType.Corpses
    };


    private UiBastionEditorTabBattleSettings _controller;
    private BastionBombardmentAttackData _bombardmentData;
    private List<BastionBombardmentAttackData> _bombardments;
    private UiValueEditorEdit[] _uiBombardmentValues;
    /// <summary>
    /// Pixel width applied to each generated value editor when it is created.
    /// </summary>
    private int _index, _inputsWidth = 260;

    public void Init(UiBastionEditorTabBattleSettings controller, List<BastionBombardmentAttackData> bombardments, BastionBombardmentAttackData bombardmentData)
    {
        _controller = controller;
        _bombardments = bombardments;
        _bombardmentData = bombardmentData;
        _index = _bombardmentData.Id;
        IndexText.text = string.Format("#{0}", _index);

        InitDropdown();
        InitValues();
    }

    private void InitValues()
    {
        // Editors are generated only on the first Init. Later calls from Refresh reuse them and
        // only push the current data into them.
        if (_uiBombardmentValues == null)
        {
            _uiBombardmentValues = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_bombardmentData, ValuesHolder, null, null, ValueEditorEditType.Bastion, "BastionBombardment");
            for (int i = 0; i < _uiBombardmentValues.Length; i++)
            {
                (_uiBombardmentValues[i].transform as RectTransform).SetWidth(_inputsWidth);
            }
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_bombardmentData, _uiBombardmentValues, "BastionBombardment");
        }

        // Editor visibility by type: Arrows shows editors 0, 1 and 2, Stones shows 0 and 3, and
        // Corpses shows only 1.
        _uiBombardmentValues[0].gameObject.SetActive(_bombardmentData.BombardmentType == BastionBombardmentType.Arrows || _bombardmentData.BombardmentType == BastionBombardmentType.Stones);
        _uiBombardmentValues[1].gameObject.SetActive(_bombardmentData.BombardmentType == BastionBombardmentType.Arrows || _bombardmentData.BombardmentType == BastionBombardmentType.Corpses);
        _uiBombardmentValues[2].gameObject.SetActive(_bombardmentData.BombardmentType == BastionBombardmentType.Arrows);
        _uiBombardmentValues[3].gameObject.SetActive(_bombardmentData.BombardmentType == BastionBombardmentType.Stones);
    }

    private void InitDropdown()
    {
        List<TMP_Dropdown.OptionData> optionsList = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < _availableOptions.Count; i++)
        {
            TMP_Dropdown.OptionData newOption = new TMP_Dropdown.OptionData()
            {
                text = _availableOptions[i].ToString().ToProperCase()
            };
            optionsList.Add(newOption);
        }

        TypeDropdown.ClearOptions();
        TypeDropdown.AddOptions(optionsList);

        // Listeners are cleared before the value is set, because Init runs again on every refresh;
        // the listener is added after it, so setting the value does not trigger SetType.
        TypeDropdown.onValueChanged.RemoveAllListeners();
        TypeDropdown.value = _availableOptions.IndexOf(_bombardmentData.BombardmentType);
        TypeDropdown.onValueChanged.AddListener(x => SetType(x));
    }

    private void SetType(int value)
    {
        // The index chosen in the dropdown maps back to a type through _availableOptions, and the
        // data is changed in place.
        _bombardmentData.BombardmentType = _availableOptions[value];
        Refresh();
    }

    public void Refresh()
    {
        // Re-running Init with the stored references refreshes the index text, the dropdown and
        // the editors, without creating new editors.
        Init(_controller, _bombardments, _bombardmentData);
    }

    public void DeleteClick()
    {

        // Keeps at least one bombardment, the same rule the attack rows use.
        if (_bombardments.Count <= 1)
        {
            EditorSTF.MainController.ShowWindowYouCantRemoveIt();
            return;
        }

        StaticTagFinder.UiWindowDecision.Init(
        () =>
        {
            // Runs only when the dialog is confirmed. The removal edits the controller's list, and
            // the controller then rebuilds its rows.
            _bombardments.Remove(_bombardmentData);
            _controller.Refresh();
        },
        "Are you sure you want to delete this? (It cannot be undone)",
        null,
        null,
        true,
        false,
        false);
    }
}
