using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using System;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Factory table for analogue input parameters, covering ids 0 to 26.
    /// </summary>
    internal sealed class AnalogueInputParameterFactoryLookup : ParameterFactoryLookup<AnalogueInputParameterId>
    {
        /// <summary>
        /// Order of entries does not matter, only unique keys; 21 is listed before 20 without
        /// effect. The compensation entries form two groups of three: 19, 21, 20 and 22, 23, 24,
        /// each a compensated gain, a compensating trim and a reset. Ids 20 and 24 build through
        /// ResetGainCompensationDeviceParameterFactory, which throws unless a gain compensation
        /// configuration is among the behaviours. Id 16 is the only momentary switch, and ids 25
        /// and 26 both latch.
        /// </summary>
        private static readonly Dictionary<AnalogueInputParameterId, Type> factories = new Dictionary<AnalogueInputParameterId, Type>()
        {
            {(AnalogueInputParameterId)0, typeof(StringParameterFactory)},
            {(AnalogueInputParameterId)1, typeof(StringParameterFactory)},
            {(AnalogueInputParameterId)2, typeof(ResetLabelMacroDeviceParameter.Factory)},
            {(AnalogueInputParameterId)3, typeof(MeterSlotParameterFactory)},
            {(AnalogueInputParameterId)4, typeof(SignalOverloadFlagParameterFactory)},
            {(AnalogueInputParameterId)5, typeof(SwitchParameterFactory)},
            {(AnalogueInputParameterId)6, typeof(AnalogueInputModeDeviceParameter.ParameterFactory)},
            {(AnalogueInputParameterId)7, typeof(GainParameterFactory)},
            {(AnalogueInputParameterId)8, typeof(GainParameterFactory)},
            {(AnalogueInputParameterId)9, typeof(SwitchParameterFactory)},
            {(AnalogueInputParameterId)10, typeof(SwitchParameterFactory)},
            {(AnalogueInputParameterId)11, typeof(IntParameterFactory)},
            {(AnalogueInputParameterId)12, typeof(SwitchParameterFactory)},
            {(AnalogueInputParameterId)13, typeof(SwitchParameterFactory)},
            {(AnalogueInputParameterId)14, typeof(SwitchParameterFactory)},
            {(AnalogueInputParameterId)15, typeof(SwitchParameterFactory)},
            {(AnalogueInputParameterId)16, typeof(SwitchWithMomentaryParameterFactory)},
            {(AnalogueInputParameterId)17, typeof(OwnerNameDeviceParameter.Factory)},
            {(AnalogueInputParameterId)18, typeof(LocalOwnershipStateDeviceParameter.Factory)},
            {(AnalogueInputParameterId)19, typeof(CompensatedGainParameterFactory)},
            {(AnalogueInputParameterId)21, typeof(CompensatingTrimGainParameterFactory)},
            {(AnalogueInputParameterId)20, typeof(ResetGainCompensationDeviceParameterFactory)},
            {(AnalogueInputParameterId)22, typeof(CompensatedGainParameterFactory)},
            {(AnalogueInputParameterId)23, typeof(CompensatingTrimGainParameterFactory)},
            {(AnalogueInputParameterId)24, typeof(ResetGainCompensationDeviceParameterFactory)},
            {(AnalogueInputParameterId)25, typeof(LatchingFlagDeviceParameter.Factory)},
            {(AnalogueInputParameterId)26, typeof(LatchingFlagDeviceParameter.Factory)}
        };

        protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories => factories;
    }
}
