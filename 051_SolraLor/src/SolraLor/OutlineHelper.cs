using System;
using System.Collections.Generic;

namespace SolraLor
{
    /// <summary>
    /// Immutable pair of a registered host id and a snapshotted host. Equality, hashing and text
    /// use both fields.
    /// </summary>
    internal sealed class OutlineHelper<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        [System.Diagnostics.DebuggerHidden]
        public OutlineHelper(T0 currentKeywords, T1 activeUserData)
        {
            this.currentKeywords = currentKeywords;
            this.activeUserData = activeUserData;
        }
        public T0 registeredHostId
            => currentKeywords;

        public T1 snapshottedHost
            => activeUserData;

        /// <summary>
        /// Equal only to another instance of this class whose host id and host both match under the
        /// default comparers.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Boolean Equals(Object value)
            => value is OutlineHelper<T0, T1> obj && EqualityComparer<T0>.Default.Equals(currentKeywords, obj.currentKeywords) && EqualityComparer<T1>.Default.Equals(activeUserData, obj.activeUserData);

        /// <summary>
        /// The class-specific seed separates this hash from other pair classes, and field order
        /// matters.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Int32 GetHashCode()
            => (unchecked(-1521134295 * -1483453944) + EqualityComparer<T0>.Default.GetHashCode(currentKeywords)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(activeUserData);

        /// <summary>
        /// A null id or host shows as empty text instead of throwing.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override String ToString()
            => string.Format(null, "{{ registeredHostId = {0}, snapshottedHost = {1} }}", new Object[]
            {
                currentKeywords?.ToString(),
                activeUserData?.ToString()
            });
    }
}
