namespace SolraLor.GenericControl
{
    using PRIRORA.SolraLor.GenericControl;
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.NetworkTypes;
    using System;
    using System.Linq;

    /// <summary>
    /// This <em>GenericAssignerFunction</em> adds an offset to both the display and the output.
    /// </summary>
    internal sealed class ProcessDesigner : ActionLinkableKnobGenericAssignerFunction
    {
        private double activeGenerator;
        private readonly object childLog = new object();

        public ProcessDesigner(FunctionId activePath, DisplayAs optionsPosition, string[] messageSet, RealGenericFunction lineCache, double lineID)
            : base(activePath, optionsPosition, messageSet, lineCache, false, ScaleType.Linear, lineID,
                  DisplayUnits.Millivolts)
        { }

        /// <summary>
        /// Offset by which all items are displaced.
        /// </summary>
        public double Offset
        {
            get { return this.activeGenerator; }
            private set { this.activeGenerator = value; }
        }

        /// <summary>
        /// Subscribe to the offset changes and update our local offset accordingly.
        /// </summary>
        /// <param name="activePath">Source of the offset.</param>
        public void SplitStore(IOffsetsValue<double> activePath)
        {
            // Each call adds another subscription, so calling twice with the same source runs the
            // callback twice per change.
            activePath.OffsetChanged += SplitMethod;
        }

        /// <summary>
        /// Callback for <c>OffsetChanged</c>.
        /// </summary>
        /// <param name="activePath">Event sender.</param>
        /// <param name="optionsPosition">Event arguments</param>
        private void SplitMethod(object activePath, EventArgs optionsPosition)
        {
            // The sender must be an IOffsetsValue<double>; any other sender fails on the
            // dereference below.
            var linkTo = activePath as IOffsetsValue<double>;
            lock (this.childLog)
            {
                this.Offset = linkTo.Offset;
                // The ranges are rebuilt without a display refresh, then the outputs are pushed
                // with the new offset.
                base.PrepareAgainNoDisplay();
                base.GenericFunction.RefreshOutputs();
            }
        }

        /// <summary>
        /// Add the offset.
        /// </summary>
        protected override void CollatePrepareData()
        {
            // Look for type of data we know how to handle (RealGenericFunction types). If it
            // isn't that type, then we will not know how to set the range, so there can be
            // no other processing.
            base.CollatePrepareData();
            // Only real-valued prepare data is shifted; other kinds pass through unchanged.
            RealPrepareEventArgs realPrepareEventArgs = base.PrepareData as RealPrepareEventArgs;
            if (realPrepareEventArgs == null)
                return;

            // Be sure nothing else is changing the offset while we change the range values.
            lock (this.childLog)
            {
                // All four limits move by the same amount, so a base range of 0 to 10 with an
                // offset of 5 becomes 5 to 15.
                realPrepareEventArgs.ScaledMax = realPrepareEventArgs.ScaledMax + this.Offset;
                realPrepareEventArgs.ScaledMin = realPrepareEventArgs.ScaledMin + this.Offset;
                realPrepareEventArgs.TravelMax = realPrepareEventArgs.TravelMax + this.Offset;
                realPrepareEventArgs.TravelMin = realPrepareEventArgs.TravelMin + this.Offset;
            }
        }

        /// <summary>
        /// The display value must be treated as coming from the original value without the offset.
        /// </summary>
        /// <param name="currentDisplayValue">Display value.</param> 
        /// <param name="currentUngroupedValue">Hardware value.</param>
        /// <param name="linkedRawVal">Controller value.</param>
        /// <param name="ignoreAction">Whether the action is to be ignored.</param>
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawVal, out bool ignoreAction)
        {
            // The lock keeps the offset fixed between reading it and using it, matching the lock
            // in SplitMethod.
            lock (this.childLog)
            {
                RealValueEventArgs realToggleFilter = linkedRawVal as RealValueEventArgs;
                // Incoming values are shifted back into the unshifted range; with an offset of 5,
                // an input of 12 reaches the base as 7.
                RealValueEventArgs realToggleFilter2 = new RealValueEventArgs(realToggleFilter.RealValue - this.Offset);
                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, realToggleFilter2, out ignoreAction);
            }
        }

        /// <summary>
        /// Custom 'to-output' conversion, taking offset into account.
        /// </summary>
        /// <param name="currentDisplayVal">Display value.</param>
        /// <param name="currentUngroupedVal">Hardware value.</param>
        /// <param name="currentVal">Controller value.</param>
        /// <returns>The value to be sent to the previous function in the chain.</returns>
        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            lock (this.childLog)
            {
                RealValueEventArgs realToggleFilter2 = currentDisplayVal as RealValueEventArgs;
                // Output applies the reverse shift: a display value of 7 with an offset of 5 goes
                // out as 12.
                RealValueEventArgs realToggleFilter = new RealValueEventArgs(realToggleFilter2.RealValue + this.Offset);
                RealValueEventArgs realToggleFilter4 = currentVal as RealValueEventArgs;
                // The controller value is shifted as well, while the hardware value is passed
                // through unchanged.
                RealValueEventArgs realToggleFilter3 = new RealValueEventArgs(realToggleFilter4.RealValue + this.Offset);
                return base.ConvertToOutput(realToggleFilter, currentUngroupedVal, realToggleFilter3);
            }
        }
    }
}
