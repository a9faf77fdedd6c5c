/*
 * Turns a real-valued assigner control view model into proportions and flags for drawing a level
 * bar, and raises ParamsChanged when they change. SetViewModel moves the event subscriptions from
 * the old model to the new one and recalculates. After that, every subscribed change event routes
 * back into Recalculate. Recalculate reads validity, control position and zero position, plus the
 * effective value when the model is the effective subtype, and scales positions over a 0 to 10
 * range. It hands the candidate set to CalculateAndNotifyIfNeeded, which stores it and fires the
 * event only when something moved past tolerance.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Converters
{
    /// <summary>
    /// Class for calculating the parameters of a level bar from an assigner control view model.
    /// </summary>
    public class LevelBarParamsCalculator
    {
        /// <summary>
        /// Raised at most once per recalculation, after all properties have been assigned, so
        /// handlers always read a consistent set of values.
        /// </summary>
        public event EventHandler ParamsChanged;

        private RealAssignerControlViewModel _vm;
        /// <summary>
        /// Same object as _vm when it is the effective subtype, otherwise null; it is re-derived on
        /// every SetViewModel.
        /// </summary>
        private EffectiveRealAssignerControlViewModel _evm;

        public InputValidity VmInputValid { get; private set; }
        public OutputValidity VmOutputValid { get; private set; }
        public double BarWidthProportion { get; private set; }
        public double ZeroPosition { get; private set; }
        public bool BarIsAtZeroPostion { get; private set; }
        public double? EffectiveValueProportion { get; private set; }
        public bool EffectiveValueDiffers { get; private set; }
        public bool EffectiveValueAtZero { get; private set; }

        /// <summary>
        /// <para>Const value is 0.005.</para>
        /// </summary>
        private const double _epsilon = 0.005;

        /// <summary>
        /// Control positions are clamped to 0..ControlPositionMax and divided by it, so a position
        /// of 12 gives a proportion of 1.0 and -3 gives 0.
        /// </summary>
        private const double ControlPositionMax = 10d;
        /// <summary>
        /// Control and zero positions closer than this count as "at zero", e.g. 5.05 against 5.0
        /// gives 0.05, which is true.
        /// </summary>
        private const double AtZeroTolerance = 0.1;

        public LevelBarParamsCalculator() {}

        /// <summary>
        /// Accepts null, which detaches from the previous model and resets every parameter to its
        /// default, notifying if any differed.
        /// </summary>
        public void SetViewModel(RealAssignerControlViewModel vm)
        {
            // Handlers must be detached before _vm is overwritten; otherwise the old model would
            // keep calling Recalculate, which would then read the new model.
            if (_vm != null)
            {
                _vm.Value.ZeroPositionChanged -= VM_OnZeroPositionChanged;
                _vm.Value.ControlPositionChanged -= VM_OnControlPositionChanged;
                _vm.InputValidityChanged -= VM_OnInputValidityChanged;
                _vm.OutputValidityChanged -= VM_OnOutputValidityChanged;
            }
            if (_evm != null)
            {
                _evm.EffectiveValue.ControlPositionChanged -= EVM_OnControlPositionChanged;
                _evm.EffectiveValue.ZeroPositionChanged -= EVM_OnZeroPositionChanged;
                _evm.EffectiveValueDiffersChanged -= EVM_OnEffectiveValueDiffersChanged;
            }
            _vm = vm;
            _evm = _vm as EffectiveRealAssignerControlViewModel;
            if (_vm != null)
            {
                _vm.Value.ZeroPositionChanged += VM_OnZeroPositionChanged;
                _vm.Value.ControlPositionChanged += VM_OnControlPositionChanged;
                _vm.InputValidityChanged += VM_OnInputValidityChanged;
                _vm.OutputValidityChanged += VM_OnOutputValidityChanged;
            }
            if (_evm != null)
            {
                _evm.EffectiveValue.ControlPositionChanged += EVM_OnControlPositionChanged;
                _evm.EffectiveValue.ZeroPositionChanged += EVM_OnZeroPositionChanged;
                _evm.EffectiveValueDiffersChanged += EVM_OnEffectiveValueDiffersChanged;
            }
            // Also the first calculation: the constructor computes nothing, so the properties hold
            // defaults until this runs.
            Recalculate();
        }

        /// <summary>
        /// Starts every value at its default and overwrites only what the current model supports,
        /// so a missing model or invalid output yields zeros and false.
        /// </summary>
        private void Recalculate()
        {
            InputValidity inputValid = default(InputValidity);
            OutputValidity outputValid = default(OutputValidity);
            double barW = 0d;
            double zeroPosition = 0d;
            bool barAtZero = false;
            double? effectiveValueProportion = null;
            bool effectiveDiffers = false;
            bool effectiveValueAtZero = false;
            if (_vm != null)
            {
                inputValid = _vm.InputValid;
                outputValid = _vm.OutputValid;
                // Bar geometry is computed only for valid output; any other validity leaves the
                // bar at zero width while still reporting both validity values.
                if (outputValid == OutputValidity.Valid)
                {
                    barW = AbsWidthProportion(_vm.Value);
                    zeroPosition = AbsZeroPosition(_vm.Value);
                    barAtZero = IsAtZero(_vm.Value);
                    // EffectiveValueProportion stays null for the plain model type, which lets
                    // listeners tell "no effective value" apart from a zero proportion.
                    if (_evm != null)
                    {
                        effectiveValueProportion = AbsWidthProportion(_evm.EffectiveValue);
                        effectiveDiffers = _evm.EffectiveValueDiffers;
                        effectiveValueAtZero = IsAtZero(_evm.EffectiveValue);
                    }
                }
            }
            CalculateAndNotifyIfNeeded(inputValid, outputValid, barW, zeroPosition, barAtZero,
                effectiveValueProportion, effectiveDiffers, effectiveValueAtZero);
        }

        /// <summary>
        /// Doubles compare within _epsilon, so sub-threshold jitter raises no event.
        /// </summary>
        private void CalculateAndNotifyIfNeeded(InputValidity vmInputValid, OutputValidity vmOutputValid,
            double barWidthProportion, double zeroPosition, bool barIsAtZeroPosition, double? effectiveValueProportion,
            bool effectiveValueDiffers, bool effectiveValueAtZero)
        {
            if (vmInputValid != VmInputValid ||
                vmOutputValid != VmOutputValid ||
                IsDifferent(barWidthProportion, this.BarWidthProportion) ||
                IsDifferent(zeroPosition, this.ZeroPosition) ||
                barIsAtZeroPosition != BarIsAtZeroPostion ||
                IsDifferent(effectiveValueProportion, this.EffectiveValueProportion) ||
                effectiveValueDiffers != EffectiveValueDiffers ||
                effectiveValueAtZero != EffectiveValueAtZero)
            {
                // The stored value stays at the last notified value, so slow drift builds up. With
                // 0.500 stored, 0.504 is ignored, but a later 0.506 differs by 0.006 and triggers
                // an update.
                VmInputValid = vmInputValid;
                VmOutputValid = vmOutputValid;
                this.BarWidthProportion = barWidthProportion;
                this.ZeroPosition = zeroPosition;
                BarIsAtZeroPostion = barIsAtZeroPosition;
                this.EffectiveValueProportion = effectiveValueProportion;
                EffectiveValueDiffers = effectiveValueDiffers;
                EffectiveValueAtZero = effectiveValueAtZero;
                ParamsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void VM_OnInputValidityChanged(object sender, EventArgs e)
        {
            Recalculate();
        }

        private void VM_OnOutputValidityChanged(object sender, EventArgs e)
        {
            Recalculate();
        }

        private void VM_OnControlPositionChanged(object sender, EventArgs e)
        {
            Recalculate();
        }

        private void EVM_OnControlPositionChanged(object sender, EventArgs e)
        {
            Recalculate();
        }

        private void VM_OnZeroPositionChanged(object sender, EventArgs e)
        {
            Recalculate();
        }

        private void EVM_OnZeroPositionChanged(object sender, EventArgs e)
        {
            Recalculate();
        }

        private void EVM_OnEffectiveValueDiffersChanged(object sender, EventArgs e)
        {
            Recalculate();
        }

        /// <summary>
        /// <para>Return value is a <see
        /// cref="double"/> between 0 and 1.</para>
        /// </summary>
        private double AbsWidthProportion(RealValueViewModel rvm)
        {
            // Clamping happens before dividing, so the result stays within 0..1 for any finite
            // position.
            var position = rvm.ControlPosition;
            if (position < 0d)
            {
                position = 0d;
            }
            if (position > ControlPositionMax)
            {
                position = ControlPositionMax;
            }
            var proportion = position / ControlPositionMax;
            // A NaN position survives both comparisons; NaN / 10 is NaN, which maps to 0 here.
            return double.IsNaN(proportion) ? 0d : Math.Abs(proportion);
        }

        /// <summary>
        /// <para>Return value is the absolute zero position
        /// as a proportion of the control range.</para>
        /// </summary>
        private double AbsZeroPosition(RealValueViewModel rvm)
        {
            // Unlike the width, the zero position is not clamped. A zero position of -5 gives 0.5,
            // and 15 gives 1.5.
            var proportion = rvm.ZeroPosition / ControlPositionMax;
            return double.IsNaN(proportion) ? 0d : Math.Abs(proportion);
        }

        private bool IsAtZero(RealValueViewModel rvm)
        {
            return Math.Abs(rvm.ControlPosition - rvm.ZeroPosition) < AtZeroTolerance;
        }

        private static bool IsDifferent(double d1, double d2)
        {
            return Math.Abs(d1 - d2) > _epsilon;
        }

        private static bool IsDifferent(double? d1, double? d2)
        {
            // Two nulls count as equal, and null against any value counts as different.
            if (d1 != null)
            {
                return (d2 == null) || IsDifferent(d1.Value, d2.Value);
            }
            return d2 != null;
        }
    }
}
