/*
 * Read-only pairing of a domain with an index. It has structural equality and hashing, so the
 * combination can serve as a lookup key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class XmlFileEventArgsConditionSet<T0, T1>
    {
        public XmlFileEventArgsConditionSet(T0 wrapperLength, T1 wrapperAvailable)
        {
            this.wrapperLength = wrapperLength;
            this.wrapperAvailable = wrapperAvailable;
        }

        public T0 domain
        {
            get
            {
                return wrapperLength;
            }
        }

        public T1 index
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            XmlFileEventArgsConditionSet<T0, T1> a = value as XmlFileEventArgsConditionSet<T0, T1>;
            // Both domain and index must match. A null argument or another type returns false
            // without throwing.
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            // The unchecked constant product is the starting value. The domain hash is added, the
            // sum is multiplied again, and then the index hash is added.
            return (unchecked(260662638 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            // Doubled braces print as literal braces. For example, { domain = D, index = 0 } for a
            // domain that prints as D at index 0.
            return string.Format(null, "{{ domain = {0}, index = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
