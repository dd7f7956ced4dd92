/*
 * Field attribute holding enum values as bytes; with no arguments, params gives an empty
 * ExcludedValues array.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SiegeEditorEnumExcludeAttribute : Attribute
{
    public SiegeEditorEnumExcludeAttribute(params Byte[] excludedEnums)
    {
        ExcludedValues = excludedEnums;
    }

    public Byte[] ExcludedValues { get; private set; }
}
