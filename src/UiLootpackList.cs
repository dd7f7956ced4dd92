/*
 * Shows one LootpackList as a clickable, highlightable block holding an item inventory. Init binds
 * it to the list and labels it, and left clicks reach the controller through OnSingleLeftClick.
 * Deleting asks for confirmation, removes the list from the lootpack, and has the controller clamp
 * its selection and rebuild.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UiLootpackList : UiItemList, IPointerClickHandler

{
    public Image DropItemHereImage;
    public Sprite DefaultBackground;
    public Sprite SelectedBackground;
    private LootpackData _lootpack;
    private LootpackList _currentList;
    private UiLootPackEditTab _controller;
    private Image _backgroundImage;

    public event Action<UiLootpackList> OnSingleLeftClick;

    private void Awake()
    {
        _backgroundImage = GetComponent<Image>();
    }

    private void Start()
    {
        // Shows or hides the drop hint whenever the inventory changes; the handler is removed in
        // OnDestroy.
        UiInventory.OnItemAddedOrRemoved += SetDropItemHereImageVisibility;
    }

    private void OnDestroy()
    {
        UiInventory.OnItemAddedOrRemoved -= SetDropItemHereImageVisibility;
    }

    public void Init(LootpackData lootpack, LootpackList lootpackList, UiLootPackEditTab controller)
    {
        _controller = controller;
        _lootpack = lootpack;
        _currentList = lootpackList;
        
        // The label is the lootpack Id plus the 1-based list position; for example, Id 7 and the
        // second list give "#7-2".
        IndexText.text = $"#{_lootpack.Id}-{(_lootpack.LootpackLists.IndexOf(_currentList) + 1)}";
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
            _lootpack.LootpackLists.Remove(_currentList);
            _controller.SetSelectedLootpackListItemIndexAfterRemovingAndRefresh();
        }, $"Are you sure you want to delete list \"{IndexText.text}\"? (It cannot be undone)");
    }

    private void InitItems()
    {
        UiInventory.Init(_currentList.Items);
    }

    public void RemoveItem(RandomValue itemData)
    {
        _currentList.Items.Remove(itemData);
        // Rebinds the inventory so the removed item no longer shows.
        InitItems();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            OnSingleLeftClick?.Invoke(this);
        }
    }
}
