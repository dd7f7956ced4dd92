/*
 * Serializable settings for one toggle: label, tooltip and its on/off events.
 */
using System;

[Serializable]
public class ToggleParams
{
    public string ToggleText;
    public string TooltipText;
    public SiegeEvent On;
    public SiegeEvent Off;
}
