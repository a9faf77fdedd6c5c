/*
 * Three lookup tables tie each parameter id of a channel kind to the Type of the factory that
 * builds that parameter. The three kinds are compensated analogue inputs, plain analogue inputs
 * and analogue outputs. Each sealed class hands its own static dictionary to the generic
 * ParameterFactoryLookup base through the ParameterFactories override, so all instances of one
 * class share a single table built once when the class is initialized. The tables hold factory
 * types, not factory objects. One factory type is often reused for many ids, such as
 * SwitchParameterFactory for the on/off controls.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using System;
    using Construction;
    using PRIRORA.IODevice.Control;
    using TempestDante.IODevice.Construction;
    using TempestDante.IODevice.Control;
    using TempestDante.IODevice.Ownership.Control;

    /// <summary>
    /// Table for compensated analogue input channels. Unlike the plain analogue input table, it has
    /// CustomGainDb and OverallTotalGainDb entries and no compensating trim or reset entries.
    /// </summary>
    internal sealed class CompensatedAudioInputParameterFactoryLookup : ParameterFactoryLookup<CompensatedAudioInputChannelParameterId>
    {
        /// <summary>
        /// Returns the static dictionary itself, not a copy, so every instance of this class hands
        /// the base the same object.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<CompensatedAudioInputChannelParameterId, Type> ParameterFactories
        {
            get { return CompensatedAudioInputParameterFactoryLookup.Factories; }
        }

        /// <summary>
        /// The collection initializer calls Add for each pair, so a repeated key would throw while
        /// the class is being initialized; each id may appear only once. Trim, Gain, CustomGainDb
        /// and OverallTotalGainDb share GainParameterFactory, while AnalogueTrimGainDb and
        /// AnalogueTotalGainDb use CompensatedGainParameterFactory.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<CompensatedAudioInputChannelParameterId, Type> Factories = new System.Collections.Generic.Dictionary<CompensatedAudioInputChannelParameterId, Type>
        {
            { CompensatedAudioInputChannelParameterId.Label, typeof(StringParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Caption, typeof(StringParameterFactory) },
            { CompensatedAudioInputChannelParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
            { CompensatedAudioInputChannelParameterId.Signal, typeof(MeterSlotParameterFactory) },
            { CompensatedAudioInputChannelParameterId.SignalOverload, typeof(SignalOverloadFlagParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Phase, typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Trim,  typeof(GainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Gain,  typeof(GainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Attenuator,  typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Pad,  typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Clip,  typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Limit,  typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.SidechainBypass,  typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.Bypass,  typeof(SwitchParameterFactory) },
            { CompensatedAudioInputChannelParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
            { CompensatedAudioInputChannelParameterId.LocalOwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory) },
            { CompensatedAudioInputChannelParameterId.AnalogueTrimGainDb,  typeof(CompensatedGainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.CustomGainDb,  typeof(GainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.AnalogueTotalGainDb,  typeof(CompensatedGainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.OverallTotalGainDb,  typeof(GainParameterFactory) },
            { CompensatedAudioInputChannelParameterId.ExternalTrimState,  typeof(LatchingFlagDeviceParameter.Factory) },

        };
    }
    /// <summary>
    /// Table for plain analogue input channels. It adds separate bypass switches for equalization
    /// and filters, builds Bypass with SwitchWithMomentaryParameterFactory, and has an external
    /// phantom power requested state.
    /// </summary>
    internal sealed class AnalogueInputParameterFactoryLookup : ParameterFactoryLookup<AnalogueInputParameterId>
    {
        protected override System.Collections.Generic.Dictionary<AnalogueInputParameterId, Type> ParameterFactories
        {
            get { return AnalogueInputParameterFactoryLookup.Factories; }
        }

        /// <summary>
        /// Clip is built by IntParameterFactory here, where the compensated table uses
        /// SwitchParameterFactory. The compensating trim and total gain ids each have a matching
        /// Reset id built by ResetGainCompensationDeviceParameterFactory. Both external state ids
        /// use LatchingFlagDeviceParameter.Factory.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<AnalogueInputParameterId, Type> Factories = new System.Collections.Generic.Dictionary<AnalogueInputParameterId, Type>
        {
            {AnalogueInputParameterId.Label, typeof(StringParameterFactory)},
            {AnalogueInputParameterId.Caption, typeof(StringParameterFactory)},
            {AnalogueInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory)},
            {AnalogueInputParameterId.Signal, typeof(MeterSlotParameterFactory)},
            {AnalogueInputParameterId.SignalOverload, typeof(SignalOverloadFlagParameterFactory)},
            {AnalogueInputParameterId.Phase, typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory)},
            {AnalogueInputParameterId.Trim,  typeof(GainParameterFactory)},
            {AnalogueInputParameterId.Gain,  typeof(GainParameterFactory)},
            {AnalogueInputParameterId.Attenuator,  typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.Pad,  typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.Clip,  typeof(IntParameterFactory)},
            {AnalogueInputParameterId.Limit,  typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.SidechainBypass,  typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.BypassEqualization,  typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.BypassFilters,  typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.Bypass,  typeof(SwitchWithMomentaryParameterFactory)},
            {AnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory)},
            {AnalogueInputParameterId.LocalOwnershipState, typeof(LocalOwnershipStateDeviceParameter.Factory)},
            {AnalogueInputParameterId.AnalogueTrimGainDb,  typeof(CompensatedGainParameterFactory)},
            {AnalogueInputParameterId.CompensatingAnalogueTrimGainDb,  typeof(CompensatingTrimGainParameterFactory)},
            {AnalogueInputParameterId.CompensatingAnalogueTrimGainDbReset,  typeof(ResetGainCompensationDeviceParameterFactory)},
            {AnalogueInputParameterId.AnalogueTotalGainDb,  typeof(CompensatedGainParameterFactory)},
            {AnalogueInputParameterId.CompensatingAnalogueTotalGainDb, typeof(CompensatingTrimGainParameterFactory)},
            {AnalogueInputParameterId.CompensatingAnalogueTotalGainDbReset,  typeof(ResetGainCompensationDeviceParameterFactory)},
            {AnalogueInputParameterId.ExternalTrimState,  typeof(LatchingFlagDeviceParameter.Factory)},
            {AnalogueInputParameterId.ExternalPhantomPowerRequestedState,  typeof(LatchingFlagDeviceParameter.Factory)},
        };
    }
    /// <summary>
    /// Table for analogue output channels, limited to naming, metering, overload, polarity and
    /// bypass. It has no gain, mode or ownership entries.
    /// </summary>
    internal sealed class AnalogueOutputParameterFactoryLookup : ParameterFactoryLookup<AnalogueOutputParameterId>
    {
        protected override System.Collections.Generic.Dictionary<AnalogueOutputParameterId, Type> ParameterFactories
        {
            get { return AnalogueOutputParameterFactoryLookup.Factories; }
        }
        /// <summary>
        /// As with the input tables, each id may be listed only once; a duplicate makes the
        /// initializer's Add throw at type initialization.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<AnalogueOutputParameterId, Type> Factories = new System.Collections.Generic.Dictionary<AnalogueOutputParameterId, Type>
        {
            { AnalogueOutputParameterId.Label, typeof(StringParameterFactory) },
            { AnalogueOutputParameterId.Caption, typeof(StringParameterFactory) },
            { AnalogueOutputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
            { AnalogueOutputParameterId.Signal, typeof(MeterSlotParameterFactory) },
            { AnalogueOutputParameterId.SignalOverload, typeof(SignalOverloadFlagParameterFactory) },
            { AnalogueOutputParameterId.Polarity, typeof(SwitchParameterFactory) },
            { AnalogueOutputParameterId.Bypass, typeof(SwitchParameterFactory) },
        };
    }
}
