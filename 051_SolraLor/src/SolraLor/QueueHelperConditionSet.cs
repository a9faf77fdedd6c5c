/*
 * Holds a sequenceNumber and an isValid value set at construction. The pair is compared, hashed
 * and printed by value, so equal pairs collapse to one entry in a HashSet or dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class QueueHelperConditionSet<T0, T1>
    {
        public QueueHelperConditionSet(T0 wrapperLength, T1 wrapperAvailable)
        {
            this.wrapperLength = wrapperLength;
            this.wrapperAvailable = wrapperAvailable;
        }

        public T0 sequenceNumber
        {
            get
            {
                return wrapperLength;
            }
        }

        public T1 isValid
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            QueueHelperConditionSet<T0, T1> a = value as QueueHelperConditionSet<T0, T1>;
            // Both fields must match. For example, when T1 is bool, two instances with the same
            // sequenceNumber but different isValid values are unequal.
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            return (unchecked(355390036 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            // Formats with the current culture. A sequenceNumber of 12 and an isValid of true
            // print as { sequenceNumber = 12, isValid = True }.
            return string.Format(null, "{{ sequenceNumber = {0}, isValid = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
