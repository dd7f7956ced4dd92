// Replacement for the LeanTween library's LTDescr: one running tween. It keeps its start and end
// values, duration, delay, easing and callbacks; LeanTween advances it once a frame on the player
// loop (game time, or unscaled time after setIgnoreTimeScale(true)), hands each eased value to the
// target and to the update callback and calls the complete callback when the time is up.
using System;
using UnityEngine;

public class LTDescr
{
    internal enum Kind { Float, Vector2, Vector3 }

    /// <summary>Number that LeanTween.cancel(int) takes to stop this tween.</summary>
    public int id { get; }

    internal readonly UnityEngine.Object m_Target;
    internal readonly Kind m_Kind;
    internal Vector3 m_From;
    internal readonly Vector3 m_To;
    internal readonly float m_Duration;
    // For tweens of a target's property (alpha, move, scale): reads the start value when the
    // tween begins after its delay, and writes each value.
    internal readonly Func<Vector3> m_ReadFrom;
    internal readonly Action<Vector3> m_Apply;

    internal float m_Delay;
    internal float m_Passed;
    internal bool m_Started;
    internal bool m_Paused;
    internal bool m_IgnoreTimeScale;
    internal LeanTweenType m_Ease = LeanTweenType.linear;
    internal Action<Vector3> m_OnUpdate;
    internal Action m_OnComplete;

    internal LTDescr(int id, UnityEngine.Object target, Kind kind, Vector3 from, Vector3 to, float duration,
        Func<Vector3> readFrom = null, Action<Vector3> apply = null)
    {
        this.id = id;
        m_Target = target;
        m_Kind = kind;
        m_From = from;
        m_To = to;
        m_Duration = duration;
        m_ReadFrom = readFrom;
        m_Apply = apply;
    }

    public LTDescr setDelay(float delay) { m_Delay = delay; return this; }

    public LTDescr setEase(LeanTweenType easeType) { m_Ease = easeType; return this; }

    public LTDescr setEaseInQuad() { return setEase(LeanTweenType.easeInQuad); }

    /// <summary>True: the tween runs on unscaled time, so it also plays while the game is paused.</summary>
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { m_IgnoreTimeScale = useUnScaledTime; return this; }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        m_OnUpdate = onUpdate == null ? null : v => onUpdate(v.x);
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector2> onUpdate)
    {
        m_OnUpdate = onUpdate == null ? null : v => onUpdate(new Vector2(v.x, v.y));
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector3> onUpdate) { m_OnUpdate = onUpdate; return this; }

    public LTDescr setOnComplete(Action onComplete) { m_OnComplete = onComplete; return this; }

    /// <summary>Stops the tween where it is; it keeps its place until cancelled.</summary>
    public LTDescr pause() { m_Paused = true; return this; }

    /// <summary>Clears the tween's settings and callbacks and takes it off the loop: it does nothing more.</summary>
    public void reset()
    {
        m_Delay = 0f;
        m_Passed = 0f;
        m_Ease = LeanTweenType.linear;
        m_IgnoreTimeScale = false;
        m_OnUpdate = null;
        m_OnComplete = null;
        LeanTween.Remove(this);
    }

    /// <summary>Advances the tween by <paramref name="dt"/> seconds; returns true when it has finished.</summary>
    internal bool Advance(float dt)
    {
        if (!m_Started)
        {
            m_Delay -= dt;
            if (m_Delay > 0f) return false;
            dt = -m_Delay;
            m_Delay = 0f;
            m_Started = true;
            if (m_ReadFrom != null) m_From = m_ReadFrom();
        }
        m_Passed += dt;
        float ratio = m_Duration <= 0f ? 1f : Mathf.Clamp01(m_Passed / m_Duration);
        float eased = ratio >= 1f ? 1f : Ease(m_Ease, ratio);
        Vector3 value = m_From + (m_To - m_From) * eased;
        if (m_Apply != null) m_Apply(value);
        if (m_OnUpdate != null) m_OnUpdate(value);
        return ratio >= 1f;
    }

    /// <summary>The eased share (0..1) of the way for a share <paramref name="t"/> of the time.</summary>
    internal static float Ease(LeanTweenType type, float t)
    {
        float u = 1f - t;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1f - u * u;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeInQuart: return t * t * t * t;
            case LeanTweenType.easeOutQuart: return 1f - u * u * u * u;
            case LeanTweenType.easeOutQuint: return 1f - u * u * u * u * u;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
            default: return t;
        }
    }
}
