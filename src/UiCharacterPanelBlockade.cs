/*
 * Shows or hides an inventory mask for the character panel. MaskInventory always shows it, while
 * UnmaskInventory hides it only when every check in TryToUnmaskInventory passes. Extra mask
 * objects can be recorded in a list, each at most once.
 */
using System;using System.Collections.Generic;using UnityEngine;using UnityEngine.UI;public class UiCharacterPanelBlockade:MonoBehaviour{
    public GameObject CardMask;public GameObject InventoryMask;List<GameObject>_additionalMasks=new List<GameObject>();
    public void MaskInventory(){InventoryMask.SetActive(true);}
    public void UnmaskInventory(){Character selectedChar=StaticTagFinder.UnitsManager.SelectedCharacter;TryToUnmaskInventory();}bool IsCommonInventoryOpenAndCharacterOutside(){
        Character selectedChar=StaticTagFinder.UnitsManager.SelectedCharacter;return StaticTagFinder.CommonInventory.IsActive&&!selectedChar.IsInsideCastle;
    }void TryToUnmaskInventory(){
        Character selectedChar=StaticTagFinder.UnitsManager.SelectedCharacter;bool nightChoiceIsOpen=StaticTagFinder.WindowsManager.UiWindowNightChoices.IsWindowOpen();
        // The mask is hidden only if a character is selected, it is not flagged
        // WasSelectedInactive, the night choices window is closed, and the common inventory is not
        // open while that character is outside the castle. Otherwise the mask stays on.
        if(selectedChar!=null&&!selectedChar.WasSelectedInactive&&!IsCommonInventoryOpenAndCharacterOutside()&&!nightChoiceIsOpen){InventoryMask.SetActive(false);}
    }public void RegisterToBlock(GameObject mask){if(!_additionalMasks.Contains(mask)){_additionalMasks.Add(mask);}}public void UnregisterToBlock(GameObject mask){if(_additionalMasks.Contains(mask)){_additionalMasks.Remove(mask);}}
}
