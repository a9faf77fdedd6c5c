using PRIRORA.DanteStageBox;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using System;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Factory table for analogue output parameters, ids 0 to 6.
    /// </summary>
    internal sealed class AnalogueOutputParameterFactoryLookup : ParameterFactoryLookup<AnalogueOutputParameterId>
    {
        /// <summary>
        /// Shares the first five entries' factory types with the input tables, for labels, metering
        /// and overload, and has no gain, ownership or compensation entries.
        /// </summary>
        private static readonly Dictionary<AnalogueOutputParameterId, Type> factories = new Dictionary<AnalogueOutputParameterId, Type>()
        {
            {(AnalogueOutputParameterId) 0, typeof(StringParameterFactory)},
            {(AnalogueOutputParameterId) 1, typeof(StringParameterFactory)},
            {(AnalogueOutputParameterId) 2, typeof(ResetLabelMacroDeviceParameter.Factory)},
            {(AnalogueOutputParameterId) 3, typeof(MeterSlotParameterFactory)},
            {(AnalogueOutputParameterId) 4, typeof(SignalOverloadFlagParameterFactory)},
            {(AnalogueOutputParameterId) 5, typeof(SwitchParameterFactory)},
            {(AnalogueOutputParameterId) 6, typeof(SwitchParameterFactory)}
        };

        protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories => factories;
    }
}
