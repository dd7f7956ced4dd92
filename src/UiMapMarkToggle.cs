/*
 * Checkbox row that also shows a map mark's icon and uses the mark's text as the preview's
 * tooltip.
 */
using UnityEngine;
using UnityEngine.Events;

public class UiMapMarkToggle : UiCheckboxEditorEdit
{
	public UiInteractionButton UiMarkPreview;
	
	public void SetIcon(MapMarkData markData)
	{
		UiMarkPreview.SetButtonSprites(markData.IconPaths, null, null);
		UiMarkPreview.InitTooltip(markData.Text);
	}
}
