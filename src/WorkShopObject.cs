/*
 * Runs a workshop inside a building. InitData takes the work points and button place from the
 * building model and registers with the interactive object manager; OnDestroy unregisters it,
 * guarding against missing managers. Start sets the work type and registers for visibility,
 * waiting for characters if they are not ready. A character's interaction opens the workstation
 * window instead of a timed work, and BreakWork by the same action makes the button visible again.
 */
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.EventSystems;

public class WorkShopObject : InteractiveObjectBase
{
    private WorkshopComponentData _workshopComponentData;

    public override BuildingComponentDataBase ComponentData
    {
        get { return _workshopComponentData; }
    }

    private UiWindowWorkstation _uiWindow { get { return StaticTagFinder.WindowsManager.UiWindowWorkstation; } }

    private void Start()
    {
        _workType = WorkType.Building;

        if (StaticTagFinder.CharactersManager.IsInitialized)
            RegisterToVisibilityManager();
        else
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
    }

    private void OnDestroy()
    {
        if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        if (StaticTagFinder.InteractiveObjectManager != null)
            StaticTagFinder.InteractiveObjectManager.UnregisterWorkshopObject(this);
    }

    public override void BreakWork(CharacterAction characterAction)
    {
        if (_characterAction == characterAction)
        {
            _interacting = false;
            SetInteractionVisibilityState(true);
            _characterAction = null;
        }
    }

    public void InitData(WorkshopComponentData workshopComponentData, Building building)
    {
        Building = building;
        _workshopComponentData = workshopComponentData;

        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;
        ButtonPlace = building.BuildingModel.ButtonPlace;
        // The simple work point doubles as this object's transform, which
        // SendSelectedCharacterToWork walks to.
        _transform = building.BuildingModel.GetSimpleWorkpoint;

        StaticTagFinder.InteractiveObjectManager.RegisterWorkshopObject(this);
    }
    
    #region InteractiveObject Implementation

    //wywoływane gdy zostanie odpalona interakcja na poziomie ui
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        // Only one character at a time; a second call while interacting returns false.
        if (!_interacting)
        {
            TryStopButtonGlow();
            
            _uiInteractionPanel.TryCollapseButtons();
            _characterAction = characterAction;
            _uiWindow.Init(this, _workshopComponentData, _uiInteractionPanel);
            _uiWindow.OpenWindow(_characterAction.Character);
            _uiInteractionPanel.StopButtonGlow();
            SetInteractionVisibilityState(false);
            _interacting = true;
            
            // Plays the default interaction animation as an interruptible state, then notifies
            // listeners that the character's state changed.
            _characterAction.MecanimController.SetActivityStateWithActionType(
                CharacterInterruptableActivityType.DefaultInteraction, CharacterStateType.Interruptable);
            _characterAction.Character.CallOnCharacterStateChanged();
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sends the selected character to this object's transform and returns whatever GoToWork
    /// reports.
    /// </summary>
    public override bool SendSelectedCharacterToWork()
    {
        return StaticTagFinder.UnitsManager.SelectedCharacterAction.GoToWork(Transform, this);
    }
    #endregion
}
