/*
 * Edits one trader multiplier as a row that shows its position, its sell and buy ratios, and an
 * item inventory that accepts only items not yet used by any of the trader's multipliers. Init
 * must run first; it stores the multiplier, the trader and the owning edit tab, then fills the
 * inventory and the input fields. Ratio edits write straight into the shared multiplier data. Left
 * clicks are passed on through OnSingleLeftClick so the edit tab can mark this row as selected.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiTraderMultiplierList : UiItemList, IPointerClickHandler
{
    public TMP_InputField SellInputField;
    public TMP_InputField BuyInputField;
    public UiSingleItemListInventoryEditor UiSingleItemInventory;
    public Image DropItemHereImageHolder;
    public Sprite DefaultBackground;
    public Sprite SelectedBackground;

    /// <summary>
    /// Clamp range for both ratios: input outside 0.1 to 10 is pinned to the nearest bound.
    /// </summary>
    private const float _MIN_RATIO_MULTIPLIER = 0.1f;
    private const float _MAX_RATIO_MULTIPLIER = 10.0f;

    private TraderMultiplierData _multiplier;
    private TraderData _trader;
    private UiTradersEditTab _controller;
    private Image _backgroundImage;

    public event Action<UiTraderMultiplierList> OnSingleLeftClick;

    private void Awake()
    {
        _backgroundImage = GetComponent<Image>();
    }

    private void Start()
    {
        UiSingleItemInventory.OnContainerRefresh += SetDropItemHereImageVisibility;
    }

    private void OnDestroy()
    {
        UiSingleItemInventory.OnContainerRefresh -= SetDropItemHereImageVisibility;
    }

    public void Init(TraderMultiplierData multiplier, TraderData trader, UiTradersEditTab controller)
    {
        this._multiplier = multiplier;
        this._trader = trader;
        this._controller = controller;

        // Shown number is one-based, so the first multiplier in the trader's list reads "#1".
        IndexText.text = $"#{this._trader.Multipliers.IndexOf(multiplier) + 1}";

        InitItems();
        InitInputFields();
        SetDropItemHereImageVisibility();
    }

    public void SetBackgroundImageAsSelected(bool state)
    {
        _backgroundImage.sprite = state ? SelectedBackground : DefaultBackground;
    }

    private void SetDropItemHereImageVisibility()
    {
        // The drop hint shows only while the item inventory holds no ids, and it is refreshed on
        // every container refresh.
        DropItemHereImageHolder.gameObject.SetActive(UiSingleItemInventory.IsItemIdsListEmpty);
    }

    private void InitInputFields()
    {
        SellInputField.text = _multiplier.Sell.ToString();
        BuyInputField.text = _multiplier.Buy.ToString();
    }

    private void InitItems()
    {
        UiSingleItemInventory.Init(_multiplier.Items, CanAddNewItem);
    }

    /// <summary>
    /// Passed to the inventory as its add filter; it scans every multiplier of the trader, this one
    /// included, so an id already in any multiplier is rejected and each item belongs to at most
    /// one multiplier.
    /// </summary>
    private bool CanAddNewItem(int itemId)
    {
        for (int i = 0; i < _trader.Multipliers.Count; i++)
        {
            var multiplier = _trader.Multipliers[i];

            if (multiplier.Items.Contains(itemId))
            {
                return false;
            }
        }

        return true;
    }

    public void UpdateBuyRatio(string input)
    {
        // On a parse failure the stored value is kept and written back, which undoes the typed
        // text; "25" becomes 10, and "0.01" becomes 0.1.
        if (ExtensionMethods.TryFloatParse(input, out var number))
        {
            if (number < _MIN_RATIO_MULTIPLIER) number = _MIN_RATIO_MULTIPLIER;
            if (number > _MAX_RATIO_MULTIPLIER) number = _MAX_RATIO_MULTIPLIER;
            _multiplier.Buy = number;
        }

        BuyInputField.text = _multiplier.Buy.ToString();
    }

    public void UpdateSellRatio(string input)
    {
        if (ExtensionMethods.TryFloatParse(input, out var number))
        {
            if (number < _MIN_RATIO_MULTIPLIER) number = _MIN_RATIO_MULTIPLIER;
            if (number > _MAX_RATIO_MULTIPLIER) number = _MAX_RATIO_MULTIPLIER;
            _multiplier.Sell = number;
        }

        SellInputField.text = _multiplier.Sell.ToString();
    }

    public void DeleteListClick()
    {
        // The removal runs only if the user confirms; the edit tab then clamps its selected index
        // and rebuilds the panel, destroying this row.
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            _trader.Multipliers.Remove(_multiplier);
            _controller.SetSelectedMultiplierIndexAfterDelete();
            _controller.InitSelectedPanelData();

        }, $"Are you sure you want to delete multiplier {IndexText.text}? (It cannot be undone)");
    }

    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OnSingleLeftClick?.Invoke(this);
        }
    }
}
