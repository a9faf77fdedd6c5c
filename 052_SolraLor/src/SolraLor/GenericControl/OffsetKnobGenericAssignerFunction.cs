/*
 * A knob assigner that shifts everything it handles by an offset taken from an
 * IOffsetsValue<double> source. Raw input has the offset subtracted before the base knob logic
 * runs. Display and output values, linked inputs and the scaled and travel ranges all have it
 * added. The offset stays 0 until AttachOffsetSource subscribes to a source and that source raises
 * OffsetChanged. A lock on offsetLock keeps a change from interleaving with a preparation, an
 * input action or an output conversion.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl
{
    internal sealed class OffsetKnobGenericAssignerFunction : ActionLinkableKnobGenericAssignerFunction
    {
        /// <summary>
        /// The current shift applied in both directions. It is replaced only from the source's
        /// OffsetChanged event.
        /// </summary>
        private double offset;
        private readonly object offsetLock = new object();

        public OffsetKnobGenericAssignerFunction( FunctionId id, DisplayAs displayAs, string[] names, RealGenericFunction function, double knobIncrement )
            : base( id, displayAs, names, function, false, ScaleType.Linear, knobIncrement, DisplayUnits.Native )
        { }

        public double Offset
        {
            get { return offset; }
            private set { offset = value; }
        }

        /// <summary>
        /// Only the event handler is attached; no value is read here. The offset keeps its old
        /// value until the source next raises OffsetChanged.
        /// </summary>
        public void AttachOffsetSource( IOffsetsValue<double> source )
        {
            source.OffsetChanged += OnOffsetChanged;
        }

        private void OnOffsetChanged( object sender, EventArgs args )
        {
            // The sender must be the IOffsetsValue<double> source itself, because its Offset is
            // read back from it.
            var source = sender as IOffsetsValue<double>;
            PriroraAssert.Assert( source != null );

            // Prepare and refresh run while the lock is held, so both see the same new offset.
            lock( offsetLock )
            {
                Offset = source.Offset;
                PrepareAgainNoDisplay();
                GenericFunction.RefreshOutputs();
            }
        }

        protected override void CollatePrepareData()
        {
            // The base fills PrepareData first. This method only shifts values the base has
            // already worked out.
            base.CollatePrepareData();

            var prepareData = PrepareData as RealPrepareEventArgs;
            // Prepare data that is not real-valued is left unshifted.
            if( prepareData == null )
            {
                return;
            }

            lock( offsetLock )
            {
                // For example, with an offset of 2, a scaled range of -10..10 becomes -8..12. The
                // travel range moves the same way.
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
            out bool ignoreAction )
        {
            lock( offsetLock )
            {
                // This is the inverse of ConvertToOutput. With an offset of 2, a raw input of 7
                // reaches the base as 5.
                var adjustedInput = new RealValueEventArgs( ( linkedRawInputVal as RealValueEventArgs ).RealValue - Offset );
                return base.AssignerAction( currentDisplayValue, currentUngroupedValue, adjustedInput, out ignoreAction );
            }
        }

        public override ValueEventArgs ConvertToOutput( ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal )
        {
            lock( offsetLock )
            {
                // The display value and the output value both get the offset added. A stored value
                // of 5 with an offset of 2 leaves as 7.
                var adjustedDisplay = new RealValueEventArgs( ( currentDisplayVal as RealValueEventArgs ).RealValue + Offset );
                var adjustedValue = new RealValueEventArgs( ( currentVal as RealValueEventArgs ).RealValue + Offset );
                return base.ConvertToOutput( adjustedDisplay, currentUngroupedVal, adjustedValue );
            }
        }

        protected override ValueEventArgs GetLinkedInputValue( ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue )
        {
            ValueEventArgs value =
                base.GetLinkedInputValue( inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue );
            var realValue = value as RealValueEventArgs;

            if( realValue != null )
            {
                // Linked input gets the offset added. With an offset of 2, a linked value of 3
                // becomes 5.
                value = new RealValueEventArgs( realValue.RealValue + Offset );
            }
            else
            {
                PriroraAssert.Assert( false );
            }

            return value;
        }
    }
}
