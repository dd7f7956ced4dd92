/*
 * Field attribute storing a float RangeMin and RangeMax as given, plus IsDisplayedAsString, false
 * by default.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SiegeEditorRangeAttribute : Attribute
{
    public SiegeEditorRangeAttribute(float min, float max, bool isDisplayedAsString = false)
    {
        RangeMin = min;
        RangeMax = max;
        IsDisplayedAsString = isDisplayedAsString;
    }

    public float RangeMin { get; private set; }
    public float RangeMax { get; private set; }
    public bool IsDisplayedAsString { get; private set; }
}
