/*
 * Knob assigner that shifts values by an offset taken from an IOffsetsValue<double> source. After
 * HookOffset, each OffsetChanged copies the source's Offset, prepares again without display and
 * refreshes outputs. The offset is added to the prepared scaled and travel ranges, to outgoing
 * values and to linked input values. It is subtracted from raw input before the base action, so
 * the base works in unshifted units. One lock guards the offset across all these paths.
 */
using System;
using System.Runtime.CompilerServices;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;
using PRIRORA.UtilsLib.Compare;

namespace SolraLor.GenericControl
{
    internal sealed class OffsetKnobAssignerFunction : ActionLinkableKnobGenericAssignerFunction
    {
        #region Constructor

        public OffsetKnobAssignerFunction(FunctionId functionId, DisplayAs displayAs,
                    string[] names, RealGenericFunction realFunction, double increment)
            : base(functionId, displayAs, names, realFunction, false, ScaleType.Linear, increment)
        {
        }

        #endregion

        #region Offset

        public double Offset
        {
            get { return offset; }
            private set { offset = value; }
        }

        /// <summary>
        /// Starts at 0, so every shift is a no-op until the first change event.
        /// </summary>
        private double offset;

        #endregion

        #region OffsetHooking

        public void HookOffset(IOffsetsValue<double> offsetSource)
        {
            offsetSource.OffsetChanged += OnOffsetChanged;
        }

        private void OnOffsetChanged(Object sender, EventArgs e)
        {
            // The sender must be the offset source itself; the assert checks this before its
            // Offset is read.
            var offsetIon = sender as IOffsetsValue<double>;
            PriroraAssert.Assert(null != offsetIon);
            // The update, prepare and refresh run under the lock so that a concurrent action or
            // conversion never mixes old and new offsets. C# locks are re-entrant, so nested calls
            // on this thread into the other locked methods do not block.
            lock (offsetLock)
            {
                Offset = offsetIon.Offset;
                PrepareAgainNoDisplay();
                GenericFunction.RefreshOutputs();
            }
        }

        private readonly Object offsetLock = new Object();

        #endregion

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            var realRange = PrepareData as RealPrepareEventArgs;
            // Prepare data that is not real is left unshifted.
            if (null == realRange)
                return;
             // For example, a 0..10 range with offset 2 becomes 2..12 for both the scaled and the
             // travel bounds.
             lock (offsetLock)
            {
                realRange.ScaledMax += Offset;
                realRange.ScaledMin += Offset;
                realRange.TravelMax += Offset;
                realRange.TravelMin += Offset;
            }
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue,
             ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out Boolean ignoreAction)
        {
            lock (offsetLock)
            {
                // Assumes real input. For example, raw input 7 with offset 2 reaches the base as
                // 5.
                var gainArgs = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, gainArgs, out ignoreAction);
            }
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal,
                ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            lock (offsetLock)
            {
                // Display and raw values are both shifted back up by the offset, so 5 with offset
                // 2 goes out as 7; the ungrouped value passes through unchanged.
                var dispArgs = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + Offset);
                var rawArgs = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);
                return base.ConvertToOutput(dispArgs, currentUngroupedVal, rawArgs);
            }
        }

        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue,
                                      ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue)
        {
            var newLead = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue,
                                       inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue);
            // Real values are shifted up by the offset; any other type asserts and passes on
            // unshifted.
            if (newLead is RealValueEventArgs)
                newLead = new RealValueEventArgs((newLead as RealValueEventArgs).RealValue + Offset);
            else
            {
                PriroraAssert.Assert(false);
            }
            return newLead;
        }
    }
}
