/*
 * Value-type counterpart of Pair with the same fields and ToString format. It is copied on
 * assignment, and its default value holds the default of each field.
 */
using System;
using UnityEngine;

[Serializable]
public struct PairStruct<T,TU>
{
    public PairStruct(T first, TU second)
    {
        this.First = first;
        this.Second = second;
    }

    [SerializeField] public T First;
    [SerializeField] public TU Second;

    public override string ToString()
    {
        return string.Format("Pair[{0}; {1};]", First == null ? "null": First.ToString(),
            Second == null ? "null" : Second.ToString());
    }
}
