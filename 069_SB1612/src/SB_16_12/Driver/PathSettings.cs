/*
 * Maps each digital output parameter id to the factory type that builds it, and hands that table
 * to the ParameterFactoryLookup base through the ParameterFactories override.
 */
using System;
using System.Collections.Generic;
using PRIRORA.SB_16_12;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace SB_16_12.Driver
{
    internal sealed class PathSettings : ParameterFactoryLookup<DigitalOutputParameterId>
    {
        /// <summary>
        /// FriendlyName and ChannelLabel share one string factory type; an id not listed here has
        /// no factory in this table.
        /// </summary>
        static readonly Dictionary<DigitalOutputParameterId, Type> _parameterConstructorTypes = new Dictionary
            <DigitalOutputParameterId, Type>
            {
                {DigitalOutputParameterId.FriendlyName, typeof (StringParameterFactory)},
                {DigitalOutputParameterId.ChannelLabel, typeof (StringParameterFactory)},
                {DigitalOutputParameterId.ResetLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
                {DigitalOutputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
                {DigitalOutputParameterId.SignalOverloadFlag, typeof (SignalOverloadFlagParameterFactory)},
                {DigitalOutputParameterId.BypassMacro, typeof (SwitchParameterFactory)}
            };

        /// <summary>
        /// Returns the same static dictionary every time, so any change made through it is seen by
        /// all instances.
        /// </summary>
        protected override Dictionary<DigitalOutputParameterId, Type> ParameterFactories
            => _parameterConstructorTypes;
    }
}
