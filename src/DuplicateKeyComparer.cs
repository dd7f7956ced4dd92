using System;
using System.Collections.Generic;

/// <summary>
/// Orders keys ascending but never reports two keys as equal, so a SortedList can hold the same
/// key more than once. Equal keys compare as "already stored first", which puts a newly added key
/// after the equal ones already in the list; entries of one priority therefore keep the order in
/// which they were added. Lookups by key (ContainsKey, IndexOfKey, Remove) never match with this
/// comparer; find entries by value instead.
/// </summary>
public class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey : IComparable<TKey>
{
    public int Compare(TKey x, TKey y)
    {
        int result = x.CompareTo(y);
        return result == 0 ? -1 : result;
    }
}
