/*
 * List row for one bastion item subcategory pack. Selecting it tells the tab controller to select
 * its pack. Deleting first asks for confirmation, then removes the pack from the current tab's
 * list, moves the selection to the first pack if this row was selected, and refreshes the tab.
 * Selection is shown by an image instead of a colour, and that same call records the state that
 * delete checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class UiEditorSelectableElementBastionItemSubcategory : UiEditorSelectableElement
{
    public GameObject SelectionImage;
    public TextMeshProUGUI LabelText;

    private BastionItemPack _pack;
    private BastionInitData _data;
    private UiBastionEditorTabBastionItems _controller;
    private bool _isSelected;

    public void Init(BastionItemPack itemPack, BastionInitData data, UiBastionEditorTabBastionItems controller)
    {
        LabelText.text = LanguageManager.Translate(itemPack.CategoryName);
        _controller = controller;
        _data = data;
        _pack = itemPack;
    }

    public BastionItemPack GetPack()
    {
        return _pack;
    }

    public override void SelectClick()
    {
        base.SelectClick();
        _controller.SelectItemPack(_pack);
    }

    public override void DeleteClick()
    {
        StaticTagFinder.UiWindowDecision.Init(
            () =>
        {
            base.DeleteClick();
            List<BastionItemPack> list = _controller.GetPacksForCurrentTab();
            if (list != null && list.Contains(_pack))
            {
                list.Remove(_pack);
            }
            // _isSelected is set only by SetSelectedColor, so it reflects the last call to it.
            if (_isSelected)
            {
                _controller.SelectFirstItemPack();
            }
            _controller.Refresh();
        },
            string.Format("Are you sure you want to delete subcategory \"{0}\"? (It cannot be undone)", LabelText.text),
            null, null, true, false, false
        );

    }


    public override void SetSelectedColor(bool state)
    {
        SelectionImage.SetActive(state);
        _isSelected = state;
    }
}
