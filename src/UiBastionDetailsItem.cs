using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item row of the bastion: the item's icon and name with either its amount in the bastion or
/// a change to it. With a preview item the amount reads "now/max" and is coloured when the items
/// waiting in the bastion box would change it.
/// </summary>
public class UiBastionDetailsItem : MonoBehaviour
{
    public Image Icon;
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI AmountText;
    public Color DefaultColor = Color.white;
    public Color AddedColor = Color.green;
    public Color LessColor = Color.red;

    public int ItemId { get; private set; }

    /// <summary>
    /// A change of a battle, shown signed, e.g. -3 or +2.
    /// </summary>
    public void Init(BastionItemChange itemChange)
    {
        SetItem(itemChange.ItemID);
        AmountText.text = itemChange.Change > 0 ? "+" + itemChange.Change : itemChange.Change.ToString();
        AmountText.color = itemChange.Change < 0 ? LessColor : itemChange.Change > 0 ? AddedColor : DefaultColor;
    }

    /// <summary>
    /// The amount shown is the preview's, against the preview's maximum; more than now is
    /// coloured as added, less as less.
    /// </summary>
    public void Init(BastionItemInGame item, BastionItemInGame previewItem)
    {
        SetItem(item.Id);
        AmountText.text = string.Format("{0}/{1}", previewItem.Amount, (int)previewItem.MaxAmount);
        AmountText.color = previewItem.Amount > item.Amount ? AddedColor : previewItem.Amount < item.Amount ? LessColor : DefaultColor;
    }

    private void SetItem(int itemId)
    {
        ItemId = itemId;
        Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(itemId);

        if (Icon != null && StaticTagFinder.ItemDatabase.IconExists(itemId))
        {
            Icon.sprite = StaticTagFinder.ItemDatabase.GetSpriteForItem(itemId);
        }

        if (NameText != null)
        {
            NameText.text = item != null ? LanguageManager.Translate(item.Name) : string.Empty;
        }
    }
}
