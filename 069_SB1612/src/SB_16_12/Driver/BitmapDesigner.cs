/*
 * Maps each DigitalInputParameterId to the factory type that builds its parameter. The entries are
 * two string labels, a label reset macro, the meter slot, an overload flag, a mute switch, and the
 * ownership name and state.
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
    internal sealed class BitmapDesigner : ParameterFactoryLookup<DigitalInputParameterId>
    {
        public BitmapDesigner()
        {
        }

        protected override Dictionary<DigitalInputParameterId, Type> ParameterFactories => parameterFactories;

        /// <summary>
        /// Compared with DigitalOutputParameterFactoryLookup, inputs get Mute instead of Polarity
        /// and add the two ownership entries. The dictionary is static and built once; a duplicate
        /// key would throw during type initialization.
        /// </summary>
        private static readonly Dictionary<DigitalInputParameterId, Type> parameterFactories =
            new Dictionary<DigitalInputParameterId, Type>
            {
                { DigitalInputParameterId.BrandLabel, typeof(StringParameterFactory) },
                { DigitalInputParameterId.TailLabel, typeof(StringParameterFactory) },
                { DigitalInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                { DigitalInputParameterId.MeterSlot, typeof(MeterSlotParameterFactory) },
                { DigitalInputParameterId.Overload, typeof(SignalOverloadFlagParameterFactory) },
                { DigitalInputParameterId.Mute, typeof(SwitchParameterFactory) },
                { DigitalInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                { DigitalInputParameterId.LocalOwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            };
    }
}
