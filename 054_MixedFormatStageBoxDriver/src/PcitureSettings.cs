/*
 * Maps each parameter of an analogue input with mic support to the factory type that builds it.
 * The ParameterFactoryLookup base reads this table through the ParameterFactories override. It is
 * the largest channel table in the driver, with fourteen entries.
 */
using System;
using System.Collections.Generic;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    /// Adds mic-stage controls to the common analogue input set.
    /// </summary>
    internal sealed class PcitureSettings : ParameterFactoryLookup<AnalogueInputWithMicParameterId>
                
    {
        /// <summary>
        /// Beyond MenuLayout's nine entries it adds Mode, Gain, Phantom, LowPass and HighPass. Mode
        /// uses AnalogueInputModeDeviceParameter's own factory. Phantom and LowPass are on/off
        /// switches. HighPass is built by IntParameterFactory, so it carries an integer value
        /// rather than a switch state.
        /// </summary>
        private static readonly Dictionary<AnalogueInputWithMicParameterId, Type> parameterFactories =
            new Dictionary<AnalogueInputWithMicParameterId, Type>
            {
                { AnalogueInputWithMicParameterId.Name,                 typeof(StringParameterFactory) },
                { AnalogueInputWithMicParameterId.Label,                typeof(StringParameterFactory) },
                { AnalogueInputWithMicParameterId.ResetLabel,           typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueInputWithMicParameterId.MeterSlot,            typeof(MeterSlotParameterFactory) },
                { AnalogueInputWithMicParameterId.OverloadFlag,         typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueInputWithMicParameterId.MuteSwitch,           typeof(SwitchParameterFactory) },
                { AnalogueInputWithMicParameterId.Mode,                 typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
                { AnalogueInputWithMicParameterId.Gain,                 typeof(GainParameterFactory) },
                { AnalogueInputWithMicParameterId.Phantom,              typeof(SwitchParameterFactory) },
                { AnalogueInputWithMicParameterId.LowPass,              typeof(SwitchParameterFactory) },
                { AnalogueInputWithMicParameterId.HighPass,             typeof(IntParameterFactory) },
                { AnalogueInputWithMicParameterId.OwnerName,            typeof(OwnerNameDeviceParameter.Factory) },
                { AnalogueInputWithMicParameterId.LocalOwnershipFlag,   typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { AnalogueInputWithMicParameterId.Error,                typeof(LatchingFlagDeviceParameter.Factory) }
            };
        
        /// <summary>
        /// Returns the shared static table.
        /// </summary>
        protected override Dictionary<AnalogueInputWithMicParameterId, Type> ParameterFactories => parameterFactories;
    }
}
