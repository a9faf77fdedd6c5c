/*
 * Maps each parameter id of an analogue input with line-level gain to its factory type. It holds
 * the common channel entries plus LineGain, owner name, IAmOwner and latch, ten in all, in a
 * static map that the overridden ParameterFactories property returns.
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
    /// <summary>
    /// Sits between the plain analogue input map, which has no gain entry, and the mic input map,
    /// which adds input mode, mic gain, pad and phantom power.
    /// </summary>
    internal sealed class DockingPaneLayout : ParameterFactoryLookup<AnalogueInputWithLineGainParameterId>
    {
        #region Static Fields

        /// <summary>
        /// LineGain uses the same GainParameterFactory that MicGain uses in the mic input map. Each
        /// key must be unique, because the initializer calls Add and a repeated key would throw
        /// during type initialization, leaving the class unusable.
        /// </summary>
        private static readonly Dictionary<AnalogueInputWithLineGainParameterId, Type> parameterFactories = new Dictionary<AnalogueInputWithLineGainParameterId, Type>
                                                             {
                                                                 { AnalogueInputWithLineGainParameterId.ChannelName, typeof(StringParameterFactory) },
                                                                 { AnalogueInputWithLineGainParameterId.ChannelLabel, typeof(StringParameterFactory) },
                                                                 { AnalogueInputWithLineGainParameterId.ResetChannelLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                                                                 { AnalogueInputWithLineGainParameterId.ChannelMeter, typeof(MeterSlotParameterFactory) },
                                                                 { AnalogueInputWithLineGainParameterId.OverloadFlag, typeof(SignalOverloadFlagParameterFactory) },
                                                                 { AnalogueInputWithLineGainParameterId.Mute, typeof(SwitchParameterFactory) },
                                                                 { AnalogueInputWithLineGainParameterId.LineGain, typeof(GainParameterFactory) },
                                                                 { AnalogueInputWithLineGainParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                                                                 { AnalogueInputWithLineGainParameterId.IAmOwner, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                                                                 { AnalogueInputWithLineGainParameterId.Latch, typeof(LatchingFlagDeviceParameter.Factory) }
                                                             };

        #endregion

        #region Instance Properties

        /// <summary>
        /// Returns the one static instance each time, not a copy, so a change to the map is seen by
        /// every instance.
        /// </summary>
        protected override Dictionary<AnalogueInputWithLineGainParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }

        #endregion
    }
}
