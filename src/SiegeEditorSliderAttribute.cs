/*
 * Field attribute with integer slider settings; omitted arguments keep the defaults, e.g. (0, 50)
 * gives RangeMax 50, Granulation 1 and no percent symbol.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class SiegeEditorSliderAttribute : Attribute
{
    public SiegeEditorSliderAttribute(int min = 0, int max = 100, int granulation = 1, bool addPercentSymbol = false)
    {
        RangeMin = min;
        RangeMax = max;
        Granulation = granulation;
        AddPercentSymbol = addPercentSymbol;
    }

    public int RangeMin { get; private set; }
    public int RangeMax { get; private set; }
    public int Granulation { get; private set; }
    public bool AddPercentSymbol { get; private set; }
}
