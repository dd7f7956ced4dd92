/*
 * Edits one trader stack as a row with its position number and an item inventory bound to the
 * stack's item list. Init stores the stack, trader and edit tab and fills the inventory; a drop
 * hint image is shown while that inventory is empty. Left clicks go through OnSingleLeftClick so
 * the edit tab can select this row, and deletion removes the stack after confirmation and rebuilds
 * the panel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiTraderStackList : UiItemList, IPointerClickHandler
{
    public Image DropItemHereImage;
    public Sprite DefaultBackground;
    public Sprite SelectedBackground;

    private TraderStack _stack;
    private TraderData _trader;
    private UiTradersEditTab _controller;
    private Image _backgroundImage;

    public event Action<UiTraderStackList> OnSingleLeftClick;

    private void Awake()
    {
        _backgroundImage = GetComponent<Image>();
    }

    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy so the hint tracks every item added or
        // removed.
        UiInventory.OnItemAddedOrRemoved += SetDropItemHereImageVisibility;
    }

    private void OnDestroy()
    {
        UiInventory.OnItemAddedOrRemoved -= SetDropItemHereImageVisibility;
    }

    public void Init(TraderStack stack, TraderData trader, UiTradersEditTab controller)
    {
        this._stack = stack;
        this._trader = trader;
        this._controller = controller;

        // One-based position in the trader's stack list, so the first stack reads "#1".
        IndexText.text = $"#{this._trader.TraderStacks.IndexOf(stack) + 1}";

        InitItems();
        SetDropItemHereImageVisibility();
    }

    private void SetDropItemHereImageVisibility()
    {
        DropItemHereImage.gameObject.SetActive(UiInventory.IsListEmpty);
    }

    public void SetBackgroundImageAsSelected(bool state)
    {
        _backgroundImage.sprite = state ? SelectedBackground : DefaultBackground;
    }

    public void DeleteListClick()
    {
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            // Runs only on confirmation; the edit tab then clamps its selected index before
            // rebuilding, so the selection cannot point past the shortened list.
            _trader.TraderStacks.Remove(_stack);
            _controller.SetSelectedStackIndexAfterDelete();
            _controller.InitSelectedPanelData();

        }, $"Are you sure you want to delete stack {IndexText.text}? (It cannot be undone)");
    }

    private void InitItems()
    {
        // The inventory is bound to the stack's own item list, so item edits change the stack data
        // directly.
        UiInventory.Init(_stack.Items);
        SetDropItemHereImageVisibility();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OnSingleLeftClick?.Invoke(this);
        }
    }
}
