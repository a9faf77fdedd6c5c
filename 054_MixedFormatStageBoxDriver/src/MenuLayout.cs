/*
 * Maps each parameter of a plain analogue input to the factory type that builds it. The
 * ParameterFactoryLookup base reads the table through the ParameterFactories override.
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
    internal sealed class MenuLayout : ParameterFactoryLookup<AnalogueInputParameterId>
                
    {
        /// <summary>
        /// Nine entries, the same as ConditionScope's table but without Gain. The ownership entries
        /// use factories from the Ownership.Control namespace. Error uses a latching flag factory.
        /// Static, so one table is shared by every instance.
        /// </summary>
        private static readonly Dictionary<AnalogueInputParameterId, Type> parameterFactories =
            new Dictionary<AnalogueInputParameterId, Type>
            {
                { AnalogueInputParameterId.Name,                        typeof(StringParameterFactory) },
                { AnalogueInputParameterId.Label,                       typeof(StringParameterFactory) },
                { AnalogueInputParameterId.ResetLabel,                  typeof(ResetLabelMacroDeviceParameter.Factory) },
                { AnalogueInputParameterId.MeterSlot,                   typeof(MeterSlotParameterFactory) },
                { AnalogueInputParameterId.OverloadFlag,                typeof(SignalOverloadFlagParameterFactory) },
                { AnalogueInputParameterId.MuteSwitch,                  typeof(SwitchParameterFactory) },
                { AnalogueInputParameterId.OwnerName,                   typeof(OwnerNameDeviceParameter.Factory) },
                { AnalogueInputParameterId.LocalOwnershipFlag,          typeof(LocalOwnershipStateDeviceParameter.Factory) },
                { AnalogueInputParameterId.Error,                       typeof(LatchingFlagDeviceParameter.Factory) }
            };
        
        /// <summary>
        /// Hands back the shared static table, not a copy.
        /// </summary>
        protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories => parameterFactories;
    }
}
