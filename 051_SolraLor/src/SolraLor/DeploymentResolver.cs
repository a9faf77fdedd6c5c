using System;
using System.Collections.Generic;

namespace SolraLor
{
    /// <summary>
    /// Immutable pair of a pair value and a mapped address. Equality, hashing and text use both
    /// fields.
    /// </summary>
    internal sealed class DeploymentResolver<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        [System.Diagnostics.DebuggerHidden]
        public DeploymentResolver(T0 currentKeywords, T1 activeUserData)
        {
            this.currentKeywords = currentKeywords;
            this.activeUserData = activeUserData;
        }
        public T0 pair
            => currentKeywords;

        public T1 mappedAddress
            => activeUserData;

        /// <summary>
        /// Equal only when both fields match under the default comparers for their types.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Boolean Equals(Object value)
            => value is DeploymentResolver<T0, T1> obj && EqualityComparer<T0>.Default.Equals(currentKeywords, obj.currentKeywords) && EqualityComparer<T1>.Default.Equals(activeUserData, obj.activeUserData);

        /// <summary>
        /// The class-specific seed keeps this hash apart from other pair classes; field order
        /// affects the result.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Int32 GetHashCode()
            => (unchecked(-1521134295 * -1041083611) + EqualityComparer<T0>.Default.GetHashCode(currentKeywords)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(activeUserData);

        /// <summary>
        /// Null fields are rendered as empty text; the doubled braces print literally.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override String ToString()
            => string.Format(null, "{{ pair = {0}, mappedAddress = {1} }}", new Object[]
            {
                currentKeywords?.ToString(),
                activeUserData?.ToString()
            });
    }
}
