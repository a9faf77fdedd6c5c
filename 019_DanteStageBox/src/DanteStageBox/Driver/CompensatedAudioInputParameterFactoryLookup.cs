/*
 * Maps each compensated audio input channel parameter id to the factory type that builds it, using
 * the same static-table scheme as the analogue input lookup. Unlike that table, it has no pad
 * amount, audition, uncompensated clip flag or per-path reset-compensation entries. Its mic and
 * line compensating trims are built by the plain GainParameterFactory rather than
 * CompensatingTrimGainParameterFactory. The two tables share no code, so a change to how an
 * analogue input parameter is built may need to be repeated here by hand.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Sealed; the only member it adds to the base is the table exposed through ParameterFactories.
    /// </summary>
    internal sealed class CompensatedAudioInputParameterFactoryLookup : ParameterFactoryLookup<CompensatedAudioInputChannelParameterId>
    {
        /// <summary>
        /// Mic and line gain, and their two compensation points, each use one factory type per
        /// pair, so those ids are told apart by key only. The compensated clip flag is the only
        /// entry built by the latching flag factory.
        /// </summary>
        private static readonly Dictionary<CompensatedAudioInputChannelParameterId, Type> factories = new Dictionary<CompensatedAudioInputChannelParameterId, Type>()
        {
            {CompensatedAudioInputChannelParameterId.Name, typeof(StringParameterFactory)},
            {CompensatedAudioInputChannelParameterId.Label, typeof(StringParameterFactory)},
            {CompensatedAudioInputChannelParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory)},
            {CompensatedAudioInputChannelParameterId.Level, typeof(MeterSlotParameterFactory)},
            {CompensatedAudioInputChannelParameterId.LevelClipFlag, typeof(SignalOverloadFlagParameterFactory)},
            {CompensatedAudioInputChannelParameterId.Mute, typeof(SwitchParameterFactory)},
            {CompensatedAudioInputChannelParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory)},
            {CompensatedAudioInputChannelParameterId.MicGain, typeof(GainParameterFactory)},
            {CompensatedAudioInputChannelParameterId.LineGain, typeof(GainParameterFactory)},
            {CompensatedAudioInputChannelParameterId.PhantomPower, typeof(SwitchParameterFactory)},
            {CompensatedAudioInputChannelParameterId.Pad, typeof(SwitchParameterFactory)},
            {CompensatedAudioInputChannelParameterId.AutoPadEnable, typeof(SwitchParameterFactory)},
            {CompensatedAudioInputChannelParameterId.LimiterIn, typeof(SwitchParameterFactory)},
            {CompensatedAudioInputChannelParameterId.LimiterActive, typeof(SwitchParameterFactory)},
            {CompensatedAudioInputChannelParameterId.Attention, typeof(SwitchParameterFactory)},
            {CompensatedAudioInputChannelParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory)},
            {CompensatedAudioInputChannelParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory)},
            {CompensatedAudioInputChannelParameterId.MicGainCompensationPoint, typeof(CompensatedGainParameterFactory)},
            {CompensatedAudioInputChannelParameterId.MicGainCompensatingTrim, typeof(GainParameterFactory)},
            {CompensatedAudioInputChannelParameterId.LineGainCompensationPoint, typeof(CompensatedGainParameterFactory)},
            {CompensatedAudioInputChannelParameterId.LineGainCompensatingTrim, typeof(GainParameterFactory)},
            {CompensatedAudioInputChannelParameterId.CompensatedSignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory)}
        };

        /// <summary>
        /// Hands back the one static instance shared by every lookup of this type.
        /// </summary>
        protected override Dictionary<CompensatedAudioInputChannelParameterId, Type> ParameterFactories => factories;
    }
}
