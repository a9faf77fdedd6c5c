/*
 * Immutable grouping pair whose groupingId and groupable values are fixed in the constructor.
 * Equality and hashing follow both values, so instances can act as keys.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class SolutionConverterConditionSet<T0, T1>
    {
        public SolutionConverterConditionSet(T0 wrapperLength, T1 wrapperAvailable)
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

        public T1 groupable
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            SolutionConverterConditionSet<T0, T1> a = value as SolutionConverterConditionSet<T0, T1>;
            // Returns false for null or another type. Otherwise it returns true only when both
            // stored values match under EqualityComparer<T>.Default, which uses IEquatable<T> when
            // the type implements it.
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            // With member hashes a and b, the result is (seed * M + a) * M + b. Equal members in a
            // pair type with a different seed therefore usually hash differently.
            return (unchecked(-1944608649 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            return string.Format(null, "{{ groupingId = {0}, groupable = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
