/*
 * Characters tab of the general settings: lays out five groups of value editors across three
 * columns, two on the left, two in the middle and one on the right. Each group is a header holder
 * filled by the value-editor generator with the fields of the settings object that carry its group
 * tag. The first Init generates the rows; later Inits only update the existing rows with current
 * values.
 */
using UnityEngine;

public class UiGeneralSettingsEditorCharactersTab : UiGeneralSettingsEditorTab
{
    public Transform LeftColumn;
    public Transform MiddleColumn;
    public Transform RightColumn;

    public UiGeneralSettingsCharacterPropertiesHolder PropertiesHolderPrefab;

    private UiGeneralSettingsCharacterPropertiesHolder _statisticsHolder;
    private UiGeneralSettingsCharacterPropertiesHolder _otherHolder;
    
    private UiGeneralSettingsCharacterPropertiesHolder _thirstHolder;
    private UiGeneralSettingsCharacterPropertiesHolder _hungerHolder;
    private UiGeneralSettingsCharacterPropertiesHolder _fatigueHolder;

    /// <summary>
    /// Generated rows per group; a null array marks a group that has not been built yet, which is
    /// what InitBlock checks.
    /// </summary>
    private UiValueEditorEdit[] _uiStatisticChangeTime;
    private UiValueEditorEdit[] _uiOther;
    
    private UiValueEditorEdit[] _uiThirstChange;
    private UiValueEditorEdit[] _uiHungerChange;
    private UiValueEditorEdit[] _uiFatigueChange;
    
    
    public override void Init(ModGeneralSettings data)
    {
        base.Init(data);
        InitContent();
    }
    
    private void InitContent()
    {
        InitLeftColumn();
        InitMiddleColumn();
        InitRightColumn();
    }

    
    private void InitLeftColumn()
    {
        InitBlock(ref _uiStatisticChangeTime, _statisticsHolder, LeftColumn, "Statistics change time", "GeneralSettingsCharacterStatisticsChangeTime");
        InitBlock(ref _uiOther, _otherHolder, LeftColumn, "Other", "GeneralSettingsCharacterOtherSection");
    }
    
    private void InitMiddleColumn()
    {
        InitBlock(ref _uiThirstChange, _thirstHolder, MiddleColumn, "Thirst change", "GeneralSettingsCharacterThirstChange");
        InitBlock(ref _uiHungerChange, _hungerHolder, MiddleColumn, "Hunger change", "GeneralSettingsCharacterHungerChange");
    }
    
    private void InitRightColumn()
    {
        InitBlock(ref _uiFatigueChange, _fatigueHolder, RightColumn, "Fatigue change", "GeneralSettingsCharacterFatigueChange");
    }

    
    /// <summary>
    /// The array is passed by ref so the rows generated on first use are stored in the caller's
    /// field; on later calls the same field is non-null and the rows are updated in place instead
    /// of spawned again.
    /// </summary>
    private void InitBlock(
        ref UiValueEditorEdit[] uiValues, 
        UiGeneralSettingsCharacterPropertiesHolder propertiesHolder, 
        Transform column,
        string header,
        string groupTag)
    {
        if (uiValues == null)
        {
            propertiesHolder = Instantiate(PropertiesHolderPrefab, column, false);
            propertiesHolder.Init(header);
            // Rows use the Bastion edit type and no change or validation callbacks, filtered to
            // the single group tag.
            uiValues = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_data, propertiesHolder.ItemsHolder, null,
                null, ValueEditorEditType.Bastion, new string[]{groupTag});
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_data, uiValues, new string[]{groupTag});
        }
    }
}
