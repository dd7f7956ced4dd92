/*
 * Backpack inventory window for one character. Init fills the portrait, slots and header from the
 * character and then opens through the base open path. A toggle button is created once and closes
 * the window when clicked. The open and close sounds are muted while certain other windows are
 * open.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiBackpackWindow : Elvivia.Windows.UiInventoryWindow
{
    public Transform ButtonHolder;
    public Image Portrait;
    public UiInteractionButton UiButton { get; private set; }
    public bool IsOpen { get => _isOpen; }
    
    /// <summary>
    /// Cached on first read. An empty translation is retried on the next read.
    /// </summary>
    private string _headerString;
    public string GetTranslatedHeaderString
    {
        get
        {
            if (string.IsNullOrEmpty(_headerString))
            {
                _headerString = LanguageManager.Translate("NightJobCarryOnInventory");
            }

            return _headerString;
        }
    }

    /// <summary>
    /// OpenWindow is called with no character, so this window's _character stays null and it never
    /// changes unit selection.
    /// </summary>
    public void Init(Character character, bool hideButton = false)
    {
        SetButton(hideButton);
        Portrait.sprite = character.Avatar;
        Init(character.Equipment.Backpack);
        Header.text = GetTranslatedHeaderString;
        OpenWindow();
    }

    private void SetButton(bool hideButton = false)
    {
        // Created only once, so the click listener is added a single time however often Init runs.
        // hideButton only makes the button non-interactable.
        if (UiButton == null)
        {
            UiButton = Instantiate(StaticTagFinder.CommonInventory.UiCommonInventoryButtonPrefab, ButtonHolder);
            UiButton.SetButtonSprites(StaticTagFinder.IODatabase.BackpackButtonIcon);
            UiButton.Button.onClick.AddListener(CloseWindowFromCode);
            UiButton.InitTooltip("GuiPressAgainToClose");
        }

        UiButton.SetButtonInteractable(!hideButton);
    }

    /// <summary>
    /// Reuses existing slots through RefreshSlots or creates new ones, sized to
    /// MaxCharacterInventorySlots in both cases. With no inventory, nothing changes.
    /// </summary>
    protected override void TryCreateInventorySlots()
    {
        if (_inventory != null)
        {
            if (_inventorySlots != null)
            {
                _inventorySlots = StaticTagFinder.InventoryManager.RefreshSlots(_inventorySlots, InteractiveConstants.MaxCharacterInventorySlots, _inventory, SlotsHolder);
            }
            else
            {
                _inventorySlots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(InteractiveConstants.MaxCharacterInventorySlots, _inventory, SlotsHolder);
            }
        }
    }

    protected override void PlaySoundOnOpening()
    {
        if (!StaticTagFinder.WindowsManager.UiWindowNightChoices.IsWindowOpen())
        {
            StaticTagFinder.AudioController.PlayOpenInventorySoundEffect();
        }
    }

    /// <summary>
    /// The close sound is also muted while the pile window is open.
    /// </summary>
    protected override void PlaySoundOnClose()
    {
        if (!StaticTagFinder.WindowsManager.UiWindowNightChoices.IsWindowOpen()
            && !StaticTagFinder.WindowsManager.UiPile.IsWindowOpen())
        {
            StaticTagFinder.AudioController.PlayCloseInventorySoundEffect();
        }
    }
}
