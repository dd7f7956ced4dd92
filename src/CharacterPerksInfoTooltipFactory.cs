/*
 * Builds the character perk tooltip once under TooltipHolder. Every request re-initialises that
 * same instance with the character data given to the constructor.
 */
using UnityEngine;

public class CharacterPerksInfoTooltipFactory : TooltipFactoryBase
{
    CharacterPerksInfoTooltipBehaviour _cachedTooltip;

    CharacterBaseData _characterBaseData;

    public CharacterPerksInfoTooltipFactory(CharacterBaseData characterBaseData)
    {
        _characterBaseData = characterBaseData;
    }

    public override TooltipModel TooltipModel => TooltipModel.CharacterPerkInfo;

    public override TooltipBehaviourBase CreateTooltip(TooltipBehaviourBase tooltipPrefab, float preferedWidth, float preferedHeight)
    {
        // Only the first call instantiates; later calls reuse the instance and just refresh its
        // perk rows.
        if(_cachedTooltip == null)
        {
            TooltipBehaviourBase tooltipRef = Object.Instantiate(tooltipPrefab, StaticTagFinder.TooltipManager.TooltipHolder);
            _cachedTooltip = tooltipRef as CharacterPerksInfoTooltipBehaviour;
        }
        _cachedTooltip.Init(_characterBaseData);
        return _cachedTooltip;
    }
}
