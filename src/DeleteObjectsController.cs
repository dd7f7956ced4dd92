/*
 * Runs a delete mode in the editor: while it is on, each frame it raycasts from the mouse,
 * highlights the nearest non-template object that matches the current palette, and deletes it on a
 * left click outside the UI. Escape or a click over UI ends the mode, and every change of the mode
 * raises OnDeleteModeChangedState. Bulk deletion goes through a confirmation window, which is
 * refused when it would leave no scavenge spawner or no bastion box placed. The confirmation text
 * is stronger when one of the listed building ids is selected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DeleteObjectsController : MonoBehaviour
{
    public PaletteObjectType ObjectsType;
    public ObjectsEditorController ObjectsController;
	/// <summary>
	/// Building ids mapped to name keys; selecting one of these interactive buildings switches the
	/// confirmation text to the warning.
	/// </summary>
	private Dictionary<int, string> _unableToRemoveBuildings;
    public event Action<bool, PaletteObjectType> OnDeleteModeChangedState;

    /// <summary>
    /// The object currently highlighted for deletion; the hover code keeps it updated, and a left
    /// click deletes it.
    /// </summary>
    private ObjectSpeaker _lastOnMouseSpeakerToDelete;
    private ObjectSpeaker _speaker;
    private bool _isDeleteModeActive;
    private bool _foundSpeaker;
    private ObjectSelector _objectSelector
    {
        get { return EditorSTF.ObjectSelector; }
    }
    public bool IsDeleteModeActive
    {
        get { return _isDeleteModeActive; }
        // Raises the event on every assignment, even when the value doesn't change; the On and Off
        // methods check the current state first.
        private set
        {
            _isDeleteModeActive = value;
            if (OnDeleteModeChangedState != null)
            {                
                OnDeleteModeChangedState(value, ObjectsType);
            }
        }
    }

    public DeleteObjectsController()
    {
		_unableToRemoveBuildings = new Dictionary<int, string>();
		_unableToRemoveBuildings.Add(100, "TooltipDormitoryName");	//dormitory
		_unableToRemoveBuildings.Add(19, "BuildingStorehouseName");	//storehouse
		_unableToRemoveBuildings.Add(47, "GuiPigsty");	//pigsty
		_unableToRemoveBuildings.Add(49, "GuiHenhouse");	//henHouse
    }

    private void Update()
    {
        if (IsDeleteModeActive)
        {
            TryToHighlightOnMouseObject();

            // A left click over UI ends delete mode instead of deleting whatever lies under the
            // cursor.
            if (Input.GetMouseButtonDown(0))
            {
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    SetDeleteModeOff();
                }
                else
                {
                    TryToDeleteSpeaker();
                }
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                SetDeleteModeOff();
            }
        }
    }

    /// <summary>
    /// Counts the selected scavenge spawners and bastion boxes and checks whether one of the
    /// protected buildings is selected, then opens the confirmation window.
    /// </summary>
    public void DeleteSpeakersWithConfirmation(List<ObjectSpeaker> speakers)
    {
        int len = speakers.Count;

        int scavengePoints = 0;
        int bastionBoxes = 0;
		bool isDangerous = false;

        for (int i = 0; i < len; i++)
        {
            InteractiveSpeaker interactiveSpeaker = speakers[i] as InteractiveSpeaker;

            if (interactiveSpeaker != null)
            {
                InteractiveBaseData modelData = interactiveSpeaker.InteractiveBaseData;
                int id = modelData.Id;

				if (interactiveSpeaker.Type == SpeakerType.InteractiveBuilding && _unableToRemoveBuildings.ContainsKey(id))
				{
					isDangerous = true;
                }

                if (modelData is ScavengeSpawnerData)
                {
                    scavengePoints++;
                }
                else if (modelData is BastionBoxData)
                {
                    bastionBoxes++;
                }
            }
        }

        if (scavengePoints > 0)
        {
            List<InteractiveBaseData> _scavengeings = EditorSTF.ModData.InteractivesModule.PlacedSmallInteractivesData;
            int length = _scavengeings.Count;
            int count = 0;
            // The scan stops once it has counted limit + 1 = scavengePoints + 2 spawners, which is
            // enough to show that at least one would remain.
            int limit = scavengePoints + 1;

            for (int i = 0; i < length; i++)
            {
                if (_scavengeings[i] is ScavengeSpawnerData)
                {
                    count++;

                    if (count > limit)
                    {
                        break;
                    }
                }
            }

            // Refuses if no spawner would remain. Example: selecting 2 of 2 placed spawners gives
            // 2 - 2 = 0, so removal is refused; with 3 placed it gives 1 and goes ahead.
            if (count - scavengePoints < 1)
            {
                EditorSTF.MainController.ShowWindowYouCantRemoveIt();
                return;
            }
        }

        if (bastionBoxes > 0)
        {
            List<InteractiveBaseData> _bastionBoxes = EditorSTF.ModData.InteractivesModule.PlacedSmallInteractivesData;
            int length = _bastionBoxes.Count;
            int count = 0;
            int limit = bastionBoxes + 1;

            for (int i = 0; i < length; i++)
            {
                if (_bastionBoxes[i] is BastionBoxData)
                {
                    count++;

                    if (count > limit)
                    {
                        break;
                    }
                }
            }

            // Same check for bastion boxes: at least one has to remain after the deletion.
            if (count - bastionBoxes < 1)
            {
                EditorSTF.MainController.ShowWindowYouCantRemoveIt();
                return;
            }
        }

		if (isDangerous)
		{
			DeleteSpeakersAfterConfirmationWithText(speakers, "WARNING! This object is essential for the proper game run and removing it may cause critical errors. Are you sure you want to delete it?");
		}
		else
		{
			DeleteSpeakersAfterConfirmationWithText(speakers, "Are you sure you want to delete this? (It cannot be undone)");
		}
    }

    /// <summary>
    /// The speakers are deleted only through the callback, which runs after the user confirms in
    /// the window.
    /// </summary>
    private void DeleteSpeakersAfterConfirmationWithText(List<ObjectSpeaker> speakers, string textBeforeConfirmation)
    {
        StaticTagFinder.UiWindowDecision.Init(
            () =>
            {
                DeleteSpeakers(speakers);
            },
            textBeforeConfirmation);
    }

    public void DeleteSpeakers(List<ObjectSpeaker> speakers)
    {
        // Iterates from the end so that the remaining indices stay valid if Delete takes a speaker
        // out of this same list.
        for (int i = speakers.Count - 1; i >= 0; i--)
        {
            speakers[i].Delete();
        }
    }

    /// <summary>
    /// Takes the pile out of all three speaker collections and out of the mod data, then destroys
    /// its scene object and its editor button. The button has to be a UiPileEditorButton, or the
    /// cast throws.
    /// </summary>
    public void RemovePileSpeakerAndData(PileObjectSpeaker speaker)
    {
        ObjectsController.ObjectspeakersDict[SpeakerType.Pile].Remove(speaker);
        ObjectsController.InteractivesObjectSpeakersDict[SmallInteractivePaletteType.Piles].Remove(speaker);
        ObjectsController.GetAllObjectSpeakers().Remove(speaker);
        EditorSTF.ModData.RemovePileDataWithId(speaker.PileBaseData.Id);

        Destroy(speaker.PileObject.gameObject);
        var button = (UiPileEditorButton)speaker.Button;
        Destroy(button.gameObject);
    }

    private void TryToDeleteSpeaker()
    {
        if (_foundSpeaker)
        {
            _lastOnMouseSpeakerToDelete.Delete();
        }
    }


    /// <summary>
    /// Does nothing while a selection box is active. Hits are sorted nearest first, so the closest
    /// qualifying speaker wins.
    /// </summary>
    private void TryToHighlightOnMouseObject()
    {
        if (EditorSTF.SelectionBox.IsActive)
        {
            return;
        }

        Ray edRay = EditorSTF.Camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(edRay, 2000f);
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        _foundSpeaker = false;

        for (int i = 0; i < hits.Length; i++)
        {
            // If the collider itself has no speaker, TryGetComponent sets _speaker to null and the
            // parent chain is searched next.
            if (hits[i].collider.TryGetComponent(out _speaker))
            {
                if (!_speaker.IsTemplateObject)
                {
                    _foundSpeaker = true;
                }
            }
            else
            {
                _speaker = hits[i].collider.GetComponentInParent<ObjectSpeaker>();
                if (_speaker != null)
                {
                    if (!_speaker.IsTemplateObject)
                    {
                        _foundSpeaker = true;
                    }
                }
            }

            // A speaker outside the current palette is dropped, and the loop keeps searching
            // farther hits.
            if (_foundSpeaker)
            {
                if (_speaker.IsMatchingCurrentPalette())
                {
                    // Highlighting is reset only when the hovered speaker changes, not on every
                    // frame.
                    if (_speaker != _lastOnMouseSpeakerToDelete)
                    {
                        EditorSTF.ObjectSelector.SetAllSpeakersDefaultHighlight();
                        EditorSTF.ObjectSelector.HighlightOnCursorDelete(_speaker);
                        _lastOnMouseSpeakerToDelete = _speaker;
                    }
                    break;
                }
                _foundSpeaker = false;
            }
        }

        // With nothing under the cursor, the previous highlight is cleared so no object stays
        // marked.
        if (!_foundSpeaker)
        {            
            if (_lastOnMouseSpeakerToDelete != null)
            {
                _lastOnMouseSpeakerToDelete.SetDefaultHighlight();
                _lastOnMouseSpeakerToDelete = null;
            }
        }
    }

    public void SetDeleteModeOff()
    {        
        if (IsDeleteModeActive)
        {
            IsDeleteModeActive = false;
        }
    }

    /// <summary>
    /// Calling this while the mode is on turns it off. Turning it on switches off the first active
    /// waypoint mode in the else-if chain.
    /// </summary>
    public void SetDeleteModeOn(PaletteObjectType objectType)
    {        
        if (!IsDeleteModeActive)
        {
            ObjectsType = objectType;
            if (EditorSTF.WaypointsEditorController.IsAddWaypointsModeOn)
            {
                EditorSTF.WaypointsEditorController.IsAddWaypointsModeOn = false;
            }
            else if (EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn)
            {
                EditorSTF.WaypointsEditorController.IsWaypointMoveFromModeOn = false;
            }
            else if (EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn)
            {
                EditorSTF.WaypointsEditorController.IsWaypointMoveToModeOn = false;
            }
            else if (EditorSTF.WaypointsEditorController.IsAddSearchPointsModeOn)
            {
                EditorSTF.WaypointsEditorController.IsAddSearchPointsModeOn = false;
            }

            IsDeleteModeActive = true;
        }
        else
        {
            IsDeleteModeActive = false;
        }
    }
}
