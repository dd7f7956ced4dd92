/*
 * Lets a character take a building apart. Interacting either opens the dismantle window or resumes
 * paused work. The work runs as a timed job, and its progress is mirrored into Progress through
 * the character's progress bar. Finishing adds the component's return items to the current mode's
 * inventory and destroys the building. Breaking mid-way leaves the job paused, with a progress bar
 * whose button discards the progress. InitData has to run before any interaction, because it sets
 * the component data, work points and progress bar that every other method relies on.
 */
using UnityEngine;

public class DismantleObject : InteractiveObjectBase {
    /// <summary>
    /// Progress is scaled by the real-time duration when work starts, so it acts as the completed
    /// share. For example, 0.25 with 8 real minutes passes 2 as the starting amount.
    /// </summary>
    private float _progress;
    /// <summary>
    /// Stops the handler from being added twice to one character's progress bar, and stops an
    /// unsubscribe when nothing was added.
    /// </summary>
    private bool _progressBarSubscribed;
    private bool _isDismantling;
    private UiBuildingProgressBar _uiProgressBar;

    public override BuildingComponentDataBase ComponentData => DismantleComponentData;

    public override float Progress {
        get => _progress;
        set => _progress = value;
    }

    public DismantleComponentData DismantleComponentData {
        get;
        private set;
    }

    public bool WorkPaused {
        get;
        private set;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if (_uiProgressBar != null) {
            Destroy(_uiProgressBar.gameObject);
            _uiProgressBar = null;
        }

        if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
    }

    /// <summary>
    /// charAction is null when resuming from StartInteraction, which has already stored the
    /// character action. The later _characterAction calls need it set either way.
    /// </summary>
    public void StartDismantling(CharacterAction charAction = null) {
        if (charAction != null) {
            _characterAction = charAction;
            _characterAction.IsInteractingWithObject = true;
            _characterAction.TargetInteractive = this;
        }

        _interacting = true;
        TryStopButtonGlow();
        _uiInteractionPanel.TryCollapseButtons();

        var realTimeMinutes = Castle.GameMinutesToRealTime(DismantleComponentData.DismantleTime);
        _isDismantling = true;
        // This must come after _characterAction is set, since the handler is attached to that
        // character's progress bar.
        TrySubscribeProgressBar();

        var interactionsMultiplier = _characterAction.Character.CharacterPerksModifier.InteractionsMultiplier;

        _characterAction
            .StartWork(new Work(WorkType, Progress * realTimeMinutes, realTimeMinutes, 1,
                CharacterInterruptableActivityType.DefaultInteraction, false, true, false, true, true, false,
                CharacterEmotionActivityType.NONE, interactionsMultiplier,
                InteractiveData != null && InteractiveData.EnableAcceleration));

        // Interaction buttons stay hidden while the work runs; BreakWork shows them again.
        SetInteractionVisibilityState(false);
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0) {
        if (!_interacting) {
            _characterAction = characterAction;

            // A paused dismantle restarts immediately from the stored Progress without reopening
            // the window.
            if (WorkPaused) {
                SetWorkPaused(false);
                StartDismantling();
            }
            else {
                var dismantleWindow = StaticTagFinder.WindowsManager.UiWindowDismantle;
                dismantleWindow.OpenWindow(characterAction.Character);
                dismantleWindow.Init(this);
            }

            return true;
        }

        return false;
    }

    public void InitData(DismantleComponentData data, Building building) {
        _workType = WorkType.Demolishing;
        Building = building;
        DismantleComponentData = data;
        _buildingData = StaticTagFinder.IODatabase.GetBuildingData(building.BuildingId);
        _transform = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;

        // When characters are not initialized yet, registration with the visibility manager is
        // deferred to their initialization event.
        if (StaticTagFinder.CharactersManager.IsInitialized)
            RegisterToVisibilityManager();
        else
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;

        // The bar is created only once. Its button discards paused progress, and it starts hidden
        // until SetWorkPaused(true) shows it.
        if (_uiProgressBar == null) {
            _uiProgressBar = Instantiate(UiManager.Instance.UiBuildingProgressBar, UiManager.Instance.PileObjectsUIHolder);
            _uiProgressBar.AttachToInteractiveObject(GetButtonPlaceAndSetIfNeeded);
            _uiProgressBar.SetButtonAction(BreakPausedDismantling);
            _uiProgressBar.SetProgressBarActive(false);
            _uiProgressBar.SetCounterActive(false);
            _uiProgressBar.SetProgressBarText("GuiInterruptedWork");
        }
    }

