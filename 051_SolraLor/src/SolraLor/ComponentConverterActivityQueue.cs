/*
 * Immutable grouping-id and domain pair compared by value, letting instances act as composite keys
 * in hashed collections.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;

    internal sealed class ComponentConverterActivityQueue<TGroupingId, TDomain>
    {
        public ComponentConverterActivityQueue(TGroupingId queryHeader, TDomain currentKeywords)
        {
            this.groupingId = queryHeader;
            this.domain = currentKeywords;
        }

        public TGroupingId groupingId { get; }
        public TDomain domain { get; }

        public override bool Equals(object value)
        {
            // The is-pattern rejects null and other types; domain is compared only when groupingId
            // already matches.
            return value is ComponentConverterActivityQueue<TGroupingId, TDomain> a &&
                   EqualityComparer<TGroupingId>.Default.Equals(this.groupingId, a.groupingId) &&
                   EqualityComparer<TDomain>.Default.Equals(this.domain, a.domain);
        }

        public override int GetHashCode()
        {
            // Swapping the two values generally changes the hash, since the first is multiplied by
            // the constant one extra time.
            return (unchecked(-479543836 * -1521134295 + EqualityComparer<TGroupingId>.Default.GetHashCode(this.groupingId)) * -1521134295) + EqualityComparer<TDomain>.Default.GetHashCode(this.domain);
        }

        public override string ToString()
        {
            // Each member's own ToString is used; a null member becomes empty text in the output.
            return string.Format(null, "{{ groupingId = {0}, domain = {1} }}", new object[] { (this.groupingId != null) ? this.groupingId.ToString() : null, (this.domain != null) ? this.domain.ToString() : null });
        }
    }
}
