/*
 * Immutable pair of a grouping id and a groupable, compared and hashed by both members so it can
 * serve as a composite key.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;

    internal sealed class RegistryLoaderActivityQueue<TGroupingId, TGroupable>
    {
        public RegistryLoaderActivityQueue(TGroupingId queryHeader, TGroupable currentKeywords)
        {
            this.groupingId = queryHeader;
            this.groupable = currentKeywords;
        }

        public TGroupingId groupingId { get; }
        public TGroupable groupable { get; }

        public override bool Equals(object value)
        {
            // Fails for null or a different type; otherwise groupingId and then groupable must
            // match by default equality.
            return value is RegistryLoaderActivityQueue<TGroupingId, TGroupable> a &&
                   EqualityComparer<TGroupingId>.Default.Equals(this.groupingId, a.groupingId) &&
                   EqualityComparer<TGroupable>.Default.Equals(this.groupable, a.groupable);
        }

        public override int GetHashCode()
        {
            // Equal pairs always give equal hashes; a null member contributes 0 to the mix.
            return (unchecked(-1944608649 * -1521134295 + EqualityComparer<TGroupingId>.Default.GetHashCode(this.groupingId)) * -1521134295) + EqualityComparer<TGroupable>.Default.GetHashCode(this.groupable);
        }

        public override string ToString()
        {
            // E.g. "{ groupingId = g1, groupable =  }" when groupable is null.
            return string.Format(null, "{{ groupingId = {0}, groupable = {1} }}", new object[] { (this.groupingId != null) ? this.groupingId.ToString() : null, (this.groupable != null) ? this.groupable.ToString() : null });
        }
    }
}
