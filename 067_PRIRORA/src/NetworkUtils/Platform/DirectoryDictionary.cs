using System;

namespace NetworkUtils.Platform
{
    /// <summary>
    ///     Represents a pair of linked elements.
    /// </summary>
    /// <typeparam name="T0">The class of the first associate.</typeparam>
    /// <typeparam name="T1">The class of the second associate.</typeparam>
    internal sealed class DirectoryDictionary<T0, T1>
    {
        /// <summary>
        /// Hidden from the debugger view so the value is shown only through the public getter, not
        /// twice.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T0 currentKeywords;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly T1 activeUserData;

        /// <summary>
        ///     Constructor that takes values of the <see cref="DirectoryDictionary{T0, T1}" /> instance.
        /// </summary>
        /// <param name="currentKeywords">Value of <see cref="x" />.</param>
        /// <param name="activeUserData">Value of <see cref="macAddress" />.</param>
        [System.Diagnostics.DebuggerHidden]
        public DirectoryDictionary(T0 currentKeywords, T1 activeUserData)
        {
            // Both values are fixed here and never change, so Equals and GetHashCode stay stable
            // while an instance sits in a hash set or dictionary.
            this.currentKeywords = currentKeywords;
            this.activeUserData = activeUserData;
        }

        /// <summary>
        ///     The first associate.
        /// </summary>
        public T0 x
        {
            [System.Diagnostics.DebuggerHidden]
            get
            {
                return currentKeywords;
            }
        }

        /// <summary>
        ///     The second associate.
        /// </summary>
        public T1 macAddress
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
            DirectoryDictionary<T0, T1> anon = value as DirectoryDictionary<T0, T1>;
            // Compares by value through the default comparers, so two null associates count as
            // equal and no null check is needed on either field.
            return anon != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(currentKeywords, anon.currentKeywords) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(activeUserData, anon.activeUserData);
        }

        /// <summary>Serves as the default hash function.</summary>
        /// <returns>A hash code for the current object.</returns>
        [System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Combines both hash codes with a fixed seed and multiplier; the arithmetic wraps on
            // overflow, as the project runs unchecked by default. Equal pairs always give equal
            // codes, matching Equals.
            return (unchecked(1718064777 * -1521134295) + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(currentKeywords)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(activeUserData);
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        [System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            // The doubled braces print literal braces; a null associate is printed as an empty
            // slot rather than throwing.
            return string.Format(null, "{{ x = {0}, macAddress = {1} }}", currentKeywords?.ToString(), activeUserData?.ToString());
        }
    }
}
