/*
 * Holds one piece of tooltip text and its styling. The shorter constructors chain down to the full
 * one, filling in empty text, white, size 0 and normal style as defaults.
 */
using UnityEngine;

public class TooltipText {
	
	public TooltipText() : this(string.Empty) {}
	
	public TooltipText(string text) : this(text, Color.white) {}
	
	public TooltipText(string text, Color32 textColor) : this(text, textColor, 0) {}
	
	public TooltipText(string text, Color32 textColor, int textSize) : this(text, textColor, textSize, TMPro.FontStyles.Normal) {}

	public TooltipText(string text, Color32 textColor, int textSize, TMPro.FontStyles textStyle) {
		Text = text;
		FontStyle = textStyle;
		TextSize = textSize;
		TextColor = textColor;
	}

	public string Text { get; set; }
	public TMPro.FontStyles FontStyle { get; set; }
	public int TextSize { get; set; }
	public Color32 TextColor { get;set; }
}