    /// <summary>
    /// Progress goes back to zero, any running work is broken, and SetWorkPaused(false) hides the
    /// bar and restores the normal button.
    /// </summary>
    public void BreakPausedDismantling() {
        Progress = 0f;
        if (_characterAction != null) _characterAction.BreakWork();
        SetWorkPaused(false);
    }

    protected override void MadeOnInteractionVisibilityStateChange() {
        base.MadeOnInteractionVisibilityStateChange();
        if (_uiInteractionPanel != null) _uiInteractionPanel.OnActivityStateChange(_isVisible);
    }

    /// <summary>
    /// Only the character doing the work can break it. The unsubscribe must run before
    /// _characterAction is cleared, because it reads that character's progress bar. An interrupted
    /// dismantle becomes paused and keeps its Progress.
    /// </summary>
    public override void BreakWork(CharacterAction characterAction) {
        if (_characterAction == characterAction) {
            TryUnsubscribeProgressBar();

            if (_isDismantling) {
                if (!WorkPaused) SetWorkPaused(true);
                _isDismantling = false;
            }

            SetInteractionVisibilityState(true);
            _interacting = false;
            _characterAction.TargetInteractive = null;
            _characterAction = null;
        }
    }

    /// <summary>
    /// The returned items are added before the building is unregistered and destroyed. The
    /// unsubscribe runs while _characterAction is still set.
    /// </summary>
    public override void FinishWork(CharacterAction characterAction) {
        var inventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        inventory.AddItems(DismantleComponentData.ItemsToReturn);

        TryUnsubscribeProgressBar();
        SetWorkPaused(false);
        _isDismantling = false;
        _characterAction.BreakWork();

        StaticTagFinder.InteractiveObjectManager.UnregisterBuilding(Building);
        Building.DestroyObject();
    }

    /// <summary>
    /// Pausing turns the front button into a resume action that sends the selected character to
    /// work, and shows the bar at the current Progress. Unpausing restores the button's normal
    /// behaviour and hides the bar.
    /// </summary>
    private void SetWorkPaused(bool state) {
        WorkPaused = state;
        var frontButton = _uiInteractionPanel.GetFrontButton();

        if (WorkPaused) {
            var iconPaths = new InteractiveButtonIconPaths {
                BackgroundPath = DismantleComponentData.BackgroundDefaultPath,
                IconDefaultPath = DismantleComponentData.IconDefaultPath,
                IconHighlightedPath = DismantleComponentData.IconHighlightedPath,
                IconPressedPath = DismantleComponentData.IconPressedPath
            };
            _uiInteractionPanel.SetResumeDismantlingInteraction(iconPaths);
            frontButton.OverrideButtonAction(() => SendSelectedCharacterToWork());
            _uiProgressBar.SetProgress(Progress);
        }
        else {
            _uiInteractionPanel.StopResumeWorkInteraction();
            frontButton.ReInitialize();
        }

        _uiProgressBar.SetProgressBarActive(state);
    }

    public override void OnBuildingDestroyed() {
        if (WorkPaused) BreakPausedDismantling();
    }

    public override void OnBuildingRepaired() {
        if (_uiProgressBar != null) _uiProgressBar.AttachToInteractiveObject(GetButtonPlaceAndSetIfNeeded);
    }

    private void TrySubscribeProgressBar() {
        if (!_progressBarSubscribed) {
            _characterAction.ProgressBar.OnProgressChanged += SetDismantleProgress;
            _progressBarSubscribed = true;
        }
    }

    private void TryUnsubscribeProgressBar() {
        if (_progressBarSubscribed) {
            _characterAction.ProgressBar.OnProgressChanged -= SetDismantleProgress;
            _progressBarSubscribed = false;
        }
    }

    private void SetDismantleProgress(float progress) => Progress = progress;

    /// <summary>
    /// SetWorkPaused(true) is called only for a paused row because it changes the UI. WorkPaused is
    /// then assigned directly, so an unpaused row leaves the UI as it is.
    /// </summary>
    public void RestoreValues(DismantleObjectSaveGameRow row) {
        Progress = row.Progress;
        if (row.WorkPaused) SetWorkPaused(true);
        WorkPaused = row.WorkPaused;
    }
}
