// Stand-in for the AOT.MonoPInvokeCallbackAttribute of the engine's ahead-of-time compiled players: marks
// a static method that native code calls back; .NET needs no mark, so it only records the delegate type.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { this.type = type; }

        public Type type { get; }
    }
}
