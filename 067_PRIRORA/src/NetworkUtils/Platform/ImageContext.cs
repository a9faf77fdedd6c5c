using System;

namespace NetworkUtils.Platform
{
    /// <summary>
    ///     Represents a pair of linked elements.
    /// </summary>
    /// <typeparam name="T0">The class of the first associate.</typeparam>
    /// <typeparam name="T1">The class of the second associate.</typeparam>
    internal sealed class ImageContext<T0, T1>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        /// <summary>
        ///     Constructor that takes values of the <see cref="ImageContext{T0, T1}" /> instance.
        /// </summary>
        /// <param name="currentKeywords">Value returned by <see cref="g" />.</param>
        /// <param name="activeUserData">Value of <see cref="enabled" />.</param>
        [System.Diagnostics.DebuggerHidden]
        public ImageContext(T0 currentKeywords, T1 activeUserData)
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
        public T0 g()
        {
            // Exposed as a method rather than a property; callers must invoke g() to read the
            // first associate.
            return currentKeywords;
        }

        /// <summary>
        ///     The second associate.
        /// </summary>
        public T1 enabled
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
            ImageContext<T0, T1> anon = value as ImageContext<T0, T1>;
            // Compares by value through the default comparers, so two null associates count as
            // equal and no null check is needed on either field.
            return anon != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(currentKeywords, anon.currentKeywords) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(activeUserData, anon.activeUserData);
        }

        /// <summary>Serves as the default hash function.</summary>
        /// <returns>A hash code for the current object.</returns>
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Same scheme as the other pair types but with its own seed, so pairs of different
            // types holding equal values still tend to hash apart. Overflow wraps.
            return (unchecked(1465750240 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(currentKeywords)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(activeUserData);
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // The doubled braces print literal braces; a null associate is printed as an empty
            // slot. The first label is kept exactly as written.
            return string.Format(null, "{{ <>h__TransparentIdentifier0 = {0}, enabled = {1} }}", currentKeywords?.ToString(), activeUserData?.ToString());
        }
    }
}
