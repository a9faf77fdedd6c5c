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
    /// Factory table for compensated input channel parameters; ids 0 to 21 each map to one factory
    /// type.
    /// </summary>
    internal sealed class CompensatedAudioInputParameterFactoryLookup : ParameterFactoryLookup<CompensatedAudioInputChannelParameterId>
    {
        /// <summary>
        /// Keys must be unique; a duplicate id throws at type initialisation and stops every use of
        /// this class. Ids 17 and 19 use CompensatedGainParameterFactory while 18 and 20 use plain
        /// GainParameterFactory, so the compensated and raw gains alternate in pairs. Unlike the
        /// analogue input table, this one has no trim or reset compensation factories, so
        /// ResetGainCompensationDeviceParameterFactory is never reached from here.
        /// </summary>
        private static readonly Dictionary<CompensatedAudioInputChannelParameterId, Type> factories = new Dictionary<CompensatedAudioInputChannelParameterId, Type>()
        {
            {(CompensatedAudioInputChannelParameterId) 0, typeof(StringParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 1, typeof(StringParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 2, typeof(ResetLabelMacroDeviceParameter.Factory)},
            {(CompensatedAudioInputChannelParameterId) 3, typeof(MeterSlotParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 4, typeof(SignalOverloadFlagParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 5, typeof(SwitchParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 6, typeof(AnalogueInputModeDeviceParameter.ParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 7, typeof(GainParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 8, typeof(GainParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 9, typeof(SwitchParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 10, typeof(SwitchParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 11, typeof(SwitchParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 12, typeof(SwitchParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 13, typeof(SwitchParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 14, typeof(SwitchParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 15, typeof(OwnerNameDeviceParameter.Factory)},
            {(CompensatedAudioInputChannelParameterId) 16, typeof(LocalOwnershipStateDeviceParameter.Factory)},
            {(CompensatedAudioInputChannelParameterId) 17, typeof(CompensatedGainParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 18, typeof(GainParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 19, typeof(CompensatedGainParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 20, typeof(GainParameterFactory)},
            {(CompensatedAudioInputChannelParameterId) 21, typeof(LatchingFlagDeviceParameter.Factory)}
        };

        protected override Dictionary<CompensatedAudioInputChannelParameterId, Type> ParameterFactories => factories;
    }
}
