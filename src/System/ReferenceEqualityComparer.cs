/*
 * Object comparer that counts two values as equal only when they are the same instance; null
 * hashes to zero.
 */
using System.Collections.Generic;

namespace System
{
    public class ReferenceEqualityComparer : EqualityComparer<object>
    {
        public ReferenceEqualityComparer() { }

        public override bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }

        public override int GetHashCode(object obj)
        {
            if (obj == null) return 0;
            return obj.GetHashCode();
        }
    }
}
