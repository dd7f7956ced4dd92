/*
 * Fades an event button's text and its arrow image together, setting both to the same alpha on
 * every tween step.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextEventButtonFader : AlphaFaderBase {
    public UiExpeditionEventButton TextEventButton { get; private set; }

    //cached values
    private Color _cachedColor;
    private Color _tempColor;

    public void Init(UiExpeditionEventButton eventButton, float duration, LeanTweenType easingType) {
        TextEventButton = eventButton;
        // The arrow color is captured once at Init, so every later alpha write keeps its original
        // RGB and replaces only the alpha.
        _cachedColor = eventButton.ArrowImage.color;
        Init(duration, easingType);
    }
    

    /// <summary>
    /// TextEventButton is only set by this class's Init, so the hooks depend on Init having run
    /// first.
    /// </summary>
    protected override void ActionOnChangingAlpha(float alpha) {
        TextEventButton.ButtonText.alpha = alpha;
        SetArrowImageAlphaTo(alpha);
    }

    protected override void ResetValuesBeforeAnimationStarting() {
        ActionOnChangingAlpha(Zero);
    }

    protected override void SetValuesOnAnimationSkipped() {
        ActionOnChangingAlpha(One);
    }

    #region color manipulation methods - just a bunch of math

    private void SetArrowImageAlphaTo(float alphaValue) {
        _tempColor = _cachedColor;
        _tempColor.a = alphaValue;
        TextEventButton.ArrowImage.color = _tempColor;
    }

    #endregion
}
