/*
 * A function whose value is a regularity plus a regular number. RestrictValue accepts a request
 * only if the number lies within the regularity's Min..Max and, when a valid set was given, the
 * regularity is in that set.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    public abstract class RegularityRegularGenericFunction: GenericFunction {
        /// <summary>
        /// Null means every regularity is accepted.
        /// </summary>
        private readonly HashSet<AssignerRegularity>? _validRegularities;

        protected RegularityRegularGenericFunction(RegularityRegularValueEventArgs initValue, IEnumerable<AssignerRegularity>? validRegularities = null)
            : base(initValue, false) {

            if (validRegularities != null) {
                _validRegularities = new HashSet<AssignerRegularity>(validRegularities);
            }
        }

        internal HashSet<AssignerRegularity>? RegisterNetwork {
            get { return _validRegularities; }
        }

        public RegularityRegularValueEventArgs CurrentRegularityRegularValue {
            get { return (RegularityRegularValueEventArgs)CurrentValue; }
        }

        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal) {
            bool finallyValid = true;
			RegularityRegularValueEventArgs? rrea = requestedVal as RegularityRegularValueEventArgs;

            if (rrea == null) {
                throw new System.ArgumentException("requestedVal isn't an appropriate RegularityRegularValueEventArgs. Can't check if it needs to be restricted.");
            }

            var regularity = rrea.Regularity;
            int regular = rrea.Regular;

            if (regular < AssignerRegularityHelper.Min(regularity) || regular > AssignerRegularityHelper.Max(regularity)) {
                finallyValid = false;
            }

            if ((_validRegularities != null) && !_validRegularities.Contains(regularity)) {
                finallyValid = false;
            }

            // Any failed check returns InitValue rather than the nearest valid value.
            if (!finallyValid) {
                return InitValue;
            }

            return requestedVal;
        }
    }
}
