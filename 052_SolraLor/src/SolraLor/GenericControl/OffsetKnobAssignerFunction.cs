/*
 * Implements a knob assigner that shifts what it shows by an offset taken from an external source.
 * AttachOffsetSource subscribes to OffsetChanged. Each change copies the new offset, re-prepares
 * without redisplay and refreshes outputs. Prepared ranges, output values and linked inputs have
 * the offset added, while user input has it subtracted before reaching the base, so the function
 * keeps the unshifted value. For example, with offset 6 a stored 0 shows as 6, and turning the
 * knob to 8 stores 2. Offset reads in the prepare, action and output paths are made under
 * offsetLock.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;

namespace SolraLor.GenericControl
{
    internal sealed class OffsetKnobAssignerFunction : ActionLinkableKnobGenericAssignerFunction
    {
        /// <summary>
        /// Stays 0 until the first OffsetChanged, so the knob behaves unshifted until then.
        /// </summary>
        private double offset;
        private readonly object offsetLock = new object();

        public OffsetKnobAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] names, RealGenericFunction genericFunction,
            double step)
            : base(functionId, displayAs, names,
            genericFunction, false, ScaleType.Normal, step, DisplayUnits.Decibels)
        {
        }

        public double Offset
        {
            get
            {
                return offset;
            }
            private set
            {
                offset = value;
            }
        }

        public void AttachOffsetSource(IOffsetsValue<double> source)
        {
            // Only subscribes; the current offset is not read until the source raises the event.
            source.OffsetChanged += OnOffsetChanged;
        }

        private void OnOffsetChanged(object sender, EventArgs args)
        {
            var source = sender as IOffsetsValue<double>;
            PriroraAssert.Assert(source != null);
            // Offset update, re-prepare and output refresh run as one step under the lock, so
            // another thread holding the lock cannot interleave with the change.
            lock (offsetLock)
            {
                Offset = source.Offset;
                PrepareAgainNoDisplay();
                GenericFunction.RefreshOutputs();
            }
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();

            var prepareData = PrepareData as RealPrepareEventArgs;

            // Prepare data that is not real is passed on unshifted.
            if (prepareData == null)
            {
                return;
            }
            lock (offsetLock)
            {
                // Example: scaled and travel ranges of -20..10 with offset 6 become -14..16.
                prepareData.ScaledMax += Offset;
                prepareData.ScaledMin += Offset;
                prepareData.TravelMax += Offset;
                prepareData.TravelMin += Offset;
            }
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            lock (offsetLock)
            {
                // Inverse of ConvertToOutput: with offset 6, an input of 8 reaches the base as 2.
                var rawValue = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, rawValue, out ignoreAction);
            }
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            lock (offsetLock)
            {
                // Display and current values both get the offset added; the ungrouped value passes
                // through unchanged.
                var displayValue = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue +
                                               Offset);
                var value = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);
                return base.ConvertToOutput(displayValue, currentUngroupedVal, value);
            }
        }

        protected override ValueEventArgs GetLinkedInputValue(
            ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue,
            ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            ValueEventArgs result = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue,
                inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);

            // Values arriving from a linked function get this knob's offset added, so they match
            // the shifted display.
            var realResult = result as RealValueEventArgs;
            if (realResult != null)
            {
                result = new RealValueEventArgs(realResult.RealValue + Offset);
            }
            else
            {
                PriroraAssert.Assert(false);
            }

            return result;
        }
    }
}
