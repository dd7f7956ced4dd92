/*
 * Shows one bastion attack as a selectable row in the attacks tab. The row's text is built from
 * the attack and from the shared BastionInitData. Selecting the row forwards the attack to the tab
 * controller. Deleting it removes the attack from the list the controller passed in, then asks the
 * controller to refresh.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UiBastionAttackSelectLabel : UiEditorSelectableElement
{
    public TextMeshProUGUI LabelText;
    public GameObject SelectionImage;

    private UiBastionEditorTabAttacks _controller;
    private BastionAttack _attack;
    private List<BastionAttack> _allAttacks;
    private BastionInitData _data;

    private bool _isSelected;

    public void Init(UiBastionEditorTabAttacks controller, List<BastionAttack> attacks, BastionAttack attack, BastionInitData data)
    {
        _controller = controller;
        _allAttacks = attacks;
        _attack = attack;
        _data = data;

        InitLabel();
    }

    /// <summary>
    /// For example, an attack with Id 3, no exact day and DelayModifier 1, with Min 2 and Max 5
    /// delays and AddBastionStrength on with strength 10, reads "#3 - 3-6 days after - Strength
    /// 10+".
    /// </summary>
    private void InitLabel()
    {
        int id = _attack.Id;
        string text = string.Empty;
        if (_attack.SetExactDay)
        {
            text = string.Format("Day {0}", _attack.Day);
        }
        else
        {
            text = string.Format("{0}-{1} days after", _data.MinDelayBetweenBattles + _attack.DelayModifier, _data.MaxDelayBetweenBattles + _attack.DelayModifier);
        }

        string strengthText = string.Empty;
        if (_attack.AddBastionStrength)
        {
            strengthText = string.Format("Strength {0}+", _attack.BaseAttackStrength);
        }
        else
        {
            strengthText = string.Format("Strength {0}", _attack.BaseAttackStrength);
        }

        LabelText.text = string.Format("#{0} - {1} - {2}", id, text, strengthText);
    }

    public BastionAttack GetAttack()
    {
        return _attack;
    }

    public override void SelectClick()
    {
        base.SelectClick();
        _controller.SelectAttack(_attack);
    }

    public override void DeleteClick()
    {
        // The last remaining attack cannot be deleted, so at least one always stays in the list.
        if (_allAttacks.Count <= 1)
        {
            EditorSTF.MainController.ShowWindowYouCantRemoveIt();
            return;
        }

        StaticTagFinder.UiWindowDecision.Init(
            () =>
            {
                // Runs only if the confirmation window accepts. The list is the controller's own
                // instance, so the removal changes its data before Refresh rebuilds the rows.
                _allAttacks.Remove(_attack);
                _controller.Refresh();
            },
            string.Format("Are you sure you want to delete attack \"{0}\"? (It cannot be undone)", LabelText.text),
            null,
            null,
            true,
            false,
            false);
    }

    public override void SetSelectedColor(bool state)
    {
        SelectionImage.SetActive(state);
        _isSelected = state;
    }
}
