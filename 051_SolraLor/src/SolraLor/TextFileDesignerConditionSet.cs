/*
 * Immutable pair of registeredHostId and snapshottedHost with value-based Equals and GetHashCode.
 * Two instances built from equal values act as the same key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class TextFileDesignerConditionSet<T0, T1>
    {
        public TextFileDesignerConditionSet(T0 wrapperLength, T1 wrapperAvailable)
        {
            this.wrapperLength = wrapperLength;
            // Both fields are readonly, so the pair cannot change after this point. Changing
            // either value means building a new instance.
            this.wrapperAvailable = wrapperAvailable;
        }

        public T0 registeredHostId
        {
            get
            {
                return wrapperLength;
            }
        }

        public T1 snapshottedHost
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            TextFileDesignerConditionSet<T0, T1> a = value as TextFileDesignerConditionSet<T0, T1>;
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            // Member hashes come from the default comparers, which give 0 for a null member. They
            // are combined over a fixed seed and multiplier, so equal pairs always hash equally.
            return (unchecked(-1483453944 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            return string.Format(null, "{{ registeredHostId = {0}, snapshottedHost = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
