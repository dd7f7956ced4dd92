/*
 * Fades a target in by tweening a value from 0 to 1 with LeanTween and passing each step to a
 * subclass hook that applies it as alpha. Subclasses supply three hooks: apply a value, set the
 * pre-fade state and set the final state when skipped. Their public Init overloads store their
 * target and then call the protected Init here, which sets IsInited. StartAnimation and
 * SkipAnimation both cancel any tween already stored. The running and done flags and the two
 * events let callers track progress.
 */
using System;
using UnityEngine;

public abstract class AlphaFaderBase : MonoBehaviour {
    public float FadeInDurationSec = 0.5f;
    public LeanTweenType EasingType = LeanTweenType.easeOutQuad;
    public float DelayDurationSec;

    protected const float Zero = 0f;
    protected const float One = 1f;

    private LTDescr _fadingInTween;
    private int _tweenId;

    public bool IsAnimationRunning { get; private set; }
    public bool IsAnimationDone { get; private set; }
    public bool IsInited { get; private set; }

    public event Action<AlphaFaderBase> OnAnimationStarted;
    public event Action<AlphaFaderBase> OnAnimationEnd;

    //need to be overriden, otherwise its not going to work
    protected abstract void ActionOnChangingAlpha(float alpha);
    /// <summary>
    /// Called from Init and again at the start of every StartAnimation, so the target is at its
    /// hidden state before the tween's first update and during any delay.
    /// </summary>
    protected abstract void ResetValuesBeforeAnimationStarting();
    /// <summary>
    /// Called by SkipAnimation after the tween is cancelled, because the update callback will no
    /// longer run to bring the target to its end value.
    /// </summary>
    protected abstract void SetValuesOnAnimationSkipped();

    public void SetDelay(float delayBeforeAnimation) {
        DelayDurationSec = delayBeforeAnimation;
    }

    /// <summary>
    /// Also resets the target at once, so an initialized element stays hidden until StartAnimation
    /// or SkipAnimation runs.
    /// </summary>
    protected void Init(float duration, LeanTweenType easingType) {
        FadeInDurationSec = duration;
        EasingType = easingType;
        SetDelay(DelayDurationSec);

        ResetValuesBeforeAnimationStarting();
        IsInited = true;
    }

    public void StartAnimation() {
        // A restart cancels the earlier tween by its stored id, so two tweens never write the same
        // target.
        if (_fadingInTween != null) {
            _fadingInTween.pause();
            _fadingInTween.reset();
            LeanTween.cancel(_tweenId);
            IsAnimationDone = false;
        }
        ResetValuesBeforeAnimationStarting();
        IsAnimationRunning = true;
        // Time scale is ignored, so the fade still runs while the game's time scale is zero.
        // OnAnimationStarted fires right after this, before any delay has passed.
        _fadingInTween = LeanTween
            .value(gameObject, Zero, One, FadeInDurationSec)
            .setDelay(DelayDurationSec)
            .setOnUpdate(ActionOnChangingAlpha)
            .setIgnoreTimeScale(true)
            .setEase(EasingType)
            .setOnComplete(() => {
                IsAnimationRunning = false;
                IsAnimationDone = true;
                if (OnAnimationEnd != null) {
                    OnAnimationEnd(this);
                }
            });
        _tweenId = _fadingInTween.id;

        if (OnAnimationStarted != null) {
            OnAnimationStarted(this);
        }
    }

    public void SkipAnimation() {
        if (_fadingInTween != null) {
            _fadingInTween.pause();
            _fadingInTween.reset();
            LeanTween.cancel(_tweenId);
        }

        SetValuesOnAnimationSkipped();

        // OnAnimationEnd fires only if a fade was in progress, so skipping before any start or
        // after completion sets final values without raising the event again.
        if (IsAnimationRunning && !IsAnimationDone) {
            IsAnimationRunning = false;
            IsAnimationDone = true;
            if (OnAnimationEnd != null) {
                OnAnimationEnd(this);
            }
        }
    }
}
