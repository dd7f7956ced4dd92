/*
 * Menu slot for one buildable item in the workstation window, driven by UiBuildingRow and
 * reporting to UiWindowWorkstation. Init picks which of two buttons to show by whether the shared
 * inventory covers the cost, and loads icons once per building. Hover highlights the icon and asks
 * the controller to preview the building, leaving clears it. OnSelected swaps button sprites into
 * the selected look and freezes hover handling. Slots set up with InitDisabled ignore selection
 * and hover entirely.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiBuildingSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Button EnabledButton;
    public Button DisabledButton;
    public Sprite EnabledButtonSpriteDefault;
    public Sprite EnabledButtonSpriteHighlighted;
    public Sprite EnabledButtonSpriteSelected;
    public Sprite DisabledButtonSpriteDefault;
    public Sprite DisabledButtonSpriteHighlighted;
    public Sprite DisabledButtonSpriteSelected;
    public Image EnabledButtonIconImage;
    public Image EnabledButtonIconImageHighlighted;
    public Image DisabledButtonIconImage;
    public Image DisabledButtonIconImageHighlighted;
    public TextMeshProUGUI BuildingCountText;

    UiWindowWorkstation _controller;
    UiTextTooltip _uiTooltip;
    bool _iconInitialized;
    bool _isSelected;

    public WorkshopBuildingData WorkshopBuildingData { get; private set; }
    public bool _isDisabled;

    public void InitDisabled(WorkshopBuildingData baseBuildingData, UiWindowWorkstation controller) {
        WorkshopBuildingData = baseBuildingData;
        _controller = controller;
        // This flag makes OnSelected, OnPointerEnter and OnPointerExit return early for the
        // lifetime of this slot.
        _isDisabled = true;

        // The tooltip is added only once, so a slot keeps the tag it got on its first setup.
        if (_uiTooltip == null) {
            _uiTooltip = gameObject.AddComponent<UiTextTooltip>();
            bool blockedInDemo = PetsManager.IsPtakiOrSsaki && StaticTagFinder.IODatabase.GetBuildingData(WorkshopBuildingData.Id).BlockInDemo;
            // A demo-blocked building gets the tag from PetsManager.GetTooltipTag; every other
            // disabled building gets "TooltipNotAvailableYet".
            if (blockedInDemo) {
                _uiTooltip.TooltipTranslationTag = PetsManager.IsPtakiOrSsaki ? PetsManager.GetTooltipTag() : "TooltipNotAvailableYet";
            } else {
                _uiTooltip.TooltipTranslationTag = "TooltipNotAvailableYet";
            }
        }

        // Only the disabled button's default icon is set here; the highlighted icons and enabled
        // button are left as they were.
        DisabledButtonIconImage.sprite = StaticTagFinder.IODatabase.GetIconForPath(WorkshopBuildingData.IconDefaultPath);
    }

    /// <summary>
    /// Returns true only when every cost entry is covered; an empty cost list gives true. Example:
    /// cost [wood 5, stone 2] with 5 wood and 1 stone held gives false.
    /// </summary>
    private bool HaveEnoughItems(List<ItemInfo> cost) {
        Inventory inventory = StaticTagFinder.CommonInventory.Inventory;
        bool haveEnough = true;
        for (int i = 0; i < cost.Count; i++) {
            ItemInfo item = cost[i];
            if (!inventory.HaveEnoughItemsOfId(item.Id, item.Amount)) {
                haveEnough = false;
            }
        }

        return haveEnough;
    }

    private void SetButtonListeners() {
        // Clearing first keeps exactly one added runtime listener per button even when Init runs
        // again on a reused slot.
        EnabledButton.onClick.RemoveAllListeners();
        EnabledButton.onClick.AddListener(SelectBuilding);

        DisabledButton.onClick.RemoveAllListeners();
        DisabledButton.onClick.AddListener(SelectBuilding);
    }

    public void Init(WorkshopBuildingData workshopBuildingData, int buildingsCount, UiWindowWorkstation controller) {
        SetButtonListeners();

        // A different building forces SetIcon to reload the sprites; re-initialising with the same
        // data skips the icon lookups.
        if (WorkshopBuildingData != workshopBuildingData) {
            _iconInitialized = false;
        }

        WorkshopBuildingData = workshopBuildingData;
        _controller = controller;

        Inventory inventory = StaticTagFinder.CommonInventory.Inventory;

        BuildingCountText.text = buildingsCount.ToString();
        bool haveEnough = HaveEnoughItems(workshopBuildingData.Cost);

        gameObject.SetActive(true);
        // Exactly one of the two buttons is visible: the enabled one when the cost is affordable,
        // the disabled one when not. Both select the building when clicked.
        EnabledButton.gameObject.SetActive(haveEnough);
        DisabledButton.gameObject.SetActive(!haveEnough);

        SetIcon();
        // Called with null to reset to the non-highlighted icons and stop any preview; it does
        // nothing if the slot is selected or disabled.
        OnPointerExit(null);

        //Disabled building slot
        if (WorkshopBuildingData.IsDisabled) {
            // A data-disabled building keeps its visible button but neither button can be clicked.
            EnabledButton.interactable = false;
            DisabledButton.interactable = false;

            if (_uiTooltip == null) {
                _uiTooltip = gameObject.AddComponent<UiTextTooltip>();
                _uiTooltip.TooltipTranslationTag = PetsManager.GetTooltipTag();
            }
        }
    }

    private void SetIcon() {
        // WorkshopBuildingData must be set before this runs, since both icon paths come from it.
        if (!_iconInitialized) {
            EnabledButtonIconImage.sprite = StaticTagFinder.IODatabase.GetIconForPath(WorkshopBuildingData.IconDefaultPath);
            DisabledButtonIconImage.sprite = StaticTagFinder.IODatabase.GetIconForPath(WorkshopBuildingData.IconDefaultPath);

            EnabledButtonIconImageHighlighted.sprite = StaticTagFinder.IODatabase.GetIconForPath(WorkshopBuildingData.IconHighlightedPath);
            DisabledButtonIconImageHighlighted.sprite = StaticTagFinder.IODatabase.GetIconForPath(WorkshopBuildingData.IconHighlightedPath);

            _iconInitialized = true;
        }
    }

    private void SelectBuilding() {
        _controller.SelectBuilding(this, false);
    }

    public void SetSlotHidden(){
        gameObject.SetActive(false);
    }

    public void OnSelected(bool state) {
        // Slots set up by InitDisabled never take the selected look.
        if (_isDisabled) {
            return;
        }

        _isSelected = state;
        // Base sprites show the selected art while selected and the default art otherwise, on both
        // buttons so the look survives an affordability change.
        EnabledButton.image.sprite = state ? EnabledButtonSpriteSelected : EnabledButtonSpriteDefault;
        DisabledButton.image.sprite = state ? DisabledButtonSpriteSelected : DisabledButtonSpriteDefault;

        // SpriteState is a struct, so a complete new value is built and assigned back. While
        // selected, hover and press keep showing the selected sprite instead of the normal
        // highlight; the existing disabled sprite is carried over unchanged.
        SpriteState enabledState = new SpriteState() {
            highlightedSprite = state ? EnabledButtonSpriteSelected : EnabledButtonSpriteHighlighted,
            pressedSprite = state ? EnabledButtonSpriteSelected : EnabledButtonSpriteHighlighted,
            disabledSprite = EnabledButton.spriteState.disabledSprite
        };

        SpriteState disabledState = new SpriteState() {
            highlightedSprite = state ? DisabledButtonSpriteSelected : DisabledButtonSpriteHighlighted,
            pressedSprite = state ? DisabledButtonSpriteSelected : DisabledButtonSpriteHighlighted,
            disabledSprite = DisabledButton.spriteState.disabledSprite
        };

        EnabledButton.spriteState = enabledState;
        DisabledButton.spriteState = disabledState;

        // A selected slot keeps its highlighted icons shown until deselected.
        SetButtonsHighlightedState(state);
    }

    public void OnPointerEnter(PointerEventData eventData) {
        // The guard keeps hover from starting a preview on a selected, data-disabled or
        // InitDisabled slot.
        if (_isSelected || WorkshopBuildingData.IsDisabled || _isDisabled) {
            return;
        }

        SetButtonsHighlightedState(true);
        _controller.StartPreviewBuilding(this);
    }

    public void OnPointerExit(PointerEventData eventData) {
        // Without this guard, moving the pointer off the selected slot would un-highlight its icon
        // and stop its preview.
        if (_isSelected || WorkshopBuildingData.IsDisabled || _isDisabled) {
            return;
        }

        SetButtonsHighlightedState(false);
        _controller.StopPreviewBuilding(this);
    }

    private void SetButtonsHighlightedState(bool state) {
        // For each button exactly one icon of the default/highlighted pair is active.
        EnabledButtonIconImage.gameObject.SetActive(!state);
        EnabledButtonIconImageHighlighted.gameObject.SetActive(state);
        DisabledButtonIconImage.gameObject.SetActive(!state);
        DisabledButtonIconImageHighlighted.gameObject.SetActive(state);
    }
}
