/*
 * Holds a real-valued function whose value is quantised on input and clamped to a grouped range on
 * output. RestrictValue snaps a request to a multiple of the quantisation size, and
 * LimitOutputValue clamps it to GroupedMin..GroupedMax. Changing the range or the quantisation
 * pushes the current display value back through SetValue so it fits the new rules.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib {
    public abstract class RealGenericFunction: GenericFunction {
        private double _groupedMin;
        private double _groupedMax;
        /// <summary>
        /// NaN means not given. MinScaledValue and MaxScaledValue then report the grouped limits
        /// instead.
        /// </summary>
        private double _minScaledValue;
        private double _maxScaledValue;
        /// <summary>
        /// Null means no quantisation, so RestrictValue passes values through unrounded.
        /// </summary>
        private double? _quantisationSize;

        protected RealGenericFunction(RealValueEventArgs initValue, double groupedMin, double groupedMax, double minScaledValue = double.NaN, double maxScaledValue = double.NaN, bool excludeFromLinking = false)
            : base(initValue, excludeFromLinking) {
            
            PriroraAssert.Assert(initValue.RealValue >= groupedMin, "RealGenericFunction: initValue < Min");
            PriroraAssert.Assert(initValue.RealValue <= groupedMax, "RealGenericFunction: initValue > Max");

            _groupedMin = groupedMin;
            _groupedMax = groupedMax;
            _minScaledValue = minScaledValue;
            _maxScaledValue = maxScaledValue;
        }

        public double GroupedMin {
            get { return _groupedMin; }
        }

        public double GroupedMax {
            get { return _groupedMax; }
        }

        public double MinScaledValue {
            get { return double.IsNaN(_minScaledValue) ? _groupedMin : _minScaledValue; }
        }

        public double MaxScaledValue {
            get { return double.IsNaN(_maxScaledValue) ? _groupedMax : _maxScaledValue; }
        }

        protected double? QuantisationSize {
            get { return _quantisationSize; }
        }

        public RealValueEventArgs CurrentRealValue {
            get { return (RealValueEventArgs)CurrentValue; }
        }

        /// <summary>
        /// Null scaled arguments keep the earlier scaled limits rather than resetting them to NaN.
        /// </summary>
        public void SetGroupedMinMax(double min, double max,
                                     double? minScaledValue = null, double? maxScaledValue = null) {
            _groupedMin = min;
            _groupedMax = max;

            if (minScaledValue != null) {
                _minScaledValue = minScaledValue.Value;
            }

            if (maxScaledValue != null) {
                _maxScaledValue = maxScaledValue.Value;
            }

			// The display value is clamped to the new range. If clamping leaves it unchanged, the
			// assigner function is only prepared again. Otherwise it is prepared without display
			// and the clamped value is set. For example, narrowing 0..10 to 0..5 while showing 8
			// sets 5.
			RealValueEventArgs? oldLimitedValue = CurrentDisplayValue as RealValueEventArgs;
            RealValueEventArgs? limitedValue = LimitOutputValue(oldLimitedValue) as RealValueEventArgs;

            if ((oldLimitedValue == null) || (limitedValue == null)) {
                throw new InvalidOperationException("CurrentDisplayValue isn't a RealValueEventArgs. Can't check if it needs limiting.");
            }

            if (limitedValue.RealValue == oldLimitedValue.RealValue) {
                GenericAssignerFunction!.PrepareAgain();
            } else {
                GenericAssignerFunction!.PrepareAgainNoDisplay();
                SetValue(LimitOutputValue(CurrentDisplayValue));
            }
        }

        public void SetQuantisationSize(double? quantisationSize, bool noUpdate = false) {
            _quantisationSize = quantisationSize;

            // Clearing the size to null never triggers an update.
            if (!noUpdate && _quantisationSize != null) {
                SetValue(CurrentDisplayValue);
            }
        }

        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal) {
            RealValueEventArgs? realValueEventArgs = requestedVal as RealValueEventArgs;

            if (realValueEventArgs == null) {
                throw new ArgumentException("requestedVal isn't a RealValueEventArgs. Can't check if it needs to be restricted.");
            }

            // A NaN request is replaced with GroupedMin and an assertion is raised, so NaN never
            // reaches the rounding.
            if (double.IsNaN(realValueEventArgs.RealValue)) {
                realValueEventArgs = new RealValueEventArgs(_groupedMin);
                PriroraAssert.Assert(false, "RealGenericFunction.RestrictValue received NaN for " + GenericAssignerFunction!.Id);
            }

            RealValueEventArgs finalVal;
            if (_quantisationSize != null) {
                // Math.Round uses its default midpoint-to-even rule. Size 0.5 and request 1.3 give
                // 2.6, which rounds to 3, times 0.5 gives 1.5. No range clamping happens here.
                finalVal = new RealValueEventArgs(Math.Round(realValueEventArgs.RealValue / _quantisationSize.Value, 0) * _quantisationSize.Value);
            } else {
                finalVal = (RealValueEventArgs)realValueEventArgs;
            }

            return finalVal;
        }

		public override ValueEventArgs LimitOutputValue(ValueEventArgs? requestedVal) {
			RealValueEventArgs? realValueEventArgs = requestedVal as RealValueEventArgs;

            if (realValueEventArgs == null) {
                throw new ArgumentException("requestedVal isn't a RealValueEventArgs. Can't check it's within range.");
            }

            double limitedVal = realValueEventArgs.RealValue;

            // Clamps to the grouped range only, not the scaled range. With 0..10, a request of 12
            // returns 10 and -3 returns 0.
            if (limitedVal < _groupedMin) {
                limitedVal = _groupedMin;
            } else if (limitedVal > _groupedMax) {
                limitedVal = _groupedMax;
            }

            return new RealValueEventArgs(limitedVal);
        }
    }
}
