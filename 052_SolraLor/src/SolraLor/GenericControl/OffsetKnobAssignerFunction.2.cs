/*
 * Knob assigner that shifts a real parameter by an offset taken from an external source. The
 * offset is added to the scaled and travel ranges during prepare and to values going out to the
 * display, and it is subtracted from raw input coming in. The knob therefore shows the shifted
 * value while the parameter keeps the unshifted one. A lock keeps an offset change, the re-prepare
 * and the refresh that follow it from interleaving with conversions.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl
{
    internal sealed class OffsetKnobAssignerFunction
        : ActionLinkableKnobGenericAssignerFunction
    {
        private double offset;
        private readonly object offsetLock = new object();

        public OffsetKnobAssignerFunction(FunctionId functionId,
                                      DisplayAs displayAs,
                                      string[] names,
                                      RealGenericFunction realGenericFunction,
                                      double increment)
            : base(functionId, displayAs, names, realGenericFunction, false,
                   ScaleType.Linear, increment)
        {
        }

        public double Offset
        {
            get { return offset; }
            private set { offset = value; }
        }

        public void AttachOffsetSource(IOffsetsValue<double> offsetSource)
        {
            // Each call adds another subscription, so attaching the same source twice runs the
            // handler twice for each change.
            offsetSource.OffsetChanged += OnOffsetChanged;
        }

        private void OnOffsetChanged(object sender, EventArgs e)
        {
            var o = sender as IOffsetsValue<double>;

            PriroraAssert.Assert(o != null);

            lock (offsetLock)
            {
                // The new offset is stored, the range is prepared again without a display update
                // and the outputs are refreshed, all under the lock so conversions see one
                // consistent offset.
                Offset = o.Offset;
                PrepareAgainNoDisplay();
                GenericFunction.RefreshOutputs();
            }
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();

            var preparedData = PrepareData as RealPrepareEventArgs;
            if (preparedData == null)
            {
                return;
            }

            lock (offsetLock)
            {
                // Example: a range of -20 to 20 with an offset of 6 becomes -14 to 26 for both the
                // scaled and the travel limits.
                preparedData.ScaledMax += Offset;
                preparedData.ScaledMin += Offset;
                preparedData.TravelMax += Offset;
                preparedData.TravelMin += Offset;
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
                // Example: with an offset of 6, a knob reading of 10 is passed on as 4, reversing
                // the shift applied in ConvertToOutput.
                var realLinkedRawInputVal = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, realLinkedRawInputVal,
                                                             out ignoreAction);
            }
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal,
                                                       ValueEventArgs currentUngroupedVal,
                                                       ValueEventArgs currentVal)
        {
            lock (offsetLock)
            {
                // The display and current values are both shifted up by the offset, while the
                // ungrouped value passes through unchanged.
                var realCurrentDisplayVal = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + Offset);
                var realCurrentVal = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);

                return base.ConvertToOutput(realCurrentDisplayVal, currentUngroupedVal, realCurrentVal);
            }
        }

        protected override ValueEventArgs GetLinkedInputValue(
            ValueEventArgs inputFunctionPreviousDisplayValue,
            ValueEventArgs inputFunctionNewDisplayValue,
            ValueEventArgs inputFunctionNewUngroupedValue,
            ValueEventArgs rawInputValue)
        {
            var result =
                base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);
            var realResult = result as RealValueEventArgs;
            if (realResult != null)
            {
                // Example: a linked value of 4 with an offset of 6 becomes 10, matching what this
                // knob displays.
                result = new RealValueEventArgs(realResult.RealValue + Offset);
            }
            else
            {
                //  Should not get here.
                PriroraAssert.Assert(false);
            }

            return result;
        }
    }
}
