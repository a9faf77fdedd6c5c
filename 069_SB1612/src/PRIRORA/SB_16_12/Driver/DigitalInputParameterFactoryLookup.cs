/*
 * Maps digital input parameter ids to their factory types. It covers naming, name reset, meter
 * slot, overload flag, mute, and owner and local ownership. It has the same factory choices as the
 * matching analogue input entries, with no gain or phase entries.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace PRIRORA.SB_16_12.Driver
{
    internal sealed class DigitalInputParameterFactoryLookup : ParameterFactoryLookup<DigitalInputParameterId>
    {
        /// <summary>
        /// Eight entries, built once and shared statically. A duplicate key would make type
        /// initialisation throw.
        /// </summary>
        private static readonly Dictionary<DigitalInputParameterId, Type> map = new Dictionary<DigitalInputParameterId, Type>
        {
            { DigitalInputParameterId.NameAttribute,           typeof(StringParameterFactory) },
            { DigitalInputParameterId.LocalNameAttribute,      typeof(StringParameterFactory) },
            { DigitalInputParameterId.LocalNameReset,          typeof(ResetLabelMacroDeviceParameter.Factory) },
            { DigitalInputParameterId.ProtocolMeterSlotId,     typeof(MeterSlotParameterFactory) },
            { DigitalInputParameterId.OverloadFlagAttribute,   typeof(SignalOverloadFlagParameterFactory) },
            { DigitalInputParameterId.MuteAttribute,           typeof(SwitchParameterFactory) },
            { DigitalInputParameterId.OwnerAttribute,          typeof(OwnerNameDeviceParameter.Factory) },
            { DigitalInputParameterId.LocalOwnershipAttribute, typeof(LocalOwnershipStateDeviceParameter.Factory) },
        };

        protected override Dictionary<DigitalInputParameterId, Type> ParameterFactories
        {
            get { return map; }
        }
    }
}
