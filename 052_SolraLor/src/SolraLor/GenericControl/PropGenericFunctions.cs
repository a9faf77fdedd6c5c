/*
 * Lets a knob show and edit a value shifted by an offset published by another function.
 * OffsetKnobGenericAssignerFunction reads the offset from any IOffsetsValue<double> passed to
 * MonitorOffset. It subtracts the offset from incoming knob values, adds it to outgoing and linked
 * values, and shifts the prepared scale and travel ranges by it. GainOffsetGenericFunction is one
 * such source: its offset is its current real value, and it raises OffsetChanged after each
 * hardware update. A lock on _sync covers every offset read and the offset update, so a value or
 * range is never converted with a half-applied change.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl
{

    internal sealed class OffsetKnobGenericAssignerFunction : ActionLinkableKnobGenericAssignerFunction
    {
        /// <summary>
        /// The latest offset from the monitored source, 0 until the first OffsetChanged.
        /// </summary>
        private double _cachedOffset;
        /// <summary>
        /// This lock serialises offset updates against collation and value conversion.
        /// </summary>
        private readonly object _sync = new object();

        public OffsetKnobGenericAssignerFunction(FunctionId id, DisplayAs displayAs, string[] casterPropStore,
                                RealGenericFunction paramFunction, double initialValue)
            : base(id, displayAs, casterPropStore, paramFunction, false, ScaleType.NoScale, initialValue, DisplayUnits.NineIndicator)
        {
        }

        public double Offset
        {
            get
            {
                return _cachedOffset;
            }
            private set
            {
                _cachedOffset = value;
            }
        }

        /// <summary>
        /// No unsubscribe is offered. Calling this twice for one source subscribes twice, so every
        /// change then runs the handler twice.
        /// </summary>
        public void MonitorOffset(IOffsetsValue<double> offsetsValue)
        {
            offsetsValue.OffsetChanged += CheckValueChanged;
        }

        private void CheckValueChanged(object sender, EventArgs e)
        {
            // Only IOffsetsValue<double> senders are expected, because MonitorOffset is the only
            // place this handler is attached.
            var offsetsValue = sender as IOffsetsValue<double>;
            PriroraAssert.Assert(offsetsValue != null);

            lock (_sync)
            {
                // The new offset is stored before re-preparing, so the rebuilt ranges use it.
                // RefreshOutputs then resends values converted with the new offset.
                Offset = offsetsValue.Offset;
                PrepareAgainNoDisplay();
                GenericFunction.RefreshOutputs();
            }
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            var prepareEventArgs = PrepareData as RealPrepareEventArgs;
            // Prepare data that is not real is left unshifted.
            if (prepareEventArgs == null)
            {
                return;
            }

            lock (_sync)
            {
                // With offset 2, a scaled range of 0 to 10 becomes 2 to 12, and travel moves the
                // same way.
                prepareEventArgs.ScaledMax += Offset;
                prepareEventArgs.ScaledMin += Offset;
                prepareEventArgs.TravelMax += Offset;
                prepareEventArgs.TravelMin += Offset;
            }
        }
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            lock (_sync)
            {
                // The knob works in offset space, and the base works in raw space. With offset 2,
                // a knob value of 7 reaches the base as 5.
                var casterValue = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, casterValue, out ignoreAction);
            }
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            lock (_sync)
            {
                // This is the reverse of AssignerAction. With offset 2, a stored 5 is shown and
                // output as 7.
                var displayVal = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + Offset);
                var assignerVal = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);
                return base.ConvertToOutput(displayVal, currentUngroupedVal, assignerVal);
            }
        }

        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, 
            ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue)
        {
            // The linked input is moved into offset space like displayed values. A non-real result
            // is returned unchanged after the assert.
            var linkedInputValue = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue);
            var valueEventArgs = linkedInputValue as RealValueEventArgs;
            if (valueEventArgs != null)
            {
                linkedInputValue = new RealValueEventArgs(valueEventArgs.RealValue + Offset);
            }
            else
            {
                PriroraAssert.Assert(false);
            }
            return linkedInputValue;
        }
    }

    /// <summary>
    /// This type of function has an <see cref="IOffsetsValue{T}"/> with T - double to advertise the current offset to subscribers.
    /// </summary>
    internal sealed class GainOffsetGenericFunction : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        // ReSharper disable once InconsistentNaming
        private static readonly string[] DEFAULTKnobPropStore = { "GnOf", "Gain offset" };

        public GainOffsetGenericFunction(FunctionId id)
            : base(0d)
        {
            SetFunctions(new KnobGenericAssignerFunction(id, DisplayAs.ThreeDigits, DEFAULTKnobPropStore, this, false, ScaleType.NoScale, double.NaN, double.NaN, 1, DisplayUnits.NineIndicator, KnobGenericAssignerFunction.LinkBehaviour.RelativeLink, false),
            new NoGenericStorage(this),
            new LinkToMasterSlaveGenericGrouping(this));
            // Input is marked mandatory here on the assigner, after SetFunctions has installed it.
            GenericAssignerFunction.SetInputValidity(InputValidity.MandatoryInput, true);
        }

        protected override void UpdateHardware()
        {
            // Subscribers are told after the hardware update, whether or not the value changed.
            base.UpdateHardware();
            OnOffsetChanged();
        }

        /// <summary>
        ///     The offset currently applied to the function.
        /// </summary>
        public double Offset
        {
            // The offset is simply this function's current real value.
            get { return CurrentRealValue.RealValue; }
        }

        public event EventHandler OffsetChanged;

        private void OnOffsetChanged()
        {
            // Copying the delegate first means a handler removed after the null check cannot cause
            // a null call.
            var valueChanged = OffsetChanged;
            if (valueChanged != null)
            {
                valueChanged(this, EventArgs.Empty);
            }
        }
    }
}
