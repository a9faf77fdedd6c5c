/*
 * Maps eight digital input parameter IDs to factory types. It matches the digital output table
 * apart from its extra Owner and Ownership entries, which use the same ownership factories as the
 * device-level table.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_32_24;
using DigitalInputParameterId = PRIRORA.SB_32_24.DigitalInputParameterId;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Device parameter factory lookup, used to map parameter IDs to glue objects.
    /// </summary>
    sealed class DigitalInputParameterFactoryLookup : ParameterFactoryLookup<PRIRORA.SB_32_24.DigitalInputParameterId>
    {
        /// <summary>
        /// Name and ChannelLabel both map to StringParameterFactory, so one factory type builds
        /// parameters for two IDs. A repeated key would make the initializer's Add call throw at
        /// type initialization.
        /// </summary>
        static readonly Dictionary<PRIRORA.SB_32_24.DigitalInputParameterId, Type> parameterFactories =
            new Dictionary<PRIRORA.SB_32_24.DigitalInputParameterId, Type>()
            {
                {PRIRORA.SB_32_24.DigitalInputParameterId.Name, typeof(StringParameterFactory)},
                {PRIRORA.SB_32_24.DigitalInputParameterId.ChannelLabel, typeof(StringParameterFactory)},
                {PRIRORA.SB_32_24.DigitalInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory)},
                {PRIRORA.SB_32_24.DigitalInputParameterId.Meter, typeof(MeterSlotParameterFactory)},
                {PRIRORA.SB_32_24.DigitalInputParameterId.Overload, typeof(SignalOverloadFlagParameterFactory)},
                {PRIRORA.SB_32_24.DigitalInputParameterId.ChannelSwitch, typeof(SwitchParameterFactory)},
                {PRIRORA.SB_32_24.DigitalInputParameterId.Owner, typeof(OwnerNameDeviceParameter.Factory)},
                {PRIRORA.SB_32_24.DigitalInputParameterId.Ownership, typeof(LocalOwnershipStateDeviceParameter.Factory)}
            };
        protected override Dictionary<PRIRORA.SB_32_24.DigitalInputParameterId, Type> ParameterFactories
        {
            // Hands back the shared static dictionary, so a change made through it would reach
            // every instance.
            get { return parameterFactories; }
        }
    }
}
