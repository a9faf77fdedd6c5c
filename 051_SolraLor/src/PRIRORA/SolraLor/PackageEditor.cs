/*
 * Carries an ordered component set and calibration parameters as one immutable pair; the second
 * part is exposed as io, and equality, hashing and text all use both parts in the order given.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor {
    internal sealed class PackageEditor<TOrderedComponentSet, TRequestedCalibrationParameters> {
        public PackageEditor(TOrderedComponentSet componentSet, TRequestedCalibrationParameters calibrationParameters) {
            this.orderedComponentSet=componentSet;
            this.io=calibrationParameters;
        }
        public TOrderedComponentSet orderedComponentSet { get; }
        public TRequestedCalibrationParameters io { get; }
        public override bool Equals(object other) => other is PackageEditor<TOrderedComponentSet, TRequestedCalibrationParameters> tuple && EqualityComparer<TOrderedComponentSet>.Default.Equals(this.orderedComponentSet, tuple.orderedComponentSet) && EqualityComparer<TRequestedCalibrationParameters>.Default.Equals(this.io, tuple.io);
        /// <summary>
        /// Order matters: the first part's hash is multiplied once more than the second, so
        /// swapping the two values usually gives a different hash.
        /// </summary>
        public override int GetHashCode() => (unchecked(-268448422 * -1521134295) + EqualityComparer<TOrderedComponentSet>.Default.GetHashCode(this.orderedComponentSet)) * -1521134295 + EqualityComparer<TRequestedCalibrationParameters>.Default.GetHashCode(this.io);
        public override string ToString() => $"{{ orderedComponentSet = {orderedComponentSet?.ToString()}, io = {io?.ToString()} }}";
    }
}
