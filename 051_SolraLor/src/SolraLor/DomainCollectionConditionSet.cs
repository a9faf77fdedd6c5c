/*
 * Immutable value pair of groupingId and domain. Equals, GetHashCode and ToString read only the
 * two readonly fields, which cannot be reassigned after construction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class DomainCollectionConditionSet<T0, T1>
    {
        public DomainCollectionConditionSet(T0 wrapperLength, T1 wrapperAvailable)
        {
            this.wrapperLength = wrapperLength;
            this.wrapperAvailable = wrapperAvailable;
        }

        public T0 groupingId
        {
            get
            {
                return wrapperLength;
            }
        }

        public T1 domain
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            DomainCollectionConditionSet<T0, T1> a = value as DomainCollectionConditionSet<T0, T1>;
            // The && chain stops at the first mismatch. The domain values are compared only after
            // the cast has succeeded and the groupingId values already match.
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            return (unchecked(-479543836 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            // A null member prints as an empty string. For example, groupingId 4 with a null
            // domain gives { groupingId = 4, domain =  }.
            return string.Format(null, "{{ groupingId = {0}, domain = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
