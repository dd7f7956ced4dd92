using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the editor's value fields by reflection. Each field gets the edit that fits its type: a
/// checkbox for bool, a slider for int or float fields with a SiegeEditorSlider attribute, an
/// input field for other int and float fields, and for string a tag field, or an input field when
/// a condition must be checked or no tag field exists. The edit is taken from EditPrefabs,
/// preferring a prefab of the asked ValueEditorEditType and falling back to Default. Fields of
/// other types get no edit.
/// </summary>
public class UiValueEditorGenerator : MonoBehaviour
{
    public List<UiValueEditorEdit> EditPrefabs = new List<UiValueEditorEdit>();
    public UiMultipleInputFieldEditorEdit UiMultipleInputFieldEditorEditPrefab;

    private const BindingFlags _SINGLE_FIELD_FLAGS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    private const BindingFlags _GROUP_FIELDS_FLAGS = BindingFlags.Public | BindingFlags.Instance;

    /// <summary>
    /// Creates one edit under holder for the named field of obj, which may be private. Returns null
    /// when the field does not exist or no prefab fits its type.
    /// </summary>
    public UiValueEditorEdit GenerateSingleUiField(object obj, string fieldName, Transform holder, Action onEdit = null, Func<string, bool> onUpdate = null, ValueEditorEditType type = ValueEditorEditType.Default)
    {
        FieldInfo field = GetField(obj, fieldName);
        if (field == null)
        {
            return null;
        }

        return CreateEdit(obj, field, holder, onEdit, onUpdate, type);
    }

    /// <summary>
    /// Creates one edit per public field of obj that belongs to any of the groups (by its
    /// SiegeEditorGroup attribute), in declaration order. With no groups given, every public field
    /// is taken. Fields marked SiegeEditorExclude and fields of unsupported types are skipped.
    /// </summary>
    public UiValueEditorEdit[] GenerateUiEdits(object obj, Transform holder, Action onEdit = null, Func<string, bool> onUpdate = null, ValueEditorEditType type = ValueEditorEditType.Default, params string[] groups)
    {
        List<UiValueEditorEdit> edits = new List<UiValueEditorEdit>();
        List<FieldInfo> fields = GetGroupFields(obj, groups);

        for (int i = 0; i < fields.Count; i++)
        {
            UiValueEditorEdit edit = CreateEdit(obj, fields[i], holder, onEdit, onUpdate, type);
            if (edit != null)
            {
                edits.Add(edit);
            }
        }

        return edits.ToArray();
    }

    /// <summary>
    /// One header row whose input fields edit several fields of obj side by side, e.g. the high
    /// and low production of one weather. The condition is checked for every field.
    /// </summary>
    public UiMultipleInputFieldEditorEdit GenerateMultipleUiField(object obj, string[] fieldNames, string headerName, Transform holder, Action onEdit = null, Func<string, bool> condition = null, ValueEditorEditType type = ValueEditorEditType.Default)
    {
        UiMultipleInputFieldEditorEdit multipleEdit = Instantiate(UiMultipleInputFieldEditorEditPrefab, holder);
        List<UiValueInputFieldEditorEdit> inputFields = new List<UiValueInputFieldEditorEdit>();
        UiValueInputFieldEditorEdit prefab = FindPrefab<UiValueInputFieldEditorEdit>(type);

        for (int i = 0; i < fieldNames.Length; i++)
        {
            FieldInfo field = GetField(obj, fieldNames[i]);
            if (field == null || prefab == null)
            {
                continue;
            }

            // The edits live under the row; Init then moves their input fields into its holder.
            UiValueInputFieldEditorEdit inputField = Instantiate(prefab, multipleEdit.transform);
            inputField.Init(obj, field, onEdit, condition);
            inputFields.Add(inputField);
        }

        multipleEdit.Init(inputFields, headerName);
        return multipleEdit;
    }

    /// <summary>
    /// Rebinds an edit made by GenerateSingleUiField to the named field of another object, keeping
    /// its callbacks.
    /// </summary>
    public void UpdateSingleValueEditorUi(object obj, string fieldName, UiValueEditorEdit edit)
    {
        if (edit == null)
        {
            return;
        }

        FieldInfo field = GetField(obj, fieldName);
        if (field != null)
        {
            edit.UpdateUI(obj, field);
        }
    }

    /// <summary>
    /// Rebinds edits made by GenerateUiEdits to another object of the same type. The fields are
    /// selected as in GenerateUiEdits, so the edits and fields pair up in order; null group names
    /// are ignored.
    /// </summary>
    public void UpdateValueEditorEdits(object obj, UiValueEditorEdit[] edits, params string[] groups)
    {
        if (edits == null)
        {
            return;
        }

        List<FieldInfo> fields = GetGroupFields(obj, groups);

        for (int i = 0; i < fields.Count && i < edits.Length; i++)
        {
            if (edits[i] != null)
            {
                edits[i].UpdateUI(obj, fields[i]);
            }
        }
    }

