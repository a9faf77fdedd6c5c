/*
 * Gain-offset fader that starts at 0, keeps no storage and uses master/slave link grouping, and
 * publishes its current real value as Offset. After each hardware update it raises OffsetChanged.
 * Listeners such as ViewStreamPaneEditor, subscribed through FreeProcess, then re-read Offset and
 * shift their own ranges.
 */
using System;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class DeviceFactoryPaneEditor : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
        public DeviceFactoryPaneEditor(FunctionId funcId) : base(0)
        {
            SetFunctions(
                new KnobGenericAssignerFunction(
                    funcId, DisplayAs.GenericParameterFader, TerminalName, this, false, ScaleType.Linear,
                    double.NaN, double.NaN, 1, DisplayUnits.GenericAbstractUnits, KnobGenericAssignerFunction.LinkBehaviour.Nothing,
                    false, false),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this));

            GenericAssignerFunction.SetInputValidity(InputValidity.CanDynamicallyLock, true);
        }

        private static readonly string[] TerminalName = { "GnOf", "Gain offset" };

        protected override void UpdateHardware()
        {
            base.UpdateHardware();
            CloneContext();
        }

        public double Offset => CurrentRealValue.RealValue;

        public event EventHandler OffsetChanged;

        private void CloneContext()
        {
            // Copying the delegate to a local means that an unsubscribe on another thread, between
            // the null check and the call, cannot cause a null reference.
            EventHandler handler = OffsetChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
