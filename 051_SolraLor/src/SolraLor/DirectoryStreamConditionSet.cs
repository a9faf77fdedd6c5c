/*
 * Read-only pair of component and formatLabel with structural equality. Two instances built
 * separately from equal values can stand in for each other as keys in hashed collections.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SolraLor
{
    internal sealed class DirectoryStreamConditionSet<T0, T1>
    {
        /// <summary>
        /// The arguments are stored as given, with no null check. A null value is carried through
        /// to equality, hashing and ToString.
        /// </summary>
        public DirectoryStreamConditionSet(T0 wrapperLength, T1 wrapperAvailable)
        {
            this.wrapperLength = wrapperLength;
            this.wrapperAvailable = wrapperAvailable;
        }

        public T0 component
        {
            get
            {
                return wrapperLength;
            }
        }

        public T1 formatLabel
        {
            get
            {
                return wrapperAvailable;
            }
        }

        public override bool Equals(object value)
        {
            DirectoryStreamConditionSet<T0, T1> a = value as DirectoryStreamConditionSet<T0, T1>;
            return a != null && EqualityComparer<T0>.Default.Equals(wrapperLength, a.wrapperLength) && EqualityComparer<T1>.Default.Equals(wrapperAvailable, a.wrapperAvailable);
        }

        public override int GetHashCode()
        {
            // Combines the two member hashes, in order, over a fixed seed. It uses the same
            // comparers as Equals, so equal instances always produce equal hashes.
            return (unchecked(-1311562358 * -1521134295) + EqualityComparer<T0>.Default.GetHashCode(wrapperLength)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(wrapperAvailable);
        }

        public override string ToString()
        {
            return string.Format(null, "{{ component = {0}, formatLabel = {1} }}", new object[]
            {
                wrapperLength,
                wrapperAvailable
            });
        }

        private readonly T0 wrapperLength;

        private readonly T1 wrapperAvailable;
    }
}
