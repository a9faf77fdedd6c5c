using System;
using System.Collections.Generic;

namespace SolraLor
{
    /// <summary>
    /// Immutable pair of an id and a domain. Value equality and hashing cover both fields, and
    /// nulls are allowed.
    /// </summary>
    internal sealed class XmlFileSettings<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        [System.Diagnostics.DebuggerHidden]
        public XmlFileSettings(T0 currentKeywords, T1 activeUserData)
        {
            this.currentKeywords = currentKeywords;
            this.activeUserData = activeUserData;
        }
        public T0 Id
            => currentKeywords;

        public T1 Domain
            => activeUserData;

        /// <summary>
        /// Only another instance of this class can compare equal, and both the id and the domain
        /// must match.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Boolean Equals(Object value)
            => value is XmlFileSettings<T0, T1> obj && EqualityComparer<T0>.Default.Equals(currentKeywords, obj.currentKeywords) && EqualityComparer<T1>.Default.Equals(activeUserData, obj.activeUserData);

        /// <summary>
        /// The class-specific seed separates this hash from other pair classes. Swapping id and
        /// domain gives a different hash.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Int32 GetHashCode()
            => (unchecked(-1521134295 * 1734999787) + EqualityComparer<T0>.Default.GetHashCode(currentKeywords)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(activeUserData);

        /// <summary>
        /// A null id or domain prints as empty text rather than raising an error.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override String ToString()
            => string.Format(null, "{{ Id = {0}, Domain = {1} }}", new Object[]
            {
                currentKeywords?.ToString(),
                activeUserData?.ToString()
            });
    }
}
