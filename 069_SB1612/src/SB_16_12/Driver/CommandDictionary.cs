/*
 * Maps each AnalogueOutputParameterId to the factory type that builds its parameter. The entries
 * are two string labels, a label reset macro, the meter slot, an overload flag and a polarity
 * switch.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    internal sealed class CommandDictionary : ParameterFactoryLookup<AnalogueOutputParameterId>
    {
        public CommandDictionary()
        {
        }

        protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories => parameterFactories;

        /// <summary>
        /// The factory types match DigitalOutputParameterFactoryLookup entry for entry, and this
        /// map has no mute, phantom or ownership entries. The static map is built once, and a
        /// repeated key would throw during type initialization.
        /// </summary>
        private static readonly Dictionary<AnalogueOutputParameterId, Type> parameterFactories =
            new Dictionary<AnalogueOutputParameterId, Type>
            {
                { AnalogueOutputParameterId.BrandLabel, typeof(StringParameterFactory) },
                { AnalogueOutputParameterId.TailLabel, typeof(StringParameterFactory) },
                { AnalogueOutputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueOutputParameterId.MeterSlot, typeof(MeterSlotParameterFactory) },
                { AnalogueOutputParameterId.Overload, typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueOutputParameterId.Polarity, typeof(SwitchParameterFactory) },
            };
    }
}
