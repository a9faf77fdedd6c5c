/*
 * Immutable pair of a pair value and a mapped address that compares, hashes and prints by both
 * members.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;

    internal sealed class ConditionServiceActivityQueue<TPair, TMappedAddress>
    {
        public ConditionServiceActivityQueue(TPair queryHeader, TMappedAddress currentKeywords)
        {
            this.pair = queryHeader;
            this.mappedAddress = currentKeywords;
        }

        public TPair pair { get; }
        public TMappedAddress mappedAddress { get; }

        public override bool Equals(object value)
        {
            // Uses the default comparers, so members implementing IEquatable<T> are compared
            // through it; two null members are equal.
            return value is ConditionServiceActivityQueue<TPair, TMappedAddress> a &&
                   EqualityComparer<TPair>.Default.Equals(this.pair, a.pair) &&
                   EqualityComparer<TMappedAddress>.Default.Equals(this.mappedAddress, a.mappedAddress);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals: pairs that compare equal produce equal hashes, with null
            // members hashing to 0.
            return (unchecked(-1041083611 * -1521134295 + EqualityComparer<TPair>.Default.GetHashCode(this.pair)) * -1521134295) + EqualityComparer<TMappedAddress>.Default.GetHashCode(this.mappedAddress);
        }

        public override string ToString()
        {
            // E.g. pair 1 and mappedAddress 2 give "{ pair = 1, mappedAddress = 2 }".
            return string.Format(null, "{{ pair = {0}, mappedAddress = {1} }}", new object[] { (this.pair != null) ? this.pair.ToString() : null, (this.mappedAddress != null) ? this.mappedAddress.ToString() : null });
        }
    }
}
