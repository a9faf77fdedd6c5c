using System;

namespace NetworkUtils.Platform
{
    /// <summary>
    ///     Represents a pair of linked elements.
    /// </summary>
    /// <typeparam name="T0">The class of the first associate.</typeparam>
    /// <typeparam name="T1">The class of the second associate.</typeparam>
    internal sealed class SymbolResolver<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        /// <summary>
        ///     Constructor that takes values of the <see cref="SymbolResolver{T0, T1}" /> instance.
        /// </summary>
        /// <param name="currentKeywords">Value returned by <see cref="h" />.</param>
        /// <param name="activeUserData">Value of <see cref="name" />.</param>
        [System.Diagnostics.DebuggerHidden]
        public SymbolResolver(T0 currentKeywords, T1 activeUserData)
        {
            // Both values are fixed here and never change, so Equals and GetHashCode stay stable
            // while an instance is used as a key.
            this.currentKeywords = currentKeywords;
            this.activeUserData = activeUserData;
        }

        /// <summary>
        ///     Returns the first associate.
        /// </summary>
        /// <returns>The first associate.</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public T0 h()
        {
            // Exposed as a method rather than a property; callers must invoke h() to read the
            // first associate.
            return currentKeywords;
        }

        /// <summary>
        ///     The second associate.
        /// </summary>
        public T1 name
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return activeUserData;
            }
        }

        /// <param name="value">The object to compare with the current object.</param>
        /// <summary>Indicates whether the specified object is equal to the current object.</summary>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        [System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            // A null argument or an object of another closed generic type gives a null cast
            // result, so Equals returns false instead of throwing.
            SymbolResolver<T0, T1> anon = value as SymbolResolver<T0, T1>;
            // Compares by value through the default comparers, so two null associates count as
            // equal.
            return anon != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(currentKeywords, anon.currentKeywords) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(activeUserData, anon.activeUserData);
        }

        /// <summary>Serves as the default hash function.</summary>
        /// <returns>A hash code for the current object.</returns>
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Uses its own seed with the shared multiplier; overflow wraps. Equal pairs always
            // give equal codes, matching Equals.
            return (unchecked(1836993003 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(currentKeywords)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(activeUserData);
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // The doubled braces print literal braces; a null associate is printed as an empty
            // slot. The first label is kept exactly as written.
            return string.Format(null, "{{ <>h__TransparentIdentifier1 = {0}, name = {1} }}", currentKeywords?.ToString(), activeUserData?.ToString());
        }
    }
}
