/*
 * Immutable Id and Domain pair with value equality, so instances can key hashed collections by
 * both values together.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;

    internal sealed class NodeServiceActivityQueue<TId, TDomain>
    {
        public NodeServiceActivityQueue(TId queryHeader, TDomain currentKeywords)
        {
            this.Id = queryHeader;
            this.Domain = currentKeywords;
        }

        public TId Id { get; }
        public TDomain Domain { get; }

        public override bool Equals(object value)
        {
            // Id is compared first; Domain only when the ids match.
            return value is NodeServiceActivityQueue<TId, TDomain> a &&
                   EqualityComparer<TId>.Default.Equals(this.Id, a.Id) &&
                   EqualityComparer<TDomain>.Default.Equals(this.Domain, a.Domain);
        }

        public override int GetHashCode()
        {
            // Seeded hash over Id then Domain; a null member adds 0.
            return (unchecked(1734999787 * -1521134295 + EqualityComparer<TId>.Default.GetHashCode(this.Id)) * -1521134295) + EqualityComparer<TDomain>.Default.GetHashCode(this.Domain);
        }

        public override string ToString()
        {
            // Prints "{ Id = 7, Domain = x }" for Id 7 and domain x; a null member is left blank.
            return string.Format(null, "{{ Id = {0}, Domain = {1} }}", new object[] { (this.Id != null) ? this.Id.ToString() : null, (this.Domain != null) ? this.Domain.ToString() : null });
        }
    }
}
