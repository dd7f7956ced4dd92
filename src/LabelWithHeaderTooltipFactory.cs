/// <summary>
/// Builds one header-plus-label tooltip and reuses it. It measures both texts on the briefly active
/// instance, then passes a fresh LabelWithHeaderTooltip with the chosen size to SetupTooltip. The
/// instance is inactive on return.
/// </summary>
public class LabelWithHeaderTooltipFactory : TooltipFactoryBase
{
	private LabelWithHeaderTooltipBehaviour _cachedTooltipInstance;

	private readonly string _label;

	private readonly string _header;

	public override TooltipModel TooltipModel => TooltipModel.LabelWithHeader;

	public LabelWithHeaderTooltipFactory(string header, string label)
	{
		_label = label;
		_header = header;
	}

	public override TooltipBehaviourBase CreateTooltip(TooltipBehaviourBase tooltipPrefab, float preferredWidth, float preferredHeight)
	{
		if (_cachedTooltipInstance == null)
		{
			TooltipBehaviourBase tooltipInstance = UnityEngine.Object.Instantiate(tooltipPrefab, StaticTagFinder.TooltipManager.TooltipHolder);
			_cachedTooltipInstance = tooltipInstance as LabelWithHeaderTooltipBehaviour;
		}
		_cachedTooltipInstance.gameObject.SetActive(true);
		_cachedTooltipInstance.MainTextComponent.text = _label;
		_cachedTooltipInstance.HeaderTextComponent.text = _header;
		// The meshes are rebuilt so the preferred sizes reflect the text just assigned.
		_cachedTooltipInstance.MainTextComponent.ForceMeshUpdate();
		_cachedTooltipInstance.HeaderTextComponent.ForceMeshUpdate();
		// The width is the wider text plus 50, and the height is the two heights added together.
		// For example, main 120 and header 160 give a width of 210; with a 200 limit the width
		// becomes 200 and the height NaN, so the layout decides the height.
		float width = ((!(_cachedTooltipInstance.MainTextComponent.preferredWidth > _cachedTooltipInstance.HeaderTextComponent.preferredWidth)) ? (_cachedTooltipInstance.HeaderTextComponent.preferredWidth + 50f) : (_cachedTooltipInstance.MainTextComponent.preferredWidth + 50f));
		float preferedHeight = _cachedTooltipInstance.MainTextComponent.preferredHeight + _cachedTooltipInstance.HeaderTextComponent.preferredHeight;
		_cachedTooltipInstance.gameObject.SetActive(false);
		if (width > preferredWidth)
		{
			width = preferredWidth;
			preferedHeight = float.NaN;
		}
		_cachedTooltipInstance.SetupTooltip(new LabelWithHeaderTooltip(new LabelWithHeaderTooltipHeader(_header), new LabelTooltipContent(_label), width, preferedHeight));
		return _cachedTooltipInstance;
	}
}
