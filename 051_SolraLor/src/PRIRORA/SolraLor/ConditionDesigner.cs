/*
 * Bundles a grouping id and a domain into one read-only pair compared by value, so it can serve as
 * a composite key.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class ConditionDesigner<TGrouping, TLineregionalSet> {
        public ConditionDesigner(TGrouping grouping, TLineregionalSet domain) {
            this.groupingId=grouping;
            this.domain=domain;
        }
        public TGrouping groupingId { get; }
        public TLineregionalSet domain { get; }
        /// <summary>
        /// Null parts compare through the default comparer, so two pairs with null in the same
        /// slots are equal; a null argument returns false.
        /// </summary>
        public override bool Equals(object other) => other is ConditionDesigner<TGrouping, TLineregionalSet> tuple && EqualityComparer<TGrouping>.Default.Equals(this.groupingId, tuple.groupingId) && EqualityComparer<TLineregionalSet>.Default.Equals(this.domain, tuple.domain);
        public override int GetHashCode() => (unchecked(-479543836 * -1521134295) + EqualityComparer<TGrouping>.Default.GetHashCode(this.groupingId)) * -1521134295 + EqualityComparer<TLineregionalSet>.Default.GetHashCode(this.domain);
        public override string ToString() => $"{{ groupingId = {groupingId?.ToString()}, domain = {domain?.ToString()} }}";
    }
}
