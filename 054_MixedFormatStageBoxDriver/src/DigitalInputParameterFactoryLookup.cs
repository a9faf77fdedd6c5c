/*
 * Associates each parameter identifier of a digital input channel with the factory type that
 * builds it. The table is exposed through the overridden ParameterFactories property of the
 * generic ParameterFactoryLookup base. Its eight entries cover naming, the reset label, metering
 * and overload. They also cover an on/off Value and the two ownership read-outs, owner name and
 * local ownership state.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class DigitalInputParameterFactoryLookup : ParameterFactoryLookup<DigitalInputParameterId>
    {
        /// <summary>
        /// Unlike the analogue input tables, there is no Ownership switch or LedFlash entry here.
        /// The on/off state is carried by Value through SwitchParameterFactory.
        /// </summary>
        private static readonly Dictionary<DigitalInputParameterId, Type> s_parameterFactories =
            new Dictionary<DigitalInputParameterId, Type>
                {
                    {DigitalInputParameterId.Name1, typeof (StringParameterFactory)},
                    {DigitalInputParameterId.Name2, typeof (StringParameterFactory)},
                    {DigitalInputParameterId.ResetLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
                    {DigitalInputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
                    {DigitalInputParameterId.SignalOverload, typeof (SignalOverloadFlagParameterFactory)},
                    {DigitalInputParameterId.Value, typeof (SwitchParameterFactory)},
                    {DigitalInputParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                    {
                        DigitalInputParameterId.LocalOwnershipState,
                        typeof (LocalOwnershipStateDeviceParameter.Factory)
                    }
                };

        /// <summary>
        /// Parameter Factory Lookup
        /// </summary>
        protected override Dictionary<DigitalInputParameterId, Type> ParameterFactories
        {
            get { return s_parameterFactories; }
        }
    }
}