    private UiValueEditorEdit CreateEdit(object obj, FieldInfo field, Transform holder, Action onEdit, Func<string, bool> onUpdate, ValueEditorEditType type)
    {
        UiValueEditorEdit prefab = GetPrefabForField(field, type, onUpdate != null);
        if (prefab == null)
        {
            Debug.LogWarningFormat("No value edit for field {0} of type {1}", field.Name, field.FieldType);
            return null;
        }

        UiValueEditorEdit edit = Instantiate(prefab, holder);
        edit.Init(obj, field, onEdit, onUpdate);
        return edit;
    }

    /// <summary>
    /// A string edit with a condition is an input field, because only the input field checks the
    /// condition before writing.
    /// </summary>
    private UiValueEditorEdit GetPrefabForField(FieldInfo field, ValueEditorEditType type, bool hasCondition)
    {
        Type fieldType = field.FieldType;

        if (fieldType == typeof(bool))
        {
            return FindPrefab<UiCheckboxEditorEdit>(type);
        }

        if (fieldType == typeof(int) || fieldType == typeof(float))
        {
            if (Attribute.IsDefined(field, typeof(SiegeEditorSliderAttribute)))
            {
                UiValueEditorEdit slider = FindPrefab<UiValueSliderEditorEdit>(type);
                if (slider != null)
                {
                    return slider;
                }
            }

            return FindPrefab<UiValueInputFieldEditorEdit>(type);
        }

        if (fieldType == typeof(string))
        {
            UiValueEditorEdit inputField = FindPrefab<UiValueInputFieldEditorEdit>(type);
            UiValueEditorEdit tagField = FindPrefab<UiTagInputFieldDisplay>(type);
            if (hasCondition && inputField != null)
            {
                return inputField;
            }

            return tagField != null ? tagField : inputField;
        }

        return null;
    }

    /// <summary>
    /// An exact component type wins over a subclass (a plain checkbox over a map mark toggle), and
    /// the asked look over Default.
    /// </summary>
    private T FindPrefab<T>(ValueEditorEditType type) where T : UiValueEditorEdit
    {
        T result = FindPrefab<T>(type, true);
        if (result == null && type != ValueEditorEditType.Default)
        {
            result = FindPrefab<T>(ValueEditorEditType.Default, true);
        }

        if (result == null)
        {
            result = FindPrefab<T>(type, false);
        }

        if (result == null && type != ValueEditorEditType.Default)
        {
            result = FindPrefab<T>(ValueEditorEditType.Default, false);
        }

        return result;
    }

    private T FindPrefab<T>(ValueEditorEditType type, bool exactType) where T : UiValueEditorEdit
    {
        for (int i = 0; i < EditPrefabs.Count; i++)
        {
            UiValueEditorEdit prefab = EditPrefabs[i];
            if (prefab == null || prefab.PrefabType != type || !(prefab is T))
            {
                continue;
            }

            if (!exactType || prefab.GetType() == typeof(T))
            {
                return (T)prefab;
            }
        }

        return null;
    }

    private static FieldInfo GetField(object obj, string fieldName)
    {
        if (obj == null || string.IsNullOrEmpty(fieldName))
        {
            return null;
        }

        // Walks up the base types, because a private field of a base class is not returned for
        // the derived type.
        for (Type type = obj.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(fieldName, _SINGLE_FIELD_FLAGS);
            if (field != null)
            {
                return field;
            }
        }

        Debug.LogWarningFormat("Field {0} not found in {1}", fieldName, obj.GetType());
        return null;
    }

    private static List<FieldInfo> GetGroupFields(object obj, string[] groups)
    {
        List<FieldInfo> result = new List<FieldInfo>();
        if (obj == null)
        {
            return result;
        }

        bool anyGroup = false;
        if (groups != null)
        {
            for (int i = 0; i < groups.Length; i++)
            {
                anyGroup |= !string.IsNullOrEmpty(groups[i]);
            }
        }

        FieldInfo[] fields = obj.GetType().GetFields(_GROUP_FIELDS_FLAGS);
        for (int i = 0; i < fields.Length; i++)
        {
            FieldInfo field = fields[i];
            if (!IsSupported(field) || Attribute.IsDefined(field, typeof(SiegeEditorExcludeAttribute)))
            {
                continue;
            }

            if (!anyGroup || IsInAnyGroup(field, groups))
            {
                result.Add(field);
            }
        }

        return result;
    }

    private static bool IsInAnyGroup(FieldInfo field, string[] groups)
    {
        SiegeEditorGroupAttribute groupAttribute = Attribute.GetCustomAttribute(field, typeof(SiegeEditorGroupAttribute)) as SiegeEditorGroupAttribute;
        if (groupAttribute == null || groupAttribute.Groups == null)
        {
            return false;
        }

        for (int i = 0; i < groups.Length; i++)
        {
            if (!string.IsNullOrEmpty(groups[i]) && Array.IndexOf(groupAttribute.Groups, groups[i]) >= 0)
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsSupported(FieldInfo field)
    {
        Type fieldType = field.FieldType;
        return fieldType == typeof(bool) || fieldType == typeof(int) || fieldType == typeof(float) || fieldType == typeof(string);
    }
}
