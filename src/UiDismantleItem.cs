/*
 * Shows one item entry with its icon and amount, and shows or hides an item tooltip on hover.
 * While the siege editor is active it uses the editor's tooltip, and otherwise the game UI
 * manager's tooltip.
 */
using static EditorSTF;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiDismantleItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image Image;
    public TextMeshProUGUI AmountText;

    private Item _itemDbRef;

    public void Init(ItemInfo itemInfo)
    {
        // The item is looked up in the database by id. The tooltip gets this database reference,
        // while the amount shown comes from the ItemInfo.
        _itemDbRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(itemInfo.Id);
        Image.sprite = _itemDbRef.Icon;
        AmountText.text = itemInfo.Amount.ToString();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (SiegeEditorMainController.IsEditor)
        {
            EditorSTF.UiEditorManager.UiItemTooltip.ShowItemTooltip(_itemDbRef);
        }
        else
        {
            UiManager.Instance.UiItemToolTip.ShowItemTooltip( _itemDbRef );
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (SiegeEditorMainController.IsEditor)
        {
            EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();
        }
        else
        {
            UiManager.Instance.UiItemToolTip.HideItemTooltip();
        }
    }
}
