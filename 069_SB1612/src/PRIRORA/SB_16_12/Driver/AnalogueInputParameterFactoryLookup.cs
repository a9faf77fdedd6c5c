/*
 * Maps each analogue input parameter id to the factory type used for that parameter, and hands
 * this table to the ParameterFactoryLookup base through the ParameterFactories override. The table
 * is one static dictionary, built once for the type and shared by every instance. Several ids
 * share a factory type: both name attributes use StringParameterFactory, and Gain and
 * CompensatedGain both use GainParameterFactory.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.SB_16_12.Driver.Construction;
using System;
using PRIRORA.SB_16_12;

namespace PRIRORA.SB_16_12.Driver
{
    internal sealed class AnalogueInputParameterFactoryLookup : ParameterFactoryLookup<AnalogueInputParameterId>
    {
        /// <summary>
        /// Each id may appear only once, because a repeated key makes the collection initializer
        /// throw during type initialisation, which then surfaces as a TypeInitializationException.
        /// The pairings differ from the compensated variant: here TrimGain and
        /// CompensatedPhantomPower use CompensatedGainParameterFactory, while CompensatedTrimGain
        /// and CompensatedCompensatingTrimGain use CompensatingTrimGainParameterFactory. Changing
        /// one entry does not change its siblings.
        /// </summary>
        private static readonly Dictionary<AnalogueInputParameterId, Type> map = new Dictionary<AnalogueInputParameterId, Type>
        {
            { AnalogueInputParameterId.NameAttribute,                    typeof(StringParameterFactory) },
            { AnalogueInputParameterId.LocalNameAttribute,               typeof(StringParameterFactory) },
            { AnalogueInputParameterId.LocalNameReset,                   typeof(ResetLabelMacroDeviceParameter.Factory) },
            { AnalogueInputParameterId.ProtocolMeterSlotId,              typeof(MeterSlotParameterFactory) },
            { AnalogueInputParameterId.OverloadFlagAttribute,            typeof(SignalOverloadFlagParameterFactory) },
            { AnalogueInputParameterId.LockGainControlFontAttribute,     typeof(SwitchParameterFactory) },
            { AnalogueInputParameterId.Src,                              typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
            { AnalogueInputParameterId.Gain,                             typeof(GainParameterFactory) },
            { AnalogueInputParameterId.CompensatedGain,                  typeof(GainParameterFactory) },
            { AnalogueInputParameterId.Phase,                            typeof(SwitchParameterFactory) },
            { AnalogueInputParameterId.InvertPhase,                      typeof(SwitchParameterFactory) },
            { AnalogueInputParameterId.DelaySamples,                     typeof(IntParameterFactory) },
            { AnalogueInputParameterId.MuteAttribute,                    typeof(SwitchParameterFactory) },
            { AnalogueInputParameterId.OwnerAttribute,                   typeof(OwnerNameDeviceParameter.Factory) },
            { AnalogueInputParameterId.LocalOwnershipAttribute,          typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { AnalogueInputParameterId.TrimGain,                         typeof(CompensatedGainParameterFactory) },
            { AnalogueInputParameterId.CompensatedTrimGain,              typeof(CompensatingTrimGainParameterFactory) },
            { AnalogueInputParameterId.ResetGainCompensation,            typeof(ResetGainCompensationDeviceParameterFactory) },
            { AnalogueInputParameterId.CompensatedPhantomPower,          typeof(CompensatedGainParameterFactory) },
            { AnalogueInputParameterId.CompensatedCompensatingTrimGain,  typeof(CompensatingTrimGainParameterFactory) },
            { AnalogueInputParameterId.CompensatedResetGainCompensation, typeof(ResetGainCompensationDeviceParameterFactory) },
            { AnalogueInputParameterId.IsMicOpen,                        typeof(LatchingFlagDeviceParameter.Factory) },
            { AnalogueInputParameterId.IsCut,                            typeof(LatchingFlagDeviceParameter.Factory) },
        };

        /// <summary>
        /// Returns the same dictionary object on every call, so any change made through this
        /// property is seen by every instance of the lookup.
        /// </summary>
        protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories
        {
            get { return map; }
        }
    }
}
