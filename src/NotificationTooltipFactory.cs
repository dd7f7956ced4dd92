/// <summary>
/// Builds the notification tooltip from the prefab on the first request and reuses it after that,
/// writing the content text each time.
/// </summary>
public class NotificationTooltipFactory : TooltipFactoryBase
{
	private NotificationTooltipBehaviour _cachedTooltipInstance;

	private readonly string _content;

	private readonly NotificationData _notificationData;

	public override TooltipModel TooltipModel => TooltipModel.Notification;

	public NotificationTooltipFactory(string contentText, NotificationData notificationData)
	{
		_notificationData = notificationData;
		_content = contentText;
	}

	public override TooltipBehaviourBase CreateTooltip(TooltipBehaviourBase tooltipPrefab, float preferedWidth, float preferedHeight)
	{
		if (_cachedTooltipInstance == null)
		{
			TooltipBehaviourBase original = UnityEngine.Object.Instantiate(tooltipPrefab, StaticTagFinder.TooltipManager.TooltipHolder);
			_cachedTooltipInstance = original as NotificationTooltipBehaviour;
		}
		_cachedTooltipInstance.ContentText.text = _content;
		// The left hint holder is shown only when the notification's Location is not None, and it
		// is hidden again on reuse otherwise.
		_cachedTooltipInstance.LeftHintHolder.SetActive(_notificationData.Location != NotificationLocation.None);
		return _cachedTooltipInstance;
	}
}
