/*
 * Maps six digital output parameter IDs to factory types, which are the same IDs and factories as
 * the input table without its ownership pair.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Device parameter factory lookup, used to map parameter IDs to glue objects.
    /// </summary>
    sealed class DigitalOutputParameterFactoryLookup : ParameterFactoryLookup<PRIRORA.SB_32_24.DigitalOutputParameterId>
    {
        /// <summary>
        /// Name and ChannelLabel share StringParameterFactory. The table is built once per type and
        /// shared by all instances, and a repeated key would throw during that build.
        /// </summary>
        static readonly Dictionary<PRIRORA.SB_32_24.DigitalOutputParameterId, Type> parameterFactories =
            new Dictionary<PRIRORA.SB_32_24.DigitalOutputParameterId, Type>()
            {
                {PRIRORA.SB_32_24.DigitalOutputParameterId.Name, typeof(StringParameterFactory)},
                {PRIRORA.SB_32_24.DigitalOutputParameterId.ChannelLabel, typeof(StringParameterFactory)},
                {PRIRORA.SB_32_24.DigitalOutputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory)},
                {PRIRORA.SB_32_24.DigitalOutputParameterId.Meter, typeof(MeterSlotParameterFactory)},
                {PRIRORA.SB_32_24.DigitalOutputParameterId.Overload, typeof(SignalOverloadFlagParameterFactory)},
                {PRIRORA.SB_32_24.DigitalOutputParameterId.ChannelSwitch, typeof(SwitchParameterFactory)}
            };
        protected override Dictionary<PRIRORA.SB_32_24.DigitalOutputParameterId, Type> ParameterFactories
        {
            // Exposes the static table itself, not a copy, to the base ParameterFactoryLookup
            // through this protected override.
            get { return parameterFactories; }
        }
    }
}
