using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
namespace PRIRORA.SolraLor.GenericControl
{
    // ReSharper disable InconsistentNaming
    internal sealed class SelectionHelperEditorSerializer : ActionLinkableKnobGenericAssignerFunction
    // ReSharper restore InconsistentNaming
    {
        /// <summary>
        /// Offset added to the knob's displayed and output values and removed from raw input, so
        /// the shown value is the parameter plus this offset.
        /// </summary>
        private double selectionOffset;

        #region thread protection sync objects
        private readonly object syncObject = new object();
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public SelectionHelperEditorSerializer(FunctionId parentUri, DisplayAs displayAs, string[] captions, RealGenericFunction realGenericFunction, double offset)
            : base(parentUri, displayAs, captions, realGenericFunction, false,
            ScaleType.NoModification, offset, DisplayUnits.dBGain)
        {
        }


        public double Offset
        {
            get { return this.selectionOffset; }
            private set { this.selectionOffset = value; }
        }
        /// <summary>
        /// Pass in the object that will provider offset through its offset changed event
        /// </summary>
        public void EditSymbol(IOffsetsValue<double> symbol)
        {
            // Subscribes to the provider's changes; the handler reads the provider's Offset, so
            // the sender must implement IOffsetsValue<double>.
            symbol.OffsetChanged += OffsetProviderOnOffsetChanged;
        }

        private void OffsetProviderOnOffsetChanged(object sender, System.EventArgs eventArgs)
        {
            var offsetProvider = sender as IOffsetsValue<double>;

            PriroraAssert.Assert(offsetProvider != null);
            //Lock this changes for multitrhead safety of parameter and prepare
            lock(this.syncObject)
            {
                Offset = offsetProvider.Offset;
                PrepareAgainNoDisplay();
                GenericFunction.RefreshOutputs();
            }
        }
        // ReSharper disable InconsistentNaming
        protected override void CollatePrepareData()
        // ReSharper restore InconsistentNaming
        {
            base.CollatePrepareData();

            RealPrepareEventArgs realPrepareEventArgs = PrepareData as RealPrepareEventArgs;
            if(realPrepareEventArgs == null)
            {
                return;
            }
            //Lock it changes for multitrhead safety of parameter and prepare
            lock(this.syncObject)
            {
                // Shifts both scale and travel ranges by the offset, e.g. a range of -10..+10 with
                // offset 0.5 becomes -9.5..+10.5.
                realPrepareEventArgs.ScaledMax += Offset;
                realPrepareEventArgs.ScaledMin += Offset;

                realPrepareEventArgs.TravelMax += Offset;
                realPrepareEventArgs.TravelMin += Offset;
            }
        }

        // ReSharper disable InconsistentNaming
        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        // ReSharper restore InconsistentNaming
        {
            //Lock for this call to avoid change of number for mach MTR module during potential mach injection in
            //parameter value (offset for mach) that needs both to be at same value
            lock(this.syncObject)
            {
                // Raw input is in displayed units, so the offset is subtracted before the base
                // sees it: display 3.5 with offset 0.5 stores 3.0.
                var real = linkedRawInputVal as RealValueEventArgs;
                var redeemRawInput = new RealValueEventArgs(real.RealValue - this.Offset);
                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, redeemRawInput, out ignoreAction);
            }
        }
        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            //Lock for this call to avoid change of number for mach MTR module during potential mach injection in
            //parameter value (offset for mach) that needs both to be at same value
            lock(this.syncObject)
            {
                // Inverse of AssignerAction: stored 3.0 with offset 0.5 is shown as 3.5.
                RealValueEventArgs display = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + this.Offset);
                RealValueEventArgs value = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + this.Offset);
                return base.ConvertToOutput(display, currentUngroupedVal, value);
            }
        }

        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            ValueEventArgs linkedInputValue = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);
            RealValueEventArgs realValueEventArgs = linkedInputValue as RealValueEventArgs;
            if(realValueEventArgs != null)
            {
                // Linked input from other functions is moved into displayed units by adding the
                // offset.
                linkedInputValue = new RealValueEventArgs(realValueEventArgs.RealValue + this.Offset);
            }
            else
            {
                PriroraAssert.Assert(false);
            }

            return linkedInputValue;
        }
    }
}
