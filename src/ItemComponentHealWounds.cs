/*
 * Wound-healing item component, built like the sickness healer but gated on the hit-point
 * statistic not being Wounds0.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class ItemComponentHealWounds : ItemComponentBase
{
    /// <summary>
    /// UseTime has no default, so it is 0 unless set.
    /// </summary>
    public float UseTime;
    [SiegeEditorGroup("ItemComponentHealWoundsQualityData")]
    public bool GoodQuality; 
	[SiegeEditorGroup("ItemComponentHealWoundsQualityData")]
    public bool PoorQuality;   

    public ItemComponentHealWounds()
    {
    }

    public ItemComponentHealWounds(ItemComponentType type) : base(type)
    {
    }

    /// <summary>
    /// Reports only GoodQuality; PoorQuality plays no part here.
    /// </summary>
    public bool IsBetterHealingItem => GoodQuality;

    public override bool Use(Item item, CharacterAction charAction)
    {
        base.Use(item, charAction);
        var scenario = StaticTagFinder.GameModeManager.ActualMode;
        // In CASTLE_NO_PAUSE, items outside the common inventory fall through to return false.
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
            // In other modes, the given action is used first, otherwise the selected character's
            // action.
            if (charAction != null)
            {
                return charAction.EatingObject.StartEatItem(charAction, item);
            }
            return StaticTagFinder.UnitsManager.SelectedCharacterAction.EatingObject.StartEatItem(StaticTagFinder.UnitsManager.SelectedCharacterAction, item);
        }

        return false;
    }

    public override bool CanBeUsed(int itemId, Character character)
    {
	    // An item id already in HealItemsApplied cannot be used again on that character.
	    if (character.HealItemsApplied.Contains(itemId))
		    return false;

        return character.Statistics.GetHitPointsStatistics() != Statistics.Wounds0;
    }

    public override float GetUseTime()
    {
        return UseTime;
    }
}
