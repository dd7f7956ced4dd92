/*
 * Field attribute carrying one float Width, fixed at construction.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SiegeEditorCustomWidthAttribute : Attribute
{
    public SiegeEditorCustomWidthAttribute(float width)
    {
        Width = width;
    }

    public float Width { get; private set; }
}
