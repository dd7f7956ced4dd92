/*
 * Sickness-healing item component: a character can receive each item id only once, and only while
 * health is not Sickness0.
 */
using System;
using System.Linq;

[Serializable]
public class ItemComponentHealSickness : ItemComponentBase
{
	public float UseTime = 2f;
	[SiegeEditorGroup("ItemComponentHealSicknessQualityData")]
	public bool GoodQuality;
	[SiegeEditorGroup("ItemComponentHealSicknessQualityData")]
	public bool PoorQuality;

	public ItemComponentHealSickness()
	{
	}

	public ItemComponentHealSickness(ItemComponentType type) : base(type)
	{
	}

	public override bool CanBeUsed(int itemId, Character character)
	{
		// HealItemsApplied blocks reusing the same item id on one character.
		if (character.HealItemsApplied.Contains(itemId))
			return false;

		return character.Statistics.GetHealthStatistics() != Statistics.Sickness0;
	}

	public override bool Use(Item item, CharacterAction charAction)
	{
		base.Use(item, charAction);
		var scenario = StaticTagFinder.GameModeManager.ActualMode;
		// In CASTLE_NO_PAUSE only common-inventory items are handled, by an eating place chosen by
		// item id; from any other container Use returns false.
		if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE_NO_PAUSE))
		{
			if (item.InInventory.ItemPlace == ItemContainer.CommonInventory)
			{
				var eatingPlace = StaticTagFinder.InteractiveObjectManager.GetProperEatingPlace(item.Id);
				return eatingPlace.SendSelectedCharacterToWork(item);
			}
		}
		else
		{
			// Outside that mode, the given action applies the item, or the selected character's
			// action when none is given.
			if (charAction != null)
			{
				return charAction.EatingObject.StartEatItem(charAction, item);
			}
			return StaticTagFinder.UnitsManager.SelectedCharacterAction.EatingObject.StartEatItem(StaticTagFinder.UnitsManager.SelectedCharacterAction, item);
		}

		return false;
	}

	public override float GetUseTime()
	{
		return UseTime;
	}
}
