// Stand-in for the engine's UnityEngine.Internal.ExcludeFromDocsAttribute: keeps a member out of the
// engine's documentation; here it only marks it.
using System;

namespace UnityEngine.Internal
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ExcludeFromDocsAttribute : Attribute
    {
    }
}
