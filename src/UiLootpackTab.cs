/*
 * Represents one lootpack in the tab row. It shows the lootpack's name and selection state and
 * passes select, move and delete clicks to UiLootPackEditTab, which changes the data and the tab
 * order.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class UiLootpackTab : MonoBehaviour
{
    public TextMeshProUGUI TabName;
    public Button Button;
    public Image SelectionImage;
    public Button MoveUpButton;
    public Button MoveDownButton;
    public LootpackData LootpackData { get; private set; }

    private int _index;
    private bool _isSelected;
    private UiLootPackEditTab _controller;

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            SelectionImage.gameObject.SetActive(value);
            _isSelected = value;
        }
    }
    
    private List<LootpackData> _lootpacks => EditorSTF.ModData.Lootpacks;

    public void Init(LootpackData lootpackData, UiLootPackEditTab controller, int index)
    {
        _index = index;
        _controller = controller;
        LootpackData = lootpackData;
        TabName.text = lootpackData.Name;
        MoveUpButton.interactable = _index > 0;
        // The bounds come from ModData.Lootpacks, so the first tab cannot move up and the last
        // cannot move down.
        MoveDownButton.interactable = _index < _lootpacks.Count - 1;
    }

    public void ChangeName(string input)
    {
        LootpackData.Name = input;
        TabName.text = LootpackData.Name;
    }

    public void MoveUpClick()
    {
        _controller.MoveUpElement(LootpackData);
        // The stored index is read again from the data list after the controller has reordered it.
        _index = _lootpacks.IndexOf(LootpackData);
    }

    public void MoveDownClick()
    {
        _controller.MoveDownElement(LootpackData);
        _index = _lootpacks.IndexOf(LootpackData);
    }

    public void SelectClick()
    {
        
        _controller.SelectLootpackTab(this);
    }

    public void DeleteClick()
    {
        // Deletion runs only when the confirmation dialog's action is invoked.
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            _controller.DeleteLootpackTab(this);
        }, $"Are you sure you want to delete lootpack \"{TabName.text}\"? (It cannot be undone)");
    }
}
