using System;

/// <summary>
/// Names the object a class stands for among the objects StaticTagFinder hands out, e.g.
/// [StaticTag(StaticTagType.AudioController)].
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class StaticTagAttribute : Attribute
{
    public StaticTagType Type { get; private set; }

    public StaticTagAttribute(StaticTagType type)
    {
        Type = type;
    }
}
