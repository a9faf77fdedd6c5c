/*
 * Associates each parameter identifier of an analogue input that has line gain with the factory
 * type that builds it. The table is exposed through the overridden ParameterFactories property of
 * the generic ParameterFactoryLookup base. The ten entries match the plain analogue input set with
 * one addition, Gain, which is built by GainParameterFactory. The static dictionary is created
 * once for the type and shared by all instances.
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
    internal sealed class AnalogueInputWithLineGainParameterFactoryLookup : ParameterFactoryLookup<AnalogueInputWithLineGainParameterId>
    {
        
        /// <summary>
        /// Entries are keyed by enum value, so each identifier may appear once. A second entry for
        /// the same key would make the collection initialiser throw during type initialisation.
        /// </summary>
        private static readonly Dictionary<AnalogueInputWithLineGainParameterId, Type> s_parameterFactories =
            new Dictionary<AnalogueInputWithLineGainParameterId, Type>
                {
                    {AnalogueInputWithLineGainParameterId.Name1, typeof (StringParameterFactory)},
                    {AnalogueInputWithLineGainParameterId.Name2, typeof (StringParameterFactory)},
                    {AnalogueInputWithLineGainParameterId.ResetLabel, typeof (ResetLabelMacroDeviceParameter.Factory)},
                    {AnalogueInputWithLineGainParameterId.MeterSlot, typeof (MeterSlotParameterFactory)},
                    {AnalogueInputWithLineGainParameterId.SignalOverload, typeof (SignalOverloadFlagParameterFactory)},
                    {AnalogueInputWithLineGainParameterId.Ownership, typeof (SwitchParameterFactory)},
                    {AnalogueInputWithLineGainParameterId.Gain, typeof (GainParameterFactory)},
                    {AnalogueInputWithLineGainParameterId.OwnerName, typeof (OwnerNameDeviceParameter.Factory)},
                    {
                        AnalogueInputWithLineGainParameterId.LocalOwnershipState,
                        typeof (LocalOwnershipStateDeviceParameter.Factory)
                    },
                    {AnalogueInputWithLineGainParameterId.LedFlash, typeof (LatchingFlagDeviceParameter.Factory)}
                };

        /// <summary>
        /// Parameter Factory Lookup
        /// </summary>
        protected override Dictionary<AnalogueInputWithLineGainParameterId, Type> ParameterFactories
        {
            // Returns the shared static table itself rather than a new dictionary per call.
            get { return s_parameterFactories; }
        }
    }
}
