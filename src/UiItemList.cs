/*
 * Holds scene references for an item list view; the class itself has no behaviour.
 */
using static EditorSTF;
using TMPro;
using UnityEngine;

public class UiItemList : MonoBehaviour
{
    public TextMeshProUGUI IndexText;
    public Transform ItemsHolder;
    public UiListInventoryEditor UiInventory;
    public UiCraftingItemDropField UiItemDropFieldPrefab;
    public UiCraftingItem UiItemPrefab;
}
