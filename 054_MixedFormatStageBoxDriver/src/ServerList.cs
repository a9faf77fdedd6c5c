/*
 * Maps each parameter of an analogue output to its factory type for the ParameterFactoryLookup
 * base. Only six entries are needed.
 */
using System;
using System.Collections.Generic;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class ServerList : ParameterFactoryLookup<AnalogueOutputParameterId>
                
    {
        /// <summary>
        /// Covers naming, label reset, metering, overload and mute. There is no Gain, no Error and
        /// no ownership entry. This matches the usings, which leave out the Ownership.Control
        /// namespace.
        /// </summary>
        private static readonly Dictionary<AnalogueOutputParameterId, Type> parameterFactories =
            new Dictionary<AnalogueOutputParameterId, Type>
            {
                { AnalogueOutputParameterId.Name,                       typeof(StringParameterFactory) },
                { AnalogueOutputParameterId.Label,                      typeof(StringParameterFactory) },
                { AnalogueOutputParameterId.ResetLabel,                 typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueOutputParameterId.MeterSlot,                  typeof(MeterSlotParameterFactory) },
                { AnalogueOutputParameterId.OverloadFlag,               typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueOutputParameterId.MuteSwitch,                 typeof(SwitchParameterFactory) }
            };
        
        /// <summary>
        /// Returns the shared static table.
        /// </summary>
        protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories => parameterFactories;
    }
}
