using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class handling single recipe placed as selected or preview in general recipe panel
/// </summary>
public class UiWorkshopRecipeItem : MonoBehaviour
{
  public Image Icon;
  public Text  Amount;

  /// <summary>
  /// The icon is always set. The amount is shown only for items that stack; an item whose MaxStack is
  /// 1 or less shows none.
  /// </summary>
  public void SetItem(int id, int amount)
  {
    Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(id);
    Icon.sprite = item.Icon;

    if (item.MaxStack > 1)
    {
      Amount.text = amount.ToString();
      return;
    }
    Amount.text = string.Empty;
  }
}
