/*
 * Base for tooltip views. It lazily caches the RectTransform and a CanvasGroup, fades the group's
 * alpha in or out with a coroutine, and copies TooltipText settings into text fields. Each show or
 * hide stops the tracked fade first, so at most one fade runs at a time.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class TooltipBehaviourBase : MonoBehaviour
{
	public delegate void TooltipBehaviourDelegate(TooltipBehaviourBase tooltipBehaviour);

	private RectTransform _rectTransform;

	private CanvasGroup _tooltipCanvasGroup;

	private IEnumerator _tooltipFadingEnumerator;

	public RectTransform RectTransform
	{
		get
		{
			if (_rectTransform == null)
			{
				_rectTransform = GetComponent<RectTransform>();
			}
			return _rectTransform;
		}
	}

	public CanvasGroup CanvasGroup
	{
		get
		{
			if (_tooltipCanvasGroup == null)
			{
				_tooltipCanvasGroup = GetComponent<CanvasGroup>();
			}
			// If no CanvasGroup exists, one is added so the fades always have a target.
			return _tooltipCanvasGroup ?? (_tooltipCanvasGroup = base.gameObject.AddComponent<CanvasGroup>());
		}
	}

	public abstract void SetupTooltip(ITooltip tooltipData);

	public void ShowTooltip()
	{
		ShowTooltip(null);
	}

	public void ShowTooltip(TooltipBehaviourDelegate onShowingFinishedDelegate)
	{
		if (_tooltipFadingEnumerator != null)
		{
			StopCoroutine(_tooltipFadingEnumerator);
		}
		_tooltipFadingEnumerator = FadeInTooltip(onShowingFinishedDelegate);
		StartCoroutine(_tooltipFadingEnumerator);
	}

	private IEnumerator FadeInTooltip(TooltipBehaviourDelegate onShowingFinishedDelegate)
	{
		// The product is zero, so FadeUIComponent takes its instant branch and the alpha jumps to
		// 1 before the delegate runs.
		float fadeRemainingTime = 0f * (1f - CanvasGroup.alpha);
		yield return StartCoroutine(FadeUIComponent(CanvasGroup, CanvasGroup.alpha, 1f, fadeRemainingTime));
		onShowingFinishedDelegate?.Invoke(this);
	}

	public void HideTooltip()
	{
		HideTooltip(null);
	}

	public void HideTooltip(TooltipBehaviourDelegate onHidingFinishedDelegate)
	{
		if (_tooltipFadingEnumerator != null)
		{
			StopCoroutine(_tooltipFadingEnumerator);
		}
		_tooltipFadingEnumerator = FadeOutTooltip(onHidingFinishedDelegate);
		// On an inactive object no coroutine starts, so the alpha stays the same and the delegate
		// is not called.
		if (base.gameObject.activeInHierarchy)
		{
			StartCoroutine(_tooltipFadingEnumerator);
		}
	}

	private IEnumerator FadeOutTooltip(TooltipBehaviourDelegate onHidingFinishedDelegate)
	{
		float fadeRemainingTime = 0f * CanvasGroup.alpha;
		yield return StartCoroutine(FadeUIComponent(CanvasGroup, CanvasGroup.alpha, 0f, fadeRemainingTime));
		onHidingFinishedDelegate?.Invoke(this);
	}

	protected void SetupUITextComponent(TextMeshProUGUI textField, TooltipText targetText)
	{
		textField.text = targetText.Text;
		textField.fontStyle = targetText.FontStyle;
		// A size of zero or less keeps the field's current font size.
		if (targetText.TextSize > 0)
		{
			textField.fontSize = targetText.TextSize;
		}
		textField.color = targetText.TextColor;
	}

	public IEnumerator FadeUIComponent(CanvasGroup component, float startingAlpha, float targetAlpha, float fadeTime)
	{
		if (fadeTime > 0.0001f)
		{
			float currentAlpha = startingAlpha;
			// The step is alpha per second. For example, start 0.25, target 1 and time 0.5 give
			// 1.5, which is about 0.025 per frame at 60 fps and reaches 1 in 30 frames.
			float alphaChangeStep = (targetAlpha - currentAlpha) / fadeTime;
			while (currentAlpha != targetAlpha)
			{
				currentAlpha = GetFadeAlpha(currentAlpha, targetAlpha, alphaChangeStep);
				component.alpha = currentAlpha;
				yield return null;
			}
		}
		else
		{
			component.alpha = targetAlpha;
		}
	}

	/// <summary>
	/// Clamping toward the target lands exactly on it, which ends the caller's equality loop. A
	/// rising step is capped at the target, and a falling step stops at it.
	/// </summary>
	private float GetFadeAlpha(float currentAlpha, float targetAlpha, float fadeStepPerSecond)
	{
		float min = 0f;
		float max = 1f;
		if (fadeStepPerSecond >= 0f)
		{
			max = targetAlpha;
		}
		else
		{
			min = targetAlpha;
		}
		return Mathf.Clamp(currentAlpha + fadeStepPerSecond * Time.deltaTime, min, max);
	}
}
