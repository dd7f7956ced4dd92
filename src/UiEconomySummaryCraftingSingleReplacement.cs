/*
 * Small entry showing one substitute ingredient's icon, amount and tooltip. Init resolves the item
 * by id and keeps it so ShowItemTooltip can open the shared item tooltip for it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEconomySummaryCraftingSingleReplacement : MonoBehaviour
{
    public Image ItemIcon;
    public TextMeshProUGUI Amount;
    public UiItemTooltipForwarder ItemTooltip;

    private Item _item;

    public void Init(ItemInfo item)
    {
        _item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(item.Id);
        ItemIcon.sprite = _item.Icon;
        Amount.text = item.Amount.ToString();
        ItemTooltip.Setup(_item);
    }

    /// <summary>
    /// Toggled in groups by the recipe row's SetReplacementsState.
    /// </summary>
    public void SetActive(bool state)
    {
        gameObject.SetActive(state);
    }

    public void ShowItemTooltip()
    {
        UiManager.Instance.UiItemToolTip.ShowItemTooltip(_item, false, false, false, false);
    }

    public void HideTooltip()
    {
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
    }
}
