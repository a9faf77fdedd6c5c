using System;
using System.Collections.Generic;

namespace SolraLor
{
    /// <summary>
    /// Immutable pair of a domain and a signal carrier. Equality, hashing and text all use both
    /// fields, and either field may be null.
    /// </summary>
    internal sealed class DeviceConverter<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        [System.Diagnostics.DebuggerHidden]
        public DeviceConverter(T0 currentKeywords, T1 activeUserData)
        {
            this.currentKeywords = currentKeywords;
            this.activeUserData = activeUserData;
        }
        public T0 domain
            => currentKeywords;

        public T1 signalCarrier
            => activeUserData;

        /// <summary>
        /// Equal only to another pair of this exact class whose two fields match under the default
        /// comparers.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Boolean Equals(Object value)
            => value is DeviceConverter<T0, T1> obj && EqualityComparer<T0>.Default.Equals(currentKeywords, obj.currentKeywords) && EqualityComparer<T1>.Default.Equals(activeUserData, obj.activeUserData);

        /// <summary>
        /// The per-class seed keeps this hash apart from other pair classes holding the same
        /// values. The first field is weighted by the multiplier, so order matters.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Int32 GetHashCode()
            => (unchecked(-1521134295 * -306684258) + EqualityComparer<T0>.Default.GetHashCode(currentKeywords)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(activeUserData);

        /// <summary>
        /// Null fields become empty text in the output instead of throwing.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override String ToString()
            => string.Format(null, "{{ domain = {0}, signalCarrier = {1} }}", new Object[]
            {
                currentKeywords?.ToString(),
                activeUserData?.ToString()
            });
    }
}
