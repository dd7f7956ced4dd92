/*
 * Food item component: usable only with a positive FeedValue while hunger is not Hunger0; eating
 * takes FeedTime seconds.
 */
using System;

[Serializable]
public class ItemComponentFood : ItemComponentBase
{
	public float FeedValue;
	public float FeedTime = 2f;

	public ItemComponentFood(ItemComponentType type)
		: base(type)
	{
	}

	public ItemComponentFood()
	{
	}

	public override bool CanBeUsed(int itemId, Character character)
	{
		if (FeedValue > 0f)
		{
			return character.Statistics.GetHungerStatistics() != Statistics.Hunger0;
		}
		return false;
	}

	public override bool Use(Item item, CharacterAction charAction)
	{
		base.Use(item, charAction);
		var scenario = StaticTagFinder.GameModeManager.ActualMode;
		// Only CASTLE mode with the item in the common inventory sends it to an eating place
		// picked by item id; otherwise the given action, or else the selected character's action,
		// eats it directly.
		if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE) && item.InInventory.ItemPlace == ItemContainer.CommonInventory)
		{
			var eatingPlace = StaticTagFinder.InteractiveObjectManager.GetProperEatingPlace(item.Id);
			return eatingPlace.SendSelectedCharacterToWork(item);
		}
		if (charAction != null)
		{
			return charAction.EatingObject.StartEatItem(charAction, item);
		}
		return StaticTagFinder.UnitsManager.SelectedCharacterAction.EatingObject.StartEatItem(StaticTagFinder.UnitsManager.SelectedCharacterAction, item);

	}

	public override float GetUseTime()
	{
		return FeedTime;
	}
}
