/*
 * Builds one collapsible section of the editor's hierarchy list. It shows a header and one
 * clickable row per visible speaker of a given SpeakerType or, when InteractivePaletteType is not
 * None, of a given palette category. Init stores the list and type keys, then rebuilds the header,
 * tooltip and rows, then applies the hidden state. The hidden state is kept on the properties
 * panel, keyed by the SpeakerType/InteractivePaletteType pair, not in this object. Later speaker
 * changes arrive through OnSpeakerAdded, OnSpeakerRemoved and RefreshLabelWithSpeaker, which keep
 * _uiSelections in step with the spawned row objects.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiHierarchyLabel : UiPropertyLabel
{
    /// <summary>
    /// Every speaker passed to Init, including ones that get no row because they are templates or
    /// not shown.
    /// </summary>
    public List<ObjectSpeaker> _speakers = new List<ObjectSpeaker>();
    /// <summary>
    /// Row components that were actually spawned, in creation order. Each entry owns a GameObject
    /// under InputsHolder, so entries must be destroyed whenever they are removed from this list.
    /// </summary>
    private List<UiHierarchyLabelItem> _uiSelections = new List<UiHierarchyLabelItem>();

    private UiTextTooltip uiHeaderTextTooltip_;
    public UiHierarchyLabelItem UiHierarchyLabelItemPrefab;
    public UiPileHierarchyLabelItem UiPileHierarchyLabelItemPrefab;
    public SpeakerType SpeakerType;
    public SmallInteractivePaletteType InteractivePaletteType = SmallInteractivePaletteType.None;

    public List<UiHierarchyLabelItem> UiSelections
    {
        get
        {
            return _uiSelections;
        }
    }

    /// <summary>
    /// Creates the tooltip component on the header text object on first access and caches it.
    /// Labels whose type has no tooltip text never touch this, so they never get the component.
    /// </summary>
    protected UiTextTooltip HeaderTextTooltip
    {
        get
        {
            if (uiHeaderTextTooltip_ == null)
            {
                uiHeaderTextTooltip_ = LabelText.gameObject.AddComponent<UiTextTooltip>();
            }
            return uiHeaderTextTooltip_;
        }
    }

    /// <summary>
    /// Read from the properties panel each time rather than cached, so rebuilding this label or
    /// toggling elsewhere always sees the current stored state for this type pair.
    /// </summary>
    private bool _isLabelHidden
    {
        get { return EditorSTF.UiEditorManager.UiPropertiesPanel.GetHiddenLabelState(SpeakerType, InteractivePaletteType); }
    }

    /// <summary>
    /// The two type fields must be set before InitHierarchy, because the header name, tooltip text
    /// and hidden-state lookup are all chosen from them.
    /// </summary>
    public void Init(List<ObjectSpeaker> speakers,SpeakerType speakerType, SmallInteractivePaletteType smallInteractivePaletteType = SmallInteractivePaletteType.None)
    {                        
        SpeakerType = speakerType;
        InteractivePaletteType = smallInteractivePaletteType;
        _speakers = speakers;
        SetGridLayoutX();
        InitHierarchy();
        UpdateLabelHiddenState();
    }    

    /// <summary>
    /// Re-applies the selected or unselected look on every row, for use after the selection changes
    /// somewhere else.
    /// </summary>
    public void SetSpriteStateBasedOnSelection()
    {
        for (int i = 0; i < _uiSelections.Count; i++)
        {
            _uiSelections[i].SetSpriteStateBasedOnSelection();
        }
    }

    /// <summary>
    /// Flips the stored state for this type pair first, then re-reads it. The rows' visibility
    /// always follows what the panel holds.
    /// </summary>
    public void HideOrShowLabelClick()
    {
        EditorSTF.UiEditorManager.UiPropertiesPanel.UpdateHiddenLabelState(!_isLabelHidden, SpeakerType, InteractivePaletteType);
        UpdateLabelHiddenState();
    }

    /// <summary>
    /// Only the rows container is toggled, so the header stays visible and clickable while the
    /// section is collapsed.
    /// </summary>
    public void UpdateLabelHiddenState()
    {
        InputsHolder.gameObject.SetActive(!_isLabelHidden);
    }

    private void DestroyUiSelections()
    {
        for (int i = 0; i < _uiSelections.Count; i++)
        {
            Destroy(_uiSelections[i].gameObject);
        }
        _uiSelections.Clear();
    }

    /// <summary>
    /// The palette type takes priority: any value other than None picks from the second switch even
    /// if SpeakerType has its own name. For example, SpeakerType.SmallInteractive with palette
    /// Corpse gives "Corpses", not "Interactives". Unlisted values in either switch fall back to
    /// the proper-cased SpeakerType name.
    /// </summary>
    string GetLabelHeaderName()
    {
        if(InteractivePaletteType == SmallInteractivePaletteType.None)
        {
            switch(SpeakerType)
            {
                case SpeakerType.Enemy:
                    return "Enemies";
                case SpeakerType.Waypoint:
                    return "Waypoints";
                case SpeakerType.SearchPoint:
                    return "Search points";
                case SpeakerType.TextEvent:
                    return "Text events";
                case SpeakerType.Pile:
                    return "Piles";
                case SpeakerType.Vegetable:
                    return "Vegetables";
                case SpeakerType.Building:
                    return "Buildings";
                case SpeakerType.SmallInteractive:
                    return "Interactives";
                case SpeakerType.Character:
                    return "Characters";
                case SpeakerType.NPC:
                    return "NPCs";
                default:
                    return SpeakerType.ToString().ToProperCase();
            }
        }
        else
        {
            switch (InteractivePaletteType)
            {
                case SmallInteractivePaletteType.TextEvents:
                    return "Text event buttons";
                case SmallInteractivePaletteType.TextEventTriggers:
                    return "Text event triggers";
                case SmallInteractivePaletteType.Piles:
                    return "Piles";
                case SmallInteractivePaletteType.Vegetables:
                    return "Vegetables";
                case SmallInteractivePaletteType.Bastion:
                    return "Bastion";
                case SmallInteractivePaletteType.CastleHide:
                    return "Castle Hideouts";
                case SmallInteractivePaletteType.Buildings:
                    return "Buildings";
                case SmallInteractivePaletteType.Map:
                    return "Map";
                case SmallInteractivePaletteType.ItemChange:
                    return "ItemChange";
                case SmallInteractivePaletteType.Hideouts:
                    return "Hideouts";
                case SmallInteractivePaletteType.Obstacles:
                    return "Obstacles";
                case SmallInteractivePaletteType.Corpse:
                    return "Corpses";
                case SmallInteractivePaletteType.CrowSpawner:
                    return "Crow Spawners";
                default:
                    return SpeakerType.ToString().ToProperCase();
            }
        }                              
    }

    /// <summary>
    /// Same precedence as GetLabelHeaderName. Types with no entry give an empty string, which
    /// InitHeaderTooltip treats as "no tooltip".
    /// </summary>
    string GetTooltipText()
    {
        if (InteractivePaletteType == SmallInteractivePaletteType.None)
        {
            switch (SpeakerType)
            {
                case SpeakerType.Enemy:
                    return "All the enemies patrolling the city in your scenario, spawn depends on alert level";
                case SpeakerType.SearchPoint:
                    return "Points in the city, where patroll will look for you when get alerted";
                case SpeakerType.Waypoint:
                    return "Pathways used by patrolling enemies";
                case SpeakerType.Character:
                    return "Playable characters, will appear in the castle if meet the requirements placed at trigger";
                case SpeakerType.NPC:
                    return "Story characters, will spawn if meet the requirements placed at trigger";
                default:
                    return string.Empty;
            }
        }
        else
        {
            switch (InteractivePaletteType)
            {
                case SmallInteractivePaletteType.TextEvents:
                    return "Text stories starting after clicking the button";
                case SmallInteractivePaletteType.TextEventTriggers:
                    return "Text stories starting after entering the trigger";
                case SmallInteractivePaletteType.Piles:
                    return "Rubbles, barrels and treasures";
                case SmallInteractivePaletteType.Vegetables:
                    return "Fresh vegetables to pick up from the ground";
                case SmallInteractivePaletteType.Bastion:
                    return "Place where characters will be sending items to the Bastion";
                case SmallInteractivePaletteType.CastleHide:
                    return "Places where characters can hide while enemy is firing";
                case SmallInteractivePaletteType.Buildings:
                    return "Buildings in the castle (not builded by the player)";
                case SmallInteractivePaletteType.Map:
                    return "Points to be moved during scavenge – spawn points or destination points";
                case SmallInteractivePaletteType.ItemChange:
                    return "Objects allowing to exchange items for something another";
                case SmallInteractivePaletteType.Hideouts:
                    return "Places to hide from patrolling enemy";
                case SmallInteractivePaletteType.Obstacles:
                    return "Objects blocking the way – like doors, stones requiring shovels";
                case SmallInteractivePaletteType.Corpse:
                    return "Objects that can make character sick, can be removed by the torch";
                case SmallInteractivePaletteType.CrowSpawner:
                    return "Additional flying visuals";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Existing rows are destroyed before the loop, so calling Init again rebuilds the section
    /// instead of appending duplicate rows.
    /// </summary>
    void InitHierarchy()
    {        
        LabelText.text = GetLabelHeaderName();
        InitHeaderTooltip();
        DestroyUiSelections();
        for (int i = 0; i < _speakers.Count; i++)
        {
            ObjectSpeaker speaker = _speakers[i];
            OnSpeakerAdded(speaker);
        }
    }

    /// <summary>
    /// The header's literal text is placed in the tag field with the tag flag cleared. With empty
    /// text nothing is set, so a tooltip left from an earlier Init of this label keeps its old
    /// text.
    /// </summary>
    private void InitHeaderTooltip()
    {
        string tooltipText = GetTooltipText();
        if (!string.IsNullOrEmpty(tooltipText))
        {
            // The flag is cleared before the text is assigned, so the component holds the text
            // with the tag flag off.
            HeaderTextTooltip.IsTooltipTranslationTag = false;
            HeaderTextTooltip.TooltipTranslationTag = tooltipText;
        }
    }

    /// <summary>
    /// Template objects and speakers with ShowSpeaker false get no row. Pile speakers use the pile
    /// prefab, which can sit in the same list because it is typed as a UiHierarchyLabelItem.
    /// </summary>
    public void OnSpeakerAdded(ObjectSpeaker speaker)
    {
        if (!speaker.IsTemplateObject && speaker.ShowSpeaker)
        {
            if (speaker.Type == SpeakerType.Pile)
            {
                UiPileHierarchyLabelItem uiPile = Instantiate(UiPileHierarchyLabelItemPrefab, InputsHolder);
                // The row is added to the list before its Init runs, so the row already counts in
                // _uiSelections when it initializes.
                _uiSelections.Add(uiPile);
                uiPile.Init(speaker, this);
            }
            else
            {
                UiHierarchyLabelItem uiLabelItem = Instantiate(UiHierarchyLabelItemPrefab, InputsHolder);
                _uiSelections.Add(uiLabelItem);
                uiLabelItem.Init(speaker, this);
            }
        }
    }

    /// <summary>
    /// Removes only the first row whose speaker matches. The break also stops the loop right after
    /// RemoveAt shifts the later entries down. A speaker that never got a row matches nothing, so
    /// the call has no effect.
    /// </summary>
    public void OnSpeakerRemoved(ObjectSpeaker speaker)
    {
        for (int i = 0; i < _uiSelections.Count; i++)
        {
            UiHierarchyLabelItem item = _uiSelections[i];
            ObjectSpeaker uiSpeaker = item.GetSpeaker();
            if (uiSpeaker == speaker)
            {
                Destroy(item.gameObject);
                _uiSelections.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Unlike removal, this checks every row and refreshes each one bound to the speaker.
    /// </summary>
    public void RefreshLabelWithSpeaker(ObjectSpeaker speaker)
    {
        for (int i = 0; i < _uiSelections.Count; i++)
        {
            UiHierarchyLabelItem item = _uiSelections[i];
            if (item.GetSpeaker() == speaker)
            {
                item.Refresh();
            }
        }
    }

    /// <summary>
    /// Fixed cell size of 305 by 48 for each row, whatever the type.
    /// </summary>
    private void SetGridLayoutX()
    {                
        GridLayoutGroupInputsHolder.cellSize = new Vector2(305f, 48f);
    }
}
