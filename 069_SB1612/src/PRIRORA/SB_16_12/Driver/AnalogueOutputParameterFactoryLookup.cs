/*
 * Gives analogue outputs a smaller parameter table than inputs: naming, name reset, meter slot,
 * overload flag and mute. There are no gain, phase or ownership entries.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.SB_16_12.Driver.Construction;
using System;
using PRIRORA.SB_16_12;

namespace PRIRORA.SB_16_12.Driver
{
    internal sealed class AnalogueOutputParameterFactoryLookup : ParameterFactoryLookup<AnalogueOutputParameterId>
    {
        /// <summary>
        /// Static and shared by every instance, and built once. A duplicate id in the initializer
        /// would throw when the type is first initialised.
        /// </summary>
        private static readonly Dictionary<AnalogueOutputParameterId, Type> map = new Dictionary<AnalogueOutputParameterId, Type>
        {
            { AnalogueOutputParameterId.NameAttribute,         typeof(StringParameterFactory) },
            { AnalogueOutputParameterId.LocalNameAttribute,    typeof(StringParameterFactory) },
            { AnalogueOutputParameterId.LocalNameReset,        typeof(ResetLabelMacroDeviceParameter.Factory) },
            { AnalogueOutputParameterId.ProtocolMeterSlotId,   typeof(MeterSlotParameterFactory) },
            { AnalogueOutputParameterId.OverloadFlagAttribute, typeof(SignalOverloadFlagParameterFactory) },
            { AnalogueOutputParameterId.MuteAttribute,         typeof(SwitchParameterFactory) },
        };

        protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories
        {
            get { return map; }
        }
    }
}
