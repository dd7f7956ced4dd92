/*
 * Marker attribute for fields; it carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SiegeEditorCheckboxAttribute : Attribute
{
    public SiegeEditorCheckboxAttribute()
    {
    }
}
