/*
 * Marker attribute for fields; it carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SiegeEditorDropdownAttribute : Attribute
{
    public SiegeEditorDropdownAttribute()
    {
    }
}
