/*
 * Maps each parameter of an analogue input with line gain to the factory type that builds it. The
 * ParameterFactoryLookup base reads the table through the ParameterFactories override. The table
 * holds factory types rather than instances.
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
    /// Covers ten parameter ids: naming, metering, mute, gain, ownership and error.
    /// </summary>
    internal sealed class ConditionScope : ParameterFactoryLookup<AnalogueInputWithLineGainParameterId>
                
    {
        /// <summary>
        /// Static, so one table is shared by every instance. Name and Label both use
        /// StringParameterFactory. Gain is the one entry this table has beyond MenuLayout's plain
        /// analogue input table.
        /// </summary>
        private static readonly Dictionary<AnalogueInputWithLineGainParameterId, Type> parameterFactories =
            new Dictionary<AnalogueInputWithLineGainParameterId, Type>
            {
                { AnalogueInputWithLineGainParameterId.Name,                        typeof(StringParameterFactory) },
                { AnalogueInputWithLineGainParameterId.Label,                       typeof(StringParameterFactory) },
                { AnalogueInputWithLineGainParameterId.ResetLabel,                  typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueInputWithLineGainParameterId.MeterSlot,                   typeof(MeterSlotParameterFactory) },
                { AnalogueInputWithLineGainParameterId.OverloadFlag,                typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueInputWithLineGainParameterId.MuteSwitch,                  typeof(SwitchParameterFactory) },
                { AnalogueInputWithLineGainParameterId.Gain,                        typeof(GainParameterFactory) },
                { AnalogueInputWithLineGainParameterId.OwnerName,                   typeof(OwnerNameDeviceParameter.Factory) },
                { AnalogueInputWithLineGainParameterId.LocalOwnershipFlag,          typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { AnalogueInputWithLineGainParameterId.Error,                       typeof(LatchingFlagDeviceParameter.Factory) }
            };
        
        /// <summary>
        /// Returns the shared static dictionary itself, so a change made through it would reach
        /// every instance.
        /// </summary>
        protected override Dictionary<AnalogueInputWithLineGainParameterId, Type> ParameterFactories => parameterFactories;
    }
}
