/*
 * Ties an item number to a constraint value as one immutable pair, exposed as sequenceNumber and
 * isValid, compared and hashed by both parts.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class SequenceEntry<TItemNumber, TConstraint> {
        public SequenceEntry(TItemNumber itemNumber, TConstraint constraint) {
            this.sequenceNumber=itemNumber;
            this.isValid=constraint;
        }
        public TItemNumber sequenceNumber { get; }
        public TConstraint isValid { get; }
        /// <summary>
        /// The generic isValid part is compared with its type's default comparer, not tested as a
        /// flag, so any constraint type works.
        /// </summary>
        public override bool Equals(object other) => other is SequenceEntry<TItemNumber, TConstraint> tuple && EqualityComparer<TItemNumber>.Default.Equals(this.sequenceNumber, tuple.sequenceNumber) && EqualityComparer<TConstraint>.Default.Equals(this.isValid, tuple.isValid);
        public override int GetHashCode() => (unchecked(355390036 * -1521134295) + EqualityComparer<TItemNumber>.Default.GetHashCode(this.sequenceNumber)) * -1521134295 + EqualityComparer<TConstraint>.Default.GetHashCode(this.isValid);
        public override string ToString() => $"{{ sequenceNumber = {sequenceNumber?.ToString()}, isValid = {isValid?.ToString()} }}";
    }
}
