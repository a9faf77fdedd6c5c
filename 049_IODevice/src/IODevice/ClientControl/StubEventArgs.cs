/*
 * Immutable pair of two values, exposed as classification and handler, with value-based equality,
 * hashing and text form. Two instances compare equal when both stored values match under the
 * default comparers, so the pair can act as a dictionary key.
 */
using System;

namespace IODevice.ClientControl
{
    internal sealed class StubEventArgs<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 captionList;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public StubEventArgs(T0 captionList, T1 firstQuery)
        {
            this.captionList = captionList;
            this.firstQuery = firstQuery;
        }

        public T0 classification => captionList;
        public T1 handler => firstQuery;

        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // The as-cast yields null for null or another type, so those inputs return false.
            StubEventArgs<T0, T1> d = value as StubEventArgs<T0, T1>;
            return d != null &&
                   System.Collections.Generic.EqualityComparer<T0>.Default.Equals(captionList, d.captionList) &&
                   System.Collections.Generic.EqualityComparer<T1>.Default.Equals(firstQuery, d.firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Mixes both field hashes with a fixed seed and multiplier; the order matters, so
            // swapped values usually hash differently. Null fields contribute the default
            // comparer's null hash.
            return (unchecked(-1509531970 * -1521134295) +
            System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(captionList)) * -1521134295 +
            System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(firstQuery);
        }

        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // Doubled braces print literal braces; a null field formats as empty, e.g. values 3
            // and null give "{ classification = 3, handler =  }".
            return string.Format(
                null,
                "{{ classification = {0}, handler = {1} }}",
                new object[] {
                    captionList?.ToString(),
                    firstQuery?.ToString()
                });
        }
    }
}
