/*
 * Groups a building's sleeping spots and picks one for a character: through the interaction button
 * for the selected character, and through GetFreeSleepSpot for night placement. It does no work
 * itself; StartInteraction only reports _interacting. Outside the editor, Start registers a
 * very-high-priority night action that resets NightBedTakenNumber to 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class SleepingManager : InteractiveObjectBase
{
    public int NightBedTakenNumber;
    public List<SleepingObject> SleepingSpots = new List<SleepingObject>();
    private DormitoryObject _dormitoryObject;

    void Start()
    {
        if (SiegeEditorMainController.IsEditor) return;

        CoreLoop.Instance.RegisterNightAction(SafeActionPiorities.VeryHigh, () => { NightBedTakenNumber = 0; });
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        return _interacting;
    }

    public void AddBed(SleepingObject bed)
    {
        SleepingSpots.Add(bed);
        StaticTagFinder.TodoManager.OnBedsCountChanged();
    }

    /// <summary>
    /// Sends the character first and then refreshes the dormitory buttons, taking the panel from
    /// the dormitory if none is stored yet; the send result is returned either way.
    /// </summary>
    public override bool SendSelectedCharacterToWork()
    {
        bool result = TrySendToSleep();
        if (_dormitoryObject != null)
        {
            if (_uiInteractionPanel == null)
            {
                _uiInteractionPanel = _dormitoryObject.GetUiInteractionPanel();
            }
            _uiInteractionPanel.RefreshDormitoryButtons(_dormitoryObject);
        }
        return result;
    }

    public void SetDormitoryRef(DormitoryObject dormitoryObject)
    {
        _dormitoryObject = dormitoryObject;
    }

    private bool TrySendToSleep()
    {
        SleepingObject bed = FindFreeSleepPlaceForSelectedCharacter();

        if (bed == null)
        {
            return false;
        }
        return bed.SendSelectedCharacterToWork();
    }

    /// <summary>
    /// Returns the first spot that nobody is sleeping in and that is not the target of another
    /// playable character. The selected character's own target does not block a spot, so picking
    /// the same bed again works. Returns null when every spot is blocked.
    /// </summary>
    private SleepingObject FindFreeSleepPlaceForSelectedCharacter()
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        Character selectedCharacter = StaticTagFinder.UnitsManager.SelectedCharacter;

        for (int i = 0; i < SleepingSpots.Count; i++)
        {
            bool isTakenByOtherCharacter = false;
            for (int j = 0; j < characters.Count; j++)
            {
                var character = characters[j];

                if (character.Action.TargetInteractive == SleepingSpots[i] && character.Id != selectedCharacter.Id)
                {
                    isTakenByOtherCharacter = true;
                }
            }

            if (SleepingSpots[i].Interacting == false && isTakenByOtherCharacter == false)
            {
                return SleepingSpots[i];
            }
        }
        return null;
    }

    public SleepingObject GetFreeSleepSpot()
    {
        for (int i = 0; i < SleepingSpots.Count; i++)
        {
            SleepingObject spot = SleepingSpots[i];

            if (!spot.TakenInNightAction) return spot;
        }

        Debug.LogWarning("Can't find place for sleep at night.");
        // With every spot flagged, falls back to the first spot, so several sleepers can share it; an
        // empty list throws here.
        return SleepingSpots[0];
    }
}
