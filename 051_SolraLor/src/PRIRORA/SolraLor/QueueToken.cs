/*
 * Couples a grouping id with an auto-selection logic value as one read-only pair, equal to another
 * only when both parts are equal.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class QueueToken<TGrouping, TKeyAutoSelectionLogic> {
        public QueueToken(TGrouping grouping, TKeyAutoSelectionLogic autoSelectionLogic) {
            this.groupingId=grouping;
            this.groupable=autoSelectionLogic;
        }
        public TGrouping groupingId { get; }
        public TKeyAutoSelectionLogic groupable { get; }
        public override bool Equals(object other) => other is QueueToken<TGrouping, TKeyAutoSelectionLogic> tuple && EqualityComparer<TGrouping>.Default.Equals(this.groupingId, tuple.groupingId) && EqualityComparer<TKeyAutoSelectionLogic>.Default.Equals(this.groupable, tuple.groupable);
        /// <summary>
        /// A null part hashes to zero through the default comparer, so with both parts null the
        /// result is the seed product multiplied once more.
        /// </summary>
        public override int GetHashCode() => (unchecked(-1944608649 * -1521134295) + EqualityComparer<TGrouping>.Default.GetHashCode(this.groupingId)) * -1521134295 + EqualityComparer<TKeyAutoSelectionLogic>.Default.GetHashCode(this.groupable);
        public override string ToString() => $"{{ groupingId = {groupingId?.ToString()}, groupable = {groupable?.ToString()} }}";
    }
}
