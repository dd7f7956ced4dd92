/// <summary>
/// On the first request it creates the character tooltip from the prefab under the tooltip holder
/// and keeps it. Every request re-runs Init with the constructor's character, so the texts and perk
/// rows are refreshed rather than rebuilt.
/// </summary>
public class CharacterProfessionTooltipFactory : TooltipFactoryBase
{
	public override TooltipModel TooltipModel => TooltipModel.CharacterNameProfessionPerks;

	private CharacterProfessionTooltipBehaviour _cachedTooltip;

	private CharacterBaseData _characterBaseData;

	public CharacterProfessionTooltipFactory(CharacterBaseData characterBaseData)
	{
		_characterBaseData = characterBaseData;
	}

	public override TooltipBehaviourBase CreateTooltip(TooltipBehaviourBase tooltipPrefab, float preferedWidth, float preferedHeight)
	{
		if (_cachedTooltip == null)
		{
			TooltipBehaviourBase original = UnityEngine.Object.Instantiate(tooltipPrefab, StaticTagFinder.TooltipManager.TooltipHolder);
			_cachedTooltip = original as CharacterProfessionTooltipBehaviour;
		}
		_cachedTooltip.Init(_characterBaseData);
		return _cachedTooltip;
	}
}
