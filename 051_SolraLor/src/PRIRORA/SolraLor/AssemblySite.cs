/*
 * Holds an id and a domain as one immutable pair whose equality and hash come from both parts, so
 * equal pairs act as the same dictionary or set key.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class AssemblySite<TId, TDomain> {
        public AssemblySite(TId id, TDomain domain) {
            this.Id=id;
            this.Domain=domain;
        }
        public TId Id { get; }
        public TDomain Domain { get; }
        public override bool Equals(object other) => other is AssemblySite<TId, TDomain> tuple && EqualityComparer<TId>.Default.Equals(this.Id, tuple.Id) && EqualityComparer<TDomain>.Default.Equals(this.Domain, tuple.Domain);
        /// <summary>
        /// The seed product is wrapped in unchecked because it overflows int, and an overflowing
        /// constant would otherwise not compile.
        /// </summary>
        public override int GetHashCode() => (unchecked(1734999787 * -1521134295) + EqualityComparer<TId>.Default.GetHashCode(this.Id)) * -1521134295 + EqualityComparer<TDomain>.Default.GetHashCode(this.Domain);
        public override string ToString() => $"{{ Id = {Id?.ToString()}, Domain = {Domain?.ToString()} }}";
    }
}
