/*
 * Window for an animal building. Setup binds it to one building, rebuilds four inventory slots
 * over the building's inventory, spawns one info panel per animal and subscribes to inventory
 * changes so the feed bars and panels refresh. Animal panels are shown three at a time and
 * scrolled one step at a time with up and down arrows. Feeding moves the building's food into its
 * animals and refreshes the window. Closing asks for confirmation while feeding is still possible,
 * then releases the building, stops the character's work, refreshes the common inventory and
 * unsubscribes.
 */
using UnityEngine;
using TMPro;
using Elvivia.Windows;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class UiAnimalBuilding : UiInventoryWindow
{
    [SerializeField] public Transform _slotsParent;
    [SerializeField] private GameObject _panel;
    /// <summary>
    /// Position of the topmost visible animal panel; lower panels and odd-indexed ones are offset
    /// from it.
    /// </summary>
    [SerializeField] private Vector2 _defaultAnimalInfoPosition;
    [SerializeField] private int _animalInfosSpaceing;
    [SerializeField] private int _animalInfoIndentation;

    [SerializeField] private GameObject _arrowUp;
    [SerializeField] private GameObject _arrowDown;

    [SerializeField] private RectTransform _animalInfosHolder;
    [SerializeField] private UiAnimalInfo _animalInfoPrefab;

    [SerializeField] private Image _currentNutritionalValue;
    [SerializeField] private Image _nutritionalValueAfterFeed;

    [SerializeField] private Button _feedButton;
    [SerializeField] private TextMeshProUGUI _title;

    [SerializeField] private UiTextTooltip _feedButtonTooltip;

    /// <summary>
    /// Set by Setup; most methods dereference it, so Setup must run before they are used.
    /// </summary>
    private AnimalBuildingObject _currentlySelectedBuilding;
    /// <summary>
    /// Recorded by HidePanel and handed to the building's PanelHidden when the window closes.
    /// </summary>
    private bool _closedByForce = false;

    /// <summary>
    /// Index of the first visible animal panel.
    /// </summary>
    private int _currentAnimal;
    private List<UiAnimalInfo> _spawnedAnimalInfos = new List<UiAnimalInfo>();

    void Start()
    {
        this._feedButtonTooltip.OnTooltipPreshow += FeedButtonTooltipPreshow;
    }

    private void OnDestroy()
    {
        this._feedButtonTooltip.OnTooltipPreshow -= FeedButtonTooltipPreshow;
    }

    public override bool OnEnterPressed()
    {
        // Feeds when the button is usable, otherwise plays the error sound; returns true either
        // way.
        if (_feedButton != null && _feedButton.interactable)
        {
            this.AddFood();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }
        return true;
    }

    public void AddFood()
    {
        this._currentlySelectedBuilding.AddFood();
        this.RefreshWindow();
    }

    private void SetFoodValue()
    {
        // Dividing by a float cap avoids integer division. Example: feed 30, inventory food 50 and
        // cap 100 give bars of 0.3 and 0.8; Image.fillAmount clamps any result above 1.
        _currentNutritionalValue.fillAmount = _currentlySelectedBuilding.CurrentFeedAmount / (float)_currentlySelectedBuilding.AnimalBuildingData.NutritionalValueCap;
        _nutritionalValueAfterFeed.fillAmount = (_currentlySelectedBuilding.CurrentFeedAmount + _currentlySelectedBuilding.InventoryFeedAmount) / (float)_currentlySelectedBuilding.AnimalBuildingData.NutritionalValueCap;
    }

    public void DecreaseFoodLevel()
    {
        foreach (KeyValuePair<ushort, AnimalAgentManager> kvp in _currentlySelectedBuilding.SpawnedAnimals)
        {
            // Passes -50 to Feed for each spawned animal.
            kvp.Value.AnimalFoodSystem.Feed(-50);
        }
    }

    public void Setup(AnimalBuildingObject animalBuilding, UiInteractionPanel uiPanel)
    {
        this._inventory = animalBuilding.Inventory;
        _currentlySelectedBuilding = animalBuilding;

        // Old slot objects are destroyed before new ones are created, so repeated Setup calls do
        // not stack slots.
        if (_inventorySlots != null)
        {
            for (int i = 0; i < _inventorySlots.Count; i++)
            {
                Destroy(_inventorySlots[i].gameObject);
            }
        }
        _inventorySlots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(4, animalBuilding.Inventory, _slotsParent, null, true, false, false);
        for (int i = 0; i < _inventorySlots.Count; i++)
        {
            _inventorySlots[i].ClearItemSlot();
        }

        // Points the building's inventory at these UI slots.
        _currentlySelectedBuilding.Inventory.InventorySlots = _inventorySlots;

        // Panels from the previously shown building are destroyed before new ones are spawned.
        for (int i = 0; i < _spawnedAnimalInfos.Count; i++)
        {
            Destroy(_spawnedAnimalInfos[i].gameObject);
        }
        _spawnedAnimalInfos.Clear();

        _currentAnimal = 0;
        // Counts animals in dictionary enumeration order; this index is passed to
        // GetNameForAnimal.
        int index = 0;
        foreach (KeyValuePair<ushort, AnimalAgentManager> kvp in animalBuilding.SpawnedAnimals)
        {
            UiAnimalInfo info = Instantiate(_animalInfoPrefab, _animalInfosHolder);
            info.Init(kvp.Value, animalBuilding.GetNameForAnimal(index, kvp.Value));
            _spawnedAnimalInfos.Add(info);
            index++;
        }

        this._title.text = LanguageManager.Translate(animalBuilding.Building.BuildingName);
        this.ShowAnimals();
        InitInteractionButtons(animalBuilding, uiPanel, BuildingType.AnimalRoom);
        // Removed again in CloseThisWindow.
        _currentlySelectedBuilding.Inventory.OnInventoryStateChanged += OnInventoryChanged;
        RefreshThisWindow();

        this._closedByForce = false;
        _panel.SetActive(true);
        StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.AnimaRoom, false);
    }

    private void OnInventoryChanged(Inventory inv)
    {
        RefreshWindow();
    }

    public void ChangeAnimalPanel(bool down)
    {
        // Scrolls by one animal, not by a page of three.
        _currentAnimal = down ? _currentAnimal + 1 : _currentAnimal - 1;
        ShowAnimals();
    }

    private void ShowAnimals()
    {
        for (int i = 0; i < _spawnedAnimalInfos.Count; i++)
        {
            _spawnedAnimalInfos[i].gameObject.SetActive(false);
        }

        // Shows up to three panels starting at _currentAnimal. Example: at start 2 with 6 animals,
        // panels 2, 3 and 4 sit at rows 0, 1 and 2. The x indent follows the panel's own index
        // parity, so each panel keeps its indent while the list scrolls.
        for (int i = _currentAnimal, counted = 0; counted < 3 && i < _spawnedAnimalInfos.Count; i++, counted++)
        {
            _spawnedAnimalInfos[i].transform.localPosition = new Vector3(i % 2 == 0 ? _defaultAnimalInfoPosition.x : _defaultAnimalInfoPosition.x + _animalInfoIndentation,
                _defaultAnimalInfoPosition.y - counted * (_animalInfoPrefab.RectTransform.sizeDelta.y + _animalInfosSpaceing));
            _spawnedAnimalInfos[i].gameObject.SetActive(true);
        }
        SetArrowsState();
    }

    private void SetArrowsState()
    {
        // Example with 5 animals: at start 1 the check is 4 < 5, so the down arrow shows; at start
        // 2 it is 5 < 5, so it hides.
        _arrowDown.gameObject.SetActive(_currentAnimal + 3 < _currentlySelectedBuilding.SpawnedAnimals.Count);
        _arrowUp.gameObject.SetActive(_currentAnimal > 0);
    }

    public void TryHidePanel()
    {
        // Feeding is still possible, so the player is asked to confirm before closing.
        if (_feedButton.interactable)
        {
            UiWindowDecision askIfSure = StaticTagFinder.WindowsManager.UiWindowGameDecision;
            askIfSure.Init(delegate { HidePanel(false); }, "GuiAreYouSure", null, null, false, false, false);
            askIfSure.OpenWindow(this.dgo);
        }
        else
        {
            HidePanel(false);
        }
    }

    public void ForceHidePanel()
    {
        HidePanel(true);
    }

    private void HidePanel(bool force)
    {
        this._closedByForce = force;
        // A forced close passes null instead of the character stored in dgo.
        CloseWindow(force ? null : dgo, true);
        _panel.SetActive(false);
    }

    protected override void CloseThisWindow(Character character)
    {
        this._currentlySelectedBuilding.PanelHidden(this._closedByForce);
        if (character != null)
        {
            // Only a non-null character has its work broken.
            character.Action.BreakWork();
        }
        Inventory commonInventory = StaticTagFinder.CommonInventory.Inventory;
        commonInventory.Refresh();

        StaticTagFinder.InventoryManager.IsAnimalRoomOn = false;
        WantToBeActive = false;
        _currentlySelectedBuilding.Inventory.OnInventoryStateChanged -= OnInventoryChanged;
        ChangeActivity();
    }

    protected override void OpenThisWindow(Character Character)
    {
        // Stores the opening character, which is later used for the confirmation window and for
        // closing.
        dgo = Character;
        MaskThisWindow(false);

        WantToBeActive = true;
        ChangeActivity();

    }

    protected override void RefreshThisWindow()
    {
        if (IsWindowOpen())
        {
            // Feeding is allowed only when the building's inventory holds at least one item.
            this._feedButton.interactable = _currentlySelectedBuilding.Inventory.Items.Count > 0;

            SetFoodValue();
            for (int i = 0; i < _spawnedAnimalInfos.Count; i++)
            {
                _spawnedAnimalInfos[i].Refresh();
            }
        }
    }

    private void FeedButtonTooltipPreshow()
    {
        // Picks the tooltip text just before it shows, so it matches the button's current state.
        this._feedButtonTooltip.TooltipTranslationTag = this._feedButton.interactable ? "TooltipAnimalFeedPossible" : "TooltipAnimalFeedNotPossible";
    }
}
