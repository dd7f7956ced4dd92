/*
 * Keeps the editor's list of selected object speakers and recolours their outlines.
 * AddToSelectedSpeakers and RemoveFromSelectedSpeakers update the list and the transform gizmo,
 * then call the speaker's select or unselect hook. That hook's IsSelected setter calls back into
 * them, and the Contains checks stop the loop. OnSelectedObjectsChangedState is raised through
 * CallOnFinishSelectingOrDeselecting, and the handler added in Start recolours every speaker,
 * marking piles that share a lootpack id with a selected pile. Update turns right-click or Escape,
 * Space and Delete into cancel, centre-camera and delete actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

public class ObjectSelector : MonoBehaviour
{
    public ObjectsEditorController ObjectsEditorController;
    public EditorMoveBuildingController EditorMoveBuildingController;

    /// <summary>
    /// Outline colours; ObjectSpeaker reads them each time it repaints, so a change shows on the
    /// next repaint.
    /// </summary>
    public Color DefaultHighlightColor;
    public Color SelectedHighlightColor;
    public Color ConnectedHighlightColor;
    public Color BlockedHighlightColor;
    public Color PreDeletedHighlightColor;
    public Color PreSelectedHighlightColor;
    public Color PreRemovedHighlightColor;
    public Color PreAddedHighlightColor;
    public Color ReferencedObjectHighlightColor;

    /// <summary>
    /// Live selection list with no duplicates; the same list object is handed to event handlers and
    /// to DeleteSpeakersWithConfirmation.
    /// </summary>
    public List<ObjectSpeaker> SelectedSpeakers = new List<ObjectSpeaker>();

    public PaletteObjectType CurrentPalette
    {
        get { return EditorSTF.UiEditorManager.UiEditorObjectsPalette.CurrentPalette; }
    }

    /// <summary>
    /// Raised only by CallOnFinishSelectingOrDeselecting, with SelectedSpeakers itself rather than
    /// a copy.
    /// </summary>
    public event Action<List<ObjectSpeaker>> OnSelectedObjectsChangedState;

    void Start()
    {
        // Paired with the unsubscribe in OnDestroy so the handler does not outlive this component.
        OnSelectedObjectsChangedState += TryHighlightLootpackPiles;
    }

    void OnDestroy()
    {
        OnSelectedObjectsChangedState -= TryHighlightLootpackPiles;
    }

    /// <summary>
    /// Recolours every speaker after a selection change and reads SelectedSpeakers directly; when
    /// raised by CallOnFinishSelectingOrDeselecting the argument is that same list. Speakers
    /// outside the current palette lose their outline, associated piles get
    /// ReferencedObjectHighlightColor, and the rest get the default colour.
    /// </summary>
    private void TryHighlightLootpackPiles(List<ObjectSpeaker> selectedSpeakers)
    {
        List<ObjectSpeaker> allObjectSpeakers = ObjectsEditorController.GetAllObjectSpeakers();
        bool isPileSelected = IsAnyPileSelected();
        // With no pile selected the lootpack search is skipped and an empty list is used.
        List<ObjectSpeaker> lootpackAssociatedPiles = isPileSelected ? GetLootpackAssociatedPilesForSelectedSpeakers(SelectedSpeakers) : new List<ObjectSpeaker>();

        for (int i = 0; i < allObjectSpeakers.Count; i++)
        {
            if (allObjectSpeakers[i].IsMatchingCurrentPalette())
            {
                if (isPileSelected && lootpackAssociatedPiles.Contains(allObjectSpeakers[i]))
                {
                    allObjectSpeakers[i].SetHighlight(true, ReferencedObjectHighlightColor);
                }
                else
                {
                    allObjectSpeakers[i].SetDefaultHighlight();
                }
            }
            else
            {
                allObjectSpeakers[i].SetHighlight(false, DefaultHighlightColor);
            }
        }
    }

    void Update()
    {
        // Lets a right-click or Escape that cancels a special mode also block the Space action in
        // the same frame.
        bool specialModeCancelled = false;

        if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape))
        {
            if (SiegeEditorMainController.IsSpecialModeOn())
            {
                CancelActualSpecialMode();
                specialModeCancelled = true;
            }
        }

        // Ignored while an input field has focus, so typing a space does not move the camera; only
        // the first selected speaker is centred.
        if (!specialModeCancelled && Input.GetKeyDown(KeyCode.Space) && !EditorHotkeysController.IsInputFieldActive)
        {
            if (SelectedSpeakers.Count > 0)
            {
                SelectedSpeakers[0].CenterCamera();
            }
        }

        // Not guarded by specialModeCancelled, so Delete still acts in the frame a mode is
        // cancelled.
        if(Input.GetKeyDown(KeyCode.Delete) && !EditorHotkeysController.IsInputFieldActive)
        {
            if(SelectedSpeakers.Count > 0)
            {
                EditorSTF.DeleteObjectsController.DeleteSpeakersWithConfirmation(SelectedSpeakers);
            }
        }
    }

    /// <summary>
    /// Cancels only the first active mode in this order. The four waypoint modes are left by
    /// simulating a click on their properties-panel label, and delete mode is switched off
    /// directly. With no mode active nothing happens.
    /// </summary>
    public void CancelActualSpecialMode()
    {
        if (EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn)
        {
            EditorSTF.UiEditorManager.UiPropertiesPanel.InternalLabelClick(PropertyLabelType.MoveFrom);
        }
        else if (EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn)
        {
            EditorSTF.UiEditorManager.UiPropertiesPanel.InternalLabelClick(PropertyLabelType.MoveTo);
        }
        else if (EditorSTF.WaypointsEditorController.IsAssignedNPCModeOn)
        {
            EditorSTF.UiEditorManager.UiPropertiesPanel.InternalLabelClick(PropertyLabelType.AssignedNPC);
        }
        else if (EditorSTF.WaypointsEditorController.IsAssignedWaypointToNPCModeOn)
        {
            EditorSTF.UiEditorManager.UiPropertiesPanel.InternalLabelClick(PropertyLabelType.EnemyMoveTo);
        }
        else if (EditorSTF.DeleteObjectsController.IsDeleteModeActive)
        {
            EditorSTF.DeleteObjectsController.SetDeleteModeOff();
        }
    }

    /// <summary>
    /// Linear count over every speaker in the scene; AddToSelectedSpeakers uses it to raise the
    /// change event only when exactly one speaker is preselected.
    /// </summary>
    public int GetPreselectedSpeakersCount()
    {
        List<ObjectSpeaker> allObjectSpeakers = EditorSTF.MainController.ObjectsEditorController.GetAllObjectSpeakers();

        int result = 0;

        for (int i = 0; i < allObjectSpeakers.Count; i++)
        {
            if (allObjectSpeakers[i].preSelected)
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Counts down because the IsSelected setter usually removes the speaker through
    /// RemoveFromSelectedSpeakers, and going from the end keeps lower indices valid. In special
    /// selecting mode the setter leaves the list unchanged, so those speakers stay selected.
    /// </summary>
    public void UnselectAllSelectedSpeakers()
    {
        for (int i=SelectedSpeakers.Count-1;i>=0;i--)
        {
            SelectedSpeakers[i].IsSelected = false;
        }
    }

    /// <summary>
    /// Unlike the event handler, this also checks ShowSpeaker, so hidden speakers lose their
    /// outline even in the current palette.
    /// </summary>
    public void SetAllSpeakersDefaultHighlight()
    {
        List<ObjectSpeaker> allObjectSpeakers = ObjectsEditorController.GetAllObjectSpeakers();

        for (int i = 0; i < allObjectSpeakers.Count; i++)
        {
            if (allObjectSpeakers[i].IsMatchingCurrentPalette() && allObjectSpeakers[i].ShowSpeaker)
            {
                allObjectSpeakers[i].SetDefaultHighlight();
            }
            else
            {
                allObjectSpeakers[i].SetHighlight(false, DefaultHighlightColor);
            }
        }
    }

    private bool IsAnyPileSelected()
    {
        for(int i=0; i<SelectedSpeakers.Count;i++)
        {
            if(SelectedSpeakers[i].Type == SpeakerType.Pile)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Works in two passes. The first gathers the distinct lootpack ids, skipping -1, from the
    /// items of selected Pile speakers, each cast to PileObjectSpeaker. The second adds each pile
    /// from GetPileSpeakers that has an item in that id set, at most once thanks to the break.
    /// Example: a selected pile with ids {3, -1} and scene piles with {5, 3} and {-1} yield only
    /// the first of those, plus the selected pile itself if it is listed.
    /// </summary>
    private List<ObjectSpeaker> GetLootpackAssociatedPilesForSelectedSpeakers(List<ObjectSpeaker> selectedSpeakers)
    {
        List<ObjectSpeaker> result = new List<ObjectSpeaker>();
        List<PileObjectSpeaker> pileSpeakers = ObjectsEditorController.GetPileSpeakers();
        List<int> loodpackIds = new List<int>();

        for (int i = 0; i < selectedSpeakers.Count; i++)
        {
            if (selectedSpeakers[i].Type == SpeakerType.Pile)
            {
                PileObjectSpeaker pileSpeaker = selectedSpeakers[i] as PileObjectSpeaker;
                for (int j = 0; j < pileSpeaker.PileBaseData.Items.Count; j++)
                {
                    RandomValue itemData = pileSpeaker.PileBaseData.Items[j];
                    if (itemData.LootpackId != -1 && !loodpackIds.Contains(itemData.LootpackId))
                    {
                        loodpackIds.Add(itemData.LootpackId);
                    }
                }
            }
        }

        for (int i = 0; i < pileSpeakers.Count; i++)
        {
            PileObjectSpeaker pileSpeaker = pileSpeakers[i];
            for (int j = 0; j < pileSpeaker.PileBaseData.Items.Count; j++)
            {
                RandomValue itemData = pileSpeaker.PileBaseData.Items[j];

                if (itemData.LootpackId != -1 && loodpackIds.Contains(itemData.LootpackId))
                {
                    result.Add(pileSpeaker);
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Duplicates are ignored; the speaker also becomes SplatMapManager.TestGameobject, and
    /// template objects are kept off the transform gizmo.
    /// </summary>
    public void AddToSelectedSpeakers(ObjectSpeaker speaker, bool openWindow = true)
    {
        if (!SelectedSpeakers.Contains(speaker))
        {
            StaticTagFinder.SplatMapManager.TestGameobject = speaker.gameObject;
            // Adding before OnObjectSelected means the nested AddToSelectedSpeakers reached
            // through the IsSelected setter finds the speaker already listed and returns.
            SelectedSpeakers.Add(speaker);
            speaker.OnObjectSelected();
            if(!speaker.IsTemplateObject)
            {
                EditorSTF.TransformGizmo.AddObjectSpeaker(speaker);
            }

            // With none or several speakers preselected no event fires here; raising it is left to
            // the public CallOnFinishSelectingOrDeselecting.
            if (GetPreselectedSpeakersCount() == 1)
            {
                CallOnFinishSelectingOrDeselecting();
            }
        }
    }

    public void CallOnFinishSelectingOrDeselecting()
    {
        // The delegate is null while nothing is subscribed.
        if(OnSelectedObjectsChangedState != null)
        {
            OnSelectedObjectsChangedState(SelectedSpeakers);
        }
    }

    /// <summary>
    /// Removing first lets the nested call made by OnObjectUnselected through the IsSelected setter
    /// find nothing to remove. The change event fires only when the selection becomes empty.
    /// </summary>
    public void RemoveFromSelectedSpeakers(ObjectSpeaker speaker)
    {
        if (SelectedSpeakers.Contains(speaker))
        {
            SelectedSpeakers.Remove(speaker);
            EditorSTF.TransformGizmo.RemoveObjectSpeaker(speaker);
            speaker.OnObjectUnselected();
            if (SelectedSpeakers.Count == 0)
            {
                CallOnFinishSelectingOrDeselecting();
            }
        }
    }

    public void HighlightOnCursorDelete(ObjectSpeaker speaker)
    {
        speaker.SetHighlight(true, PreDeletedHighlightColor);
    }

    /// <summary>
    /// Maps a speaker type to the palette that shows it; unlisted types give None.
    /// IsMatchingCurrentPalette combines the result with the current palette bitwise.
    /// </summary>
    public PaletteObjectType GetPaletteType(SpeakerType speakerType)
    {
        switch (speakerType)
        {
            case SpeakerType.Character:
            case SpeakerType.NPC:
                return PaletteObjectType.Characters;
            case SpeakerType.Waypoint:
            case SpeakerType.Enemy:
            case SpeakerType.SearchPoint:
                return PaletteObjectType.Enemies;
            case SpeakerType.Pile:
            case SpeakerType.Vegetable:
                return PaletteObjectType.Piles;
            case SpeakerType.TextEvent:
                return PaletteObjectType.TextEvents;
            case SpeakerType.Building:
            case SpeakerType.InteractiveBuilding:
                return PaletteObjectType.CastleObjects;
            case SpeakerType.SmallInteractive:
                return PaletteObjectType.ScavengeObjects;
            default:
                return PaletteObjectType.None;
        }
    }

    /// <summary>
    /// Builds a new list on each call. It is not an exact inverse of GetPaletteType: Building maps
    /// to CastleObjects there but is missing here, so CastleObjects lists only InteractiveBuilding.
    /// </summary>
    public List<SpeakerType> GetSpeakerTypesForPalette(PaletteObjectType palleteType)
    {
        switch (palleteType)
        {
            case PaletteObjectType.Enemies:
                return new List<SpeakerType>() { SpeakerType.Enemy, SpeakerType.SearchPoint, SpeakerType.Waypoint };
            case PaletteObjectType.Characters:
                return new List<SpeakerType>() { SpeakerType.Character, SpeakerType.NPC };
            case PaletteObjectType.TextEvents:
                return new List<SpeakerType>() { SpeakerType.TextEvent };
            case PaletteObjectType.Piles:
                return new List<SpeakerType>() { SpeakerType.Pile, SpeakerType.Vegetable };
            case PaletteObjectType.CastleObjects:
                return new List<SpeakerType>() { SpeakerType.InteractiveBuilding };
            case PaletteObjectType.ScavengeObjects:
                return new List<SpeakerType>() { SpeakerType.SmallInteractive };
            default:
                return new List<SpeakerType>();
        }
    }
}
