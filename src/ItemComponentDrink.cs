/*
 * Drinkable item component: usable while thirst is not Thirst0, takes DrinkTime seconds, and Use
 * hands the item to an eating object.
 */
using System;

[Serializable]
public class ItemComponentDrink : ItemComponentBase
{
	public float ThirstRegen = 10f;
	public float DrinkTime = 3f;

	public ItemComponentDrink(ItemComponentType type)
		: base(type)
	{
	}

	public ItemComponentDrink()
	{
	}

	public override bool Use(Item item, CharacterAction characterAction)
	{
		base.Use(item, characterAction);

		// In CASTLE_NO_PAUSE, common-inventory items go to an eating place chosen by item id
		// instead of straight to a character; water-skin and other items use the given action's
		// eating object.
		if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE_NO_PAUSE))
		{
			if (item.InInventory.ItemPlace == ItemContainer.CommonInventory)
			{
				var eatingPlace = StaticTagFinder.InteractiveObjectManager.GetProperEatingPlace(item.Id);
				return eatingPlace.SendSelectedCharacterToWork(item);
			}

			if (item.InInventory.ItemPlace == ItemContainer.WaterSkin && characterAction != null)
			{
				var eatingObject = characterAction.EatingObject;
				return eatingObject.StartEatItem(characterAction, item);
			}

			if (characterAction != null)
			{
				return characterAction.EatingObject.StartEatItem(characterAction, item);
			}
			// Without an action, the currently selected character's action drinks the item.
			return StaticTagFinder.UnitsManager.SelectedCharacterAction.EatingObject.StartEatItem(StaticTagFinder.UnitsManager.SelectedCharacterAction, item);
		}
		if (characterAction != null)
		{
			return characterAction.EatingObject.StartEatItem(characterAction, item);
		}
		return StaticTagFinder.UnitsManager.SelectedCharacterAction.EatingObject.StartEatItem(StaticTagFinder.UnitsManager.SelectedCharacterAction, item);
	}

	public override bool CanBeUsed(int itemId, Character character)
	{
		// A ThirstRegen of zero or less makes the drink never usable.
		if (ThirstRegen > 0f)
		{
			return character.Statistics.GetThirstStatistics() != Statistics.Thirst0;
		}
		return false;
	}

	public override float GetUseTime()
	{
		return DrinkTime;
	}
}
