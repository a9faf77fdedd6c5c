/*
 * Gives the factory type for each analogue output parameter id. The table holds only naming, label
 * reset, metering, clip flag, attention and mute entries, with no gain, pad or ownership ids.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using System;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    internal sealed class AnalogueOutputParameterFactoryLookup : ParameterFactoryLookup<AnalogueOutputParameterId>
    {
        /// <summary>
        /// Each id may be listed only once, because a repeated key makes the collection initializer
        /// throw while the type initializes.
        /// </summary>
        private static readonly Dictionary<AnalogueOutputParameterId, Type> factories = new Dictionary<AnalogueOutputParameterId, Type>()
        {
            {AnalogueOutputParameterId.Name, typeof(StringParameterFactory)},
            {AnalogueOutputParameterId.Label, typeof(StringParameterFactory)},
            {AnalogueOutputParameterId.ResetLabel, typeof(ResetLabelMacroDeviceParameter.Factory)},
            {AnalogueOutputParameterId.Level, typeof(MeterSlotParameterFactory)},
            {AnalogueOutputParameterId.SignalClipFlag, typeof(SignalOverloadFlagParameterFactory)},
            {AnalogueOutputParameterId.Attention, typeof(SwitchParameterFactory)},
            {AnalogueOutputParameterId.Mute, typeof(SwitchParameterFactory)}
        };

        /// <summary>
        /// Every instance hands out this one shared table.
        /// </summary>
        protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories => factories;
    }
}
