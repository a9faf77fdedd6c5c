/*
 * Maps each parameter id of an analogue input with a mic preamp to its factory type. Besides the
 * common name, label, meter, overload and mute entries, it adds input mode, mic gain, pad, phantom
 * power, ownership and latch. The static map is built once and returned by the overridden
 * ParameterFactories property.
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
    /// Holds the largest channel map in the driver, with fourteen entries. The line-gain input map
    /// drops the mode, pad and phantom power ids, and the plain analogue input map also drops gain.
    /// </summary>
    internal sealed class ConditionSet : ParameterFactoryLookup<AnalogueInputWithMicParameterId>
    {
        #region Static Fields

        /// <summary>
        /// MicPhantomPower is built by the switch factory while MicPhantomPowerIsCommand is built
        /// by the int factory, so the two ids produce different kinds of parameter. InputMode is
        /// the only entry whose factory is a nested type named ParameterFactory rather than
        /// Factory. A duplicate key would make the initializer's Add throw while the type
        /// initializes.
        /// </summary>
        private static readonly Dictionary<AnalogueInputWithMicParameterId, Type> parameterFactories = new Dictionary<AnalogueInputWithMicParameterId, Type>
                                                             {
                                                                 { AnalogueInputWithMicParameterId.ChannelName, typeof(StringParameterFactory) },
                                                                 { AnalogueInputWithMicParameterId.ChannelLabel, typeof(StringParameterFactory) },
                                                                 { AnalogueInputWithMicParameterId.ResetChannelLabel, typeof(ResetLabelMacroDeviceParameter.Factory) },
                                                                 { AnalogueInputWithMicParameterId.ChannelMeter, typeof(MeterSlotParameterFactory) },
                                                                 { AnalogueInputWithMicParameterId.OverloadFlag, typeof(SignalOverloadFlagParameterFactory) },
                                                                 { AnalogueInputWithMicParameterId.Mute, typeof(SwitchParameterFactory) },
                                                                 { AnalogueInputWithMicParameterId.InputMode, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
                                                                 { AnalogueInputWithMicParameterId.MicGain, typeof(GainParameterFactory) },
                                                                 { AnalogueInputWithMicParameterId.MicPad, typeof(SwitchParameterFactory) },
                                                                 { AnalogueInputWithMicParameterId.MicPhantomPower, typeof(SwitchParameterFactory) },
                                                                 { AnalogueInputWithMicParameterId.MicPhantomPowerIsCommand, typeof(IntParameterFactory) },
                                                                 { AnalogueInputWithMicParameterId.OwnerName, typeof(OwnerNameDeviceParameter.Factory) },
                                                                 { AnalogueInputWithMicParameterId.IAmOwner, typeof(LocalOwnershipStateDeviceParameter.Factory) },
                                                                 { AnalogueInputWithMicParameterId.Latch, typeof(LatchingFlagDeviceParameter.Factory) }
                                                             };

        #endregion

        #region Instance Properties

        /// <summary>
        /// Hands out the shared static map, so all instances see the same entries.
        /// </summary>
        protected override Dictionary<AnalogueInputWithMicParameterId, Type> ParameterFactories
        {
            get { return parameterFactories; }
        }

        #endregion
    }
}
