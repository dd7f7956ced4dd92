/*
 * Shows editable Name and Description fields for an area, labelled with the area's district
 * prefix. The fields are generated on the first Refresh and updated in place afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAreaEditorProperties : MonoBehaviour
{
    public Transform PropertiesHolder;
    private AreaModData _data;
    private string _shortName;
    private UiValueEditorEdit _uiName;
    private UiValueEditorEdit _uiDesc;

    public void Init(AreaModData areaModData)
    {
        _data = areaModData;
        // Districts without an entry in DistrictPrefixes are labelled "[NaN]".
        _shortName = UiPropertyLabel.DistrictPrefixes.ContainsKey(areaModData.District) ? 
            UiPropertyLabel.DistrictPrefixes[areaModData.District] : "[NaN]";
        Refresh();
    }

    public void Refresh()
    {
        if (_uiName == null)
        {
            _uiName = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_data, "Name", PropertiesHolder, null, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_data, "Name", _uiName);
        }

        // The label is set after either branch, so it carries the current prefix even when the
        // field is reused for another area.
        _uiName.FieldText.text = $"Area {_shortName} name";

        if (_uiDesc == null)
        {

            _uiDesc = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_data, "Description", PropertiesHolder, null, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_data, "Description", _uiDesc);
        }

        _uiDesc.FieldText.text = $"Area {_shortName} description";
    }

}
