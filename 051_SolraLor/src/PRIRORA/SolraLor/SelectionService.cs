/*
 * Holds a populatable value and a selection as one read-only pair; the parts are exposed as
 * groupableDomain and data, and equality and hashing use both.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class SelectionService<TPopulatable, TSelection> {
        public SelectionService(TPopulatable populatable, TSelection selection) {
            this.groupableDomain=populatable;
            this.data=selection;
        }
        public TPopulatable groupableDomain { get; }
        public TSelection data { get; }
        /// <summary>
        /// Equality is by value, not reference: two separately built pairs with equal parts are
        /// equal and hash alike.
        /// </summary>
        public override bool Equals(object other) => other is SelectionService<TPopulatable, TSelection> tuple && EqualityComparer<TPopulatable>.Default.Equals(this.groupableDomain, tuple.groupableDomain) && EqualityComparer<TSelection>.Default.Equals(this.data, tuple.data);
        public override int GetHashCode() => (unchecked(-335231645 * -1521134295) + EqualityComparer<TPopulatable>.Default.GetHashCode(this.groupableDomain)) * -1521134295 + EqualityComparer<TSelection>.Default.GetHashCode(this.data);
        public override string ToString() => $"{{ groupableDomain = {groupableDomain?.ToString()}, data = {data?.ToString()} }}";
    }
}
