/*
 * Handles a pile of vegetables that a character gathers in a timed work and then loots from a
 * window. InitData loads editor data and any saved row, generates the rewards into the inventory,
 * and sets up the map mark and visibility. StartInteraction begins the work, FinishWork opens the
 * loot window, and BreakWork ends the session. BreakWork also destroys the pile once its inventory
 * is empty. Progress and the remaining count are copied into the VegetableData so they go with the
 * save data.
 */
using I2.Loc;
using Elvivia.Windows;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class VegetableObject : PileObject
{
    /// <summary>
    /// Fetched from the windows manager on each access, not cached.
    /// </summary>
    private UiInventoryWindow _uiWindow { get { return StaticTagFinder.WindowsManager.UiWindowVegetables; } }

    /// <summary>
    /// Null when InteractiveData is not a VegetableData.
    /// </summary>
    private VegetableData _vegetableData { get { return InteractiveData as VegetableData; } }

    protected override void Start()
    {
        // Runs once; in the editor the object only shows data and skips runtime setup.
        if (_initialized || SiegeEditorMainController.IsEditor)
            return;

        _workType = WorkType.PickingVegetables;

        // Logs the missing link, then falls back to an Inventory on the same object.
        if (Inventory == null)
        {
            Debug.LogError("vegetable object " + this.name + "nie ma wpiętego inventory", this);
            Inventory = GetComponent<Inventory>();
        }

        // If characters are not ready yet, visibility registration waits for their init event.
        if (StaticTagFinder.CharactersManager.IsInitialized)
            RegisterToVisibilityManager();
        else
            StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;

        TryInitInteractionPanel();

        if (WorkPoint == null)
            WorkPoint = transform;

        if (ButtonPlace == null)
            ButtonPlace = transform;

        _initialized = true;
    }

    protected override void OnDestroy()
    {
        if (SiegeEditorMainController.IsEditor)
            return;

        if (StaticTagFinder.InteractiveObjectsVisibilityManager != null)
            StaticTagFinder.InteractiveObjectsVisibilityManager.UnregisterInteractiveObject(this);
        if (StaticTagFinder.InteractiveObjectManager != null)
            StaticTagFinder.InteractiveObjectManager.UnregisterVegetable(this);

        UnregisterObject();
        UnregisterMapMark();
    }

    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if (!_interacting)
        {
            TryStopButtonGlow();

            _characterAction = characterAction;
            _interacting = true;

            // Resumes from saved progress: with Progress at 0.5, the work starts at 2 of its 4
            // units of time. It runs one tick, sped up by the character's perk multiplier, and
            // accelerates only if the data enables it.
            float workTime = 4f;

            float speedMultiplier = _characterAction.Character.CharacterPerksModifier.InteractionsMultiplier;
            Work work = new Work(WorkType, Progress * workTime, workTime, 1, CharacterInterruptableActivityType.Gathering, false, true, false, true, true, false, CharacterEmotionActivityType.NONE, speedMultiplier, InteractiveData == null ? false : InteractiveData.EnableAcceleration);
            _characterAction.StartWork(work, CharacterStateType.Interruptable);

            // During scavenge, the held item is saved and unequipped for the gathering, and
            // BreakWork or FinishWork equips it again.
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            {
                SaveEquippedItemOnInteractionStart();
                _characterAction.Equipment.TryToEquipItem(null, false);
            }

            TrySubscribeProgressBar();

            SetInteractionVisibilityState(false);

            return true;
        }

        return false;
    }

    protected override void UpdateProgress(float value)
    {
        base.UpdateProgress(value);
        // Copied into the data so the saved row's Progress matches the bar.
        _vegetableData.Progress = value;
    }

    private void OpenWindow()
    {
        _interacting = false;

        // These handlers stay attached until BreakWork removes them.
        Inventory.OnInventoryStateChanged += CloseWhenEmpty;
        Inventory.OnInventoryStateChanged += ChangeDataAmount;
        _characterAction.Select();
        _uiWindow.Init(Inventory, this);
        _uiWindow.OpenWindow(_characterAction.Character);
        _uiWindow.Header.text = LanguageManager.Translate("GuiVegetablesHeader");
        StaticTagFinder.AudioController.PlayInterfaceSound(StaticTagFinder.GlobalSoundList.NotificationClips[3]);
    }

    private void ChangeDataAmount(Inventory inventory)
    {
        // Assumes a single stack: the count is the first item's amount, or 0 when the inventory is
        // empty.
        _vegetableData.VegetablesCount = inventory.Items.Count == 0 ? 0 : inventory.Items[0].Amount;
    }

    public void InitData(VegetableData data, InteractiveButtonIconPaths iconPaths, InteractiveBaseDataSaveGameRow row)
    {
        InteractiveData = data;
        PileType = PileType.EditorPile;

        // The map mark is registered even in the editor; the rest of the setup is runtime only.
        _currentMapMarkIndex = data.MapMarkIndex;
        _isMapMarkActive = data.ShowMapMark;
        RegisterMapMark();

        if (SiegeEditorMainController.IsEditor)
            return;

        // A saved row overrides count and progress. A zero count clears the reward list so nothing
        // is generated. Otherwise the first reward's Min and Max are pinned, so a saved count of 3
        // regenerates exactly 3.
        if (row != null)
        {
            data.VegetablesCount = row.VegetableData_Count;
            data.Progress = row.Progress;
            Progress = row.Progress;

            if (_vegetableData.VegetablesCount == 0)
            {
                data.Items.Clear();
            }
            else if (data.Items.Count > 0)
            {
                data.Items[0].Min = data.VegetablesCount;
                data.Items[0].Max = data.VegetablesCount;
            }
        }

        StaticTagFinder.InteractiveObjectManager.RegisterVegetable(this);

        GenerateRewards(data.Items);

        // Read back from the generated inventory, so the data matches what was actually spawned.
        data.VegetablesCount = Inventory.Items.Count > 0 ? Inventory.Items[0].Amount : 0;

        TryInitInteractionPanel();
        _uiInteractionPanel.SetButtonSpritesForMainButton(iconPaths);

        // Triggered piles register at once; others take their hidden flags from the show-at-start
        // settings.
        if (data.IsTriggered)
        {
            RegisterObject();
        }
        else
        {
            _isButtonHiddenByNode = !InteractiveData.ShowButtonAtStart;
            _isModelHiddenByNode = !InteractiveData.ShowModelAtStart;
        }

        if (InteractiveData.ShowButtonAtStart)
            SetButtonFlash();

        GameObject m = Model != null ? Model : gameObject;
        m.SetActive(InteractiveData.ShowModelAtStart);

        _isVisible = !_isButtonHiddenByNode;
        MadeOnInteractionVisibilityStateChange();
    }

    public override void BreakWork(CharacterAction characterAction)
    {
        // Ignores calls from any other character action.
        if (_characterAction == characterAction)
        {
            TryUnsubscribeProgressBar();

            Inventory.OnInventoryStateChanged -= CloseWhenEmpty;
            Inventory.OnInventoryStateChanged -= ChangeDataAmount;
            _interacting = false;
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            {
                EquipItemUsedBeforeInteraction();
            }

            _characterAction = null;
            SetInteractionVisibilityState(true);

            // Once looted empty, both the pile and its floating panel are destroyed.
            if (Inventory.Items.Count == 0)
            {
                if (_uiInteractionPanel != null)
                    Destroy(_uiInteractionPanel.gameObject);
                Destroy(gameObject);
            }

            if (_uiWindow.IsWindowOpen())
                _uiWindow.CloseWindow();
        }
    }

    public override void FinishWork(CharacterAction characterAction)
    {
        _characterAction = characterAction;
        OpenWindow();
        // Unlike BreakWork, this restores the held item without checking the game mode.
        EquipItemUsedBeforeInteraction();
        _characterAction.Character.CallOnCharacterStateChanged();
    }

    public override void SetInteractionVisibilityState(bool state)
    {
        // The button is visible only when no one is interacting, visibility was asked for, and the
        // node has not hidden it. Listeners are told only when the result changes.
        if (!_interacting && state && !_isButtonHiddenByNode)
            state = true;
        else
            state = false;

        if (state != _isVisible)
        {
            _isVisible = state;
            MadeOnInteractionVisibilityStateChange();
        }
    }

    #region MapFunctions
    public override MapMarkData GetMapMarkData()
    {
        if (SiegeEditorMainController.IsEditor)
            _currentMapMarkIndex = _vegetableData.MapMarkIndex;

        if (_vegetableData.ShowMapMark)
            return _vegetableData.MapMarks[_currentMapMarkIndex];

        return null;
    }

    public override UiMapMark RegisterMapMark()
    {
        UiMapMark uiMapMark = null;
        if (SiegeEditorMainController.IsEditor)
            uiMapMark = EditorSTF.UiEditorManager.UiMap.RegisterMapMark(this);
        else if (_vegetableData != null && _vegetableData.MapMarks.Count > 0)
            uiMapMark = UiManager.Instance.UiMap.RegisterMapMark(this);
        if (uiMapMark != null)
            uiMapMark.SetLayerIndex(_mapMarkLayer);

        return uiMapMark;
    }

    public override bool IsMapMarkActive()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            Debug.LogFormat("Pile {0} is active: {1}",
                _vegetableData.Id, _vegetableData.ShowMapMark);
            return _vegetableData.ShowMapMark;
        }

        // At runtime this returns the flag cached in InitData, not the data's current value.
        return _isMapMarkActive;
    }
    #endregion
}
