/*
 * Maps twenty-two CompensatedAudioInputChannelParameterId values to factory types for compensated
 * audio input channels. These cover label and routing, metering and overload, input mode, preamp
 * and gain, switched processing (equalizer, low cut, pads, phase, mute), ownership, and the
 * compensated and trim gain stages. The table is a static field, built once and returned as-is by
 * the ParameterFactories override, so all instances share it. Mode uses the nested
 * ParameterFactory of AnalogueInputModeDeviceParameter, whereas the ownership and flag entries use
 * nested types named Factory.
 */
using System;
using System.Collections.Generic;

using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    /// <summary>
    /// Sealed lookup keyed by the compensated-channel id enum. Its entries broadly follow the
    /// analogue input table but differ in several factory choices, so the two tables cannot be
    /// treated as interchangeable.
    /// </summary>
    internal sealed class EmulatorTable : ParameterFactoryLookup<CompensatedAudioInputChannelParameterId>
    {
        /// <summary>
        /// The gain stages are split between two factories. Preamp, Gain, TrimGain and
        /// CompensatingTrimGain use GainParameterFactory, while CompensatedGain and
        /// CompensatedTrimGain use CompensatedGainParameterFactory. Compared with the analogue
        /// input table, HighPad here is a SwitchParameterFactory rather than an
        /// IntParameterFactory, and CompensatingTrimGain uses the plain GainParameterFactory rather
        /// than CompensatingTrimGainParameterFactory. The flag key is ModeFlag rather than
        /// AnalogueInputModeFlag. There are no Align, Ninja, clip-gain or reset-compensation
        /// entries.
        /// </summary>
        private static readonly Dictionary<CompensatedAudioInputChannelParameterId, Type>
            captionList = new Dictionary<CompensatedAudioInputChannelParameterId, Type>
                          {
                              {
                                  CompensatedAudioInputChannelParameterId.Label,
                                  typeof(StringParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.SubscribedChannel,
                                  typeof(StringParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.ResetLabel,
                                  typeof(ResetLabelMacroDeviceParameter.Factory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.Meter,
                                  typeof(MeterSlotParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.SignalOverload,
                                  typeof(SignalOverloadFlagParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.Soloed,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.Mode,
                                  typeof(AnalogueInputModeDeviceParameter.ParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.Preamp,
                                  typeof(GainParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.Gain,
                                  typeof(GainParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.Equalizer,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.LowCut,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.HighPad,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.LowPad,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.Phase,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.Mute,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.Owner,
                                  typeof(OwnerNameDeviceParameter.Factory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.OwnershipState,
                                  typeof(LocalOwnershipStateDeviceParameter.Factory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.CompensatedGain,
                                  typeof(CompensatedGainParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.TrimGain,
                                  typeof(GainParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.CompensatedTrimGain,
                                  typeof(CompensatedGainParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.CompensatingTrimGain,
                                  typeof(GainParameterFactory)
                              },
                              {
                                  CompensatedAudioInputChannelParameterId.ModeFlag,
                                  typeof(LatchingFlagDeviceParameter.Factory)
                              }
                          };

        /// <summary>
        /// This override is the only place this class ties these ids to factory types, so a new id
        /// needs a pair in captionList to be covered.
        /// </summary>
        protected override Dictionary<CompensatedAudioInputChannelParameterId, Type> ParameterFactories
        {
            // Returns the same static instance on every call. Each key may appear only once,
            // because Dictionary.Add throws on a repeat during static initialization.
            get { return captionList; }
        }
    }
}
