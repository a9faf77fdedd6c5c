/*
 * Maps each DigitalOutputParameterId to the factory type of its parameter: two string labels, a
 * label reset macro, the meter slot, an overload flag and a polarity switch. The entries mirror
 * CommandDictionary's map for analogue outputs.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using System;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    internal sealed class DigitalOutputParameterFactoryLookup : ParameterFactoryLookup<DigitalOutputParameterId>
    {
        public DigitalOutputParameterFactoryLookup()
        {
        }

        protected override Dictionary<DigitalOutputParameterId, Type> ParameterFactories => parameterFactories;

        /// <summary>
        /// Digital outputs get Polarity where BitmapDesigner gives digital inputs Mute, and they
        /// have no ownership entries. A repeated key would throw when the static map is first
        /// initialized.
        /// </summary>
        private static readonly Dictionary<DigitalOutputParameterId, Type> parameterFactories =
            new Dictionary<DigitalOutputParameterId, Type>
            {
                { DigitalOutputParameterId.BrandLabel, typeof(StringParameterFactory) },
                { DigitalOutputParameterId.TailLabel, typeof(StringParameterFactory) },
                { DigitalOutputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { DigitalOutputParameterId.MeterSlot, typeof(MeterSlotParameterFactory) },
                { DigitalOutputParameterId.Overload, typeof(SignalOverloadFlagParameterFactory) },
                { DigitalOutputParameterId.Polarity, typeof(SwitchParameterFactory) },
            };
    }
}
