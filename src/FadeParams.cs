/*
 * Holds the settings for one screen fade as fields Unity can serialize. They cover which phases
 * run, the text to show, blackout on or off, whether the player gets control back at the end, and
 * three durations. The copy constructor gives a caller its own copy of a preset before it changes
 * anything.
 */
using System;
using UnityEngine;

[Serializable]
public class FadeParams
{
    public bool FadeIn;
    public bool FadeOut;
    public bool TimeSkip;
    public bool ShowText;
    public bool ShowDayHourText;
    public string Text;
    public bool GiveControlToPlayerAtEnd;
    public bool EnableBlackOut;
    public bool DisableBlackOut;

    public float FadeInTransitionTime;
    public float FadeOutTransitionTime;
    public float BeforeFadeOutTime;

    /// <summary>
    /// Copies each field one by one, so any field added to the class must also be added here or
    /// copies will keep its default.
    /// </summary>
    public FadeParams(FadeParams fadeParams)
    {
        FadeIn = fadeParams.FadeIn;
        FadeOut = fadeParams.FadeOut;
        TimeSkip = fadeParams.TimeSkip;
        ShowText = fadeParams.ShowText;
        ShowDayHourText = fadeParams.ShowDayHourText;
        Text = fadeParams.Text;
        GiveControlToPlayerAtEnd = fadeParams.GiveControlToPlayerAtEnd;
        EnableBlackOut = fadeParams.EnableBlackOut;
        DisableBlackOut = fadeParams.DisableBlackOut;

        FadeInTransitionTime = fadeParams.FadeInTransitionTime;
        FadeOutTransitionTime = fadeParams.FadeOutTransitionTime;
        BeforeFadeOutTime = fadeParams.BeforeFadeOutTime;
    }
}
