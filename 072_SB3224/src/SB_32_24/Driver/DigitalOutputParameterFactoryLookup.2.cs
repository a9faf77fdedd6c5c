/*
 * Maps each digital output parameter id to the factory type that builds it, and exposes that map
 * to the ParameterFactoryLookup base through an override. The static map is built once at type
 * load and shared by all instances.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace SB_32_24.Driver
{
    // specialized class to enable factory lookup by ID
    internal sealed class DigitalOutputParameterFactoryLookup : ParameterFactoryLookup<DigitalOutputParameterId>
    {
        // dictionary to associate each ParameterId with the
        // corresponding parameter type
        private static readonly Dictionary<DigitalOutputParameterId, Type> parameterFactories =
            new Dictionary<DigitalOutputParameterId, Type>
            {
                {DigitalOutputParameterId.Name, typeof (StringParameterFactory)},
                {DigitalOutputParameterId.Label, typeof (StringParameterFactory)},
                {DigitalOutputParameterId.ResetLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
                {DigitalOutputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
                {DigitalOutputParameterId.OverloadFlag, typeof (SignalOverloadFlagParameterFactory)},
                {DigitalOutputParameterId.Switch, typeof (SwitchParameterFactory)}
            };


        /// <summary>
        /// Holds six entries and no ownership ids. An id missing here has no factory in this map.
        /// Name and Label both resolve to the string factory.
        /// </summary>
        protected override Dictionary<DigitalOutputParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }
    }
}
