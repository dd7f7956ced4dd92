/*
 * Pop-up that edits one trader reaction: its text, a ratio clamped to 0.1–9999, the relationship
 * toggle chosen by enum value, and whether the offer is accepted or refused. Each Init opens the
 * window on a given reaction, and every change is written straight into that reaction's data.
 * Closing the window asks the edit tab to rebuild its panel so the reaction labels show the new
 * values.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiTraderReactionEditWindow : UiEditorPopUpWindow
{
    public Transform TagInputFieldHolder;

    private UiValueEditorEdit _uiStartingText;

    public TMP_InputField UiRatioInputField;
    public Toggle[] RelationshipOfRatioToggles;

    public Toggle AcceptOfferToggle;
    public Toggle RefuseOfferToggle;

    private const float _MIN_RATIO_VALUE = 0.1f;
    private const float _MAX_RATIO_VALUE = 9999f;

    private UiTradersEditTab _controller;

    private TraderReactionData _reactionData;

    public void Init(UiTradersEditTab controller, TraderReactionData reactionData)
    {
        this._controller = controller;
        this._reactionData = reactionData;

        InitScreenBlock();
        gameObject.SetActive(true);

        // The text field is generated once and then rebound to each new reaction, so reopening the
        // window does not stack extra fields.
        if (_uiStartingText == null)
        {
            _uiStartingText = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_reactionData, nameof(_reactionData.ReactionText), TagInputFieldHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_reactionData, nameof(_reactionData.ReactionText), _uiStartingText);
        }

        UiRatioInputField.text = _reactionData.Ratio.ToString();

        InitRelationshipOfRatioToggles();
        InitOfferToggles();
    }

    private void InitOfferToggles()
    {
        // Only the toggle for the stored state is switched on; the opposite toggle is not cleared
        // here.
        if (_reactionData.AcceptOffer)
        {
            AcceptOfferToggle.isOn = true;
        }
        else
        {
            RefuseOfferToggle.isOn = true;
        }
    }

    /// <summary>
    /// Accept and refuse are kept opposite: setting accept to true switches refuse off, and false
    /// switches it on.
    /// </summary>
    public void SetOfferTogglesBasedOnAccept(bool state)
    {
        _reactionData.AcceptOffer = state;
        RefuseOfferToggle.isOn = !state;
    }

    private void InitRelationshipOfRatioToggles()
    {
        // The enum value is used as an index, so the toggles must be ordered like the
        // RelationshipOfOrder values.
        RelationshipOfRatioToggles[(int)_reactionData.RelationshipOfOrder].isOn = true;
    }

    public void RelationRatioToggleClick(int value)
    {
        var toggle = RelationshipOfRatioToggles[value];
        // Only the toggle being switched on writes its value; the event from the toggle being
        // switched off is ignored.
        if (toggle.isOn)
        {
            _reactionData.RelationshipOfOrder = (RelationshipOfOrder)value;
        }
    }

    public void UpdateRatio(string input)
    {
        // A failed parse keeps the old ratio and writes it back; "0.05" is stored as 0.1 and
        // "20000" as 9999.
        if (ExtensionMethods.TryFloatParse(input, out var number))
        {
            if (number < _MIN_RATIO_VALUE) number = _MIN_RATIO_VALUE;
            if (number > _MAX_RATIO_VALUE) number = _MAX_RATIO_VALUE;
            _reactionData.Ratio = number;
        }

        UiRatioInputField.text = _reactionData.Ratio.ToString();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();

        _controller.InitSelectedPanelData();
    }

    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
