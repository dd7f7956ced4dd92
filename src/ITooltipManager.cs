/*
 * Shows a tooltip built by a factory, optionally for a tooltip type and a target transform, and
 * hides it again. It also exposes TooltipHolder.
 */
using System;
using UnityEngine;

public interface ITooltipManager
{
	Transform TooltipHolder { get; }
	/// <summary>
	/// Width and height default to NaN, marking them as not given.
	/// </summary>
	void ShowTooltip(ITooltipFactory tooltipFactory, float preferedWidth = Single.NaN, float preferedHeight = Single.NaN);
	void ShowTooltip(ITooltipFactory tooltipFactory, TooltipType tooltipType, float preferedWidth = Single.NaN, float preferedHeight = Single.NaN);
	void ShowTooltip(ITooltipFactory tooltipFactory, TooltipType tooltipType, Transform targetTransform, float preferedWidth = Single.NaN, float preferedHeight = Single.NaN);
	void HideTooltip();
}
