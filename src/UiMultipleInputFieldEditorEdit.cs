/*
 * Groups several value input fields under one header. Init moves their input controls under
 * InputFieldsHolder, and UpdateFields asks each field to refresh from the given object.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UiMultipleInputFieldEditorEdit : MonoBehaviour
{
    public TextMeshProUGUI HeaderText;
    public Transform InputFieldsHolder;
    private List<UiValueInputFieldEditorEdit> _inputFields;

    public void Init(List<UiValueInputFieldEditorEdit> inputFields, string headerName)
    {
        HeaderText.text = headerName;
        _inputFields = inputFields;
        foreach (UiValueInputFieldEditorEdit field in inputFields)
        {
            // Only the InputField's transform is moved, and the field's own object is then
            // deactivated.
            field.InputField.transform.SetParent(InputFieldsHolder);
            field.gameObject.SetActive(false);
        }
    }

    public void UpdateFields(object obj)
    {
        for (int i = 0; i < _inputFields.Count; i++)
        {
            _inputFields[i].UpdateUI(obj);
        }
    }
}
