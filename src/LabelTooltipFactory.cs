/// <summary>
/// Builds one label tooltip instance and reuses it, measures the label to choose a size, and passes
/// a fresh LabelTooltip to SetupTooltip. The instance is inactive on return.
/// </summary>
public class LabelTooltipFactory : TooltipFactoryBase
{
	private LabelTooltipBehaviour _cachedTooltipInstance;

	private readonly string _label;

	public override TooltipModel TooltipModel => TooltipModel.Label;

	public LabelTooltipFactory(string label)
	{
		_label = label;
	}

	public override TooltipBehaviourBase CreateTooltip(TooltipBehaviourBase tooltipPrefab, float preferredWidth, float preferredHeight)
	{
		if (_cachedTooltipInstance == null)
		{
			TooltipBehaviourBase tooltipInstance = UnityEngine.Object.Instantiate(tooltipPrefab, StaticTagFinder.TooltipManager.TooltipHolder);
			_cachedTooltipInstance = tooltipInstance as LabelTooltipBehaviour;
		}
		_cachedTooltipInstance.gameObject.SetActive(true);
		_cachedTooltipInstance.MainTextComponent.text = _label;
		// The object is briefly active so TextMeshPro reports preferred sizes, and 30 adds
		// padding. For example, text 200 wide gives 230; with a 180 limit the width becomes 180
		// and the height NaN, so the layout sets the height as the text wraps.
		float width = _cachedTooltipInstance.MainTextComponent.preferredWidth + 30f;
		float preferedHeight = _cachedTooltipInstance.MainTextComponent.preferredHeight;
		_cachedTooltipInstance.gameObject.SetActive(false);
		if (width > preferredWidth)
		{
			width = preferredWidth;
			preferedHeight = float.NaN;
		}
		_cachedTooltipInstance.SetupTooltip(new LabelTooltip(new LabelTooltipContent(_label), width, preferedHeight));
		return _cachedTooltipInstance;
	}
}
