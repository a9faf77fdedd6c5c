/*
 * Maps each compensated analogue input parameter id to its factory type, following the same
 * pattern as the plain analogue input table. Names, metering, overload, source mode, phase, mute
 * and ownership use the same factories there. Gain-related ids are paired differently, and this
 * table has no delay or cut entries.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice.Ownership;

namespace PRIRORA.SB_16_12.Driver
{
    internal sealed class CompensatedAnalogueInputParameterFactoryLookup : ParameterFactoryLookup<CompensatedAnalogueInputParameterId>
    {
        /// <summary>
        /// CompensatedGain and CompensatedTrimGain use CompensatedGainParameterFactory. Gain,
        /// TrimGain, CompensatingTrimGain and CompensatingPhantomPower all use
        /// GainParameterFactory. IsCompensatedMicOpen is the only latching flag. A repeated key
        /// would make type initialisation throw.
        /// </summary>
        private static readonly Dictionary<CompensatedAnalogueInputParameterId, Type> map = new Dictionary<CompensatedAnalogueInputParameterId, Type>
        {
            { CompensatedAnalogueInputParameterId.NameAttribute,                    typeof(StringParameterFactory) },
            { CompensatedAnalogueInputParameterId.LocalNameAttribute,               typeof(StringParameterFactory) },
            { CompensatedAnalogueInputParameterId.LocalNameReset,                   typeof(ResetLabelMacroDeviceParameter.Factory) },
            { CompensatedAnalogueInputParameterId.ProtocolMeterSlotId,              typeof(MeterSlotParameterFactory) },
            { CompensatedAnalogueInputParameterId.OverloadFlagAttribute,            typeof(SignalOverloadFlagParameterFactory) },
            { CompensatedAnalogueInputParameterId.LockGainControlFontAttribute,     typeof(SwitchParameterFactory) },
            { CompensatedAnalogueInputParameterId.Src,                              typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
            { CompensatedAnalogueInputParameterId.Gain,                             typeof(GainParameterFactory) },
            { CompensatedAnalogueInputParameterId.TrimGain,                         typeof(GainParameterFactory) },
            { CompensatedAnalogueInputParameterId.Phase,                            typeof(SwitchParameterFactory) },
            { CompensatedAnalogueInputParameterId.InvertPhase,                      typeof(SwitchParameterFactory) },
            { CompensatedAnalogueInputParameterId.MuteAttribute,                    typeof(SwitchParameterFactory) },
            { CompensatedAnalogueInputParameterId.OwnerAttribute,                   typeof(OwnerNameDeviceParameter.Factory) },
            { CompensatedAnalogueInputParameterId.LocalOwnershipAttribute,          typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { CompensatedAnalogueInputParameterId.CompensatedGain,                  typeof(CompensatedGainParameterFactory) },
            { CompensatedAnalogueInputParameterId.CompensatingTrimGain,             typeof(GainParameterFactory) },
            { CompensatedAnalogueInputParameterId.CompensatedTrimGain,              typeof(CompensatedGainParameterFactory) },
            { CompensatedAnalogueInputParameterId.CompensatingPhantomPower,         typeof(GainParameterFactory) },
            { CompensatedAnalogueInputParameterId.IsCompensatedMicOpen,             typeof(LatchingFlagDeviceParameter.Factory) },
        };

        /// <summary>
        /// Hands out the single shared static dictionary, so every instance sees the same table.
        /// </summary>
        protected override Dictionary<CompensatedAnalogueInputParameterId, Type> ParameterFactories
        {
            get { return map; }
        }
    }
}
