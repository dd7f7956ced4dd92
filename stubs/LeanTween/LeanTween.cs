// Replacement for the LeanTween tweening library: starts tweens of a plain value (float, Vector2,
// Vector3, handed to the caller's update callback) and of a target's position, scale and UI alpha,
// and advances them all once a frame on the player loop (after Update), with their delays, easing,
// pause and cancel. A tween whose target object has been destroyed is dropped without callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
    static readonly Action s_Hook = Update;
    static int s_NextId;

    static LeanTween()
    {
        EngineHost.AddResetAction(() => s_Tweens.Clear());
    }

    static LTDescr Add(LTDescr tween)
    {
        // The engine's reset clears the loop's hooks, so the hook is put back whenever a tween starts.
        if (!EngineLoop.s_UpdateHooks.Contains(s_Hook)) EngineLoop.s_UpdateHooks.Add(s_Hook);
        s_Tweens.Add(tween);
        return tween;
    }

    static int NextId() { return ++s_NextId; }

    internal static void Remove(LTDescr tween) { s_Tweens.Remove(tween); }

    // ---- value tweens: the caller's update callback applies the value ----

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(new LTDescr(NextId(), gameObject, LTDescr.Kind.Float, new Vector3(from, 0f, 0f), new Vector3(to, 0f, 0f), time));
    }

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
    {
        return Add(new LTDescr(NextId(), gameObject, LTDescr.Kind.Vector2, from, to, time));
    }

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        return Add(new LTDescr(NextId(), gameObject, LTDescr.Kind.Vector3, from, to, time));
    }

    // ---- property tweens: start from the target's value when the delay is over ----

    /// <summary>Fades the alpha of the UI graphic (Image, Text ...) on the rectangle to <paramref name="to"/>.</summary>
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        UnityEngine.UI.Graphic graphic = rectTrans.GetComponent<UnityEngine.UI.Graphic>();
        Func<Vector3> read = () => new Vector3(graphic != null ? graphic.color.a : 1f, 0f, 0f);
        Action<Vector3> apply = v =>
        {
            if (graphic == null) return;
            Color c = graphic.color;
            c.a = v.x;
            graphic.color = c;
        };
        return Add(new LTDescr(NextId(), rectTrans, LTDescr.Kind.Float, read(), new Vector3(to, 0f, 0f), time, read, apply));
    }

    /// <summary>Fades a canvas group's alpha to <paramref name="to"/> (what CanvasGroup.LeanAlpha starts).</summary>
    internal static LTDescr alpha(CanvasGroup canvas, float to, float time)
    {
        return Add(new LTDescr(NextId(), canvas, LTDescr.Kind.Float, new Vector3(canvas.alpha, 0f, 0f), new Vector3(to, 0f, 0f), time,
            () => new Vector3(canvas.alpha, 0f, 0f), v => canvas.alpha = v.x));
    }

    /// <summary>Moves a UI rectangle's anchored position to <paramref name="to"/>.</summary>
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        return Add(new LTDescr(NextId(), rectTrans, LTDescr.Kind.Vector3, rectTrans.anchoredPosition3D, to, time,
            () => rectTrans.anchoredPosition3D, v => rectTrans.anchoredPosition3D = v));
    }

    /// <summary>Scales the object's transform (local scale) to <paramref name="to"/>.</summary>
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(new LTDescr(NextId(), gameObject, LTDescr.Kind.Vector3, t.localScale, to, time,
            () => t.localScale, v => t.localScale = v));
    }

    // ---- stopping ----

    /// <summary>Stops the tween with this id; its complete callback is not called.</summary>
    public static void cancel(int uniqueId)
    {
        s_Tweens.RemoveAll(t => t.id == uniqueId);
    }

    /// <summary>Stops every tween; no complete callbacks are called.</summary>
    public static void cancelAll()
    {
        s_Tweens.Clear();
    }

    // ---- the frame step ----

    static void Update()
    {
        foreach (LTDescr tween in s_Tweens.ToArray())
        {
            if (!s_Tweens.Contains(tween) || tween.m_Paused) continue;
            if (tween.m_Target == null)
            {
                s_Tweens.Remove(tween);
                continue;
            }
            bool done;
            try
            {
                done = tween.Advance(tween.m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            catch (Exception e)
            {
                // A failing callback is reported, and its tween stops instead of failing every frame.
                Debug.LogException(e);
                s_Tweens.Remove(tween);
                continue;
            }
            if (!done) continue;
            s_Tweens.Remove(tween);
            if (tween.m_OnComplete == null) continue;
            try { tween.m_OnComplete(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
