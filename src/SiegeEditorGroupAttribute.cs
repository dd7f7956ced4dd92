/*
 * Stores group names; it has no AttributeUsage, so any target accepts it.
 */
using System;

public class SiegeEditorGroupAttribute : Attribute
{
    public SiegeEditorGroupAttribute(params string[] groupNames)
    {
        Groups = groupNames;
    }
    public string[] Groups { get; private set; }
}
