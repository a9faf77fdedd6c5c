/*
 * Holds two values that are set once in the constructor and read back through orderedComponentSet
 * and io. It gives the pair value semantics, so it can be used as a key in a dictionary or a
 * hashed set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class ConnectionConditionSet<T0, T1>
    {
        public ConnectionConditionSet(T0 wrapperLength, T1 wrapperAvailable)
        {
            this.wrapperLength = wrapperLength;
            this.wrapperAvailable = wrapperAvailable;
        }

        public T0 orderedComponentSet
        {
            get
            {
                return wrapperLength;
            }
        }

        public T1 io
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            ConnectionConditionSet<T0, T1> a = value as ConnectionConditionSet<T0, T1>;
            // Null, or any object of a different type, fails the as cast and returns false.
            // Otherwise each member is compared with its type's default comparer, so a null member
            // equals only null.
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            // The hash is (seed * M + hash(first)) * M + hash(second), where the seed and the
            // multiplier M are fixed for this type. Swapping the two values therefore usually
            // changes the hash.
            return (unchecked(-268448422 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            return string.Format(null, "{{ orderedComponentSet = {0}, io = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
