/*
 * Maps twenty-seven AnalogueInputParameterId values to factory types for analogue input channels.
 * These cover label, routing and label reset, metering and overload, solo, input mode, preamp and
 * gain, switched processing, Align and Ninja, ownership, gain compensation with its resets, and
 * two latching flags. The table is built once in a static field and returned unchanged through
 * ParameterFactories, so all instances share one dictionary. It is the widest of the channel
 * tables and has a clip-gain compensation path alongside the trim-gain one.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.DanteStageBox.Driver.Construction;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    /// <summary>
    /// Sealed and holding no state apart from the static table, so every instance exposes identical
    /// mappings.
    /// </summary>
    internal sealed class ServerProvider : ParameterFactoryLookup<AnalogueInputParameterId> 
    {
        /// <summary>
        /// Some factory choices may not be expected. HighPad uses IntParameterFactory while LowPad
        /// uses SwitchParameterFactory, and Ninja alone uses SwitchWithMomentaryParameterFactory.
        /// Preamp and Gain use GainParameterFactory, while CompensatedGain and CompensatedTrimGain
        /// use CompensatedGainParameterFactory. The compensation ids come in pairs:
        /// CompensatingTrimGain with ResetGainCompensation, and CompensatingClipGain with
        /// ResetClipGainCompensation. Each compensating id uses
        /// CompensatingTrimGainParameterFactory and each reset uses
        /// ResetGainCompensationDeviceParameterFactory.
        /// </summary>
        private static readonly Dictionary<AnalogueInputParameterId, Type>
            captionList = new Dictionary<AnalogueInputParameterId, Type>
                          {
                              {
                                  AnalogueInputParameterId.Label,
                                  typeof(StringParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.SubscribedChannel,
                                  typeof(StringParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.ResetLabel,
                                  typeof(ResetLabelMacroDeviceParameter.Factory)
                              },
                              {
                                  AnalogueInputParameterId.Meter,
                                  typeof(MeterSlotParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.SignalOverload,
                                  typeof(SignalOverloadFlagParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.Soloed,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.Mode,
                                  typeof(AnalogueInputModeDeviceParameter.ParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.Preamp,
                                  typeof(GainParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.Gain,
                                  typeof(GainParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.Equalizer,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.LowCut,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.HighPad,
                                  typeof(IntParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.LowPad,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.Phase,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.Mute,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.Align,
                                  typeof(SwitchParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.Ninja,
                                  typeof(SwitchWithMomentaryParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.Owner,
                                  typeof(OwnerNameDeviceParameter.Factory)
                              },
                              {
                                  AnalogueInputParameterId.OwnershipState,
                                  typeof(LocalOwnershipStateDeviceParameter.Factory)
                              },
                              {
                                  AnalogueInputParameterId.CompensatedGain,
                                  typeof(CompensatedGainParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.CompensatingTrimGain,
                                  typeof(CompensatingTrimGainParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.ResetGainCompensation,
                                  typeof(ResetGainCompensationDeviceParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.CompensatedTrimGain,
                                  typeof(CompensatedGainParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.CompensatingClipGain,
                                  typeof(CompensatingTrimGainParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.ResetClipGainCompensation,
                                  typeof(ResetGainCompensationDeviceParameterFactory)
                              },
                              {
                                  AnalogueInputParameterId.AnalogueInputModeFlag,
                                  typeof(LatchingFlagDeviceParameter.Factory)
                              },
                              {
                                  AnalogueInputParameterId.RandomiseInputPhase,
                                  typeof(LatchingFlagDeviceParameter.Factory)
                              }
                          };

        /// <summary>
        /// This override is the only link between this enum and its factories, so an id missing
        /// from captionList has no factory type in this lookup. AnalogueInputModeFlag and
        /// RandomiseInputPhase both use LatchingFlagDeviceParameter.Factory, and Owner and
        /// OwnershipState use the nested ownership factories.
        /// </summary>
        protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories
        {
            // Every call returns the same dictionary reference. A key repeated in the initializer
            // makes Dictionary.Add throw during type initialization, which surfaces as a
            // TypeInitializationException the first time the class is used.
            get { return captionList; }
        }
    }
}
