/*
 * Builds the environment side of the property window: either a list of selected environment
 * objects or the navigation cubes of a single object, chosen by the label type passed to Init.
 * Only EnviSpeaker entries from the given selection are kept. Rows are spawned under InputsHolder
 * and tracked in lists so each rebuild destroys the previous ones first. The navigation-cube view
 * adds a leading button that selects or clears all cubes of the first environment object and then
 * refreshes the row toggles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiEnviLabel : UiPropertyLabel
{
    public UiSelectionsLabelItem UiSelectionPrefab;
    public UiNavcubeLabelItem UiNavcubePrefab;
    public Button UiSelectAllBtnPrefab;

    private Button _uiSelectAllButton;
    
    private List<EnviSpeaker> _enviSpeakers = new List<EnviSpeaker>();

    private readonly List<UiSelectionsLabelItem> _uiSelections = new List<UiSelectionsLabelItem>();
    private readonly List<UiNavcubeLabelItem> _uiNavcubes = new List<UiNavcubeLabelItem>();
    

    public void Init(List<ObjectSpeaker> speakers, PropertyLabelType labelType)
    {
        LabelType = labelType;
        // Other speaker types are dropped, so a mixed selection still works and an all-other
        // selection yields an empty list.
        _enviSpeakers = GetOnlyEnviSpeakers(speakers);

        SetGridLayoutX();
        
        switch (labelType)
        {
            case PropertyLabelType.Selections:
                InitSelections();
                break;
            
            case PropertyLabelType.Navcube:
                InitNavcubes();
                break;
        }
    }

    private List<EnviSpeaker> GetOnlyEnviSpeakers(List<ObjectSpeaker> speakers)
    {
        List<EnviSpeaker> list = new List<EnviSpeaker>();

        for (int i = 0; i < speakers.Count; i++)
        {
            var speaker = speakers[i] as EnviSpeaker;
            if (speaker != null)
                list.Add(speaker);
        }

        return list;
    }
    
    /// <summary>
    /// Called by the row items, which receive this label in their Init, to take one object out of
    /// the editor selection.
    /// </summary>
    public void RemoveFromSelected(EnviSpeaker speaker)
    {
        EditorSTF.ObjectSelector.RemoveFromSelectedSpeakers(speaker);
    }

    private void InitSelections()
    {
        LabelText.text = "Selected objects";
        
        for (int i = 0; i < _uiSelections.Count; i++)
            Destroy(_uiSelections[i].gameObject);
        _uiSelections.Clear();
        
        for (int i = 0; i < _enviSpeakers.Count; i++)
        {
            UiSelectionsLabelItem speaker = Instantiate(UiSelectionPrefab, InputsHolder);
            _uiSelections.Add(speaker);
            speaker.Init(_enviSpeakers[i], this);
        }
    }

    /// <summary>
    /// The button is rebuilt on every navigation-cube build; listeners are cleared before the old
    /// one is destroyed, and the new one is made the first child so it sits above the cube rows in
    /// the grid.
    /// </summary>
    private void SetSelectAllButton()
    {
        if (_uiSelectAllButton != null)
        {
            _uiSelectAllButton.onClick.RemoveAllListeners();
            Destroy(_uiSelectAllButton.gameObject);
        }

        
        _uiSelectAllButton = Instantiate(UiSelectAllBtnPrefab, InputsHolder);
        _uiSelectAllButton.transform.SetAsFirstSibling();
        _uiSelectAllButton.onClick.AddListener(() => SelectDeselectAllNavcubes());
        _uiSelectAllButton.gameObject.SetActive(true);

    }

    private void InitNavcubes()
    {
        LabelText.text = "Navigation cubes";

        SetSelectAllButton();
        
        for (int i = 0; i < _uiNavcubes.Count; i++)
            Destroy(_uiNavcubes[i].gameObject);
        _uiNavcubes.Clear();

        // Cube rows are only built when exactly one environment object is selected.
        if (_enviSpeakers.Count == 1)
        {
            for (int i = 0; i < _enviSpeakers[0].Data.NavCubes.Count; i++)
            {
                NavCubeData navcube = _enviSpeakers[0].Data.NavCubes[i];

                // Rows index NavCubeSpeakers by the same index as the data list, so they are only
                // made when both lists have the same length; otherwise a warning is logged for
                // every cube and no row is made.
                if (_enviSpeakers[0].Data.NavCubes.Count == _enviSpeakers[0].NavCubeSpeakers.Count)
                {
                    UiNavcubeLabelItem uiNavcube = Instantiate(UiNavcubePrefab, InputsHolder);
                    _uiNavcubes.Add(uiNavcube);
                    uiNavcube.Init(_enviSpeakers[0], _enviSpeakers[0].NavCubeSpeakers[i], i);
                }
                else
                {
                    Debug.LogWarning("Navcube speakers needs to be initialized earlier. Low prio task");
                }
            }
        }
    }
    

    /// <summary>
    /// Acts as a toggle: if any cube is selected in the window, all are cleared, otherwise all are
    /// selected. Example: states [on, off] become [off, off]; [off, off] become [on, on]. The rows
    /// then redraw their toggles from the new flags.
    /// </summary>
    private void SelectDeselectAllNavcubes()
    {
        if (_enviSpeakers.Count > 0)
        {
            EnviSpeaker envi = _enviSpeakers[0];
            bool getActive = true;

            for (int i = 0; i < envi.NavCubeSpeakers.Count; i++)
            {
                NavcubeSpeaker speaker = envi.NavCubeSpeakers[i];
                if (speaker.IsSelectedInWindow)
                    getActive = false;
            }

            for (int i = 0; i < envi.NavCubeSpeakers.Count; i++)
            {
                NavcubeSpeaker speaker = envi.NavCubeSpeakers[i];
                if (getActive)
                    speaker.IsSelectedInWindow = true;
                else
                    speaker.IsSelectedInWindow = false;
            }
        }

        for (int i = 0; i < _uiNavcubes.Count; i++)
        {
            _uiNavcubes[i].RefreshToggle();
        }
    }
    
    /// <summary>
    /// Both label types currently use the same cell size.
    /// </summary>
    private void SetGridLayoutX()
    {
        switch (LabelType)
        {
            case PropertyLabelType.Selections:
                GridLayoutGroupInputsHolder.cellSize = new Vector2(260, 35);
                break;
            
            case PropertyLabelType.Navcube:
                GridLayoutGroupInputsHolder.cellSize = new Vector2(260, 35);
                break;
        }
    }
}
