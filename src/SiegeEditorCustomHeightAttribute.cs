/*
 * Field attribute carrying one float Height, fixed at construction.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SiegeEditorCustomHeightAttribute : Attribute
{
    public SiegeEditorCustomHeightAttribute(float height)
    {
        Height = height;
    }

    public float Height { get; private set; }
}
