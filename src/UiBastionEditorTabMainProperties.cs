/*
 * Drives the main-properties tab of the bastion editor. It shows a set of overview rows plus four
 * groups of value editors: garrison, morale, scouting and victualling. Each group is generated
 * from the bastion data fields carrying its tag on the first Init, then updated in place on later
 * calls. SetOverview is passed as the callback argument to every group, and Init also runs it
 * directly so the overview rows reflect the current data.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiBastionEditorTabMainProperties : UiBastionEditorTab
{
    /// <summary>
    /// Overview rows. Their number is fixed when they are first created, and later passes only
    /// re-initialise them.
    /// </summary>
    private List<UiEditorBastionOverviewValue> _uiOverviewValues = new List<UiEditorBastionOverviewValue>();

    public UiEditorBastionOverviewValue UiEditorBastionOverviewValuePrefab;
    public Transform OverviewValuesHolder;

    public Transform GarrisonValuesHolder;
    private UiValueEditorEdit[] _uiGarrisonValues;

    public Transform MoraleValuesHolder;
    private UiValueEditorEdit[] _uiMoraleValues;

    public Transform ScoutingValuesHolder;
    private UiValueEditorEdit[] _uiScoutingValues;

    public Transform VictuallingValuesHolder;
    private UiValueEditorEdit[] _uiVictuallingValues;

    private bool _overviewInitialized;

    /// <summary>
    /// The overview is set first, so its rows exist before the value groups are generated with
    /// SetOverview as their callback.
    /// </summary>
    public override void Init(BastionInitData data)
    {
        base.Init(data);

        SetOverview();
        InitGarrisonValues();
        InitMoraleValues();
        InitScoutingValues();
        InitVictuallingValues();
    }

    private void InitGarrisonValues()
    {
        if(_uiGarrisonValues == null)
        {
            // The null check tells the first build apart from a refresh. Later calls rebind the
            // same editors to the current data instead of creating duplicates.
            _uiGarrisonValues = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_data, GarrisonValuesHolder, SetOverview, null, ValueEditorEditType.Bastion, new string[1] {"BastionGarrison" });
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_data, _uiGarrisonValues, new string[1] { "BastionGarrison" });
        }
    }

    private void InitMoraleValues()
    {
        if (_uiMoraleValues == null)
        {
            _uiMoraleValues = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_data, MoraleValuesHolder, SetOverview, null, ValueEditorEditType.Bastion, new string[1] {"BastionMorale" });
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_data, _uiMoraleValues, new string[1] { "BastionMorale" });
        }
    }

    private void InitScoutingValues()
    {
        if(_uiScoutingValues == null)
        {
            _uiScoutingValues = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_data, ScoutingValuesHolder, SetOverview, null, ValueEditorEditType.Bastion, new string[1] { "BastionScouting" });
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_data, _uiScoutingValues, new string[1] { "BastionScouting" });
        }
    }

    private void InitVictuallingValues()
    {
        if(_uiVictuallingValues == null)
        {
            _uiVictuallingValues = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_data, VictuallingValuesHolder, SetOverview, null, ValueEditorEditType.Bastion, new string[1] { "BastionVictualling" });
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_data, _uiVictuallingValues, new string[1] { "BastionVictualling" });
        }
    }

    private void SetOverview()
    {
        // On the first call, creates one row for each label reported by
        // UiEditorBastionOverviewValue, then marks the overview as built.
        int count = UiEditorBastionOverviewValue.GetLabelsCount();
        if(!_overviewInitialized)
        {
            for (int i = 0; i < count; i++)
            {
                UiEditorBastionOverviewValue ui = Instantiate(UiEditorBastionOverviewValuePrefab, OverviewValuesHolder);
                _uiOverviewValues.Add(ui);
            }
            _overviewInitialized = true;
        }

        // Each row gets its index, which selects the label it shows, and the current data. Calling
        // this again only refreshes the values.
        for (int i=0; i < _uiOverviewValues.Count; i++)
        {
            _uiOverviewValues[i].Init(i, _data);
        }
    }
}
