/*
 * Sorts items by descending RotTime, the exact reverse of ItemRotTimeComparer.
 */
using System.Collections.Generic;

public class ItemRotTimeReverseComparer : IComparer<Item>
{
    public int Compare(Item x, Item y)
    {
        if (x.RotTime > y.RotTime)
        {
            return -1;
        }
        else if (x.RotTime < y.RotTime)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
}
