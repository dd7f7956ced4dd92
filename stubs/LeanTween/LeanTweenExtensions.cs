// Replacement for the LeanTween library's extension methods on engine types (the ones the game
// calls): each starts the same tween as the matching LeanTween method.
using System;
using UnityEngine;

public static class LeanTweenExtensions
{
    /// <summary>Fades the canvas group's alpha to <paramref name="to"/>, from its alpha when the tween begins.</summary>
    public static LTDescr LeanAlpha(this CanvasGroup canvas, float to, float time)
    {
        return LeanTween.alpha(canvas, to, time);
    }
}
