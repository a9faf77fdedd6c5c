using System;
using System.Collections.Generic;

namespace SolraLor
{
    /// <summary>
    /// Immutable pair of a grouping id and a domain. Value equality and hashing cover both fields.
    /// </summary>
    internal sealed class FormResolver<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        [System.Diagnostics.DebuggerHidden]
        public FormResolver(T0 currentKeywords, T1 activeUserData)
        {
            this.currentKeywords = currentKeywords;
            this.activeUserData = activeUserData;
        }
        public T0 groupingId
            => currentKeywords;

        public T1 domain
            => activeUserData;

        /// <summary>
        /// Both fields are compared with the default comparers for their types, so null equals
        /// null.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Boolean Equals(Object value)
            => value is FormResolver<T0, T1> obj && EqualityComparer<T0>.Default.Equals(currentKeywords, obj.currentKeywords) && EqualityComparer<T1>.Default.Equals(activeUserData, obj.activeUserData);

        /// <summary>
        /// The seed constant is unique to this class, and the first field is scaled by the
        /// multiplier, so order matters.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override Int32 GetHashCode()
            => (unchecked(-1521134295 * -479543836) + EqualityComparer<T0>.Default.GetHashCode(currentKeywords)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(activeUserData);

        /// <summary>
        /// Null fields are rendered as empty text; the doubled braces print literally.
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public override String ToString()
            => string.Format(null, "{{ groupingId = {0}, domain = {1} }}", new Object[]
            {
                currentKeywords?.ToString(),
                activeUserData?.ToString()
            });
    }
}
