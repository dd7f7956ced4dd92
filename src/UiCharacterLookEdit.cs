/*
 * Panel for the look editor. Open binds the controller, shows the character name and rebuilds one
 * selector row per fixed slot from the controller's previews for the character's gender.
 * RefreshForCurrentCharacter pushes the character's current parts to the visible rows. Saving has
 * the controller write the look back, then hides the panel, restores the camera and returns to the
 * previous editor mode.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class UiCharacterLookEdit : MonoBehaviour
{
    public UiEqSelectItem UiEqSelectItemPrefab;
    public Transform UiEqSelectItemHolder;
    public TextMeshProUGUI Name;
    public Slot SelectedSlot = Slot.Null;

    private CharacterEditorLookController _controller;
    private List<UiEqSelectItem> _uiSelectItems = new List<UiEqSelectItem>();
    private bool _eqPreviewInitialized = false;
    /// <summary>
    /// Reads through the controller, so it is usable only after Open.
    /// </summary>
    private CharacterBaseData _selectedChar { get { return _controller.SelectedCharacter; } }
    /// <summary>
    /// Rows currently showing no part add nothing, so the result can hold fewer entries than there
    /// are rows.
    /// </summary>
    public List<EqPrefabPreview> GetSelectedEqParts()
    {
        var list = new List<EqPrefabPreview>();
        for (int i = 0; i < _uiSelectItems.Count; i++)
        {
            if (_uiSelectItems[i].SelectedEqPart != null)
            {
                list.Add(_uiSelectItems[i].SelectedEqPart);
            }
        }
        return list;
    }
    public void BackToEditClick()
    {
        gameObject.SetActive(false);
        _controller.BackCameraPosition();
       EditorSTF.MainController.RequestPreviousMode();
    }
    public void SelectSlot(Slot slot)
    {
        SelectedSlot = slot;
    }
    /// <summary>
    /// Inactive rows are skipped; Init hides rows whose slot has no choices.
    /// </summary>
    public void RefreshForCurrentCharacter(CharacterBaseData charData)
    {
        for (int i = 0; i < _uiSelectItems.Count; i++)
        {
            if (_uiSelectItems[i].gameObject.activeSelf)
            {
                _uiSelectItems[i].Refresh(charData);
            }
        }
    }
    private void SetUi()
    {
        Name.text = _selectedChar.Name;
    }
    public void Open(CharacterEditorLookController controller)
    {
        _controller = controller;
        SetUi();
        InitEqSelectPreview();
        gameObject.SetActive(true);
    }
    public void RotateViaButton(bool right)
    {
        _controller.RotateByButton(right);
    }
    public void Close()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// The look is saved before the panel closes and the camera returns.
    /// </summary>
    public void SaveLookClick()
    {
        _controller.SaveLook();
        BackToEditClick();
    }
    /// <summary>
    /// Existing rows are destroyed before new ones are built, so reopening does not stack rows; the
    /// Null slot is the second row.
    /// </summary>
    private void InitEqSelectPreview()
    {
        for (int i = 0; i < _uiSelectItems.Count; i++)
        {
            Destroy(_uiSelectItems[i].gameObject);
        }
        _uiSelectItems.Clear();
        var slots = new Slot[] {
            Slot.Helmet
            , Slot.Null
            , Slot.Beard
            , Slot.Shoulders
            , Slot.Armor
            , Slot.Gloves
            , Slot.Weapon
            , Slot.Shield
            , Slot.Belt
            , Slot.Legs
            , Slot.Boots };
        for (int i = 0; i < slots.Length; i++)
        {
            var newItem = Instantiate(UiEqSelectItemPrefab, UiEqSelectItemHolder);
            var slot = slots[i];
            newItem.Init(_controller.GetEqPreviewForSlot(slot, _selectedChar.Gender), slot,this,true);
            _uiSelectItems.Add(newItem);
        }
    }
    private void ClearPreview()
    {
        for (int i = 0; i < _uiSelectItems.Count; i++)
        {
            _uiSelectItems[i].Destroy();
        }
        
    }
}
