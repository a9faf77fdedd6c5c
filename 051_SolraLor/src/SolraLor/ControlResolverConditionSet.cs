/*
 * Pairs an Id with a Domain value, both fixed at construction. The pair is compared, hashed and
 * printed by these two values rather than by reference.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class ControlResolverConditionSet<T0, T1>
    {
        public ControlResolverConditionSet(T0 wrapperLength, T1 wrapperAvailable)
        {
            this.wrapperLength = wrapperLength;
            this.wrapperAvailable = wrapperAvailable;
        }

        public T0 Id
        {
            get
            {
                return wrapperLength;
            }
        }

        public T1 Domain
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            ControlResolverConditionSet<T0, T1> a = value as ControlResolverConditionSet<T0, T1>;
            // Two instances are equal only when both Id and Domain match under the default
            // comparers. An instance never equals null or an object of another class.
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            return (unchecked(1734999787 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            // A null format provider means the current culture is used. For example, Id 7 and a
            // Domain whose text is D print as { Id = 7, Domain = D }.
            return string.Format(null, "{{ Id = {0}, Domain = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
