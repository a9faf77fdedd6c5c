/*
 * Associates each parameter identifier of an analogue output channel with the factory type that
 * builds it. The table is exposed through the overridden ParameterFactories property of the
 * generic ParameterFactoryLookup base. Unlike the input tables it has no ownership or LED flash
 * entries. Its six entries cover naming, the reset label, metering, overload and a Mute switch.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class AnalogueOutputParameterFactoryLookup : ParameterFactoryLookup<AnalogueOutputParameterId>
    {
        private static readonly Dictionary<AnalogueOutputParameterId, Type> s_parameterFactories =
            new Dictionary<AnalogueOutputParameterId, Type>
                {
                    {AnalogueOutputParameterId.Name1, typeof (StringParameterFactory)},
                    {AnalogueOutputParameterId.Name2, typeof (StringParameterFactory)},
                    {AnalogueOutputParameterId.ResetLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
                    {AnalogueOutputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
                    {AnalogueOutputParameterId.SignalOverload, typeof (SignalOverloadFlagParameterFactory)},
                    {AnalogueOutputParameterId.Mute, typeof (SwitchParameterFactory)}
                };

        /// <summary>
        /// Parameter Factory Lookup
        /// </summary>
        protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories
        {
            // Returns the one static dictionary created when the type is initialised.
            get { return s_parameterFactories; }
        }
    }
}
