/*
 * Manages one character's equipment UI: a backpack button and an equipment slot shown while
 * scavenging, and a slots container tied to the scavenge game mode. Start hides the button and
 * registers for scavenge start/end and for entering and leaving the mode. Entering the mode picks
 * the current character and shows the slots. Scavenge start binds the equipment slot to that
 * character's equipment.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterInventory : UiBaseObject
{
    public RectTransform EqItemsSelectHolder;
    public UiInteractionButton UiBackpackButton;
    public Transform EqSlotHolder;

    private EquipmentSlot equipmentSlot_;
    private Character _character;
    private bool _isBackpackButtonVisible;
    private Inventory _currentBackpack;

    public GameObject Slots;

    public bool IsBackpackOpen
    {
        get { return StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.IsWindowOpen(); }
    }

    public EquipmentSlot EquipmentSlot
    {
        get
        {
            // Created under EqSlotHolder on first read; later reads reuse the same slot.
            if (equipmentSlot_ == null)
            {
                equipmentSlot_ = UiManager.Instance.CreateEquipmentSlot(EqSlotHolder);
            }
            return equipmentSlot_;
        }
    }

    private void Start()
    {
        SetBackpackButtonVisible(false);

        UiBackpackButton.SetButtonSprites(StaticTagFinder.IODatabase.BackpackButtonIcon);

        StaticTagFinder.ScavengeManager.OnScavengeStartedOrEnded += SetBackpackButtonVisibilityAndEqSlot;

        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge, true, ShowCharacterEqSlots);
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge, false, HideCharacterEqSlots);


        Type = UiSelectableType;

        SubscribeToDisabler();
    }

    private void OnDestroy()
    {
        // The unsubscription is skipped when the scavenge manager no longer exists.
        if (StaticTagFinder.ScavengeManager != null)
        {
            StaticTagFinder.ScavengeManager.OnScavengeStartedOrEnded -= SetBackpackButtonVisibilityAndEqSlot;
        }
        UnubsribeFromDisabler();
    }

    public void Refresh()
    {
        if (_character == null)
            return;

    }

    public void SetCharacter(Character character)
    {
        _character = character;
    }

    private void SetBackpackButtonVisibilityAndEqSlot(bool explorationStarted)
    {
        UiBackpackButton.gameObject.SetActive(explorationStarted);
        EquipmentSlot.gameObject.SetActive(explorationStarted);
        // Init reads _character, so a character must be set, for example by ShowCharacterEqSlots
        // on entering scavenge mode, before scavenging starts.
        if (explorationStarted)
            EquipmentSlot.Init(_character.Equipment);
    }

    private void HideCharacterEqSlots()
    {
        Slots.SetActive(false);
    }

    private void ShowCharacterEqSlots()
    {
        var character = GetCurrentCharacter();
        SetCharacter(character);

        Slots.SetActive(true);
        Refresh();
    }

    private Character GetCurrentCharacter()
    {
        // In scavenge mode this is the assigned scavenger, or the scavenger picked in the night
        // choices window if none is assigned yet; otherwise it is the selected character.
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            if (StaticTagFinder.ScavengeManager.ScavengerCharacter == null)
                return StaticTagFinder.WindowsManager.UiWindowNightChoices.GetSelectedScavenger();
            return StaticTagFinder.ScavengeManager.ScavengerCharacter;
        }
        return StaticTagFinder.UnitsManager.SelectedCharacter;
    }

    public void SetBackpackButtonVisible(bool state)
    {
        UiBackpackButton.gameObject.SetActive(state);
        _isBackpackButtonVisible = state;
    }

    public void BackpackButtonClick()
    {
        // Uses the currently selected character, not the one stored in _character.
        var character = StaticTagFinder.UnitsManager.SelectedCharacter;

        _currentBackpack = character.Equipment.OpenBackpack();
    }
}   
