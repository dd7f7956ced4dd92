/*
 * Shows both header parts on one line at first; one frame later, if that line is too tall, it
 * splits them across two text fields. Init must run first because it resets the flag that Update
 * sets after its single check.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatusIconTooltipBehaviour : TooltipBehaviourBase
{
	public RectTransform HolderRect;

	public TextMeshProUGUI NameText;

	public TextMeshProUGUI ContentText;

	public TextMeshProUGUI AdditionalInfoText;

	public GameObject Spacer;

	public LayoutElement LayoutElement;

	public LayoutElement NameLayoutElement;

	public LayoutElement ContentLayoutElement;

	private bool _updateChecked;

	private string _headerText;

	private string _headerPart2Text;

	private int _headerStretchMinHeight = 40;

	private void Update()
	{
		if (!_updateChecked)
		{
			float height = NameText.rectTransform.GetHeight();
			// If the height is above 40, part one alone goes back into NameText and part two moves
			// to AdditionalInfoText.
			if (height > _headerStretchMinHeight)
			{
				AdditionalInfoText.gameObject.SetActive(true);
				NameText.text = _headerText;
				AdditionalInfoText.text = _headerPart2Text;
			}
			_updateChecked = true;
		}
	}

	public void Init(string headerText, string headerPart2Text, string contentText)
	{
		_headerText = headerText;
		_headerPart2Text = headerPart2Text;
		_updateChecked = false;
		Vector2 anchoredPosition = HolderRect.anchoredPosition;
		AdditionalInfoText.gameObject.SetActive(false);
		NameText.text = $"{headerText} {headerPart2Text}";
		if (string.IsNullOrEmpty(contentText))
		{
			NameLayoutElement.preferredWidth = -1f;
			// With no content the name width is unconstrained, and the holder moves by half the
			// content width minus the name width. For example, content 300 and name 100 give +50.
			HolderRect.anchoredPosition = anchoredPosition + new Vector2(ContentLayoutElement.preferredWidth / 2f - NameText.preferredWidth, 0f);
		}
		else
		{
			NameLayoutElement.preferredWidth = ContentLayoutElement.preferredWidth;
		}
	}

	public override void SetupTooltip(ITooltip tooltipData)
	{
	}
}
