/// <summary>
/// Keeps an inherited text tooltip in step with an editor button. Start picks the pressed or
/// unpressed tag, and each click that changes IsPressed hides the tooltip, switches the tag and
/// shows it again. The immediate show stops the hide that the manager queued before that hide runs.
/// </summary>
public class UiEditorInteractionButtonTooltip : UiTextTooltip
{
    public UiEditorInteractionButton Button;
    public string PressedButtonTooltipTag;
    public string UnpressedButtonTootlipTag;
    private bool _lastPressedState;

    void Start()
    {
        _lastPressedState = Button.IsPressed;
        SetTagBasedOnButtonState();

        Button.OnButtonClicked += ButtonClickHandler;
    }

    void OnDestroy()
    {
        Button.OnButtonClicked -= ButtonClickHandler;
    }

    private void ButtonClickHandler(UiEditorInteractionButton button)
    {
        if (_lastPressedState != Button.IsPressed)
        {
            ForceHideTooltip();
            SetTagBasedOnButtonState();

            _lastPressedState = Button.IsPressed;

            ShowTooltip();
        }
    }

    private void SetTagBasedOnButtonState()
    {
        TooltipTranslationTag = Button.IsPressed ? PressedButtonTooltipTag : UnpressedButtonTootlipTag;
    }

    private void ForceHideTooltip()
    {
        StaticTagFinder.TooltipManager.HideTooltip();
    }
}
