/*
 * Serializable generic holder of two values and a reference type. ToString prints "null" for
 * missing values, for example Pair[3; null;].
 */
using System;
using UnityEngine;

[Serializable]
public class Pair<T,TU>
{
    [SerializeField] public T First;
    [SerializeField] public TU Second;
       
    public Pair() { }

    public Pair(T first,TU second)
    {
        First = first;
        Second = second;
    }
    
    public override string ToString()
    {
        return string.Format("Pair[{0}; {1};]", First == null ? "null": First.ToString(),
            Second == null ? "null" : Second.ToString());
    }
}
