/*
 * Associates each parameter identifier of an analogue input channel with the factory type that
 * builds that parameter. It exposes the table to the generic ParameterFactoryLookup base by
 * overriding its ParameterFactories property. The dictionary is static and built once when the
 * type is initialised, so every instance shares the same nine entries.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class AnalogueInputParameterFactoryLookup : ParameterFactoryLookup<AnalogueInputParameterId>
    {
        
        /// <summary>
        /// An identifier gets a factory from this class only if it is listed here. Name1 and Name2
        /// share one string factory, and Ownership is built by the plain switch factory.
        /// </summary>
        private static readonly Dictionary<AnalogueInputParameterId, Type> s_parameterFactories =
            new Dictionary<AnalogueInputParameterId, Type>
                {
                    {AnalogueInputParameterId.Name1, typeof (StringParameterFactory)},
                    {AnalogueInputParameterId.Name2, typeof (StringParameterFactory)},
                    {AnalogueInputParameterId.ResetLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
                    {AnalogueInputParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
                    {AnalogueInputParameterId.SignalOverload, typeof (SignalOverloadFlagParameterFactory)},
                    {AnalogueInputParameterId.Ownership, typeof (SwitchParameterFactory)},
                    {AnalogueInputParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                    {AnalogueInputParameterId.LocalOwnershipState,
                        typeof (LocalOwnershipStateDeviceParameter.Factory)},
                    {AnalogueInputParameterId.LedFlash, typeof (LatchingFlagDeviceParameter.Factory)}
                };

        /// <summary>
        /// Parameter Factory Lookup
        /// </summary>
        protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories
        {
            // Hands back the shared static dictionary itself, so every instance and caller sees
            // one table.
            get { return s_parameterFactories; }
        }
    }
}
