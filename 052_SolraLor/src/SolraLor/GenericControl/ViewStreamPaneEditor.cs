/*
 * Knob assigner that shifts its whole scale by an offset taken from another control. FreeProcess
 * subscribes it to an IOffsetsValue<double> such as DeviceFactoryPaneEditor. On each OffsetChanged
 * the new Offset is stored, prepare data is rebuilt and outputs are refreshed. Raw input has
 * Offset subtracted before the base sees it, while outgoing values, linked values and the prepared
 * ranges have it added, so the base works in unshifted units. A lock guards Offset because the
 * change handler may run at the same time as value handling.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl
{
    internal sealed class ViewStreamPaneEditor : ActionLinkableKnobGenericAssignerFunction
    {
        public ViewStreamPaneEditor(FunctionId funcId, DisplayAs displayCtrlType, string[] name, RealGenericFunction genericFunction,
                                    double nominalDisplayOffset)
            : base(funcId, displayCtrlType, name, genericFunction, false, ScaleType.Linear,
                   nominalDisplayOffset, DisplayUnits.GenericAbstractUnits)
        {
        }

        /// <summary>
        /// Guards Offset and every read of it in the overrides below.
        /// </summary>
        private readonly object _threadSyncRoot = new object();
        private double _offset;

        public double Offset
        {
            get => _offset;
            private set => _offset = value;
        }

        public void FreeProcess(IOffsetsValue<double> offsetCtrlFunc)
        {
            // Calling this twice with the same source adds the handler twice, so each change is
            // handled twice.
            offsetCtrlFunc.OffsetChanged += OnOffsetCtrlFuncOffsetChanged;
        }

        private void OnOffsetCtrlFuncOffsetChanged(object sender, EventArgs e)
        {
            IOffsetsValue<double> offsetFunc = sender as IOffsetsValue<double>;
            PriroraAssert.Assert(offsetFunc != null);

            // If re-preparing re-enters CollatePrepareData on this thread, the nested lock still
            // succeeds because Monitor locks are reentrant.
            lock (_threadSyncRoot)
            {
                Offset = offsetFunc.Offset;
                PrepareAgainNoDisplay();
                GenericFunction.RefreshOutputs();
            }
        }

        protected override void CollatePrepareData()
        {
            base.CollatePrepareData();
            RealPrepareEventArgs prepare = PrepareData as RealPrepareEventArgs;
            if (prepare == null)
            {
                return;
            }

            lock (_threadSyncRoot)
            {
                // With Offset 3, a scaled range of 0..10 becomes 3..13, and the travel limits
                // shift the same way.
                prepare.ScaledMax += Offset;
                prepare.ScaledMin += Offset;

                prepare.TravelMax += Offset;
                prepare.TravelMin += Offset;
            }
        }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue,
                                                      ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            lock (_threadSyncRoot)
            {
                // Raw input is moved back into unshifted units: with Offset 3, an input of 8
                // reaches the base as 5.
                RealValueEventArgs input = new RealValueEventArgs(((RealValueEventArgs)(linkedRawInputVal)).RealValue - Offset);
                return base.AssignerAction(currentDisplayValue, currentUngroupedValue, input, out ignoreAction);
            }
        }

        public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal,
                                                       ValueEventArgs currentVal)
        {
            lock (_threadSyncRoot)
            {
                // Inverse of AssignerAction: with Offset 3, a display value of 5 is output as 8.
                RealValueEventArgs input = new RealValueEventArgs(((RealValueEventArgs)(currentDisplayVal)).RealValue + Offset);
                RealValueEventArgs rawInput = new RealValueEventArgs(((RealValueEventArgs)(currentVal)).RealValue + Offset);

                return base.ConvertToOutput(input, currentUngroupedVal, rawInput);
            }
        }

        protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue,
                                                              ValueEventArgs inputFunctionNewDisplayValue,
                                                              ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
        {
            ValueEventArgs retValue = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue,
                                                               inputFunctionNewUngroupedValue, rawInputValue);

            if (retValue is RealValueEventArgs realRetValue)
            {
                retValue = new RealValueEventArgs(realRetValue.RealValue + Offset);
            }
            else
            {
                // Values that are not real trip the assert and are returned unshifted.
                PriroraAssert.Assert(false);
            }

            return retValue;
        }
    }
}
