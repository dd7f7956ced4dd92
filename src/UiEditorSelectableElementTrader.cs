/*
 * A list row for one trader in the traders tab. It shows "[Id] translated name", toggles a
 * selection marker, and forwards selection and confirmed deletion to the owning tab.
 */
using TMPro;
using UnityEngine;

public class UiEditorSelectableElementTrader : UiEditorSelectableElement
{
    public TextMeshProUGUI LabelText;

    public GameObject SelectedImage;

    public TraderData Trader { get; private set; }

    private UiTradersEditTab _controller;

    public void Init(UiTradersEditTab controller, TraderData trader)
    {
        _controller = controller;
        Trader = trader;
        RefreshLabel();
    }

    public void RefreshLabel()
    {
        LabelText.text = $"[{Trader.Id}] {LanguageManager.Translate(Trader.Name)}";
    }

    public override void SetSelectedColor(bool state)
    {
        SelectedImage.gameObject.SetActive(state);
    }

    public override void SelectClick()
    {
        base.SelectClick();
        _controller.SelectTrader(Trader, this);
    }

    public override void DeleteClick()
    {
        // Both the base delete and the removal run inside the dialog callback, so nothing changes
        // until the user confirms.
        StaticTagFinder.UiWindowDecision.Init(delegate
        {
            base.DeleteClick();
            _controller.RemoveTrader(Trader);
        }, $"Are you sure you want to delete trader \"{LanguageManager.Translate(Trader.Name)}\"? (It cannot be undone)");
    }
}
