/*
 * Associates each parameter identifier of a digital output channel with the factory type that
 * builds it. The table is exposed through the overridden ParameterFactories property of the
 * generic ParameterFactoryLookup base. The six entries mirror the analogue output set: two name
 * strings, the reset label, meter slot, overload flag and a Mute switch, with no ownership
 * entries.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class DigitalOutputParameterFactoryLookup : ParameterFactoryLookup<DigitalOutputParameterId>
    {
        
        private static readonly Dictionary<DigitalOutputParameterId, Type> s_parameterFactories =
            new Dictionary<DigitalOutputParameterId, Type>
                {
                    {DigitalOutputParameterId.Name1, typeof (StringParameterFactory)},
                    {DigitalOutputParameterId.Name2, typeof (StringParameterFactory)},
                    {DigitalOutputParameterId.ResetLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
                    {DigitalOutputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
                    {DigitalOutputParameterId.SignalOverload, typeof (SignalOverloadFlagParameterFactory)},
                    {DigitalOutputParameterId.Mute, typeof (SwitchParameterFactory)}
                };

        /// <summary>
        /// Parameter Factory Lookup
        /// </summary>
        protected override Dictionary<DigitalOutputParameterId, Type> ParameterFactories
        {
            // Returns the one static dictionary shared by all instances.
            get { return s_parameterFactories; }
        }
    }
}
