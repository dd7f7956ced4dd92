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
  /// The icon is always set. The amount text is written only for items whose MaxStack is 1 or less.
  /// </summary>
  public void SetItem(int id, int amount)
  {
    Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(id);
    Icon.sprite = item.Icon;

    if (item.MaxStack > 1)
    {
      return;
    }
    Amount.text = amount.ToString();
  }
}
