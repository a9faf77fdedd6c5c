/*
 * Maps each digital input parameter id to the factory type that builds that parameter, and hands
 * this map to the ParameterFactoryLookup base through an overridden property. The map is static,
 * built once when the type loads, and shared by every instance.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace SB_32_24.Driver
{
    // specialized class to enable factory lookup by ID
    internal sealed class DigitalInputParameterFactoryLookup : ParameterFactoryLookup<DigitalInputParameterId>
    {
        // dictionary to associate each ParameterId with the
        // corresponding parameter type
        private static readonly Dictionary<DigitalInputParameterId, Type> parameterFactories =
            new Dictionary<DigitalInputParameterId, Type>
            {
                {DigitalInputParameterId.Name, typeof (StringParameterFactory)},
                {DigitalInputParameterId.Label, typeof (StringParameterFactory)},
                {DigitalInputParameterId.ResetLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
                {DigitalInputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
                {DigitalInputParameterId.OverloadFlag, typeof (SignalOverloadFlagParameterFactory)},
                {DigitalInputParameterId.Switch, typeof (SwitchParameterFactory)},
                {DigitalInputParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                {DigitalInputParameterId.OwnerState, typeof (LocalOwnershipStateDeviceParameter.Factory)}
            };


        /// <summary>
        /// Unlike the output lookup, inputs also carry OwnerName and OwnerState, which use the same
        /// ownership factories as the device lookup. Name and Label both resolve to the string
        /// factory.
        /// </summary>
        protected override Dictionary<DigitalInputParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }
    }
}
