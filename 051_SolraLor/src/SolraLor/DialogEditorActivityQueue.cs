/*
 * Immutable domain and index pair with value-based equality, hashing and text, usable as a
 * composite key.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;

    internal sealed class DialogEditorActivityQueue<TDomain, TIndex>
    {
        public DialogEditorActivityQueue(TDomain queryHeader, TIndex currentKeywords)
        {
            this.domain = queryHeader;
            this.index = currentKeywords;
        }

        public TDomain domain { get; }
        public TIndex index { get; }

        public override bool Equals(object value)
        {
            // True only for the same closed generic type with an equal domain and an equal index;
            // null gives false.
            return value is DialogEditorActivityQueue<TDomain, TIndex> a &&
                   EqualityComparer<TDomain>.Default.Equals(this.domain, a.domain) &&
                   EqualityComparer<TIndex>.Default.Equals(this.index, a.index);
        }

        public override int GetHashCode()
        {
            // Both members feed the hash after the seed, so a pair of nulls hashes from the seed
            // alone.
            return (unchecked(260662638 * -1521134295 + EqualityComparer<TDomain>.Default.GetHashCode(this.domain)) * -1521134295) + EqualityComparer<TIndex>.Default.GetHashCode(this.index);
        }

        public override string ToString()
        {
            // Null members give empty slots, e.g. "{ domain = d, index =  }".
            return string.Format(null, "{{ domain = {0}, index = {1} }}", new object[] { (this.domain != null) ? this.domain.ToString() : null, (this.index != null) ? this.index.ToString() : null });
        }
    }
}
