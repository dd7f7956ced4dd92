/*
 * Drives the rat trap's inventory window. It limits which items of the player's inventory may be
 * placed in the trap as bait, keeps the main button and hint text in step with the trap's own
 * inventory, and decides on close whether the bait goes back. Init must run first, because it
 * subscribes ShouldItemBeBlocked to the source inventory's SlotCondition and wires the button, and
 * CloseThisWindow removes both handlers. While the window is open, OnInventoryStateChanged records
 * that the bait changed. Pressing the button marks bait-setting as started, closes the window and
 * starts it on the trap object, so the close path leaves the bait in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UiWindowScript
/// </summary>
public class UiWindowRatTrap : Elvivia.Windows.UiInventoryWindow
{
    /// <summary>
    /// Translated strings are cached here on first read by the GetTranslated properties below; null
    /// means not yet translated.
    /// </summary>
    private string _headerText;
    private string _ratTrapDesc;
    private string _mainButtonText;

    public TMPro.TextMeshProUGUI DescriptionInfo;

    public TMPro.TextMeshProUGUI UnderDescription;

    public TMPro.TextMeshProUGUI SetBaitButtonText;

    public Button MainButton;

    public UiTextTooltip MainButtonTooltip;

    /// <summary>
    /// Calls Translate only on the first read and stores the result in _headerText, so later reads
    /// return the stored string.
    /// </summary>
    private string GetTranslatedHeaderText
    {
        get
        {
            if (_headerText == null)
            {
                _headerText = LanguageManager.Translate("BuildingRatTrapName");
            }

            return _headerText;
        }
    }

    private string GetTranslatedDescriptionText
    {
        get
        {
            if (_ratTrapDesc == null)
            {
                _ratTrapDesc = LanguageManager.Translate("BuildingRatTrapDescription");
            }

            return _ratTrapDesc;
        }
    }

    private string GetTranslatedMainButtonText
    {
        get
        {
            if (_mainButtonText == null)
            {
                _mainButtonText = LanguageManager.Translate("TooltipSetRatTrap");
            }

            return _mainButtonText;
        }
    }

    private RatTrapObject _ratTrapObject;
    /// <summary>
    /// Set by OnInventoryStateChanged and reset on each open. Together with
    /// _wasSettingBaitInteractionStarted, it decides in CloseThisWindow whether bait items are sent
    /// back.
    /// </summary>
    private bool _wasInventoryChanged;

    /// <summary>
    /// Was the interaction of setting the bait started
    /// </summary>
    private bool _wasSettingBaitInteractionStarted;

    /// <summary>
    /// Item ids allowed as bait; ShouldItemBeBlocked blocks every item whose id is not in this
    /// list.
    /// </summary>
    private List<int> _availableItemIds;

    /// <summary>
    /// Inventory the bait comes from. It is taken from the inventory manager for the current mode
    /// rather than from the inventory parameter, and it keeps the SlotCondition subscription until
    /// the window closes.
    /// </summary>
    private Inventory _sourceInventory;

    /// <summary>
    /// The filter list is stored before the base Init runs. The trap is then stored so
    /// SetTextLabelsAndTooltip can read IsBaited. RemoveAllListeners before AddListener keeps
    /// repeated Init calls from stacking click handlers.
    /// </summary>
    public void Init(Inventory inventory, RatTrapObject ratTrapObject, List<int> availableItemIds)
    {
        _sourceInventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        _sourceInventory.SlotCondition += ShouldItemBeBlocked;
        _availableItemIds = availableItemIds;

        Init(inventory, ratTrapObject);

        _ratTrapObject = ratTrapObject;
        SetTextLabelsAndTooltip();
        InitInteractionButtons(_ratTrapObject, _ratTrapObject.GetInteractionPanel(), BuildingType.RatTrap);

        MainButton.onClick.RemoveAllListeners();
        MainButton.onClick.AddListener(ButtonClickHandler);
    }

    /// <summary>
    /// Enter acts like a click only when the main button is interactable; otherwise it plays the
    /// error sound. It returns true in both cases.
    /// </summary>
    public override bool OnEnterPressed()
    {
        if (MainButton.interactable)
        {
            MainButton.onClick.Invoke();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }

        return true;
    }

    /// <summary>
    /// A baited trap shows the set-trap hint and disables the button. An unbaited trap enables the
    /// button only when its inventory holds at least one item, e.g. an empty trap gives a disabled
    /// button with the place-bait hint.
    /// </summary>
    private void SetTextLabelsAndTooltip()
    {
        Header.text = GetTranslatedHeaderText;
        DescriptionInfo.text = GetTranslatedDescriptionText;
        SetBaitButtonText.text = GetTranslatedMainButtonText;

        if (_ratTrapObject.IsBaited)
        {
            UnderDescription.text = LanguageManager.Translate("TooltipTrapSet");
            MainButtonTooltip.TooltipTranslationTag = "TooltipTrapSet";

            MainButton.interactable = false;
        }
        else
        {
            UnderDescription.text = LanguageManager.Translate("TooltipPlaceBait");
            MainButtonTooltip.TooltipTranslationTag = "TooltipPlaceBait";

            MainButton.interactable = _inventory.Items.Count > 0 ? true : false;
        }
    }

    /// <summary>
    /// Both flags are reset on every open so an earlier session cannot affect this close. The
    /// subscription to the trap inventory's change event is removed again in CloseThisWindow.
    /// </summary>
    protected override void OpenThisWindow(Character character)
    {
        base.OpenThisWindow(character);
        StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.RatTrap, false);
        _wasInventoryChanged = false;
        _wasSettingBaitInteractionStarted = false;
        _inventory.OnInventoryStateChanged += OnInventoryStateChanged;
    }

    protected override void CloseThisWindow(Character character)
    {
        base.CloseThisWindow(character);

        // Bait is returned only when the inventory changed and the player closed without pressing
        // the button; after the button is pressed, the bait stays for StartSetBait.
        if (_wasInventoryChanged && !_wasSettingBaitInteractionStarted)
        {
            _ratTrapObject.SendBaitItemsFromTrapToSourceInventory();
        }

        // An empty trap inventory on close cancels the trap's passive crafting.
        if (_inventory.Items.Count == 0)
        {
            _ratTrapObject.CancelPassiveCrafting();
        }

        _sourceInventory.SlotCondition -= ShouldItemBeBlocked;
        _inventory.OnInventoryStateChanged -= OnInventoryStateChanged;
    }

    /// <summary>
    /// A change that leaves items enables the button and switches the tooltip tag to the set-trap
    /// text. A change that empties the inventory disables the button and cancels passive crafting.
    /// The text under the description always returns to the place-bait hint.
    /// </summary>
    private void OnInventoryStateChanged(Inventory inventory)
    {
        bool activateMainButton = inventory.Items.Count > 0 ? true : false;

        if (inventory.Items.Count == 0)
        {
            _ratTrapObject.CancelPassiveCrafting();
        }

        MainButton.interactable = activateMainButton;
        UnderDescription.text = LanguageManager.Translate("TooltipPlaceBait");
        MainButtonTooltip.TooltipTranslationTag = activateMainButton ? "TooltipSetRatTrap" : "TooltipPlaceBait";

        _wasInventoryChanged = true;
    }

    /// <summary>
    /// The flag is set before closing so the close path keeps the bait in the trap instead of
    /// sending it back.
    /// </summary>
    private void ButtonClickHandler()
    {
        _wasSettingBaitInteractionStarted = true;
        CloseWindow(dgo, true);
        _ratTrapObject.StartSetBait(dgo);
    }

    /// <summary>
    /// Returns true, meaning blocked, for any item whose id is not in the allowed list.
    /// </summary>
    private bool ShouldItemBeBlocked(Item item)
    {
        return !_availableItemIds.Contains(item.Id);
    }
}
