/*
 * A real-valued function that holds whole numbers. It sets a quantisation size of 1 so every
 * restricted value is rounded to an integer.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    public abstract class IntRealGenericFunction : RealGenericFunction {
        protected IntRealGenericFunction(RealValueEventArgs initValue,
            double groupedMin, double groupedMax, double minScaledValue = double.NaN, double maxScaledValue = double.NaN)
            : base(initValue, groupedMin, groupedMax, minScaledValue, maxScaledValue) {

            // noUpdate is true so construction does not call SetValue.
            SetQuantisationSize(1, true);
        }

        public int CurrentIntValue {
            // Convert.ToInt32 rounds a midpoint to the even integer, for example 2.5 gives 2.
            get { return Convert.ToInt32(CurrentRealValue.RealValue); }
        }

        public void SetQuantisationSize(int quantisationSize, bool noUpdate = false) {
            SetQuantisationSize(Convert.ToDouble(quantisationSize), noUpdate);
        }
    }
}
