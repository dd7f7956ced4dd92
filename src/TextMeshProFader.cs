/*
 * Fades a single TextMeshPro text by setting its alpha from 0 up to 1, or straight to 1 when
 * skipped.
 */
using TMPro;
using UnityEngine;

public class TextMeshProFader : AlphaFaderBase {
    public TextMeshProUGUI TextToFade { get; private set; }

    public void Init(TextMeshProUGUI textMeshPro, float duration, LeanTweenType easingType) {
        TextToFade = textMeshPro;
        Init(duration, easingType);
    }

    protected override void ActionOnChangingAlpha(float alpha) {
        TextToFade.alpha = alpha;
    }
    
    protected override void ResetValuesBeforeAnimationStarting() {
        ActionOnChangingAlpha(Zero);
    }

    protected override void SetValuesOnAnimationSkipped() {
        ActionOnChangingAlpha(One);
    }
}
