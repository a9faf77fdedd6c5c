/*
 * Immutable pair of a domain and a signalCarrier value with value equality, hashing and a readable
 * ToString. It can serve as a composite key where both parts must match.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class MenuStackConditionSet<T0, T1>
    {
        public MenuStackConditionSet(T0 wrapperLength, T1 wrapperAvailable)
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

        public T1 signalCarrier
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            MenuStackConditionSet<T0, T1> a = value as MenuStackConditionSet<T0, T1>;
            // Members are compared in declaration order, domain first and then signalCarrier, each
            // with its type's default comparer. A null argument returns false rather than
            // throwing.
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            // The seed and the multiplier are fixed, so the result depends only on the two member
            // hashes. The constant product is wrapped in unchecked to avoid a compile-time
            // overflow error.
            return (unchecked(-306684258 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            return string.Format(null, "{{ domain = {0}, signalCarrier = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
