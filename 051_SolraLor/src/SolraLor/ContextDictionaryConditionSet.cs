/*
 * Immutable holder of two values, read through pair and mappedAddress. Equals, GetHashCode and
 * ToString all use the same two fields, so equal instances always hash alike.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class ContextDictionaryConditionSet<T0, T1>
    {
        public ContextDictionaryConditionSet(T0 wrapperLength, T1 wrapperAvailable)
        {
            this.wrapperLength = wrapperLength;
            this.wrapperAvailable = wrapperAvailable;
        }

        public T0 pair
        {
            get
            {
                return wrapperLength;
            }
        }

        public T1 mappedAddress
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            ContextDictionaryConditionSet<T0, T1> a = value as ContextDictionaryConditionSet<T0, T1>;
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            // The product of the seed and the multiplier overflows int, so it sits inside
            // unchecked. The default comparer returns 0 for a null member, so a pair holding nulls
            // still hashes.
            return (unchecked(-1041083611 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            // Doubled braces print as literal braces, giving output such as { pair = 3,
            // mappedAddress = x }.
            return string.Format(null, "{{ pair = {0}, mappedAddress = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
