/*
 * Knob assigner that shifts a real function's range by an offset pushed from an IOffsetsValue
 * source. When the source raises OffsetChanged, the new offset is stored and prepare data and
 * outputs are refreshed, all under one lock. The refreshed prepare data then has all four bounds
 * moved by the offset. Raw inputs have the offset subtracted before base handling, while outputs
 * and linked input values have it added, so the base logic works in unshifted units.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;


namespace SolraLor.GenericControl
{
    internal sealed class EmulatorDictionaryConditionInfo : ActionLinkableKnobGenericAssignerFunction
    {
        private double offset;
        /// <summary>
        /// Holds Offset steady across a whole re-prepare or conversion, so a change cannot land
        /// partway through one.
        /// </summary>
        private readonly object offsetLock = new object();

        public EmulatorDictionaryConditionInfo(
            FunctionId functionId,
            DisplayAs displayAs,
            string[] abbreviatedAutomatedNames,
            RealGenericFunction genericFunction,
            double centiseconds)
            : base(functionId, displayAs, abbreviatedAutomatedNames, genericFunction, false, ScaleType.Linear, centiseconds, DisplayUnits.UnitsChangedNotification)
        {
        }


        public double Offset
        {
            get { return offset; }
            private set { offset = value; }
        }

        /// <summary>
        /// Only subscribes; Offset stays 0 until the source first raises OffsetChanged.
        /// </summary>
        public void AttachOffsetSource(IOffsetsValue<double> offsetSource)
        {
            offsetSource.OffsetChanged += OnOffsetChanged;
        }

        private void OnOffsetChanged(object sender, EventArgs e)
        {
            var offsetSource = sender as IOffsetsValue<double>;

            lock (offsetLock)
            {
                Offset = offsetSource.Offset;
                PrepareAgainNoDisplay();
                GenericFunction.RefreshOutputs();
            }
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            var prepareData = PrepareData as RealPrepareEventArgs;
            if (prepareData == null) return;

            lock (offsetLock)
            {
                // Example: with offset 6, a range of -10 to 10 becomes -4 to 16, for both the
                // scaled and the travel bounds.
                prepareData.ScaledMax += Offset;
                prepareData.ScaledMin += Offset;
                prepareData.TravelMax += Offset;
                prepareData.TravelMin += Offset;
            }
        }

        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            lock (offsetLock)
            {
                // Example: a raw input of 3 with offset 6 reaches the base as -3.
                var oldInput = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, oldInput, out ignoreAction);
            }
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            lock (offsetLock)
            {
                // The inverse of AssignerAction: a base value of -3 with offset 6 leaves as 3.
                var oldDisplay = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + Offset);
                var oldCurrent = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);
                return base.ConvertToOutput(oldDisplay, currentUngroupedVal, oldCurrent);
            }
        }

        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue)
        {
            ValueEventArgs result = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue);

            var realValueEventArgs = result as RealValueEventArgs;
            if (realValueEventArgs != null)
            {
                // Only real values are shifted; other result types pass through unchanged.
                result = new RealValueEventArgs(realValueEventArgs.RealValue + Offset);
            }
            return result;
        }
    }
}
