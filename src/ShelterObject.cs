/*
 * Lets several characters shelter at one spot at the same time, each running an endless Work with
 * no progress bar until it is broken. _interactingCharacters tracks who is inside, and
 * _interacting stays true while that list has anyone.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

#region Elvivia.Windows

using Elvivia.Windows;

#endregion

public class ShelterObject : InteractiveObjectBase
{
    public Transform Workplace;
    public List<CharacterAction> _interactingCharacters = new List<CharacterAction>();

    #region IWork implementation

    public WorkType WorkType
    {
        get { return WorkType.Sheltering; }
    }

    private void Start()
    {
        if (StaticTagFinder.CharactersManager.IsInitialized)
        {
            RegisterToVisibilityManager();
        }
        else
        {
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
        }
    }

    /// <summary>
    /// Removes one sheltering character; the spot is marked free only after the last one leaves.
    /// </summary>
    public override void BreakWork(CharacterAction characterAction)
    {
        _interactingCharacters.Remove(characterAction);

        if (_interactingCharacters.Count == 0)
        {
            _interacting = false;
        }
    }

    /// <summary>
    /// Breaks each sheltering character's work, walking from the end so that removals from the list
    /// during the loop do not skip anyone.
    /// </summary>
    public override void BreakWork()
    {
        for (int i = _interactingCharacters.Count - 1; i >= 0; --i)
        {
            _interactingCharacters[i].BreakWork();
        }
    }

    public override bool SendSelectedCharacterToWork()
    {
        return StaticTagFinder.UnitsManager.SelectedCharacterAction.GoToWork(Transform, this);
    }

    /// <summary>
    /// The Contains check keeps a repeated call from adding the same character twice; the method
    /// always returns true because _interacting was just set.
    /// </summary>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if(!_interactingCharacters.Contains(characterAction))
        {
            _interactingCharacters.Add(characterAction);
        }

        TryStopButtonGlow();
        _interacting = true;
        characterAction.Character.CallOnCharacterStateChanged();

        characterAction.StartWork(new Work(_workType, Progress, 0, 0, CharacterInterruptableActivityType.DefaultInteraction,
            infinityWork: true,
            showBar: false,
            showCounter: false,
            interruptable: false,
            showProgress: false,
            forceBlockMovement: true,
            characterEmotionActivityType: CharacterEmotionActivityType.NONE,
            speedMultiplier: 1f,
            enableSpeedUp: InteractiveData != null ? InteractiveData.EnableAcceleration : false
            ), CharacterStateType.Interruptable);
        return _interacting;
    }

    #endregion
}
