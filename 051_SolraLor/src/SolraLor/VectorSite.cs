using System;
using System.Collections.Generic;

namespace SolraLor
{
    /// <summary>
    /// Immutable pair of two values. Equality, hashing and text all use both fields, and either
    /// field may be null.
    /// </summary>
    internal sealed class VectorSite<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        [System.Diagnostics.DebuggerHidden]
        public VectorSite(T0 currentKeywords, T1 activeUserData)
        {
            // Both fields are readonly, so the pair never changes after construction and a stored
            // hash stays valid.
            this.currentKeywords = currentKeywords;
            this.activeUserData = activeUserData;
        }
        public T0 domain
            => currentKeywords;

        public T1 index
            => activeUserData;

        /// <summary>
        /// Value equality uses the default comparer for each type argument. Two pairs of this class
        /// are equal only if both fields match.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Boolean Equals(Object value)
            => value is VectorSite<T0, T1> obj && EqualityComparer<T0>.Default.Equals(currentKeywords, obj.currentKeywords) && EqualityComparer<T1>.Default.Equals(activeUserData, obj.activeUserData);

        /// <summary>
        /// The seed constant differs per class, so equal field values in two pair classes usually
        /// hash apart. Field order matters: swapping the values changes the hash.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Int32 GetHashCode()
            => (unchecked(-1521134295 * 260662638) + EqualityComparer<T0>.Default.GetHashCode(currentKeywords)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(activeUserData);

        /// <summary>
        /// A null field prints as empty text, because string.Format renders a null argument as an
        /// empty string.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override String ToString()
            => string.Format(null, "{{ domain = {0}, index = {1} }}", currentKeywords?.ToString(), activeUserData?.ToString());
    }
}
