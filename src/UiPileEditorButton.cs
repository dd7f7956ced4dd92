/*
 * Pile marker button that fills a shared items preview with the pile's data on hover and hides it
 * on exit, both only while the button's object is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiPileEditorButton : UiObjectEditorButton, IPointerExitHandler, IPointerEnterHandler
{
	public UiItemsPreview UiItemsPreview;
	public RectTransform PreviewOffset;

	public int PileId { get { return _pileObjectSpeaker.PileBaseData.Id; }}
	
	/// <summary>
	/// The as cast yields null for a non-pile speaker, which ShowPreview checks; PileId requires a
	/// pile speaker.
	/// </summary>
	private PileObjectSpeaker _pileObjectSpeaker { get { return _speaker as PileObjectSpeaker; } }

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if (Button.gameObject.activeSelf)
		{
			ShowPreview();
		}
	}

	public void ShowPreview()
	{
		// Moves this button last among its siblings so it draws on top of them.
		transform.SetAsLastSibling();
		if (_pileObjectSpeaker  != null)
		{
			UiItemsPreview.Init(_pileObjectSpeaker.PileBaseData); 
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);		
		if (Button.gameObject.activeSelf)
		{
			UiItemsPreview.Hide();
		}
	}
}
