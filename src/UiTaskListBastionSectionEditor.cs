/*
 * Edits one BastionTaskData section: a header, a use-in-game toggle, activate and deactivate
 * thresholds, and a message tag. Init binds each control to a private setter that writes straight
 * into the data object it was given. Calling Init again rebinds the same instance to another
 * object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiTaskListBastionSectionEditor : MonoBehaviour
{
    public TextMeshProUGUI HeaderText;
    public UiCharacterPropToggle UiUseInGameToggle;
    public TMP_InputField ActivateThresholdInputField;
    public TMP_InputField DeactivateThresholdInputField;
    public UiTagInputFieldDisplay UiMessageTagDisplay;
    private BastionTaskData _bastionTaskData;

    public void Init(BastionTaskData bastionTaskData, string headerText)
    {
        _bastionTaskData = bastionTaskData;
        HeaderText.text = headerText;
        UiUseInGameToggle.SetAction(SetUseInGameToggle, _bastionTaskData.UseInGame);
        // The threshold fields are filled here and written back to the data when an edit ends.
        ActivateThresholdInputField.text = _bastionTaskData.ActivateTaskThreshold.ToString();
        DeactivateThresholdInputField.text = _bastionTaskData.DeactivateTaskThreshold.ToString();
        // Listeners are cleared before they are added, so repeated Init calls leave one handler
        // per field and not several that write into earlier data objects.
        ActivateThresholdInputField.onEndEdit.RemoveAllListeners();
        ActivateThresholdInputField.onEndEdit.AddListener(ChangeActivateThreshold);
        DeactivateThresholdInputField.onEndEdit.RemoveAllListeners();
        DeactivateThresholdInputField.onEndEdit.AddListener(ChangeDeactivateThreshold);
        // Uses Init_old with no size overrides, so tag edits go through ChangeMessageTag rather
        // than through reflection.
        UiMessageTagDisplay.Init_old(_bastionTaskData.MessageTag, ChangeMessageTag);
    }

    private void ChangeMessageTag(string input)
    {
        _bastionTaskData.MessageTag = input;
    }

    private void SetUseInGameToggle(bool state)
    {
        _bastionTaskData.UseInGame = state;
    }

    private void ChangeActivateThreshold(string input)
    {
        float value;
        // Text that does not parse is ignored and the old threshold is kept. TryParse here follows
        // the current culture's number format.
        if (float.TryParse(input, out value))
            _bastionTaskData.ActivateTaskThreshold = value;
    }

    private void ChangeDeactivateThreshold(string input)
    {
        float value;
        if (float.TryParse(input, out value))
            _bastionTaskData.DeactivateTaskThreshold = value;
    }

}
