/*
 * An integer-valued real function that carries an optional set of valid input values. The set is
 * null unless passed in the constructor or supplied later through SetValidValues.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    public class RestrictedInputIntRealGenericFunction : IntRealGenericFunction {
        public RestrictedInputIntRealGenericFunction(RealValueEventArgs initValue,
            double groupedMin, double groupedMax, HashSet<double>? validValues = null,
            double minScaledValue = double.NaN, double maxScaledValue = double.NaN)
            : base(initValue, groupedMin, groupedMax, minScaledValue, maxScaledValue) {
            if (validValues != null) {
                ValidInputValues = validValues;
            }
        }

        #region Properties
        public HashSet<double>? ValidInputValues { get; private set; }
        #endregion Properties


        #region Update Hardware
        /// <summary>
        /// Empty, so this function drives no hardware itself.
        /// </summary>
        protected override void UpdateHardware() {
        }
        #endregion Update Hardware


        #region Valid Input Values
        public void SetValidValues(IEnumerable<int> validValues) {
            // Converts each integer to double and calls the double overload.
            SetValidValues(validValues.Select(i => (double)i).Distinct().ToList());
        }

        public void SetValidValues(IEnumerable<double> validValues) {
            var set = new HashSet<double>();
            foreach (double v in validValues) {
                set.Add(v);
            }
            // Replaces the whole set, then asks the assigner function to prepare again so the new
            // set takes effect.
            ValidInputValues = set;
            GenericAssignerFunction!.PrepareAgain();
        }
        #endregion Valid Input Values
    }
}
