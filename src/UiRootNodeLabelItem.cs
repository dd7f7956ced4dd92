/*
 * An entry in the text-event list that shows "[Id]Name" and forwards selection and deletion to
 * UiEditorTextEvents. Deletion goes through a confirmation dialog first. RefreshName re-runs Init
 * so that the entry shows changed data.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRootNodeLabelItem : UiEditorSelectableElement
{
    public TextMeshProUGUI NameText;
    public Image BorderImage;

    public Sprite DefaultBorder;
    public Sprite SelectedBorder;

    private UiEditorTextEvents _controller;

    public string Name { get { return TextEventData.Name; } }

    public TextEventBaseData TextEventData { get; private set; }

    public void Init(TextEventBaseData textEventData, UiEditorTextEvents controller)
    {
        _controller = controller;
        TextEventData = textEventData;

        NameText.text = $"[{TextEventData.Id}]{TextEventData.Name}";
    }

    public override void SetSelectedColor(bool state)
    {
        // The selected state is shown only by swapping the border sprite.
        BorderImage.sprite = state ? SelectedBorder : DefaultBorder;
    }

    public override void SelectClick()
    {
        base.SelectClick();
        _controller.SelectTextEvent(TextEventData, this);
    }

    public override void DeleteClick()
    {
        // The base delete and the controller's DeleteTextEvent both run inside the confirmation
        // callback, so cancelling the dialog changes nothing.
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            base.DeleteClick();
            _controller.DeleteTextEvent(TextEventData);
        },
        $"Are you sure you want to delete text event \"{TextEventData.Name}\"? (It cannot be undone)");
    }

    public void RefreshName()
    {
        Init(TextEventData, _controller);
    }
}
