/*
 * Serializable icon path strings for default, bad and good states, plus tooltips.
 */
using System;

[Serializable]
public class BastionPackIconPaths
{
    public string Default = null;
    public string Bad = null;
    public string BadTooltip = null;
    public string Good = null;
    public string GoodTooltip = null;

    public void SetIcons() {
    }
}
