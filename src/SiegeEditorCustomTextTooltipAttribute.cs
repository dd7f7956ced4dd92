/*
 * Field attribute holding tooltip Content and an IsTag flag, false by default, both fixed at
 * construction.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SiegeEditorCustomTextTooltipAttribute : Attribute
{
    public SiegeEditorCustomTextTooltipAttribute(string content, bool isTag = false)
    {
        Content = content;
        IsTag = isTag;
    }

    public string Content { get; private set; }
    public bool IsTag { get; private set; }
}
