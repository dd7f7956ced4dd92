/*
 * Shows one item in an editor inventory slot and routes pointer input to the editor controllers:
 * drags go through UiEditorManager's dragged-item state, a left click edits the item, a right
 * click opens a context menu and hover shows a tooltip. Init fills the icon, the amount or min–max
 * range and the lootpack labels, and may run again on a reused slot. SetBlocked stops drags and
 * double clicks and desaturates the icon and background through per-slot material copies, which
 * are created on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiEditorItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerExitHandler, IPointerEnterHandler, IPointerClickHandler
{
    public event Action<Item> OnDoubleClick;

    public Material ItemMaterial;
    public bool ShowTooltip = true;
    
    public Image Background;

    public List<RandomValue> RandomValues;
    public GameObject RandomAmountHolder;
    public Text MinAmount;
    public Text MaxAmount;
    public Text LootpackNumber;
    public Text LootpackCount;
    
    public Image Icon;
    public Text Amount;

    public IEditorItemContaier ItemContainer;

    protected bool _isContextMenuBlocked;
    protected Item _item;

    /// <summary>
    /// Created once in Awake; its event calls DoubleClickHandler, which raises OnDoubleClick with
    /// the current item.
    /// </summary>
    private DoubleClickDetector _doubleClickDetection;
    /// <summary>
    /// Makes sure the material copies are created only once per slot.
    /// </summary>
    private bool _instantiatedMaterial;
    private Material _itemMaterial;
    private Material _slotBackgroundMaterial;
    private bool _isBlocked;
    private string _greenSpriteBgPath = "gui_itemslot_group";
    private string _saturationMatValueName = "_Saturation";

    private void Awake()
    {
        if (_doubleClickDetection == null)
        {
            _doubleClickDetection = gameObject.AddComponent<DoubleClickDetector>();
            _doubleClickDetection.OnDoubleClick.AddListener(DoubleClickHandler);
        }
    }

    /// <summary>
    /// May be called again on a reused slot; an inventory is subscribed to double clicks at most
    /// once.
    /// </summary>
    public virtual void Init(Item item, IEditorItemContaier container, bool isContextMenuBlocked = false, bool hideAmount = false, EditorInventory eInventory = null)
    {
        _isContextMenuBlocked = isContextMenuBlocked;

        ItemContainer = container;            

        // The sprite changes only on first use or when the item id differs, so a second Init with
        // the same id keeps the current icon.
        if (_item == null || (_item.Id != item.Id))
        {
            Icon.sprite = item.Icon;
        }

        _item = item;

        Icon.enabled = true;

        // Lootpack labels are filled even when hideAmount is true.
        if (item is LootpackItem)
        {
            SetLootpackText();
        }

        // hideAmount wins over every other display. For a RandomItem, min 3 and max 3 shows "3" in
        // Amount, while min 1 and max 5 shows the range holder with 1 and 5.
        if (hideAmount)
        {
            Amount.gameObject.SetActive(false);
            RandomAmountHolder.SetActive(false);
        }
        else if (item is RandomItem)
        {
            int min = ((RandomItem)item).MinAmount;
            int max = ((RandomItem)item).MaxAmount;

            if (min == max)
            {
                Amount.gameObject.SetActive(true);
                RandomAmountHolder.SetActive(false);
                Amount.text = min.ToString();
            }
            else
            {
                Amount.gameObject.SetActive(false);
                RandomAmountHolder.SetActive(true);

                MinAmount.text = min.ToString();
                MaxAmount.text = max.ToString();
            }
        }
        else
        {
            Amount.text = _item.Amount.ToString();
            Amount.gameObject.SetActive(true);
            RandomAmountHolder.SetActive(false);
        }

        if (eInventory != null)
        {
            // Removing first keeps a single subscription when Init runs again with the same inventory.
            OnDoubleClick -= eInventory.DoubleClickHandler;
            OnDoubleClick += eInventory.DoubleClickHandler;
        }

        gameObject.SetActive(true);
    }

    public Item GetItem()
    {
        return _item;
    }

    private void DoubleClickHandler()
    {
        // A blocked slot raises nothing, and nothing is raised when there are no subscribers.
        if (!_isBlocked && OnDoubleClick != null)
        {
            OnDoubleClick(_item);
        }
    }

    private void SetLootpackText()
    {
        LootpackItem lootpackItem = (LootpackItem)_item;

        if (LootpackNumber != null)
        {
            LootpackNumber.text = string.Format("#{0}", lootpackItem.LootpackId);
            LootpackNumber.gameObject.SetActive(true);
        }

        if (LootpackCount != null)
        {
            var findLootpack = EditorSTF.ModData.Lootpacks.Find(x => x.Id == lootpackItem.LootpackId); // Find how many Lootpacklists are in the Lootpack
            // If no lootpack matches, the total is 0, so the label reads e.g. "(2/0)".
            int lootpackListCount = findLootpack != null ? findLootpack.LootpackLists.Count : 0;

            int lootpackCount = EditorSTF.ModData.GetLootpacksCountForLayerMask(lootpackItem.LootpackId);

            // With 2 counted for the layer mask and 5 lists, the label reads "(2/5)".
            LootpackCount.text = string.Format("({0}/{1})", lootpackCount, lootpackListCount);
            LootpackCount.gameObject.SetActive(true);
        }
    }

    public void SetBlocked(bool state)
    {
        _isBlocked = state;

        TryInitMaterial();

        if (_itemMaterial != null && _slotBackgroundMaterial != null)
        {
            // Saturation is 0 when blocked and 1 otherwise. It only changes when both copies
            // exist, so a slot without a Background keeps its saturation here.
            SetSaturationMaterial(state ? 0f : 1f);
        }
    }

    private void TryInitMaterial()
    {
        if (!_instantiatedMaterial)
        {
            // Each slot gets its own copies of ItemMaterial, so a saturation change on one slot
            // does not reach other slots that share the asset.
            _itemMaterial = new Material(ItemMaterial);

            if (Background != null)
            {
                _slotBackgroundMaterial = new Material(ItemMaterial);
                Background.material = _slotBackgroundMaterial;
            }

            Icon.material = _itemMaterial;

            _instantiatedMaterial = true;
        }
    }

    public void SetSaturationMaterial(float value)
    {
        TryInitMaterial();

        if (_itemMaterial != null)
        {
            _itemMaterial.SetFloat(_saturationMatValueName, value);

            if (Icon != null)
                Icon.ForceRefresh();

            if (_slotBackgroundMaterial != null)
            {
                _slotBackgroundMaterial.SetFloat(_saturationMatValueName, value);

                if (Background != null)
                    Background.ForceRefresh();
            }
        }
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (!_isBlocked)
        {         
            // Only unblocked slots start a drag; the manager receives the item and its source
            // container.
            EditorSTF.UiEditorManager.SetDraggedItem(_item, ItemContainer);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!_isBlocked)
        {         
            // The dragged icon follows the mouse in screen coordinates.
            EditorSTF.UiEditorManager.UiDraggedItem.transform.position = Input.mousePosition;
        }
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        // Runs even for blocked slots; it parks the dragged icon off view and clears DraggedItem.
        EditorSTF.UiEditorManager.UiDraggedItem.transform.position = EditorSTF.UiEditorManager.OutOfViewPosition;
        EditorSTF.UiEditorManager.DraggedItem = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (ShowTooltip)
        {
            EditorSTF.UiEditorManager.UiItemTooltip.ShowItemTooltip(_item, false, true, false, false);
        }
    }

    public void SetGreenBackground()
    {
        Background.sprite = StaticTagFinder.IODatabase.GetIconForPath(_greenSpriteBgPath, false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();
    }

    public void CreateNewItemClick()
    {
        EditorSTF.EditorItemsController.TryToAddNewItem();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        switch (eventData.button)
        {
            case PointerEventData.InputButton.Left:
                // A left click opens the item for editing by id; other buttons fall through the
                // switch with no effect.
                EditorSTF.EditorItemsController.TryToEdit(_item.Id);
                break;
            case PointerEventData.InputButton.Right:
                {
                    if (_isContextMenuBlocked)
                    {
                        break;
                    }

                    // The context menu opens at the slot's position, with z dropped, unless Init
                    // blocked it.
                    EditorSTF.EditorItemsController.InitContextMenu(ItemContainer, _item, (Vector2)transform.position);
                    break;
                }
        }
    }
}
