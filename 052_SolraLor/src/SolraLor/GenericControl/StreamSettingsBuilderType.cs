/*
 * Shifts a real-valued knob assigner by an offset that another object publishes. After
 * AttachToOffsetEvent, each OffsetChanged event copies the sender's offset, re-runs preparation so
 * CollatePrepareData moves the scaled and travel limits, and refreshes the outputs. A linked input
 * value has the offset removed before the base assigner sees it, and an output value has it added
 * back, so the base works in unshifted units. One shared lock guards the offset during these
 * steps.
 */
using System;
using System.ComponentModel.Composition;

using SolraLor.GenericControl;

using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class StreamSettingsBuilderType : ActionLinkableKnobGenericAssignerFunction
    {
        public StreamSettingsBuilderType(FunctionId name, DisplayAs outputType, string[] valueLabels, RealGenericFunction setContainer, double currentValue) : base(name, outputType, valueLabels, setContainer, false, ScaleType.Standard, currentValue, DisplayUnits.RealValue) { }
        /// <summary>
        /// Starts at zero, so the assigner behaves like the base until the first offset change
        /// arrives.
        /// </summary>
        private double offset = default;
         private readonly object commonLock=new object();
        public double Offset
        {
            get
            {
                return this.offset;
            }

            private set
            {
                this.offset = value;
            }
        }

        /// <summary>
        /// Each call adds another handler, so attaching the same sender twice runs the listener
        /// twice for each change.
        /// </summary>
        public void AttachToOffsetEvent(IOffsetsValue<double> sender)
        {
            sender.OffsetChanged+= this.OffsetsListener;
        }
        private void OffsetsListener(object sender, EventArgs e)
        {
            IOffsetsValue<double> realSender = sender as IOffsetsValue<double>;
         // The lock covers the update and the re-preparation together, so a conversion never sees
         // the new offset with the old limits.
         lock(commonLock)
         {
            this.Offset = realSender.Offset;
            this.PrepareAgainNoDisplay();
            this.GenericFunction.RefreshOutputs();
         }
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            RealPrepareEventArgs castedPrepData = this.PrepareData as RealPrepareEventArgs;
            if (castedPrepData == null)
                return;
         lock(commonLock)
         {
            // All four limits move by the same amount: with an offset of 2, a scaled range of 0 to
            // 10 becomes 2 to 12.
            castedPrepData.ScaledMax += this.Offset;
            castedPrepData.ScaledMin += this.Offset;
            castedPrepData.TravelMax += this.Offset;
            castedPrepData.TravelMin += this.Offset;
         }
        }

        /// <summary>
        /// The offset is subtracted before the base runs: with an offset of 2, a raw linked input
        /// of 7 reaches the base as 5.
        /// </summary>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {lock(commonLock)
            return base.AssignerAction(currentDisplayValue, currentUngroupedValue, new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - this.Offset), out ignoreAction);
         }

        /// <summary>
        /// Reverses AssignerAction by adding the offset to both values: with an offset of 2, a base
        /// value of 5 is reported as 7.
        /// </summary>
        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {lock(commonLock)
            return base.ConvertToOutput(new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + this.Offset), currentUngroupedVal, new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + this.Offset));
         }

        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue)
        {
            ValueEventArgs returnState = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue);
            RealValueEventArgs castValue = returnState as RealValueEventArgs;
            // A value that is not a real value passes through without the offset.
            if(castValue!=null)
            {
                returnState = new RealValueEventArgs(castValue.RealValue + this.Offset);
            }
            return returnState;
        }
    }
}
