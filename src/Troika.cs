/*
 * Serializable generic holder of three values. ToString writes each value as its own text or as
 * "null", for example Troika[1; a; null]. EquipmentReferences uses one to hold three shader
 * property ids.
 */
using System;
using UnityEngine;

[Serializable]
public class Troika<T,TU,TV>
{
    [SerializeField] public T First;
    [SerializeField] public TU Second;
    [SerializeField] public TV Third;
       
    public Troika() { }

    public Troika(T first,TU second,TV third)
    {
        First = first;
        Second = second;
        Third = third;
    }
    
    public override string ToString()
    {
        return string.Format("Troika[{0}; {1}; {2}]", First == null ? "null": First.ToString(),
            Second == null ? "null" : Second.ToString(), Third == null ? "null" : Third.ToString());
    }
}
