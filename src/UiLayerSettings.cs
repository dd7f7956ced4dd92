using TMPro;
using UnityEngine;

/// <summary>
/// One row of the layer settings: the layer number and the ids of the spawn point and text event
/// the layer starts with. Edits are written straight into the row's LayerSettingsData.
/// </summary>
public class UiLayerSettings : MonoBehaviour
{
    public TextMeshProUGUI LayerText;
    public TMP_InputField SpawnPointIdInputField;
    public TMP_InputField TextEventIdInputField;

    private LayerSettingsData _data;

    public void Init(LayerSettingsData data)
    {
        _data = data;
        LayerText.text = string.Format("Layer {0}", data.Layer);
        SpawnPointIdInputField.text = data.InitialSpawnPointId.ToString();
        TextEventIdInputField.text = data.InitialTextEventId.ToString();
    }

    /// <summary>
    /// Text that is not a whole number leaves the id unchanged; the field always shows the stored
    /// id afterwards.
    /// </summary>
    public void UpdateSpawnPointId(string input)
    {
        int value;
        if (input.TryIntParse(out value))
        {
            _data.InitialSpawnPointId = value;
        }

        SpawnPointIdInputField.text = _data.InitialSpawnPointId.ToString();
    }

    public void UpdateTextEventId(string input)
    {
        int value;
        if (input.TryIntParse(out value))
        {
            _data.InitialTextEventId = value;
        }

        TextEventIdInputField.text = _data.InitialTextEventId.ToString();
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
