/// <summary>
/// Builds the status icon tooltip from the prefab on the first request and reuses it after that. It
/// shows the content text and spacer only when there is content, then passes the header parts and
/// content to Init.
/// </summary>
public class StatusIconTooltipFactory : TooltipFactoryBase
{
	private StatusIconTooltipBehaviour _cachedTooltipInstance;

	private readonly float _width;

	private readonly string _content;

	private readonly string _header;

	private readonly string _headerPart2Text;

	public override TooltipModel TooltipModel => TooltipModel.StatusIcon;

	/// <summary>
	/// Content defaults to empty, which hides the content text and spacer and makes Init reposition
	/// the header holder.
	/// </summary>
	public StatusIconTooltipFactory(string headerText, string headerPart2Text, float width, string contentText = "")
	{
		_width = width;
		_header = headerText;
		_headerPart2Text = headerPart2Text;
		_content = contentText;
	}

	public override TooltipBehaviourBase CreateTooltip(TooltipBehaviourBase tooltipPrefab, float preferedWidth, float preferedHeight)
	{
		if (_cachedTooltipInstance == null)
		{
			TooltipBehaviourBase tooltipInstance = UnityEngine.Object.Instantiate(tooltipPrefab, StaticTagFinder.TooltipManager.TooltipHolder);
			_cachedTooltipInstance = tooltipInstance as StatusIconTooltipBehaviour;
		}
		bool hasContent = !string.IsNullOrEmpty(_content);
		_cachedTooltipInstance.ContentText.text = _content;
		_cachedTooltipInstance.ContentText.gameObject.SetActive(hasContent);
		_cachedTooltipInstance.Spacer.SetActive(hasContent);
		_cachedTooltipInstance.Init(_header, _headerPart2Text, _content);
		return _cachedTooltipInstance;
	}
}
