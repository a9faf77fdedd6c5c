/*
 * Holds a gain offset that starts at 0, which other code reads through IOffsetsValue and learns
 * about through the OffsetChanged event. Each hardware update runs the base update and then raises
 * the event, so listeners such as an offset knob can shift their own range.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class GainOffsetFunction
        : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        private static readonly string[] Names = { "GnOf", "Gain offset" };

        public GainOffsetFunction(FunctionId functionId)
            : base(0)
        {
            SetFunctions(
                 new KnobGenericAssignerFunction(functionId, DisplayAs.DecibelsRelative, Names, this, false,
                                                 ScaleType.Linear),
                    new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));

            GenericAssignerFunction.SetInputValidity(InputValidity.Warning, true);
        }

        protected override void UpdateHardware()
        {
            base.UpdateHardware();
            // The event fires on every hardware update, whether or not the offset actually
            // changed.
            OnOffsetChanged();
        }

        public double Offset
        {
            get { return CurrentRealValue.RealValue; }
        }


        public event EventHandler OffsetChanged;

        private void OnOffsetChanged()
        {
            // Copying the delegate first keeps the last handler from unsubscribing between the
            // null check and the call.
            var handler = OffsetChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
