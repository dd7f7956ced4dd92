/*
 * One selector row for an equipment slot, holding that slot's choices, where a null entry means no
 * part. Next and previous step through the choices with wrap-around. Moving onto a part fires its
 * Select event, and moving onto the empty entry unequips the previous part. Refresh points the
 * index at the part the character data names, and the label shows the slot name with the index, or
 * "None".
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UiEqSelectItem : MonoBehaviour
{

    public Slot Slot;
    public TextMeshProUGUI SlotName;
    public TextMeshProUGUI PrefabName;
    public Button SelectButton;
    public GameObject Mask;

    private EqPrefabPreview[] _eqPreviewItems;
    private int _currentEqIndex;
    private UiCharacterLookEdit _controller;
    /// <summary>
    /// Null before Init and whenever the current entry is the empty one.
    /// </summary>
    public EqPrefabPreview SelectedEqPart
    {
        get
        {
            return _eqPreviewItems != null && _currentEqIndex < _eqPreviewItems.Length ? _eqPreviewItems[_currentEqIndex] : null;
        }
    }

    /// <summary>
    /// Rows with no choices are hidden and return early. The mask is shown only for weapon and
    /// shield rows in character view.
    /// </summary>
    public void Init(EqPrefabPreview[] eqpreviewItems, Slot slot, UiCharacterLookEdit controller, bool characterView)
    {
        _controller = controller;
        Slot = slot;
        _eqPreviewItems = eqpreviewItems;
        if (eqpreviewItems == null || eqpreviewItems.Length == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        SlotName.text = GetNameFromEnum(slot);
        SetUiText();

        Mask.SetActive((slot == Slot.Weapon || slot == Slot.Shield) && characterView);
    }
    /// <summary>
    /// If several entries share the name the last match wins; no match keeps the current index.
    /// </summary>
    public void SelectEqPreview(string eqPartName)
    {

        for (int i = 0; i < _eqPreviewItems.Length; i++)
        {
            if (_eqPreviewItems[i] != null && _eqPreviewItems[i].EqPartName == eqPartName)
            {
                _currentEqIndex = i;
            }
        }
        SetUiText();
    }
    /// <summary>
    /// An empty or missing name selects the null entry; among several matches the last wins.
    /// </summary>
    public void Refresh(CharacterBaseData charData)
    {
        var eqPrefabName = charData.GetEqPrefabName(Slot);
        for (int i = 0; i < _eqPreviewItems.Length; i++)
        {
            if ((_eqPreviewItems[i] == null && string.IsNullOrEmpty(eqPrefabName))
                || (_eqPreviewItems[i] != null && (_eqPreviewItems[i].EqPartName == eqPrefabName)))
            {
                _currentEqIndex = i;
            }
        }
        SetUiText();
    }
    private void SetUiText()
    {
        // The third entry of the Head row shows "Head 2"; when the empty entry sits at index 0,
        // parts are numbered from 1.
        PrefabName.text = _eqPreviewItems[_currentEqIndex] == null ? "None" : string.Format("{0} {1}", SlotName.text, _currentEqIndex);
    }
    public void ShowPreviewClick()
    {
        if (SelectedEqPart != null)
        {
            SelectedEqPart.ShowPreview();
        }
    }
    /// <summary>
    /// With 3 choices, stepping from index 2 wraps to 0.
    /// </summary>
    public void NextEqItemClick()
    {
        Debug.Log("next item");
        var prevIndex = _currentEqIndex;
        _currentEqIndex++;
        if (_currentEqIndex >= _eqPreviewItems.Length)
        {
            _currentEqIndex = 0;
        }
        ManageEqSwicth(prevIndex);
    }
    public void PreviousItemClick()
    {
        Debug.Log("Previous item");
        var prevIndex = _currentEqIndex;
        _currentEqIndex--;
        if (_currentEqIndex < 0)
        {
            _currentEqIndex = _eqPreviewItems.Length - 1;
        }

        ManageEqSwicth(prevIndex);
    }
    /// <summary>
    /// From a part to the empty entry the previous part is unequipped; onto any part its Select
    /// event fires, and the controller clears the slot before equipping.
    /// </summary>
    private void ManageEqSwicth(int prevIndex)
    {
        if (_eqPreviewItems[_currentEqIndex] == null)
        {
            if (_eqPreviewItems[prevIndex] != null)
            {
                _eqPreviewItems[prevIndex].UnEquip();
            }

        }
        else
        {
            _eqPreviewItems[_currentEqIndex].Select();
        }
        SetUiText();
    }
    /// <summary>
    /// Destroys the selected preview object along with the row itself.
    /// </summary>
    public void Destroy()
    {
        if (SelectedEqPart != null)
        {
            Destroy(SelectedEqPart.gameObject);
        }
        Destroy(gameObject);
    }
    /// <summary>
    /// Slot.Null is labelled "Face"; slots not listed get an empty label.
    /// </summary>
    private static string GetNameFromEnum(Slot slot)
    {
        switch (slot)
        {
            case Slot.Helmet:
                return "Head";
            case Slot.Shoulders:
                return "Shoulders";
            case Slot.Armor:
                return "Torso";
            case Slot.Gloves:
                return "Hands";
            case Slot.Legs:
                return "Legs";
            case Slot.Boots:
                return "Feet";
            case Slot.Belt:
                return "Belt";
            case Slot.Beard:
                return "Face hair";
            case Slot.Null:
                return "Face";
            case Slot.Weapon:
                return "Weapon";
            case Slot.Shield:
                return "Shield";
        }
        return string.Empty;
    }
}
