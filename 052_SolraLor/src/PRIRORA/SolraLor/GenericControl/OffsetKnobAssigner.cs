namespace PRIRORA.SolraLor.GenericControl
{
    using System;
    using GenericFunctionLib;
    using NetworkTypes;
    using UtilsLib;

    /// <summary>
    ///     Provides a real value that can be offset by an offsetting parameter (usually a <see cref="GainOffsetFunction" />).
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         The current offset is added to the scaled and travel limits and to the output values,
    ///         and subtracted from raw input values.
    ///     </para>
    ///     <para>
    ///         The offset value is set dynamically by whatever offset source this assigner is attached to.
    ///         It is also possible to set the offset value on creation.
    ///     </para>
    /// </remarks>
    internal sealed class OffsetKnobAssigner : ActionLinkableKnobGenericAssignerFunction
    {
        /// <summary>
        ///     The current offset.
        /// </summary>
        private double offset;

        /// <summary>
        ///     Access-synchronization object.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        ///     Initializes a new instance of the <see cref="OffsetKnobAssigner" /> class.
        /// </summary>
        /// <param name="id">
        ///     The identifier for this function, used to reference the function in VDAC operational table, resource maps and other contexts.
        /// </param>
        /// <param name="displayAs">
        ///     How to present this assigner's values to the user, such as a numerical ("Dig") display, a button ("Btn") or a knob ("Gn")?
        /// </param>
        /// <param name="userDataMap">
        ///     Messages for VDAC to pass to the user, usually relevant to how to use this assigner's values; a user mapping string for when the value cannot be
        ///     described adequately simply by the displayAs parameter.
        /// </param>
        /// <param name="target">
        ///     Generic function that contains this assigner as an assigner component.
        /// </param>
        /// <param name="initialOffset">
        ///     The initial offset to use.
        /// </param>
        public OffsetKnobAssigner(FunctionId id, DisplayAs displayAs, string[] userDataMap, RealGenericFunction target, double initialOffset)
            : base(id, displayAs, userDataMap, target, false, ScaleType.Rotary, initialOffset, DisplayUnits.Count)
        {
        }

        /// <summary>
        ///     Gets or sets the offset value.
        /// </summary>
        public double Offset
        {
            get => offset;

            private set => offset = value;
        }

        /// <summary>
        ///     Binds this instance to an offset source which determines the offset.
        /// </summary>
        /// <param name="offsetSource">
        ///     Object to provide offset information.
        /// </param>
        public void AttachOffsetSource(IOffsetsValue<double> offsetSource)
        {
            // The handler is never removed here, so the offset source keeps this assigner
            // reachable for as long as the source lives.
            offsetSource.OffsetChanged += this.OnOffsetChanged;
        }

        /// <summary>
        ///     Handles the OffsetChanged event of the offset source.
        /// </summary>
        /// <param name="sender">
        ///     The source of the event.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs" /> instance containing the event data.
        /// </param>
        private void OnOffsetChanged(object sender, EventArgs e)
        {
            // Any sender that is not an offset source fails the assertion; the value is read from
            // the sender rather than from the event data.
            var offsetSource = sender as IOffsetsValue<double>;

            PriroraAssert.Assert(offsetSource != null);

            // Holding the lock while re-preparing and refreshing keeps the limits and outputs
            // consistent with one offset value.
            lock (this.syncRoot)
            {
                this.Offset = offsetSource.Offset;
                this.PrepareAgainNoDisplay();
                this.GenericFunction.RefreshOutputs();
            }
        }

        /// <inheritdoc />
        protected override void CollatePrepareData()
        {
            // The base fills in the unoffset limits first; the offset is then added to them in
            // place.
            base.CollatePrepareData();

            var prepareData = this.PrepareData as RealPrepareEventArgs;

            if (prepareData == null)
            {
                // Prepare data that is not real-valued is left without an offset.
                return;
            }

            lock (this.syncRoot)
            {
                // All four limits shift by the same amount; for example, with an offset of 0.5 a
                // scaled range of -10 to 10 becomes -9.5 to 10.5.
                prepareData.ScaledMax += this.Offset;
                prepareData.ScaledMin += this.Offset;
                prepareData.TravelMax += this.Offset;
                prepareData.TravelMin += this.Offset;
            }
        }

        /// <inheritdoc />
        public override ValueEventArgs AssignerAction(
            ValueEventArgs currentDisplayValue,
            ValueEventArgs currentUngroupedValue,
            ValueEventArgs linkedRawInputVal,
            out bool ignoreAction)
        {
            lock (this.syncRoot)
            {
                // Raw input arrives in offset units, so the offset is removed before the base
                // applies the action; an input of 3.5 with offset 0.5 becomes 3.0.
                var fixedVal = new RealValueEventArgs(((RealValueEventArgs)linkedRawInputVal).RealValue - this.Offset);

                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, fixedVal, out ignoreAction);
            }
        }

        /// <inheritdoc />
        public override ValueEventArgs ConvertToOutput(
            ValueEventArgs currentDisplayVal,
            ValueEventArgs currentUngroupedVal,
            ValueEventArgs currentVal)
        {
            lock (this.syncRoot)
            {
                // Display and current values both get the offset back, mirroring the subtraction
                // on input; the ungrouped value is passed unchanged.
                var fixedDisplayVal = new RealValueEventArgs(((RealValueEventArgs)currentDisplayVal).RealValue + this.Offset);
                
                var fixedCurrVal = new RealValueEventArgs(((RealValueEventArgs)currentVal).RealValue + this.Offset);

                return base.ConvertToOutput(fixedDisplayVal, currentUngroupedVal, fixedCurrVal);
            }
        }

        /// <inheritdoc />
        protected override ValueEventArgs GetLinkedInputValue(
            ValueEventArgs inputFunctionPreviousDisplayValue,
            ValueEventArgs inputFunctionNewDisplayValue,
            ValueEventArgs inputFunctionNewUngroupedValue,
            ValueEventArgs rawInputValue)
        {
            var result = base.GetLinkedInputValue(
                inputFunctionPreviousDisplayValue,
                inputFunctionNewDisplayValue,
                inputFunctionNewUngroupedValue,
                rawInputValue);

            var rr = result as RealValueEventArgs;
            
            if (rr != null)
            {
                // Linked values are returned in offset units, consistent with the display values.
                result = new RealValueEventArgs(rr.RealValue + this.Offset);   
            }
            else
            {
                // A non-real linked value is asserted against but still returned unchanged.
                PriroraAssert.Assert(false);
            }

            return result;
        }
    }
}
