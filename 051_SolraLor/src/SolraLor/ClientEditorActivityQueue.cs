/*
 * Immutable pairing of an ordered component set with an io value, giving it value equality so
 * instances can be compared, hashed and printed by content.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;

    internal sealed class ClientEditorActivityQueue<TOrderedComponentSet, TIO>
    {
        public ClientEditorActivityQueue(TOrderedComponentSet queryHeader, TIO currentKeywords)
        {
            this.orderedComponentSet = queryHeader;
            this.io = currentKeywords;
        }

        public TOrderedComponentSet orderedComponentSet { get; }
        public TIO io { get; }

        public override bool Equals(object value)
        {
            // A null argument or another type fails the pattern and returns false; both members
            // must match.
            return value is ClientEditorActivityQueue<TOrderedComponentSet, TIO> a &&
                   EqualityComparer<TOrderedComponentSet>.Default.Equals(this.orderedComponentSet, a.orderedComponentSet) &&
                   EqualityComparer<TIO>.Default.Equals(this.io, a.io);
        }

        public override int GetHashCode()
        {
            // Hash of both members mixed with a fixed seed; a null member contributes 0.
            return (unchecked(-268448422 * -1521134295 + EqualityComparer<TOrderedComponentSet>.Default.GetHashCode(this.orderedComponentSet)) * -1521134295) + EqualityComparer<TIO>.Default.GetHashCode(this.io);
        }

        public override string ToString()
        {
            // Shows both values in braces, e.g. "{ orderedComponentSet = a, io =  }" when io is
            // null.
            return string.Format(null, "{{ orderedComponentSet = {0}, io = {1} }}", new object[] { (this.orderedComponentSet != null) ? this.orderedComponentSet.ToString() : null, (this.io != null) ? this.io.ToString() : null });
        }
    }
}
