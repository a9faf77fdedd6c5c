/*
 * Holds a groupableDomain and a data value fixed at construction. The pair is compared, hashed and
 * printed by value, so it can be used as a key in hashed collections.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class TextFileScopeConditionSet<T0, T1>
    {
        public TextFileScopeConditionSet(T0 wrapperLength, T1 wrapperAvailable)
        {
            this.wrapperLength = wrapperLength;
            this.wrapperAvailable = wrapperAvailable;
        }

        public T0 groupableDomain
        {
            get
            {
                return wrapperLength;
            }
        }

        public T1 data
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            TextFileScopeConditionSet<T0, T1> a = value as TextFileScopeConditionSet<T0, T1>;
            // Equality requires both members to be equal under the default comparers. A null or
            // differently typed argument returns false.
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            return (unchecked(-335231645 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            // Prints both values in declaration order. For example, { groupableDomain = G, data =
            // 5 } when groupableDomain prints as G and data is 5.
            return string.Format(null, "{{ groupableDomain = {0}, data = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
