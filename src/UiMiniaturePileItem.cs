/*
 * Fills a small pile slot from either a random-value entry or an item info. A lootpack shows the
 * shared lootpack icon and its number as "#n", and a plain item shows its sprite and amount.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiMiniaturePileItem : MonoBehaviour
{
	public Image Image;
	public Image BackgroundImage;
	public TextMeshProUGUI Text;
	public TextMeshProUGUI MiniText;

	public void Init(RandomValue itemData)
	{
		// A value of -1 means the entry is not a lootpack. If neither branch matches, the image
		// keeps its previous sprite but is still enabled.
		if (itemData.LootpackId != -1)
		{
			Image.sprite = StaticTagFinder.ItemDatabase.GetLootpackIcon();
			Text.text = string.Format("#{0}", itemData.LootpackId);
		}
		else if (StaticTagFinder.ItemDatabase.IconExists(itemData.Id))
		{
			Image.sprite = StaticTagFinder.ItemDatabase.GetSpriteForItem(itemData.Id);
			MiniText.text = itemData.GetAmount();
		}

		Image.enabled = true;
	}

	public void Init(ItemInfo itemData)
	{
		if (itemData.LootpackIndex != -1)
		{
			Image.sprite = StaticTagFinder.ItemDatabase.GetLootpackIcon();
			Text.text = string.Format("#{0}", itemData.LootpackIndex);
		}
		else if (StaticTagFinder.ItemDatabase.IconExists(itemData.Id))
		{
			Image.sprite = StaticTagFinder.ItemDatabase.GetSpriteForItem(itemData.Id);
			MiniText.text = itemData.Amount.ToString();
		}
		
		Image.enabled = true;
	}
}
