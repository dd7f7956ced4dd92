/*
 * Binds two input fields to the speaker waypoint's minimum and maximum stand times. Every edit
 * redraws both fields from the data, so rejected input is replaced by the stored value.
 */
using TMPro;
using UnityEngine;

public class UiStandOptionsInput : MonoBehaviour
{
    public TMP_InputField MinInputField;
    public TMP_InputField MaxInputField;
    private WaypointSpeaker _speaker;

    public void Init(WaypointSpeaker speaker)
    {
        _speaker = speaker;
        UpdateValues();
    }

    public void UpdateValues()
    {
        MinInputField.text = _speaker.WaypointBaseData.StandTimeMin.ToString();
        MaxInputField.text = _speaker.WaypointBaseData.StandTimeMax.ToString();
    }

    public void UpdateMinStandTime(string input)
    {
        // The data changes only when the parse call succeeds. Otherwise UpdateValues below puts
        // the old value back into the field.
        if (input.TryPositiveFloatParse(out var result))
        {
            _speaker.WaypointBaseData.StandTimeMin = result;
        }
        UpdateValues();
    }

    public void UpdateMaxStandTime(string input)
    {
        if (input.TryPositiveFloatParse(out var result))
        {
            _speaker.WaypointBaseData.StandTimeMax = result;
        }
        UpdateValues();
    }

    public void SelectInputField()
    {
        // Sets the global flag while a field has focus.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
