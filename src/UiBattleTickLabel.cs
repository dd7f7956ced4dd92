/*
 * Edits one BattleTick of a BastionAttack as a row. Init records the controller, the tick and the
 * owning attack, shows the tick's position in the attack's list, and then builds the category
 * dropdown and the generated value editors bound to the tick. A category choice writes back into
 * the tick. Delete asks for confirmation, removes the tick from the attack and has the controller
 * refresh.
 */
using System.Collections.Generic;
using static EditorSTF;
using static AttributeConst;
using TMPro;
using UnityEngine;

public class UiBattleTickLabel : MonoBehaviour
{
    public TextMeshProUGUI IndexText;
    public TMP_Dropdown CategoryDropdown;

    private UiBastionEditorTabAttacks _controller;
    private BattleTick _battleTick;
    private BastionAttack _attack;

    public Transform SlidersHolder;

    private UiValueEditorEdit[] _uiBombardmentTime;

    /// <summary>
    /// This list sets both the dropdown order and the mapping from index back to category. The
    /// dropdown index is the position in this list, not the enum value.
    /// </summary>
    private List<BastionConsequenceCategory> _categories = new List<BastionConsequenceCategory>()
    {
        BastionConsequenceCategory.Random,
        BastionConsequenceCategory.Armament,
        BastionConsequenceCategory.Fortifications,
        BastionConsequenceCategory.Defenders
    };

    public void Init(UiBastionEditorTabAttacks controller, BattleTick battleTick, BastionAttack attack)
    {
        _controller = controller;
        _battleTick = battleTick;
        _attack = attack;
        var i = _attack.BattleTicks.IndexOf(_battleTick);
        // Positions are shown 1-based: the tick at index 0 shows "#1".
        IndexText.text = $"#{i + 1}";

        InitDropdown();
        InitSliders();
    }

    private void InitDropdown()
    {
        var listData = new List<TMP_Dropdown.OptionData>();

        for (var i = 0; i < _categories.Count; i++)
        {
            var data = new TMP_Dropdown.OptionData
            {
                text = _categories[i].ToString().ToProperCase()
            };
            listData.Add(data);
        }

        CategoryDropdown.ClearOptions();
        CategoryDropdown.AddOptions(listData);

        CategoryDropdown.value = _categories.IndexOf(_battleTick.AttackCategory);

        CategoryDropdown.onValueChanged.RemoveAllListeners();
        CategoryDropdown.onValueChanged.AddListener(delegate { SetCategory(CategoryDropdown.value); });
    }

    private void SetCategory(int value)
    {
        _battleTick.AttackCategory = _categories[value];
    }

    private void InitSliders()
    {
        // The first call generates editors under SlidersHolder for the tick. Later calls rebind
        // the same editors to the current tick.
        if (_uiBombardmentTime == null)
        {
            _uiBombardmentTime = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_battleTick, 
                SlidersHolder,
                null, null,
                ValueEditorEditType.Bastion,
                new[]{nameof(BastionBattleSettings)});
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_battleTick, _uiBombardmentTime, new[]{nameof(BastionBattleSettings)});
        }
        // Override the attribute with only day settings
        var uiBombardmentTime = (UiValueSliderEditorEdit)_uiBombardmentTime[0]; 
        // The slider override runs on both paths and limits the first editor, which is cast to a
        // slider, to the range from DayStartHour to NightStartHour in steps of 1.
        var sliderAttribute = new SiegeEditorSliderAttribute(OtherConstants.DayStartHour, OtherConstants.NightStartHour, 1);
        uiBombardmentTime.OverrideSliderAttribute(sliderAttribute);
    }

    public void DeleteClick()
    {
        StaticTagFinder.UiWindowDecision.Init
        (
            () =>
            {
                // This runs only after confirmation. Removing the tick before Refresh lets the
                // controller redraw without it.
                _attack.BattleTicks.Remove(_battleTick);
                _controller.Refresh();
            },
            "Are you sure you want to delete this tick? (It cannot be undone)"
        );
    }
}
