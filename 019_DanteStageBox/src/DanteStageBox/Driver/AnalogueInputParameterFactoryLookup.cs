/*
 * Supplies the factory type for each analogue input channel parameter id, through a static
 * id-to-type table that the ParameterFactoryLookup base class reads via ParameterFactories.
 * Several ids share one factory type, such as every on/off setting using SwitchParameterFactory,
 * so in this table only the key tells them apart. The mic and line gain paths each have a
 * compensation point, a compensating trim and a reset entry. The reset entries go to
 * ResetGainCompensationDeviceParameterFactory, which throws unless it is given a behaviour
 * carrying a gain compensation configuration for AnalogueInputParameterId.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    internal sealed class AnalogueInputParameterFactoryLookup : ParameterFactoryLookup<AnalogueInputParameterId>
    {
        /// <summary>
        /// Built once at type initialization by a collection initializer, which calls Add for every
        /// entry. Listing an id twice throws and the type then fails to initialize, so each id must
        /// appear at most once.
        /// </summary>
        private static readonly Dictionary<AnalogueInputParameterId, Type> factories = new Dictionary<AnalogueInputParameterId, Type>()
        {
            {AnalogueInputParameterId.Name, typeof(StringParameterFactory)},
            {AnalogueInputParameterId.Label, typeof(StringParameterFactory)},
            {AnalogueInputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory)},
            {AnalogueInputParameterId.Level, typeof(MeterSlotParameterFactory)},
            {AnalogueInputParameterId.LevelClipFlag, typeof(SignalOverloadFlagParameterFactory)},
            {AnalogueInputParameterId.Mute, typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.Mode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory)},
            {AnalogueInputParameterId.MicGain, typeof(GainParameterFactory)},
            {AnalogueInputParameterId.LineGain, typeof(GainParameterFactory)},
            {AnalogueInputParameterId.PhantomPower, typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.Pad, typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.PadAmount, typeof(IntParameterFactory)},
            {AnalogueInputParameterId.AutoPadEnable, typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.LimiterIn, typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.LimiterActive, typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.Attention, typeof(SwitchParameterFactory)},
            {AnalogueInputParameterId.Audition, typeof(SwitchWithMomentaryParameterFactory)},
            {AnalogueInputParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory)},
            {AnalogueInputParameterId.LocalOwnership, typeof(LocalOwnershipStateDeviceParameter.Factory)},
            {AnalogueInputParameterId.MicGainCompensationPoint, typeof(CompensatedGainParameterFactory)},
            {AnalogueInputParameterId.MicGainCompensatingTrim, typeof(CompensatingTrimGainParameterFactory)},
            {AnalogueInputParameterId.ResetMicGainCompensation, typeof(ResetGainCompensationDeviceParameterFactory)},
            {AnalogueInputParameterId.LineGainCompensationPoint, typeof(CompensatedGainParameterFactory)},
            {AnalogueInputParameterId.LineGainCompensatingTrim, typeof(CompensatingTrimGainParameterFactory)},
            {AnalogueInputParameterId.ResetLineGainCompensation, typeof(ResetGainCompensationDeviceParameterFactory)},
            {AnalogueInputParameterId.UncompensatedSignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory)},
            {AnalogueInputParameterId.CompensatedSignalClipFlag, typeof(LatchingFlagDeviceParameter.Factory)}
        };

        /// <summary>
        /// Returns the same static dictionary from every instance, so a change made through it is
        /// seen by all analogue input lookups.
        /// </summary>
        protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories => factories;
    }
}
